/*
 * Reads and updates a user's profile, finds the user's shop, and lists the user's orders and their
 * book lines, building SQL text and running it through a DbConnection. Caller values pass through
 * Esc before going into quoted literals. Each method returns the message string from GetDataSet or
 * ExecuteNonQuery. getuserinfo differs from the rest: instead of filling a caller's DataSet, it
 * copies the first row's columns into the Userinfo it is given.
 */
using System;
using System.Linq;
using System.Data;
using BusinessEntity;
using System.Data.SqlClient;

namespace DataAccessLayer
{
    public class daUser
    {
         DbConnection con = new DbConnection();
         int count = 0;
         DataSet ds = new DataSet();
         string res = "";
         string sql = "";

         public daUser()
        {

        }

        /// <summary>
        /// Same quoting helper as in daShopOwner: single quotes are doubled and null becomes an
        /// empty string.
        /// </summary>
        private static string Esc(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        public string getuserinfo(Userinfo myuser)
        {
            sql = "select * from userinfos where UserID='" + Esc(myuser.UserID) + "'";
            // Replaces the shared ds so each call reads from a new DataSet.
            ds = new DataSet();
            res=con.GetDataSet(sql, ref ds, "user");
            // Fields are copied only when the returned message is empty, and only from the first
            // row; the Class column maps to uClass.
            if (res == "")
            {
                myuser.Address = ds.Tables["user"].Rows[0]["Address"].ToString();
                myuser.CollegeID = ds.Tables["user"].Rows[0]["CollegeID"].ToString();
                myuser.Dormitory = ds.Tables["user"].Rows[0]["Dormitory"].ToString();
                myuser.Dorphone = ds.Tables["user"].Rows[0]["Dorphone"].ToString();
                myuser.Number = ds.Tables["user"].Rows[0]["Number"].ToString();
                myuser.Phone = ds.Tables["user"].Rows[0]["Phone"].ToString();
                myuser.realname = ds.Tables["user"].Rows[0]["realname"].ToString();
                myuser.Sex = ds.Tables["user"].Rows[0]["Sex"].ToString();
                myuser.uClass = ds.Tables["user"].Rows[0]["Class"].ToString();
            }
            return res;
        }
        public string changeuserinfo(Userinfo myuser)
        {
            sql = "update Userinfos set Realname='" + Esc(myuser.realname) + "', Sex='" + Esc(myuser.Sex) + "', Phone='" 
            + Esc(myuser.Phone) + "', Address='" + Esc(myuser.Address) + "', Dormitory='" + Esc(myuser.Dormitory) 
            + "', Dorphone='" + Esc(myuser.Dorphone) + "', ";
            sql = sql + "Class='" + Esc(myuser.uClass) + "', Number='" + Esc(myuser.Number) + "', CollegeID='" 
            + Esc(myuser.CollegeID) +
            "' where UserID='" + Esc(myuser.UserID) + "'";
            res=con.ExecuteNonQuery(sql, ref count);
            return res;
        }
        public string checkusershop(ref DataSet reDs, string uid)
        {
            sql = "select ShopID from Shopinfo where UserID='" + Esc(uid) + "'";
            res=con.GetDataSet(sql, ref reDs, "chkshop");
            return res;
        }
        public string getorderbyuserid(ref DataSet reDs, string id)
        {
            // Uses the same labels as the shop's order list for 0 and 1, but any other Status gets
            // a different label here.
            sql = "select *, case when Status=0 then '等待处理' when Status=1 then '已发货' else '过期' end as zt from Orderinfo where UserID='" + Esc(id) + "'";
            res=con.GetDataSet(sql, ref reDs, "order");
            return res;
        }
        public string getorderinfo(ref DataSet reDs, string oid)
        {
            // sum here multiplies Discount by Num, e.g. Discount 15 and Num 2 give 30, and the
            // Shopinfo join adds the selling shop's Name.
            sql = "SELECT Orderrelate.*, Bookinfo.Discount,Bookinfo.Discount*Orderrelate.Num as sum, Bookinfo.Title, Shopinfo.Name FROM Bookinfo INNER JOIN Orderrelate ON Bookinfo.BookID = Orderrelate.BookID INNER JOIN Shopinfo ON Bookinfo.ShopID = Shopinfo.ShopID";
            sql = sql + " where  Orderrelate.OrderID='" + Esc(oid) + "'";
            res=con.GetDataSet(sql, ref reDs, "oinfo");
            return res;
        }
        public string getorderlistbyid(ref DataSet reDs, string oid)
        {
            // Returns only the order header row; the book lines come from getorderinfo.
            sql = "SELECT * from Orderinfo WHERE OrderID='" + Esc(oid) + "'";
            res=con.GetDataSet(sql, ref reDs, "oinfo");
            return res;
        }
        public string updateorderstatus(string status, string oid)
        {
            sql = "update orderinfo set Status='" + Esc(status) + "' where OrderID='" + Esc(oid) + "'";
            res=con.ExecuteNonQuery(sql, ref count);
            return res;
        }
        
    }
}
