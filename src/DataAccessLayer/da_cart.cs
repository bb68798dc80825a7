/*
 * Runs cart, order, favourites and profile queries over one DbConnection. A logged-in user's cart
 * rows are keyed by UserID and a guest's by IP, and updateUserid_byIP moves a guest row to a user.
 * Order creation is split into separate calls, one Orderinfo row plus one Orderrelate row per
 * book, each on its own connection with no transaction joining them. Every method returns the
 * DbConnection error message, empty on success.
 */
using BusinessEntity;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using System.Web.Security;

namespace DataAccessLayer
{
    public class da_cart
    {
        private readonly DbConnection db = new DbConnection();

        #region 订单系统
        public string get_all_discount(ref DataSet ds, string userid)
        {
            // Yields one row with one unnamed column; with no cart rows the sum is NULL, not 0.
            string sql = "select sum(Discount) from Cartinfo where Userid=@userid";
            return db.GetDataSet(sql,ref ds, "Cartinfo", DbConnection.CreateParameter("@userid", userid));
        }

        public string get_all_Price(ref DataSet price, string userid)
        { 
            string sql="select sum(Price) from Cartinfo where Userid=@userid";
            // Uses the same table name as get_all_discount, so one DataSet shared between them
            // collects both sums as rows of one table.
            return db.GetDataSet(sql, ref price, "Cartinfo", DbConnection.CreateParameter("@userid", userid));
        }

        public string delete_all_CartInfo(string userid)
        {
            // Removes every cart row for the user, whatever its book or shop.
            string sql = "delete from Cartinfo where UserID=@userid";
            int re = 0;
            return db.ExecuteNonQuery(sql, ref re, DbConnection.CreateParameter("@userid", userid));

        }

        public string insert_orderinfo(string orderid, string userid)
        {
            // OrderID comes from the caller and is what insert_orderrelate rows refer to; nothing
            // here checks that it is unique.
            string sql = "insert into Orderinfo (OrderID,UserID)values(@orderid,@userid)";
            int re = 0;
            return db.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@orderid", orderid),
                DbConnection.CreateParameter("@userid", userid));

        }

        public string insert_orderrelate(string orderid, string bookid, string price, string shopid,string book_num)
        {
            // Price and Num arrive as strings and are converted by the server; a non-numeric value
            // comes back as the conversion error message.
            string sql = "insert into Orderrelate (OrderID,BookID,Price,ShopID,Num)values(@orderid,@bookid,@price,@shopid,@num)";
            int re = 0;
            return db.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@orderid", orderid),
                DbConnection.CreateParameter("@bookid", bookid),
                DbConnection.CreateParameter("@price", price),
                DbConnection.CreateParameter("@shopid", shopid),
                DbConnection.CreateParameter("@num", book_num));

        }

        #endregion

        #region 登录用户的购物车
        public string GetCartInfo(ref DataSet ds, string userid)
        {
            string sql = "select * from Cartinfo where UserID=@userid";
            return db.GetDataSet(sql, ref ds, "Cartinfo", DbConnection.CreateParameter("@userid", userid));
        }

        public string InsertCartInfo(string userid,string bookid,string shopid,string price,string discount,string bookname)
        {

            // A new row is inserted on each call; adding the same book twice gives two rows rather
            // than a higher Num.
            string sql = "insert into Cartinfo(UserID,Book,Shop,Price,Discount,Bookname)values(@userid,@bookid,@shopid,@price,@discount,@bookname)";
            int re=0;
            return db.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@userid", userid),
                DbConnection.CreateParameter("@bookid", bookid),
                DbConnection.CreateParameter("@shopid", shopid),
                DbConnection.CreateParameter("@price", price),
                DbConnection.CreateParameter("@discount", discount),
                DbConnection.CreateParameter("@bookname", bookname));
        }

        public string deleteCartInfo(string id)
        {
            string sql = "delete from Cartinfo where ID=@id";
            int re=0;
            return db.ExecuteNonQuery(sql, ref re, DbConnection.CreateParameter("@id", id));

        }

        public string updateNum(string num, string id)
        {
            // Sets the quantity of cart rows matching id; num is a string converted by the server.
            string sql = "update Cartinfo set Num=@num where ID =@id";
            int re = 0;
            return db.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@num", num),
                DbConnection.CreateParameter("@id", id));
        }
        #endregion

        #region 匿名用户的购物车
        /// <summary>
        ///直接购买时更新购物车Num的值，只针对匿名用户
        /// </summary>
        public string updateNum_guest(string num, string ip)
        {

            // Matches by IP, so every guest cart row from that address gets the same Num.
            string sql = "update Cartinfo set Num=@num where IP =@ip";
            int re = 0;
            return db.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@num", num),
                DbConnection.CreateParameter("@ip", ip));
        }


        public string get_userinfo(ref DataSet ds, string id)
        {
            string sql = "select * from Userinfos where UserID=@userid";
            return db.GetDataSet(sql, ref ds, "Userinfos", DbConnection.CreateParameter("@userid", id));
        }

        public string update_userinfo(string name, string address, string phone, string id)
        {
            // Overwrites Name, Address and Phone together; a null argument stores an empty string.
            string sql = "update Userinfos set Name=@name,Address=@address, Phone=@phone where UserID =@userid";
            int re = 0;
            return db.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@name", name),
                DbConnection.CreateParameter("@address", address),
                DbConnection.CreateParameter("@phone", phone),
                DbConnection.CreateParameter("@userid", id));
        }
        public string InsertCartInfo_guest(string userip, string bookid, string shopid, string price, string discount, string bookname)
        {
            // Same as InsertCartInfo but keyed by IP, leaving UserID out of the insert.
            string sql = "insert into Cartinfo(IP,Book,Shop,Price,Discount,Bookname)values(@ip,@bookid,@shopid,@price,@discount,@bookname)";
            int re=0;
            return db.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@ip", userip),
                DbConnection.CreateParameter("@bookid", bookid),
                DbConnection.CreateParameter("@shopid", shopid),
                DbConnection.CreateParameter("@price", price),
                DbConnection.CreateParameter("@discount", discount),
                DbConnection.CreateParameter("@bookname", bookname));
        }

        public string GetCartInfo_guest(ref DataSet ds, string userip)
        {
            string sql = "select * from Cartinfo where IP=@ip";
            return db.GetDataSet(sql, ref ds, "Cartinfo", DbConnection.CreateParameter("@ip", userip));
        }

        public string GetCartInfoByIP(ref DataSet ds, string localip)
        {
            string sql = "select * from Cartinfo where IP=@ip";
            // Runs the same query as GetCartInfo_guest.
            return db.GetDataSet(sql, ref ds, "Cartinfo", DbConnection.CreateParameter("@ip", localip));
        }

        public string updateUserid_byIP(int id, string userid)
        {
            // Assigns the row to userid and blanks IP, so it drops out of IP lookups and shows up
            // in GetCartInfo instead.
            string sql = "update Cartinfo set UserID=@userid,IP='' where ID =@id";
            int re = 0;
            return db.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@userid", userid),
                DbConnection.CreateParameter("@id", id));
        }
        #endregion

        #region 收藏夹
        public string GetUserFavinfo(ref DataSet ds,string userid)
        {
            // Returns full Bookinfo rows for the user's favourites; duplicate UserFav entries
            // still give one row per book, since IN does not repeat rows.
            string sql = "select * from Bookinfo where BookID in (select BookID from UserFav where UserID=@userid)";                        
            return db.GetDataSet(sql, ref ds, "Bookinfo", DbConnection.CreateParameter("@userid", userid));            
        }

        public string insert_UserFav(string bookid,string userid)
        {
            // No existence check is made before inserting.
            string sql = "insert into UserFav(BookID,UserID)values(@bookid,@userid)";
            int re = 0;
            return db.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@bookid", bookid),
                DbConnection.CreateParameter("@userid", userid));
        }

        public string delete_UserFav(string bookid, string userid)
        {
            // Removes every UserFav row for this book and user pair.
            string sql = "delete from UserFav where BookID=@bookid and UserID=@userid";
            int re = 0;
            return db.ExecuteNonQuery(sql, ref re,
                DbConnection.CreateParameter("@bookid", bookid),
                DbConnection.CreateParameter("@userid", userid));
        }
        #endregion

        #region 图书信息
        public string getbookinfo(DataSet ds,string bookid)
        {
            string sql = "select * from Bookinfo where BookID=@bookid";
            // ds is passed by value, but it is a reference to the caller's DataSet, so the
            // Bookinfo table is still added to the caller's object.
            return db.GetDataSet(sql, ref ds, "Bookinfo", DbConnection.CreateParameter("@bookid", bookid));  
        }
        #endregion

    }
}
