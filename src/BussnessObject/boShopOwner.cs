/*
 * Shop-owner layer over one daShopOwner instance: it looks up a user's shop, reads and updates
 * shop details, reads and deletes orders, and adds, updates or deletes books and changes status.
 * The shop-info and order methods screen their ID through md5.CheckParams and return the rejection
 * message without touching daShopOwner when it reports true. The book, status and user lookup
 * methods forward their arguments unchanged. Each call's result string is kept in the shared res
 * field and returned.
 */
using BusinessEntity;
using DataAccessLayer;
using System.Data;
namespace BussnessObject
{
    public class boShopOwner
    {
        daShopOwner datashopOwner = new daShopOwner();

        /// <summary>
        /// Result of the most recent call; screening methods clear it first, while pass-through
        /// ones just overwrite it.
        /// </summary>
        string res = "";

        public boShopOwner()
        { }
        public string getShopIDByUserID(ref DataSet reDs, string uid)
        {
            // No reset or check: uid goes straight to daShopOwner and its result replaces res.
            res = datashopOwner.getShopIDByUserID(ref reDs,uid);
            return res;
        }
        public string getShopinfoByShopID(ref DataSet reDs, string ShopID)
        {
            res = "";
            if (md5.CheckParams(ShopID))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashopOwner.getShopinfoByShopID(ref reDs, ShopID);
            }
            return res;
        }
        public string updateShopinfoByShopID(string ShopID, string Name, byte[] logosrc, string key, string Des)
        {
            res = "";
            // Only ShopID is screened; Name, key, Des and the logo bytes go to daShopOwner as
            // given.
            if (md5.CheckParams(ShopID))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashopOwner.updateShopinfoByShopID(ShopID, Name, logosrc, key, Des);
            }
            return res;
        }
        /// <summary>
        /// Order books and order people are separate queries on the same OrderID, each filling the
        /// caller's DataSet.
        /// </summary>
        public string getOrderBookByOrderID(ref DataSet reDs, string OrderID)
        {
            res = "";
            if (md5.CheckParams(OrderID))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashopOwner.getOrderBookByOrderID(ref reDs, OrderID);
            }
            return res;
        }
        public string getOrderPeopleByOrderID(ref DataSet reDs, string OrderID)
        {
            res = "";
            if (md5.CheckParams(OrderID))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashopOwner.getOrderPeopleByOrderID(ref reDs, OrderID);
            }
            return res;
        }
        public string getOrderlistByShopID(ref DataSet reDs, string ShopID)
        {
            res = "";
            if (md5.CheckParams(ShopID))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashopOwner.getOrderlistByShopID(ref reDs, ShopID);
            }
            return res;
        }
        public string deleteOrderinfoByOrderID(string OrderID)
        {
            res = "";
            if (md5.CheckParams(OrderID))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashopOwner.deleteOrderinfoByOrderID(OrderID);
            }
            return res;
        }
        public string deleteOrderrelateByOrderID(string OrderID)
        {
            res = "";
            if (md5.CheckParams(OrderID))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashopOwner.deleteOrderrelateByOrderID(OrderID);
            }
            return res;
        }
        /// <summary>
        /// Status and id reach daShopOwner unscreened, and its result string comes straight back.
        /// </summary>
        public string updataDownList(string Status, string id)
        {
            res = datashopOwner.updataDownList(Status, id);
            return res;
        }
        /// <summary>
        /// newbook is handed to daShopOwner as is; none of its fields is screened here.
        /// </summary>
        public string addbookinfo(Bookinfo newbook)
        {
            res = datashopOwner.addbookinfo(newbook);
            return res;
        }
        
        public string updatebookinfo(Bookinfo newbook)
        {
            res = datashopOwner.updatebookinfo(newbook);
            return res;
        }
        /// <summary>
        /// id goes to deletebook without screening, and so does shopid in updatestatus.
        /// </summary>
        public string deletebook(string id)
        {
            res = datashopOwner.deletebook(id);
            return res;
        }
        public string updatestatus(string shopid)
        {
            res = datashopOwner.updatestatus(shopid);
            return res;
        }
    }
}
