/*
 * Admin operations over one daAdmin instance: delete users and shops, read shop and user lists
 * into a caller's DataSet, and insert a notice. The deletes and the notice insert first screen
 * their text with md5.CheckParams and return the rejection message, without calling daAdmin, when
 * it reports true.
 */
using DataAccessLayer;
using System.Data;
using BusinessEntity;
namespace BussnessObject
{
    public class admin_oprate
    {
        public daAdmin da = new daAdmin();
        /// <summary>
        /// Holds the result of the latest call on this instance; each method clears it before use
        /// and returns it.
        /// </summary>
        string res = "";
        public admin_oprate()
        {
            
        }
        public string delete_user(string name)
        {
            res = "";
            if (md5.CheckParams(name))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = da.delete_user(name);
            }
            return res;
        }

        public string delete_shop(string name)
        {
            res = "";
            if (md5.CheckParams(name))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = da.delete_shop(name);
            
            }
            return res;
        }
        public string GetShopInfo(ref DataSet ds)
        {
            res = "";
            // res was just cleared, so daAdmin is always called here and in GetUserInfo.
            if (res == "")
            {
                res = da.GetShopInfo(ref ds);
            }
            return res;
        }
        public string GetUserInfo(ref DataSet ds)
        {
            res = "";
            if (res == "")
            {
                res = da.GetUserInfo(ref ds);
           
            }
            return res;
        }

        public string bo_insert_tongzhi(ref Notice_info notice)
        {
            res = "";
            // Both user_id and content are screened, and either one reporting true blocks the
            // insert; notice goes by ref, so any change insert_tongzhi makes to it reaches the
            // caller.
            if (md5.CheckParams(notice.user_id) || md5.CheckParams(notice.content))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = da.insert_tongzhi(ref notice);
            }
            return res;
        }
    }
}
