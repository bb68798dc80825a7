/*
 * Reads and deletes a user's favourites with inline SQL, using a new DbConnection for each call
 * and returning that connection's result string.
 */
using System;
using System.Linq;
using DataAccessLayer;
using System.Data;

namespace BussnessObject
{
    public class boFav
    {
        public boFav()
        { }
        /// <summary>
        /// 根据用户id查找收藏
        /// </summary>
        public string GetFavInfo(string UserID, ref DataSet ds, string name)
        {
            DbConnection sqldb = new DbConnection();
            // Joins favourites to books and books to shops; a null UserID becomes empty and each
            // single quote is doubled, so a'b becomes a''b.
            string sql = "select f.FavID as FavID,b.Title as title,b.Author as author,b.BookID as bookid,b.Price as price,s.Name as shopname from Userfav as f,Bookinfo as b,Shopinfo as s where b.ShopID=s.ShopID and b.BookID=f.BookID and f.UserID='" + (UserID ?? "").Replace("'", "''") + "'";
            string res = sqldb.GetDataSet(sql, ref ds, name);
            return res;
        }
        /// <summary>
        /// 根据收藏id删除
        /// </summary>
        public string DeleteFav(string FavID)
        {
            DbConnection sqldb = new DbConnection();
            int r = 0;
            // FavID gets the same null and quote handling; only the result string is returned, and
            // the count placed in r is dropped.
            string sql = "delete from userfav where FavID='" + (FavID ?? "").Replace("'", "''") + "'";
            string res = sqldb.ExecuteNonQuery(sql, ref r);
            return res;
        }
    }
}
