/*
 * Thin user layer over one daUser instance. Each method forwards its arguments unchanged, stores
 * daUser's result string in res and returns it. The calls cover a user's profile, the check for
 * their shop, their orders, order details and order status updates.
 */
using System.Data;
using DataAccessLayer;
using BusinessEntity;
namespace BussnessObject
{
    public class boUser
    {
        daUser da = new daUser();
        private string res = "";
        public boUser()
        { }
        public string getuserinfo(Userinfo myuser)
        {
            res = da.getuserinfo(myuser);
            return res;
        }
        public string changeuserinfo(Userinfo myuser)
        {
            res = da.changeuserinfo(myuser);
            return res;
        }
        public string checkusershop(ref DataSet reDs,string uid)
        {
            res = da.checkusershop(ref reDs, uid);
            return res;
        }
        public string getorderbyuserid(ref DataSet reDs, string id)
        {
            res = da.getorderbyuserid(ref reDs, id);
            return res;
        }
        public string getorderinfo(ref DataSet reDs, string oid)
        {
            res = da.getorderinfo(ref reDs, oid);
            return res;
        }
        public string getorderlistbyid(ref DataSet reDs, string oid)
        {
            res = da.getorderlistbyid(ref reDs, oid);
            return res;
        }
        public string updateorderstatus(string status, string oid)
        {
            // status and oid are forwarded in that order without screening.
            res = da.updateorderstatus(status, oid);
            return res;
        }
    }
}
