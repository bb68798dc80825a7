using System.Data.SqlClient;
using System.Data;
using BusinessEntity;

namespace DataAccessLayer
{
    public class daAdmin
    {
        public DbConnection database = new DbConnection();
        public daAdmin()
        {

        }

        public string delete_user(string str)
        {
            int re = 0;
            string sql = "delete from userinfos where Name=@name";

            string r = database.ExecuteNonQuery(sql, ref re, DbConnection.CreateParameter("@name", str));

            System.Web.Security.Membership.DeleteUser(str);
            return r;
        }

        public string delete_shop(string str)
        {
            int re = 0;
            string sql = "delete from Shopinfo where Name=@name";

            string r = database.ExecuteNonQuery(sql, ref re, DbConnection.CreateParameter("@name", str));
            return r;
        }

        public string GetShopInfo(ref DataSet ds)
        {
            string sql = "select * from Shopinfo";

            return database.GetDataSet(sql, ref ds, "Shopinfo");
            
        }

        public string GetUserInfo(ref DataSet ds)
        {
            string sql = "select * from Userinfos";

            return database.GetDataSet(sql, ref ds, "Userinfos");

        }

        public string insert_tongzhi(ref Notice_info no)
        {
            int re = 0;
            string sql = "insert into Noticeinfo (Author,Addtime,Content) values(@author,@addtime,@content)";
            return database.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@author", no.user_id),
                DbConnection.CreateParameter("@addtime", no.dt),
                DbConnection.CreateParameter("@content", no.content));

        }
    }
}
