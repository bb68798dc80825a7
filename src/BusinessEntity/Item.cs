/*
 * Plain data carriers for users, notices, logged-in users and books, exposing public fields with
 * no behavior, so callers fill and read them directly.
 */
using System;
namespace BusinessEntity
{
    public class Userinfo
    {
        public string UserID;
        public string Address = "";
        public string CollegeID = "";
        public string Dormitory = "";
        public string Dorphone = "";
        public string Number = "";
        public string Phone = "";
        public string realname = "";
        public string Sex = "";
        public string uClass = "";
        /// <summary>
        /// UserID can be given only here, while the other strings start empty rather than null.
        /// </summary>
        public Userinfo(string UserID)
        {
            this.UserID = UserID;
        }
    }

    /// <summary>
    /// Unset fields stay null, and dt stays DateTime.MinValue.
    /// </summary>
    public class Notice_info
    {
        public string content;
        public DateTime dt;
        public string user_id;
    }

    public class login_user
    {
        public string ip;
        public string user_name;
    }
    public class Bookinfo
    {
        public string BookID = "";
        public string author = "";

        public string name = "";
        public string price = "";
        public string type = "";

        public string press = "";
        public string presstime = "";
        public string isbn = "";
        public string discount = "";
        public string des = "";
        /// <summary>
        /// Unlike the string fields, photo stays null until assigned.
        /// </summary>
        public byte[] photo;
        public string ShopID = "";

        /// <summary>
        /// Leaves BookID empty, while the other constructor sets it.
        /// </summary>
        public Bookinfo() { }
        public Bookinfo(string id)
        {
            this.BookID = id;
        }
    }
}
