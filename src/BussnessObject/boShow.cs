/*
 * Storefront layer over one daShow instance: it lists book types, new and hot books and shops,
 * searches, shows single books and shops with their comments, adds comments, registers users and
 * shops, reads notices, logs logins, and bumps hits and scores. Most paired overloads differ only
 * by an int n forwarded to the matching daShow call. Type IDs, search keys, the IDs for book and
 * shop detail lookups, and comment text are screened through md5.CheckParams. On a hit the
 * rejection message is returned and daShow is not called; other arguments pass through unchanged.
 */
using System.Data;
using BusinessEntity;
using DataAccessLayer;
namespace BussnessObject
{
    public class boShow
    {
        daShow datashow = new daShow();
        /// <summary>
        /// Result of the latest call, shared by all methods on this instance; recordloginlog
        /// returns daShow's result without storing it here.
        /// </summary>
        private string res = "";
        public boShow()
        {

        }

        public string getbooktype(ref DataSet reDs)
        {
            res = "";
            // res was just cleared, so daShow is always called.
            if (res == "")
            {
                res = datashow.getbooktype(ref reDs);
            }
            return res;
        }
        /// <summary>
        /// This overload also passes tid, which is screened first.
        /// </summary>
        public string getbooktype(ref DataSet reDs,string tid)
        {
            res = "";
            if (md5.CheckParams(tid))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashow.getbooktype(ref reDs,tid);
            }
            return res;
        }
        public string getnewbook(ref DataSet reDs)
        {
            res = datashow.getnewbook(ref reDs);
            return res;
        }
        public string getnewbook(ref DataSet reDs, int n)
        {
            // n is forwarded to daShow without any range check.
            res = datashow.getnewbook(ref reDs, n);
            return res;
        }
        public string gethotbook(ref DataSet reDs)
        {
            res = datashow.gethotbook(ref reDs);
            return res;
        }
        public string gethotbook(ref DataSet reDs, int n)
        {
            res = datashow.gethotbook(ref reDs, n);
            return res;
        }
        public string getnewbookbytype(ref DataSet reDs, string tid)
        {
            res = "";
            if (md5.CheckParams(tid))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashow.getnewbookbytype(ref reDs, tid);
            }
            return res;
        }
        public string getnewbookbytype(ref DataSet reDs, string tid ,int n)
        {
            res = "";
            if (md5.CheckParams(tid))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashow.getnewbookbytype(ref reDs, tid,n);
            }
            return res;
        }
        /// <summary>
        /// sid is forwarded unscreened in both overloads.
        /// </summary>
        public string getbookbyshop(ref DataSet reDs, string sid)
        {
            res = datashow.getbookbyshop(ref reDs, sid);
            return res;
        }
        public string getbookbyshop(ref DataSet reDs, string sid, int n)
        {
            res = datashow.getbookbyshop(ref reDs, sid, n);
            return res;
        }
        public string gethotshop(ref DataSet reDs,int n)
        {
            res = datashow.gethotshop(ref reDs,n);
            return res;
        }
        public string gethotshop(ref DataSet reDs)
        {
            res = datashow.gethotshop(ref reDs);
            return res;
        }
        public string getnewshop(ref DataSet reDs, int n)
        {
            res = datashow.getnewshop(ref reDs, n);
            return res;
        }
        public string getnewshop(ref DataSet reDs)
        {
            res = datashow.getnewshop(ref reDs);
            return res;
        }
        public string getsearchbook(ref DataSet reDs, string key, string type)
        {
            res = "";
            if (md5.CheckParams(key))
            {
                res = "传入危险参数！";
            }
            // type is normalised even when key was rejected: anything other than "0", "1" or "2",
            // such as null or "3", becomes "0" before the search.
            if (!(type == "0" || type == "1" || type == "2"))
            {
                type = "0";
            }
            if (res == "")
            {
                res = datashow.getsearchbook(ref reDs, key, type);
            }
            return res;
        }
        public string getbookbyid(ref DataSet reDs, string id)
        {
            res = "";
            if (md5.CheckParams(id))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashow.getbookbyid(ref reDs, id);
            }
            return res;
        }
        /// <summary>
        /// bookid goes to the comment query unscreened, unlike the ID in getbookbyid.
        /// </summary>
        public string getcommentbybookid(ref DataSet reDs, string bookid)
        {
            res = datashow.getcommentbybookid(ref reDs, bookid);
            return res;
        }

        public string addbookcomment(string uid, string bookid, int score, string cmt)
        {
            res = "";
            if (md5.CheckParams(cmt))
            {
                res = "传入危险参数！";
            }
            // The empty check runs after screening, so an empty comment returns the empty-comment
            // message even if CheckParams also reported true; uid, bookid and score are not
            // screened.
            if(cmt=="")
            {
                res = "评论不能为空！";
            }
            if (res == "")
            {
                res = datashow.addbookcomment(uid,bookid,score,cmt);
            }
            return res;
        }

        public string getshopbyid(ref DataSet reDs, string id)
        {
            res = "";
            if (md5.CheckParams(id))
            {
                res = "传入危险参数！";
            }
            if (res == "")
            {
                res = datashow.getshopbyid(ref reDs, id);
            }
            return res;
        }

        public string getcommentbyshopid(ref DataSet reDs, string shopid)
        {
            res = datashow.getcommentbyshopid(ref reDs,shopid);
            return res;
        }

        public string addshopcomment(string uid, string shopid, int score, string cmt)
        {
            res = "";
            if (md5.CheckParams(cmt))
            {
                res = "传入危险参数！";
            }
            // Same order as addbookcomment: the empty-text message overrides the rejection
            // message, and only cmt is screened.
            if (cmt == "")
            {
                res = "评论不能为空！";
            }
            if (res == "")
            {
                res = datashow.addshopcomment(uid, shopid, score, cmt);
            }
            return res;
        }

        public string registeruser(string userid, string name, string realname, string sex, string type, string phone, string address, string dormitory, string dorphone, string userclass, string number, string college)
        {
            // All twelve fields go to daShow unscreened, in the same order as the parameters.
            res = datashow.registeruser( userid, name,  realname,  sex,  type,  phone,  address,  dormitory,  dorphone,  userclass,  number,  college);
            return res;
        }



        public string registershop(string name, string uid, string owner, byte[] logo, string des, string key)
        {
            // The logo bytes and the text fields go to daShow unscreened.
            res = datashow.registershop(name, uid, owner, logo, des, key);
            return res;
        }

        public string getnotice(ref DataSet reDs)
        {
            res = datashow.getnotice(ref reDs);
            return res;
        }

        public string recordloginlog(login_user newlogin)
        {
            // Returns daShow's result directly and leaves res unchanged.
            return datashow.recordloginlog(newlogin);
        }

        public string addbookhit(string bookid)
        {
            res = datashow.addbookhit(bookid);
            return res;
        }

        public string updatebookscore(string bookid)
        {
            // Only the ID is passed; how the score is derived is left to daShow, and the same
            // holds for updateshopscore.
            res=datashow.updatebookscore(bookid);
            return res;
        }

        public string updateshopscore(string shopid)
        {
            res = datashow.updateshopscore(shopid);
            return res;
        }
    }
}
