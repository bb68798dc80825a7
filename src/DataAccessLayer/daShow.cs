/*
 * Runs read and write queries for the storefront: book categories, newest and most-hit books, shop
 * listings, search, comments, registration, notices, login records and score updates. Every method
 * writes its statement into the shared sql field and its outcome into res, then returns res, so
 * one instance should not serve two calls at once. Integer counts are spliced into the text with
 * TOP, while string inputs are bound as parameters.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Web.Security;
using System.Web;
using BusinessEntity;

namespace DataAccessLayer
{
    public class daShow
    {
        /// <summary>
        /// One DbConnection is reused by every method; the sql, res and count fields below hold
        /// only the most recent call's statement, error message and affected-row count.
        /// </summary>
        DbConnection con = new DbConnection();
        DataSet ds = new DataSet();
        string sql = "";
        string res = "";
        int count = 0;
        public daShow()
        {
        }

        public string getbooktype(ref DataSet reDs)
        {
            sql = "select * from typeinfo";
            // Fills a table named "type"; several book queries below use the same name, so passing
            // one DataSet to two of them appends both results into one table.
            res = con.GetDataSet(sql, ref reDs, "type");
            return res;
        }

        public string getbooktype(ref DataSet reDs, string tid)
        {
            sql = "select * from typeinfo where typeID=@tid";
            res = con.GetDataSet(sql, ref reDs, "type", DbConnection.CreateParameter("@tid", tid));
            return res;
        }

        public string getnewbook(ref DataSet reDs)
        {
            // Without a count the order is oldest first, unlike the counted overload below, which
            // sorts newest first.
            sql = "select * from Bookinfo order by Addtime";
            res = con.GetDataSet(sql, ref reDs, "type");
            return res;
        }

        /// <summary>
        /// 获取最新的n本书
        /// </summary>
        public string getnewbook(ref DataSet reDs, int n)
        {
            // n is concatenated into the text, e.g. n = 5 gives "select top 5 * from Bookinfo
            // order by Addtime desc"; n = 0 returns an empty table.
            sql = "select top "+n+" * from Bookinfo order by Addtime desc";
            res = con.GetDataSet(sql, ref reDs, "type");
            return res;
        }
        /// <summary>
        /// 获取最热的n本图书
        /// </summary>
        public string gethotbook(ref DataSet reDs, int n)
        {
            // Highest Hit first; addbookhit is the method that raises Hit.
            sql = "select top " + n + " * from Bookinfo order by Hit desc";
            res = con.GetDataSet(sql, ref reDs, "hotbook");
            return res;
        }
        public string gethotbook(ref DataSet reDs)
        {
            sql = "select * from Bookinfo order by Hit desc";
            res = con.GetDataSet(sql, ref reDs, "hotbook");
            return res;
        }


        public string getnewbookbytype(ref DataSet reDs, string tid)
        {
            sql = "select * from Bookinfo where TypeID=@tid order by Addtime desc";
            res = con.GetDataSet(sql, ref reDs, "type", DbConnection.CreateParameter("@tid", tid));
            return res;
        }

        public string getnewbookbytype(ref DataSet reDs, string tid , int n)
        {
            // Newest n books in category tid, with n spliced in and tid bound as a parameter.
            sql = "select  top " + n  + " * from Bookinfo where TypeID=@tid order by Addtime desc";
            res = con.GetDataSet(sql, ref reDs, "type", DbConnection.CreateParameter("@tid", tid));
            return res;
        }
        
        public string getbookbyshop(ref DataSet reDs,string sid,int n)
        {
            // Newest n books of one shop, again into the shared "type" table name.
            sql = "select  top " + n + " * from Bookinfo where ShopID=@sid order by Addtime desc";
            res = con.GetDataSet(sql, ref reDs, "type", DbConnection.CreateParameter("@sid", sid));
            return res;
        }

        public string getbookbyshop(ref DataSet reDs, string sid)
        {
            sql = "select  * from Bookinfo where ShopID=@sid order by Addtime desc";
            res = con.GetDataSet(sql, ref reDs, "type", DbConnection.CreateParameter("@sid", sid));
            return res;
        }

        public string gethotshop(ref DataSet reDs, int n)
        {
            // Only shops with Status 0 are returned here, in the other shop listings and in
            // getshopbyid.
            sql = "select  top " + n + " * from Shopinfo where Status=0 order by Score desc";
            res = con.GetDataSet(sql, ref reDs, "shop");
            return res;
        }
        
        public string gethotshop(ref DataSet reDs)
        {
            sql = "select * from Shopinfo where Status=0 order by Score desc";
            res = con.GetDataSet(sql, ref reDs, "shop");
            return res;
        }
        
        public string getnewshop(ref DataSet reDs, int n)
        {
            sql = "select  top " + n + " * from Shopinfo where Status=0 order by Regtime desc";
            res = con.GetDataSet(sql, ref reDs, "shop");
            return res;
        }

        public string getnewshop(ref DataSet reDs)
        {
            sql = "select * from Shopinfo where Status=0 order by Regtime desc";
            res = con.GetDataSet(sql, ref reDs, "shop");
            return res;
        }

        public string getsearchbook(ref DataSet reDs,string key,string type)
        {
            string where = "";
            // type "0" searches Title, "1" searches Author, and any other value, null included,
            // searches Press.
            if (type == "0")
            {
                where = " where Title like '%' + @key + '%'";
            }
            else
            {
                if (type == "1")
                {
                    where = " where Author like '%' + @key + '%'";
                }
                else
                {
                    where = " where Press like '%' + @key + '%'";
                }
            }

            // The key is bound as a parameter and wrapped in % on the server, so "C#" with type
            // "1" matches any author containing C#; % or _ typed in the key still act as
            // wildcards. Results come oldest first.
            sql = "select * from Bookinfo "+where+" order by Addtime";
            res = con.GetDataSet(sql, ref reDs, "search", DbConnection.CreateParameter("@key", key));
            return res;
        }

        public string getbookbyid(ref DataSet reDs,string id)
        {
            sql = "select * from Bookinfo where BookID=@bookid";
            res = con.GetDataSet(sql, ref reDs, "book", DbConnection.CreateParameter("@bookid", id));
            return res;
        }

        public string getcommentbybookid(ref DataSet reDs,string bookid)
        {
            // The inner join adds the commenter's Name and drops comments whose UserID has no
            // Userinfos row; newest comment comes first.
            sql = "SELECT Bookcomment.*, Userinfos.Name FROM Bookcomment INNER JOIN Userinfos ON Bookcomment.UserID = Userinfos.UserID";
            sql += " where Bookcomment.BookID=@bookid order by Bookcomment.Cmtime desc";
            res = con.GetDataSet(sql, ref reDs, "bookcomment", DbConnection.CreateParameter("@bookid", bookid));
            return res;
        }

        public string addbookcomment(string uid, string bookid, int score, string cmt)
        {
            sql = "insert into Bookcomment(UserID, BookID, Score, Detail) values(";
            sql += "@uid, @bookid, @score, @cmt) ";
            // count receives the affected-row count but only res is returned; the book's Score is
            // not recalculated here, see updatebookscore.
            res = con.ExecuteNonQuery(sql, ref count,
                DbConnection.CreateParameter("@uid", uid),
                DbConnection.CreateParameter("@bookid", bookid),
                DbConnection.CreateParameter("@score", score),
                DbConnection.CreateParameter("@cmt", cmt));
            return res;
        }

        public string getshopbyid(ref DataSet reDs, string id)
        {
            sql = "select * from Shopinfo where ShopID=@shopid and Status=0";
            res = con.GetDataSet(sql, ref reDs, "shop", DbConnection.CreateParameter("@shopid", id));
            return res;
        }

        public string getcommentbyshopid(ref DataSet reDs, string shopid)
        {
            sql = "SELECT Shopcomment.*, Userinfos.Name FROM Shopcomment INNER JOIN Userinfos ON Shopcomment.UserID = Userinfos.UserID";
            sql += " where Shopcomment.ShopID=@shopid order by Shopcomment.Cmtime desc";
            // Same join as the book comments, keyed by ShopID, into a table named shopcomment.
            res = con.GetDataSet(sql, ref reDs, "shopcomment", DbConnection.CreateParameter("@shopid", shopid));
            return res;
        }

        public string addshopcomment(string uid, string shopid, int score, string cmt)
        {
            sql = "insert into Shopcomment(UserID, ShopID, Score, Detail) values(";
            sql += "@uid, @shopid, @score, @cmt) ";
            // Same shape as addbookcomment; updateshopscore recomputes the shop average
            // afterwards.
            res = con.ExecuteNonQuery(sql, ref count,
                DbConnection.CreateParameter("@uid", uid),
                DbConnection.CreateParameter("@shopid", shopid),
                DbConnection.CreateParameter("@score", score),
                DbConnection.CreateParameter("@cmt", cmt));
            return res;
        }

        public string registeruser(string userid,string name,string realname,string sex,
            string type, string phone, string address, string dormitory, string dorphone,
            string userclass, string number,string college)
        {
            sql="insert into userinfos(UserID, Name, Realname, Type, Sex, Phone, Address, Dormitory, ";
            sql += " Dorphone, Class, Number, CollegeID) ";
            sql += "values(@userid, @name, @realname, @type, @sex, @phone, @address, @dormitory, " +
            "@dorphone, @userclass, @number, @college )";
            // Parameters are bound by name, so their order need not match the column list; null
            // arguments are stored as empty strings.
            res = con.ExecuteNonQuery(sql, ref count,
                DbConnection.CreateParameter("@userid", userid),
                DbConnection.CreateParameter("@name", name),
                DbConnection.CreateParameter("@realname", realname),
                DbConnection.CreateParameter("@type", type),
                DbConnection.CreateParameter("@sex", sex),
                DbConnection.CreateParameter("@phone", phone),
                DbConnection.CreateParameter("@address", address),
                DbConnection.CreateParameter("@dormitory", dormitory),
                DbConnection.CreateParameter("@dorphone", dorphone),
                DbConnection.CreateParameter("@userclass", userclass),
                DbConnection.CreateParameter("@number", number),
                DbConnection.CreateParameter("@college", college));
            return res;
        }

        public string registershop(string name,string uid,string owner,byte[] logo,string des,string key)
        {
            sql = "insert into Shopinfo(Name, UserID, Owner, Logosrc, Des, keyword) ";
            sql += "values(@name, @uid, @owner, @photo, @des, @key )";
            // The logo is bound directly as an image-typed parameter rather than through
            // CreateParameter, so a null logo is not turned into an empty string.
            SqlParameter photo = new SqlParameter("@photo", SqlDbType.Image);
            photo.Value = logo;
            res = con.ExecuteNonQuery(sql, ref count,
                DbConnection.CreateParameter("@name", name),
                DbConnection.CreateParameter("@uid", uid),
                DbConnection.CreateParameter("@owner", owner),
                photo,
                DbConnection.CreateParameter("@des", des),
                DbConnection.CreateParameter("@key", key));
            return res;
        }

        public string getnotice(ref DataSet reDs)
        {
            sql = "select * from Noticeinfo order by Addtime desc";
            // Newest notice first, into a table named nt.
            res = con.GetDataSet(sql, ref reDs, "nt");
            return res;
        }


        public string recordloginlog(login_user newlogin)
        {
            sql = "insert into Loginfo(Username, LogIP) values(@username,@ip)";
            // Stores the user name and IP taken from the login_user passed in.
            res = con.ExecuteNonQuery(sql, ref count,
                DbConnection.CreateParameter("@username", newlogin.user_name),
                DbConnection.CreateParameter("@ip", newlogin.ip));
            return res;
        }

        /// <summary>
        /// 增加点击率
        /// </summary>
        public string addbookhit(string bookid)
        {
            // The increment happens inside the UPDATE itself, with no separate read of Hit.
            sql = "update bookinfo set Hit=Hit+1 where BookID=@bookid";
            res = con.ExecuteNonQuery(sql, ref count, DbConnection.CreateParameter("@bookid", bookid));
            return res;
        }

        public string updatebookscore(string bookid)
        {
            // Sets Score to the average of all comment scores for the book, e.g. scores 3 and 5
            // give 4; with no comments avg yields NULL. Call it after addbookcomment so the new
            // comment counts.
            sql = "update bookinfo set Score=(select avg(Score) from Bookcomment where BookID=@bookid"
                + ") where BookID=@bookid";
            res = con.ExecuteNonQuery(sql, ref count, DbConnection.CreateParameter("@bookid", bookid));
            return res;
        }

        public string updateshopscore(string shopid)
        {
            // The same recomputation for a shop, averaging its Shopcomment scores.
            sql = "update shopinfo set Score=(select avg(Score) from Shopcomment where shopID=@shopid"
                + ") where shopID=@shopid";
            res = con.ExecuteNonQuery(sql, ref count, DbConnection.CreateParameter("@shopid", shopid));
            return res;
        }

    }
}
