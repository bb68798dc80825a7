/*
 * Administrative data access for deleting users and shops, listing all shops and users, and
 * posting notices. Each method delegates to one DbConnection and returns its error message, empty
 * on success.
 */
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

        public string delete_user(string name)
        {
            int re = 0;
            string sql = "delete from userinfos where Name=@name";

            string r = database.ExecuteNonQuery(sql, ref re, DbConnection.CreateParameter("@name", name));

            // Runs whether or not the table delete succeeded, and its boolean result is not part
            // of the returned string, which reflects only the SQL delete.
            System.Web.Security.Membership.DeleteUser(name);
            return r;
        }

        public string delete_shop(string name)
        {
            int re = 0;
            string sql = "delete from Shopinfo where Name=@name";

            string r = database.ExecuteNonQuery(sql, ref re, DbConnection.CreateParameter("@name", name));
            return r;
        }

        public string GetShopInfo(ref DataSet ds)
        {
            string sql = "select * from Shopinfo";

            // The rows land in a table named Shopinfo; passing a DataSet that already holds that
            // table appends to it.
            return database.GetDataSet(sql, ref ds, "Shopinfo");
            
        }

        public string GetUserInfo(ref DataSet ds)
        {
            string sql = "select * from Userinfos";

            return database.GetDataSet(sql, ref ds, "Userinfos");

        }

        public string insert_tongzhi(ref Notice_info notice)
        {
            int re = 0;
            // Null notice fields are stored as empty strings because CreateParameter replaces
            // null.
            string sql = "insert into Noticeinfo (Author,Addtime,Content) values(@author,@addtime,@content)";
            return database.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@author", notice.user_id),
                DbConnection.CreateParameter("@addtime", notice.dt),
                DbConnection.CreateParameter("@content", notice.content));

        }
    }
}
