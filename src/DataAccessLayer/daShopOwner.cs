/*
 * Builds SQL text for a shop owner's data (the shop's details, the books it lists, and orders that
 * include its books) and runs it through a DbConnection. Each method writes its statement into the
 * shared sql field. It then passes that statement to GetDataSet for reads or ExecuteNonQuery for
 * writes, and returns the message string kept in res. Caller values go through Esc before being
 * placed inside quoted literals, while image bytes travel separately as the @photo parameter. sql,
 * res and count are instance fields shared by every call on an instance.
 */
using System;
using System.Linq;
using System.Data;
using BusinessEntity;
using System.Data.SqlClient;

namespace DataAccessLayer
{
    public class daShopOwner
    {
        DbConnection con = new DbConnection();
        /// <summary>
        /// Passed by ref to ExecuteNonQuery only in deletebook and updatestatus; the other writers
        /// declare a local count that hides this field.
        /// </summary>
        int count = 0;
        DataSet ds = new DataSet();
        string res = "";
        string sql = "";
        public daShopOwner()
        {

        }
        /// <summary>
        /// Doubles each single quote so a value stays inside its quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null becomes an empty string, and non-strings such as prices are used
        /// as their ToString text.
        /// </summary>
        private static string Esc(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// Reads every Shopinfo column for the user's shops into reDs under the table name ShopID,
        /// so the caller picks the ID column from there.
        /// </summary>
        public string getShopIDByUserID(ref DataSet reDs, string uid)
        {
            sql = "select * from Shopinfo where UserID ='" + Esc(uid) + "'";
            res = con.GetDataSet(sql, ref reDs, "ShopID");
            return res;
        }
        public string getShopinfoByShopID(ref DataSet reDs, string ShopID)
        {
            sql = "select  * from Shopinfo where ShopID = '" + Esc(ShopID) + "'";
            res = con.GetDataSet(sql, ref reDs, "Shopinfo");
            return res;
        }
        public string updateShopinfoByShopID(string ShopID, string Name, Byte[] Logosrc, string key, string Des)
        {
            int count = 0;
            // An empty logo array leaves the stored Logosrc untouched; otherwise the bytes go with
            // the statement as the @photo parameter through the three-argument ExecuteNonQuery.
            if (Logosrc.Length != 0)
            {
                sql = "update Shopinfo  set Name='" + Esc(Name) + "',Logosrc=@photo, Des= '" + Esc(Des) + "', Keyword='" + Esc(key) + "'  where ShopID = '" + Esc(ShopID) + "'";
                res = con.ExecuteNonQuery(sql, ref count, Logosrc);
            }
            else
            {
                sql = "update Shopinfo  set Name='" + Esc(Name) + "',  Des= '" + Esc(Des) + "', Keyword='" + Esc(key) + "'  where ShopID = '" + Esc(ShopID) + "'";
                res = con.ExecuteNonQuery(sql, ref count);
            }

            return res;
            
        }
        public string getOrderBookByOrderID(ref DataSet reDs, string OrderID)
        {
            // sum is the line total at Price, e.g. Num 3 and Price 20 give 60; Discount is
            // returned beside it but not applied.
            sql = "select Bookinfo.Title, Bookinfo.Discount,Orderrelate.* ,Orderrelate.Num*Orderrelate.Price as sum   from Orderrelate,Bookinfo where Orderrelate.OrderID = '" + Esc(OrderID) + "' and Orderrelate.BookID=Bookinfo.BookID";
            res = con.GetDataSet(sql, ref reDs, "Book");
            return res;
        }
        public string getOrderPeopleByOrderID(ref DataSet reDs, string OrderID)
        {
            sql = "select  Userinfos.*, CollegeID.Name as College, Orderinfo.Status  from Userinfos,Orderinfo,CollegeID where Orderinfo.OrderID = '" + Esc(OrderID) + "' and Orderinfo.UserID=Userinfos.UserID and Userinfos.CollegeID=CollegeID.CollegeID" ;
            res = con.GetDataSet(sql, ref reDs, "People");
            return res;
            
        }
        public string getOrderlistByShopID(ref DataSet reDs, string ShopID)
        {
            // zt turns Status into a text label, with 0, 1 and any other value each getting their
            // own label.
            sql = "SELECT Userinfos.Name, Orderinfo.*,  case when Orderinfo.Status=0 then '等待处理' when Status=1 then '已发货' else '买家已收货' end as zt FROM Orderinfo INNER JOIN Userinfos ON Orderinfo.UserID = Userinfos.UserID ";
            // The IN subquery keeps orders with at least one Orderrelate row for this shop, and
            // each order appears once even if it has several such rows; ordering by Status lists
            // status 0 first.
            sql = sql + "where Orderinfo.OrderID in (select OrderID from Orderrelate where ShopID='" + Esc(ShopID) + "') order by Orderinfo.Status";
            res = con.GetDataSet(sql, ref reDs, "Orderlist");
            return res;
            
        }
        /// <summary>
        /// Removes only the order header; its Orderrelate lines are removed by
        /// deleteOrderrelateByOrderID as a separate statement.
        /// </summary>
        public string deleteOrderinfoByOrderID(string OrderID)
        {
            int count = 0;
            sql = "delete from Orderinfo where OrderID= '" + Esc(OrderID) + "'";
            res=con.ExecuteNonQuery(sql, ref count);
            return res;
        }
        public string deleteOrderrelateByOrderID(string OrderID)
        {
            int count = 0;
            sql = "delete from Orderrelate where OrderID= '" + Esc(OrderID) + "'";
            res=con.ExecuteNonQuery(sql, ref count);
            return res;
        }
        public string updataDownList(string Status, string id)
        {
            int count = 0;
            sql = "update Orderinfo set Status= '" + Esc(Status) + "' WHERE  OrderID ='" + Esc(id) + "'";
            res = con.ExecuteNonQuery(sql, ref count);
            return res;
        }
        public string addbookinfo(Bookinfo newbook)
        {
            int count = 0;
            sql = "insert Bookinfo(TypeID, ShopID, Title, Price, Discount, ISBN, Author, Press, Presstime, Imagescr, Des) ";
            // Values follow the column list order above, and @photo is filled from newbook.photo
            // whatever that array holds.
            sql = sql + "values('" + Esc(newbook.type) + "', '" + Esc(newbook.ShopID) + "', '" + Esc(newbook.name) + "', '" + Esc(newbook.price) + "', '" + Esc(newbook.discount) + "', '" + Esc(newbook.isbn) + "', '" + Esc(newbook.author) + "', '" + Esc(newbook.press) + "', '" + Esc(newbook.presstime) + "', @photo, '" + Esc(newbook.des) + "' )";
            res = con.ExecuteNonQuery(sql, ref count, newbook.photo);
            return res;
        }
        public string updatebookinfo(Bookinfo newbook)
        {
            int count = 0; 
            // Same rule as the shop logo: an empty photo array keeps the current Imagescr, and a
            // non-empty one replaces it.
            if (newbook.photo.Length != 0)
            {
                sql = "update Bookinfo set TypeID='" + Esc(newbook.type) + "', Title='" + Esc(newbook.name) +
                    "', Price='" + Esc(newbook.price) + "', Discount='" + Esc(newbook.discount) + "', ISBN='" + Esc(newbook.isbn)
                    + "', Author='" + Esc(newbook.author) + "', Press='" + Esc(newbook.press) + "', Presstime='" + Esc(newbook.presstime)
                    + "', Des='" + Esc(newbook.des) + "', ";
                sql = sql + " Imagescr=@photo where BookID='" + Esc(newbook.BookID) + "'";
                res = con.ExecuteNonQuery(sql, ref count, newbook.photo);
            }
            else
            {
                sql = "update Bookinfo set TypeID='" + Esc(newbook.type) + "', Title='" + Esc(newbook.name) +
                "', Price='" + Esc(newbook.price) + "', Discount='" + Esc(newbook.discount) + "', ISBN='" + Esc(newbook.isbn)
                + "', Author='" + Esc(newbook.author) + "', Press='" + Esc(newbook.press) + "', Presstime='" + Esc(newbook.presstime)
                + "', Des='" + Esc(newbook.des) + "'";
                sql = sql + " where BookID='" + Esc(newbook.BookID) + "'";
                res = con.ExecuteNonQuery(sql, ref count);
            }
            return res;
        }
        public string deletebook( string id)
        {
            sql = "delete from bookinfo where BookID='" + Esc(id) + "'";
            res=con.ExecuteNonQuery(sql, ref count);
            return res;
        }
        public string updatestatus( string shopid)
        {
            // Flips Status between 0 and 1: 0 becomes 1 and 1 becomes 0.
            sql = "update Shopinfo set Status=1-Status where ShopID='" + Esc(shopid) + "'";
            res=con.ExecuteNonQuery(sql, ref count);
            return res;
        }




    }
}
