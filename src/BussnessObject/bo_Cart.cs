/*
 * Cart and checkout layer over one da_cart instance: it reads cart totals, discounts and contents,
 * writes order records, updates quantities and user details, manages favourites, and keeps a
 * separate guest cart keyed by IP. Most methods clear res and forward to da_cart. The two
 * add-to-cart methods screen all six arguments through md5.CheckParams, and a repeat add raises
 * the existing row's Num by one instead of inserting a new row.
 */
using DataAccessLayer;
using System.Data;
namespace BussnessObject
{
    public class bo_cart
    {
        da_cart da = new da_cart();
        /// <summary>
        /// Result of the latest call; bo_delete_cartinfo writes it only when its id is rejected.
        /// </summary>
        string res = "";
        public bo_cart()
        {
        }
        public string bo_get_all_discount(ref DataSet ds,string userid)
        {
            res = "";
            // res was just cleared, so da_cart is always called; the same holds for the other
            // unscreened forwards below.
            if (res == "")
            {
                res = da.get_all_discount(ref ds,userid);
            }
            return res;
        }
        public string bo_get_all_price(ref DataSet price,string userid)
        {
            res = "";
            if (res == "")
            {
                res = da.get_all_Price(ref price,userid);
            }
            return res;
        }
        public string delete_all_CartInfo(string userid)
        {
            res = "";
            if (res == "")
            {
                res = da.delete_all_CartInfo(userid);
            }
            return res;
        }
        /// <summary>
        /// Every value, price and book_num included, goes to da_cart as a string without screening.
        /// </summary>
        public string bo_insertOrderrelate(string orderid, string bookid, string price, string shopid, string book_num)
        {
            res = "";
            if (res == "")
            {
                res = da.insert_orderrelate(orderid, bookid, price, shopid, book_num);
            }
            return res;
        
        }
        /// <summary>
        /// Takes only orderid and userid; per-book details go through bo_insertOrderrelate, which
        /// takes orderid as its first argument.
        /// </summary>
        public string bo_insertOrderinfo(string orderid,string userid)
        {
            res = "";
            if (res == "")
            {
                res = da.insert_orderinfo(orderid,userid);
            }
            return res;
        }
        public string bo_get_userinfo(ref DataSet ds, string id)
        {
            res = "";
            if (res =="")
            {
                res = da.get_userinfo(ref ds, id);
            }
            return res;
        }
        public string bo_update_Num(string num, string id)
        {
            res = "";
            if (res == "")
            {
                res = da.updateNum(num, id);
            }
            return res;
        }
        public string GetCartInfo(ref DataSet ds,string userid)
        {
            res = "";
            if (res == "")
            {
                res = da.GetCartInfo(ref ds,userid);
            }
            return res;
        }
        public string bo_InsertCartInfo(string userid,string bookid,string shopid,string price,string discount,string bookname)
        {
            res = "";
            // All six checks run; any one reporting true leaves the rejection message, and no cart
            // call is made.
            if (md5.CheckParams(userid))
            {
                res = "传入危险参数！";
            }
            if (md5.CheckParams(bookid))
            {
                res = "传入危险参数！";
            }
            if (md5.CheckParams(shopid))
            {
                res = "传入危险参数！";
            }
            if (md5.CheckParams(price))
            {
                res = "传入危险参数！";
            }
            if (md5.CheckParams(discount))
            {
                res = "传入危险参数！";
            }
            if (md5.CheckParams(bookname))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                DataSet ds = new DataSet();
                // This result string is replaced by whatever the update or insert returns; the
                // loop needs ds to hold at least one table, or Tables[0] throws.
                res = da.GetCartInfo(ref ds, userid);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // A row matches when both its Book and Shop columns equal the passed IDs as
                    // strings; price, discount and bookname are not compared.
                    if (ds.Tables[0].Rows[i]["Book"].ToString()==bookid&&ds.Tables[0].Rows[i]["Shop"].ToString()==shopid)
                    {
                        // Raises that row's count by one: Num "2" is sent as "3" with the row's
                        // ID. The method then returns at once, so no new row is inserted; a
                        // non-integer Num makes int.Parse throw.
                        res = da.updateNum((int.Parse(ds.Tables[0].Rows[i]["Num"].ToString()) + 1).ToString(), ds.Tables[0].Rows[i]["ID"].ToString());
                        return res;
                    }
                }
                // No row matched, so a new cart row is inserted with all six values.
                res=da.InsertCartInfo(userid, bookid, shopid, price,discount,bookname);
            }
            return res;
        }
        public string bo_delete_cartinfo(string id)
        {
            // On rejection the message is stored in res and returned; otherwise da_cart's result
            // is returned directly without touching res.
            if (md5.CheckParams(id))
            {
                res = "传入危险参数！";
                return res;
            }
            return da.deleteCartInfo(id); 
        }
        public string bo_update_userinfo(string name, string address, string phone, string id)
        {
            res = "";
            if (res == "")
            {
                res = da.update_userinfo(name, address, phone, id);
            }
            return res;
        }
        //未登录cart
        public string bo_InsertCartInfo_guest(string userip, string bookid, string shopid, string price, string discount, string bookname)
        {
            // Mirrors bo_InsertCartInfo with the IP in place of a user ID: the same six checks,
            // the same Book and Shop match and the same Num increment, otherwise
            // InsertCartInfo_guest.
            res = "";
            if (md5.CheckParams(userip))
            {
                res = "传入危险参数！";
            }
            if (md5.CheckParams(bookid))
            {
                res = "传入危险参数！";
            }
            if (md5.CheckParams(shopid))
            {
                res = "传入危险参数！";
            }
            if (md5.CheckParams(price))
            {
                res = "传入危险参数！";
            }
            if (md5.CheckParams(discount))
            {
                res = "传入危险参数！";
            }
            if (md5.CheckParams(bookname))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                DataSet ds = new DataSet();
                res = da.GetCartInfo_guest(ref ds, userip);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (ds.Tables[0].Rows[i]["Book"].ToString() == bookid && ds.Tables[0].Rows[i]["Shop"].ToString() == shopid)
                    {
                        res = da.updateNum((int.Parse(ds.Tables[0].Rows[i]["Num"].ToString()) + 1).ToString(), ds.Tables[0].Rows[i]["ID"].ToString());
                        return res;
                    }
                }
                res = da.InsertCartInfo_guest(userip, bookid, shopid, price, discount, bookname);
            }
            return res;

        }
        public string GetCartInfo_guest(ref DataSet ds, string userip)
        {
            res = "";
            if (res == "")
            {
                res = da.GetCartInfo_guest(ref ds, userip);
            }
            return res;
        }

        /// <summary>
        /// Differs from GetCartInfo_guest only in the da_cart method it calls.
        /// </summary>
        public string GetCartInfoByIP(ref DataSet ds, string localip)
        {
            res = "";
            if (res == "")
            {
                res = da.GetCartInfoByIP(ref ds, localip);
            }
            return res;
        }

        /// <summary>
        /// id is an int here, unlike the string IDs elsewhere in this class; both arguments reach
        /// da_cart unscreened.
        /// </summary>
        public string bo_update_Userid_byIP(int id, string userid)
        {
            res = "";
            if (res == "")
            {
                res = da.updateUserid_byIP(id, userid);
            }
            return res;
        }

        public string GetUserFavinfo(ref DataSet ds, string userid)
        {
            res = "";
            if(res=="")
            {
                res=da.GetUserFavinfo(ref ds,userid);
            }
            return res;
        }

        public string bo_insert_UserFav(string bookid, string userid)
        {
            res = "";
            if (res == "")
            {
                res = da.insert_UserFav(bookid, userid);
            }
            return res;
        }

        /// <summary>
        /// Removes by the bookid and userid pair, not by a favourite ID.
        /// </summary>
        public string bo_delete_UserFav(string bookid, string userid)
        {
            res = "";
            if (res == "")
            {
                res = da.delete_UserFav(bookid, userid);
            }
            return res;
        }


        /// <summary>
        /// ds is passed by value, not by ref, so da_cart can fill the caller's existing DataSet but
        /// cannot replace it.
        /// </summary>
        public string getbookinfo(DataSet ds, string bookid)
        {
            res = "";
            if (res == "")
            {
                res = da.getbookinfo(ds,bookid);
            }
            return res;
        }
    }
}
