// One test a job of shared/jobs.md, through the BussnessObject classes as a page calls them.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.Security;
using BusinessEntity;
using BussnessObject;
using DataAccessLayer;
using Xunit;

/// <summary>
/// Each test passes a lambda to Site.Run and compares the returned string array in one
/// Assert.Equal. The first element joins the return values of every business call, so it is "" only
/// when each call returned an empty string or null. Later elements are columns read back with
/// Site.Col. One database serves the whole run, so each test registers its own user and shop, and
/// lists that can hold other tests' rows are checked with Contains, StartsWith or their first
/// element only.
/// </summary>
public class JobTests
{
    [Fact]
    public void BrowseTheCatalogue()
    {
        string[] r = Site.Run(() =>
        {
            // Both books go into type "3", and no other test adds books of that type, so the
            // by-type lists below hold just these two.
            string shop = Site.OpenShop("u-browse", "浏览书店");
            Site.AddBook(shop, "3", "英语词汇", "甲", "外研社");
            Site.AddBook(shop, "3", "英语语法", "乙", "外研社");
            var show = new boShow();
            DataSet types = new DataSet(), one = new DataSet(), all = new DataSet(), top = new DataSet(),
                byType = new DataSet(), byTypeTop = new DataSet(), byShop = new DataSet(), byShopTop = new DataSet();
            // getbooktype lists every type when given no ID and only type "2" when given one. The
            // overloads that take 1 return a single row, which the assertion expects to be the
            // book added last.
            return new[]
            {
                show.getbooktype(ref types) + show.getbooktype(ref one, "2") + show.getnewbook(ref all) + show.getnewbook(ref top, 1)
                    + show.getnewbookbytype(ref byType, "3") + show.getnewbookbytype(ref byTypeTop, "3", 1)
                    + show.getbookbyshop(ref byShop, shop) + show.getbookbyshop(ref byShopTop, shop, 1),
                Site.Col(types, "TypeName"), Site.Col(one, "TypeName"), Site.Col(all, "Title").Contains("英语词汇,英语语法").ToString(),
                Site.Col(top, "Title"), Site.Col(byType, "Title").StartsWith("英语语法,英语词汇").ToString(), Site.Col(byTypeTop, "Title"),
                Site.Col(byShop, "Title"), Site.Col(byShopTop, "Title")
            };
        });
        // The by-type and by-shop lists are expected newest first, so byShop reads 英语语法,英语词汇 even
        // though 英语词汇 was added first. The full new-book list is only checked to contain the pair,
        // because books from other tests sit in it too.
        Assert.Equal(new[] { "", "计算机,文学,外语", "文学", "True", "英语语法", "True", "英语语法", "英语语法,英语词汇", "英语语法" }, r);
    }

    [Fact]
    public void HotLists()
    {
        string[] r = Site.Run(() =>
        {
            string shop = Site.OpenShop("u-hot", "热门书店");
            string book = Site.AddBook(shop, "1", "热门小说", "丙", "作家出版社");
            var show = new boShow();
            // Three hits land on one book, then the shop gets one 5-point comment and a score
            // update, so the shop's score has risen before the hot-shop lists are read.
            string res = show.addbookhit(book) + show.addbookhit(book) + show.addbookhit(book)
                + show.addshopcomment("u-hot", shop, 5, "很好") + show.updateshopscore(shop);
            DataSet hot = new DataSet(), hotTop = new DataSet(), shops = new DataSet(), shopsTop = new DataSet(),
                fresh = new DataSet(), freshTop = new DataSet();
            // Each list is read twice: once without a limit and once limited to one row.
            res += show.gethotbook(ref hot) + show.gethotbook(ref hotTop, 1) + show.gethotshop(ref shops) + show.gethotshop(ref shopsTop, 1)
                + show.getnewshop(ref fresh) + show.getnewshop(ref freshTop, 1);
            return new[]
            {
                res, Site.Col(hot, "Title").Split(',')[0], Site.Col(hotTop, "Title") + "/" + Site.Col(hotTop, "Hit"),
                Site.Col(shops, "Name").Split(',')[0], Site.Col(shopsTop, "Name"), Site.Col(fresh, "Name").Split(',')[0], Site.Col(freshTop, "Name")
            };
        });
        // Three addbookhit calls give the limited hot-book row Hit 3. The full lists are checked
        // only at their first element, which must be this test's book and shop, since other tests'
        // rows share them.
        Assert.Equal(new[] { "", "热门小说", "热门小说/3", "热门书店", "热门书店", "热门书店", "热门书店" }, r);
    }

    [Fact]
    public void SearchBooks()
    {
        string[] r = Site.Run(() =>
        {
            // The title, author and press each contain a substring that is used as a search
            // keyword below.
            Site.AddBook(Site.OpenShop("u-search", "搜索书店"), "1", "算法导论", "科尔曼", "机械工业出版社");
            var show = new boShow();
            DataSet title = new DataSet(), author = new DataSet(), press = new DataSet();
            // The third argument chooses the field: "0" title, "1" author, "2" press. Each keyword
            // is only part of the stored value, so the search matches partial text.
            return new[]
            {
                show.getsearchbook(ref title, "算法", "0") + show.getsearchbook(ref author, "科尔曼", "1") + show.getsearchbook(ref press, "机械工业", "2"),
                Site.Col(title, "Title"), Site.Col(author, "Title"), Site.Col(press, "Title")
            };
        });
        Assert.Equal(new[] { "", "算法导论", "算法导论", "算法导论" }, r);
    }

    [Fact]
    public void BookPageAndItsComments()
    {
        string[] r = Site.Run(() =>
        {
            // AddBook stores the photo bytes 07-00-FF, and the page row returns them unchanged in
            // Imagescr.
            string book = Site.AddBook(Site.OpenShop("u-book", "图书页书店"), "1", "数据库系统", "丁", "高教社");
            var show = new boShow();
            DataSet page = new DataSet(), comments = new DataSet(), after = new DataSet();
            // The page is read before and after two comments scored 4 and 2. updatebookscore then
            // sets Score to 3, which is (4 + 2) / 2.
            string res = show.getbookbyid(ref page, book) + show.addbookcomment("u-book", book, 4, "不错")
                + show.addbookcomment("u-book", book, 2, "一般") + show.getcommentbybookid(ref comments, book)
                + show.updatebookscore(book) + show.getbookbyid(ref after, book);
            return new[]
            {
                res, Site.Col(page, "Title"), BitConverter.ToString((byte[])page.Tables[0].Rows[0]["Imagescr"]),
                Site.Col(comments, "Detail"), Site.Col(comments, "Name"), Site.Col(after, "Score")
            };
        });
        // Comments are listed newest first. Each comment's Name is the commenter's registered
        // name, which OpenShop builds as the user ID followed by 名.
        Assert.Equal(new[] { "", "数据库系统", "07-00-FF", "一般,不错", "u-book名,u-book名", "3" }, r);
    }

    [Fact]
    public void ShopPageAndItsComments()
    {
        string[] r = Site.Run(() =>
        {
            string shop = Site.OpenShop("u-shoppage", "店铺页书店");
            var show = new boShow();
            DataSet page = new DataSet(), comments = new DataSet(), after = new DataSet();
            // The shop follows the same pattern as books: two comments scored 4 and 2, a score
            // update, and a second read.
            string res = show.getshopbyid(ref page, shop) + show.addshopcomment("u-shoppage", shop, 4, "服务好")
                + show.addshopcomment("u-shoppage", shop, 2, "发货慢") + show.getcommentbyshopid(ref comments, shop)
                + show.updateshopscore(shop) + show.getshopbyid(ref after, shop);
            return new[]
            {
                res, Site.Col(page, "Name"), BitConverter.ToString((byte[])page.Tables[0].Rows[0]["Logosrc"]),
                Site.Col(comments, "Detail"), Site.Col(after, "Score")
            };
        });
        // Logosrc 01-02-03 is the logo that OpenShop registers. The shop comments come newest
        // first, and the score settles at 3, the mean of 4 and 2.
        Assert.Equal(new[] { "", "店铺页书店", "01-02-03", "发货慢,服务好", "3" }, r);
    }

    [Fact]
    public void SignUpAndOpenAShop()
    {
        string[] r = Site.Run(() =>
        {
            var show = new boShow();
            // The shop is registered under the user ID created just before it, so the owner lookup
            // below finds it.
            string res = show.registeruser("u-signup", "新人", "王五", "男", "student", "13600000000", "北区", "2栋", "6002", "2班", "2026002", "2")
                + show.registershop("新开书店", "u-signup", "王五", new byte[] { 1 }, "简介", "小说");
            DataSet mine = new DataSet(), none = new DataSet(), shop = new DataSet();
            var user = new boUser();
            // checkusershop returns the owner's ShopID row for a user who has a shop, and an empty
            // table for u-noshop, which is never registered.
            res += user.checkusershop(ref mine, "u-signup") + user.checkusershop(ref none, "u-noshop");
            // Col joins the single row's ShopID, so getshopbyid receives exactly one ID.
            res += show.getshopbyid(ref shop, Site.Col(mine, "ShopID"));
            return new[] { res, Site.Col(shop, "Name") + "/" + Site.Col(shop, "Owner"), none.Tables[0].Rows.Count.ToString() };
        });
        // Owner holds the third argument given to registershop, 王五.
        Assert.Equal(new[] { "", "新开书店/王五", "0" }, r);
    }

    [Fact]
    public void Notices()
    {
        string[] r = Site.Run(() =>
        {
            var admin = new admin_oprate();
            var older = new Notice_info { user_id = "admin", content = "旧通知", dt = new DateTime(2026, 1, 1, 8, 0, 0) };
            var newer = new Notice_info { user_id = "admin", content = "新通知", dt = new DateTime(2026, 6, 1, 8, 30, 0) };
            // The two notices carry different times, so the newest-first order in getnotice can be
            // checked.
            string res = admin.bo_insert_tongzhi(ref older) + admin.bo_insert_tongzhi(ref newer);
            var ds = new DataSet();
            res += new boShow().getnotice(ref ds);
            return new[] { res, Site.Col(ds, "Content"), ((DateTime)ds.Tables[0].Rows[0]["Addtime"]).ToString("yyyy-MM-dd HH:mm:ss") };
        });
        // Addtime holds the dt of the newer notice. The notice in RuleTests is refused and adds no
        // row, so exactly these two rows are expected.
        Assert.Equal(new[] { "", "新通知,旧通知", "2026-06-01 08:30:00" }, r);
    }

    [Fact]
    public void LoginLog()
    {
        string[] r = Site.Run(() =>
        {
            // recordloginlog writes a Loginfo row holding the user name and IP it is given.
            string res = new boShow().recordloginlog(new login_user { user_name = "u-login", ip = "127.0.0.8" });
            var ds = new DataSet();
            // The row is read back with a raw query through DbConnection.GetDataSet, which also
            // returns "" on success.
            res += new DbConnection().GetDataSet("select * from Loginfo where Username='u-login'", ref ds, "log");
            return new[] { res, Site.Col(ds, "LogIP") };
        });
        Assert.Equal(new[] { "", "127.0.0.8" }, r);
    }

    [Fact]
    public void MyProfile()
    {
        string[] r = Site.Run(() =>
        {
            // OpenShop registers the user with real name 张三, address 东区, class 1班 and college "1",
            // and getuserinfo reads these back.
            Site.OpenShop("u-profile", "资料书店");
            var bo = new boUser();
            var user = new Userinfo("u-profile");
            // getuserinfo fills the Userinfo passed to it instead of returning a new object.
            string res = bo.getuserinfo(user);
            string before = user.realname + "/" + user.Address + "/" + user.uClass + "/" + user.CollegeID;
            user.Phone = "13900000000";
            user.Address = "西区3栋";
            // Only Phone and Address change before changeuserinfo writes the object back.
            res += bo.changeuserinfo(user);
            // A fresh Userinfo is loaded so the check reads the database, not the edited object.
            // Sex still reading 男 shows that fields left untouched survive the update.
            var again = new Userinfo("u-profile");
            res += bo.getuserinfo(again);
            return new[] { res, before, again.Phone + "/" + again.Address + "/" + again.Sex };
        });
        Assert.Equal(new[] { "", "张三/东区/1班/1", "13900000000/西区3栋/男" }, r);
    }

    [Fact]
    public void MyOrders()
    {
        string[] r = Site.Run(() =>
        {
            string shop = Site.OpenShop("u-order", "订单书店");
            string book = Site.AddBook(shop, "1", "操作系统", "戊", "高教社");
            var cart = new bo_cart();
            // The order line records price "30" and quantity "2" for a book from the user's own
            // shop.
            string res = cart.bo_insertOrderinfo("o-10", "u-order") + cart.bo_insertOrderrelate("o-10", book, "30", shop, "2");
            var user = new boUser();
            DataSet mine = new DataSet(), info = new DataSet(), list = new DataSet(), after = new DataSet();
            res += user.getorderbyuserid(ref mine, "u-order") + user.getorderinfo(ref info, "o-10") + user.getorderlistbyid(ref list, "o-10")
                + user.updateorderstatus("1", "o-10") + user.getorderbyuserid(ref after, "u-order");
            return new[]
            {
                res, Site.Col(mine, "OrderID") + "/" + Site.Col(mine, "zt"), Site.Col(info, "Title") + "/" + Site.Col(info, "sum") + "/" + Site.Col(info, "Name"),
                Site.Col(list, "UserID"), Site.Col(after, "zt")
            };
        });
        // sum is 60 = 30 × 2. The status zt reads 等待处理 before the update and 已发货 after
        // updateorderstatus("1").
        Assert.Equal(new[] { "", "o-10/等待处理", "操作系统/60/订单书店", "u-order", "已发货" }, r);
    }

    [Fact]
    public void MembersCart()
    {
        string[] r = Site.Run(() =>
        {
            string shop = Site.OpenShop("u-cart", "购物车书店");
            string first = Site.AddBook(shop, "1", "离散数学", "己", "高教社");
            string second = Site.AddBook(shop, "1", "线性代数", "庚", "高教社");
            var cart = new bo_cart();
            DataSet rows = new DataSet(), price = new DataSet(), discount = new DataSet(), after = new DataSet();
            // The two cart rows carry the amounts 40/30 and 50/20. bo_get_all_price and
            // bo_get_all_discount put their sums, 90 = 40 + 50 and 50 = 30 + 20, in the first
            // cell.
            string res = cart.bo_InsertCartInfo("u-cart", first, shop, "40", "30", "离散数学") + cart.bo_InsertCartInfo("u-cart", second, shop, "50", "20", "线性代数")
                + cart.GetCartInfo(ref rows, "u-cart") + cart.bo_get_all_price(ref price, "u-cart") + cart.bo_get_all_discount(ref discount, "u-cart");
            // The IDs follow GetCartInfo's row order, which the assertion expects to be insertion
            // order, so ids[0] is 离散数学 and ids[1] is 线性代数.
            string[] ids = Site.Col(rows, "ID").Split(',');
            // The first row's Num is set to 3 and the second row is deleted, leaving only 离散数学
            // with Num 3.
            res += cart.bo_update_Num("3", ids[0]) + cart.bo_delete_cartinfo(ids[1]) + cart.GetCartInfo(ref after, "u-cart");
            return new[]
            {
                res, Site.Col(rows, "Bookname"), price.Tables[0].Rows[0][0] + "/" + discount.Tables[0].Rows[0][0],
                Site.Col(after, "Bookname") + "/" + Site.Col(after, "Num")
            };
        });
        Assert.Equal(new[] { "", "离散数学,线性代数", "90/50", "离散数学/3" }, r);
    }

    [Fact]
    public void GuestsCartHandedOverAtLogin()
    {
        string[] r = Site.Run(() =>
        {
            string shop = Site.OpenShop("u-guest", "游客书店");
            string book = Site.AddBook(shop, "1", "概率论", "辛", "高教社");
            var cart = new bo_cart();
            DataSet guest = new DataSet(), byIP = new DataSet(), member = new DataSet(), left = new DataSet();
            // A guest cart row is keyed by the IP string instead of a user ID.
            string res = cart.bo_InsertCartInfo_guest("127.0.0.12", book, shop, "40", "30", "概率论")
                + cart.GetCartInfo_guest(ref guest, "127.0.0.12") + cart.GetCartInfoByIP(ref byIP, "127.0.0.12");
            // int.Parse on the joined ID column works only while this IP has exactly one cart row.
            // bo_update_Userid_byIP moves that row to the named user.
            res += cart.bo_update_Userid_byIP(int.Parse(Site.Col(byIP, "ID")), "u-guest")
                + cart.GetCartInfo(ref member, "u-guest") + cart.GetCartInfo_guest(ref left, "127.0.0.12");
            return new[] { res, Site.Col(guest, "Bookname"), Site.Col(byIP, "Bookname"), Site.Col(member, "Bookname"), left.Tables[0].Rows.Count.ToString() };
        });
        // After the move, the member cart holds the book and the IP's guest cart is empty.
        Assert.Equal(new[] { "", "概率论", "概率论", "概率论", "0" }, r);
    }

    [Fact]
    public void Checkout()
    {
        string[] r = Site.Run(() =>
        {
            string shop = Site.OpenShop("u-checkout", "结账书店");
            string book = Site.AddBook(shop, "1", "编译原理", "壬", "高教社");
            var cart = new bo_cart();
            DataSet before = new DataSet(), after = new DataSet(), left = new DataSet(), order = new DataSet();
            // The calls run in checkout order: read and update the delivery details, add the book
            // to the cart, write the order and its line, then empty the cart with
            // delete_all_CartInfo.
            string res = cart.bo_get_userinfo(ref before, "u-checkout") + cart.bo_update_userinfo("收件人", "南区9栋", "13700000000", "u-checkout")
                + cart.bo_get_userinfo(ref after, "u-checkout") + cart.bo_InsertCartInfo("u-checkout", book, shop, "40", "30", "编译原理")
                + cart.bo_insertOrderinfo("o-13", "u-checkout") + cart.bo_insertOrderrelate("o-13", book, "30", shop, "1")
                + cart.delete_all_CartInfo("u-checkout") + cart.GetCartInfo(ref left, "u-checkout");
            res += new boUser().getorderinfo(ref order, "o-13");
            return new[]
            {
                res, Site.Col(before, "Name"), Site.Col(after, "Name") + "/" + Site.Col(after, "Address") + "/" + Site.Col(after, "Phone"),
                left.Tables[0].Rows.Count.ToString(), Site.Col(order, "Title") + "/" + Site.Col(order, "Num")
            };
        });
        // Name starts as the registered name (user ID plus 名) and becomes 收件人. The cart ends with
        // zero rows, and the order line keeps Num 1.
        Assert.Equal(new[] { "", "u-checkout名", "收件人/南区9栋/13700000000", "0", "编译原理/1" }, r);
    }

    [Fact]
    public void Favourites()
    {
        string[] r = Site.Run(() =>
        {
            string book = Site.AddBook(Site.OpenShop("u-fav", "收藏书店"), "1", "计算机网络", "癸", "高教社");
            var cart = new bo_cart();
            var fav = new boFav();
            DataSet mine = new DataSet(), listed = new DataSet(), info = new DataSet(), removed = new DataSet(), again = new DataSet(), deleted = new DataSet();
            // getbookinfo takes its DataSet without ref and fills the object it is given. The
            // favourite is removed by book and user, then added again.
            string res = cart.bo_insert_UserFav(book, "u-fav") + cart.GetUserFavinfo(ref mine, "u-fav") + fav.GetFavInfo("u-fav", ref listed, "fav")
                + cart.getbookinfo(info, book) + cart.bo_delete_UserFav(book, "u-fav") + cart.GetUserFavinfo(ref removed, "u-fav")
                + cart.bo_insert_UserFav(book, "u-fav") + fav.GetFavInfo("u-fav", ref again, "fav");
            // The FavID comes from the listing taken after the re-add, so this call deletes that
            // favourite by its ID.
            res += fav.DeleteFav(Site.Col(again, "FavID")) + fav.GetFavInfo("u-fav", ref deleted, "fav");
            return new[]
            {
                res, Site.Col(mine, "Title"), Site.Col(listed, "title") + "/" + Site.Col(listed, "shopname"), Site.Col(info, "Title"),
                removed.Tables[0].Rows.Count + "/" + deleted.Tables[0].Rows.Count
            };
        });
        // Both removal paths, by book and user and by FavID, leave zero rows.
        Assert.Equal(new[] { "", "计算机网络", "计算机网络/收藏书店", "计算机网络", "0/0" }, r);
    }

    [Fact]
    public void ShopOwnerTheShop()
    {
        string[] r = Site.Run(() =>
        {
            Site.OpenShop("u-owner", "店主书店");
            var owner = new boShopOwner();
            DataSet id = new DataSet(), info = new DataSet(), logo = new DataSet(), kept = new DataSet(), closed = new DataSet(), open = new DataSet();
            // The owner's ShopID is looked up from the user ID, and every later call uses it.
            string res = owner.getShopIDByUserID(ref id, "u-owner");
            string shop = Site.Col(id, "ShopID");
            // The second update passes an empty logo array, and the assertion expects the stored
            // logo 04-05 to remain while name and description change. updatestatus is called
            // twice: it sets Status to 1 the first time and back to 0 the second.
            res += owner.getShopinfoByShopID(ref info, shop) + owner.updateShopinfoByShopID(shop, "店主书店二", new byte[] { 4, 5 }, "新关键词", "新简介")
                + owner.getShopinfoByShopID(ref logo, shop) + owner.updateShopinfoByShopID(shop, "店主书店三", new byte[0], "关键词三", "简介三")
                + owner.getShopinfoByShopID(ref kept, shop) + owner.updatestatus(shop) + owner.getShopinfoByShopID(ref closed, shop)
                + owner.updatestatus(shop) + owner.getShopinfoByShopID(ref open, shop);
            return new[]
            {
                res, Site.Col(info, "Name"),
                Site.Col(logo, "Name") + "/" + Site.Col(logo, "Keyword") + "/" + BitConverter.ToString((byte[])logo.Tables[0].Rows[0]["Logosrc"]),
                Site.Col(kept, "Name") + "/" + Site.Col(kept, "Des") + "/" + BitConverter.ToString((byte[])kept.Tables[0].Rows[0]["Logosrc"]),
                Site.Col(closed, "Status") + "/" + Site.Col(open, "Status")
            };
        });
        Assert.Equal(new[] { "", "店主书店", "店主书店二/新关键词/04-05", "店主书店三/简介三/04-05", "1/0" }, r);
    }

    [Fact]
    public void ShopOwnerTheBooks()
    {
        string[] r = Site.Run(() =>
        {
            string book = Site.AddBook(Site.OpenShop("u-books", "上架书店"), "1", "软件工程", "子", "高教社");
            var owner = new boShopOwner();
            var show = new boShow();
            DataSet photo = new DataSet(), kept = new DataSet(), gone = new DataSet();
            // Each Bookinfo is built with the existing BookID. The second update passes an empty
            // photo, which keeps 06-06 while the title and press date change.
            string res = owner.updatebookinfo(new Bookinfo(book) { type = "2", name = "软件工程（第二版）", price = "50", discount = "35", isbn = "9787000000001", author = "子", press = "高教社", presstime = "2021-01", des = "全新", photo = new byte[] { 6, 6 } })
                + show.getbookbyid(ref photo, book)
                + owner.updatebookinfo(new Bookinfo(book) { type = "2", name = "软件工程（第三版）", price = "50", discount = "35", isbn = "9787000000001", author = "子", press = "高教社", presstime = "2022-01", des = "全新", photo = new byte[0] })
                + show.getbookbyid(ref kept, book) + owner.deletebook(book) + show.getbookbyid(ref gone, book);
            return new[]
            {
                res, Site.Col(photo, "Title") + "/" + Site.Col(photo, "Discount") + "/" + BitConverter.ToString((byte[])photo.Tables[0].Rows[0]["Imagescr"]),
                Site.Col(kept, "Title") + "/" + Site.Col(kept, "Presstime") + "/" + BitConverter.ToString((byte[])kept.Tables[0].Rows[0]["Imagescr"]),
                gone.Tables[0].Rows.Count.ToString()
            };
        });
        // After deletebook, getbookbyid returns an empty table.
        Assert.Equal(new[] { "", "软件工程（第二版）/35/06-06", "软件工程（第三版）/2022-01/06-06", "0" }, r);
    }

    [Fact]
    public void ShopOwnerTheOrders()
    {
        string[] r = Site.Run(() =>
        {
            string shop = Site.OpenShop("u-seller", "卖家书店");
            string book = Site.AddBook(shop, "1", "人工智能", "丑", "高教社");
            // The buyer is registered through OpenShop, so its real name is 张三 and its college
            // "1". Its own shop is never used.
            Site.OpenShop("u-buyer", "买家书店");
            var cart = new bo_cart();
            var owner = new boShopOwner();
            DataSet list = new DataSet(), books = new DataSet(), people = new DataSet(), sent = new DataSet(), gone = new DataSet(), order = new DataSet();
            // The seller finds the order through its ShopID. updataDownList marks it sent. The
            // order lines are deleted before the order itself, and both lookups then come back
            // empty.
            string res = cart.bo_insertOrderinfo("o-17", "u-buyer") + cart.bo_insertOrderrelate("o-17", book, "30", shop, "2")
                + owner.getOrderlistByShopID(ref list, shop) + owner.getOrderBookByOrderID(ref books, "o-17") + owner.getOrderPeopleByOrderID(ref people, "o-17")
                + owner.updataDownList("1", "o-17") + owner.getOrderlistByShopID(ref sent, shop)
                + owner.deleteOrderrelateByOrderID("o-17") + owner.deleteOrderinfoByOrderID("o-17")
                + owner.getOrderlistByShopID(ref gone, shop) + new boUser().getorderlistbyid(ref order, "o-17");
            return new[]
            {
                res, Site.Col(list, "OrderID") + "/" + Site.Col(list, "Name") + "/" + Site.Col(list, "zt"),
                Site.Col(books, "Title") + "/" + Site.Col(books, "sum"), Site.Col(people, "Realname") + "/" + Site.Col(people, "College"),
                Site.Col(sent, "zt"), gone.Tables[0].Rows.Count + "/" + order.Tables[0].Rows.Count
            };
        });
        // sum is 60 = 30 × 2. College shows 计算机学院 for the college ID "1" given at registration.
        Assert.Equal(new[] { "", "o-17/u-buyer名/等待处理", "人工智能/60", "张三/计算机学院", "已发货", "0/0" }, r);
    }

    // delete_user removes both the Userinfos row and the membership account.
    [Fact]
    public void Administration()
    {
        string[] r = Site.Run(() =>
        {
            var show = new boShow();
            // The user's display name, admin18, is also the membership account name. delete_user
            // below is called with that name, not with u-admin.
            show.registeruser("u-admin", "admin18", "赵六", "男", "student", "13500000000", "东区", "3栋", "6003", "3班", "2026003", "1");
            show.registershop("待删书店", "u-admin", "赵六", new byte[] { 1 }, "简介", "杂志");
            MembershipCreateStatus status;
            // The status and a lookup confirm the membership account exists before the deletion.
            Membership.CreateUser("admin18", "pass@word1", "admin18@example.com", "问题", "答案", true, out status);
            bool account = Membership.GetUser("admin18") != null;
            var admin = new admin_oprate();
            DataSet users = new DataSet(), shops = new DataSet(), usersAfter = new DataSet(), shopsAfter = new DataSet();
            // delete_shop identifies the shop by its name, not by its ShopID.
            string res = admin.GetUserInfo(ref users) + admin.GetShopInfo(ref shops) + admin.delete_shop("待删书店") + admin.delete_user("admin18")
                + admin.GetUserInfo(ref usersAfter) + admin.GetShopInfo(ref shopsAfter);
            return new[]
            {
                res, status + "/" + account + "/" + (Membership.GetUser("admin18") != null),
                Site.Col(users, "Name").Contains("admin18") + "/" + Site.Col(usersAfter, "Name").Contains("admin18"),
                Site.Col(shops, "Name").Contains("待删书店") + "/" + Site.Col(shopsAfter, "Name").Contains("待删书店")
            };
        });
        Assert.Equal(new[] { "", "Success/True/False", "True/False", "True/False" }, r);
    }

    [Fact]
    public void Helpers()
    {
        string[] r = Site.Run(() =>
        {
            string sql = "drop table x; --";
            // leachSql rewrites the string through its ref parameter, and deleachSql reverses it,
            // so the last expected element equals the input.
            DeSql.leachSql(ref sql);
            string leached = sql;
            DeSql.deleachSql(ref sql);
            string secret = md5.EncryptString("abc");
            // MakeMD5 returns the MD5 digest of "abc" as upper-case hex. EncryptString is only
            // checked to be repeatable, to differ from its input, and to decode from Base64 to a
            // whole number of 16-byte blocks.
            return new[]
            {
                md5.MakeMD5("abc"), (secret == md5.EncryptString("abc") && secret != "abc" && Convert.FromBase64String(secret).Length % 16 == 0).ToString(),
                md5.CheckParams("普通书名") + "/" + md5.CheckParams("a' or 1=1"), leached, sql
            };
        });
        // CheckParams returns True for text containing a quote and an or-clause, and False for a
        // plain title.
        Assert.Equal(new[] { "900150983CD24FB0D6963F7D28E17F72", "True", "False/True", "&pord& table x&semicolon& &two-&", "drop table x; --" }, r);
    }

    [Fact]
    public void DirectDatabaseCalls()
    {
        string[] r = Site.Run(() =>
        {
            var db = new DbConnection();
            int count = 0;
            SqlDataReader reader = null;
            SqlConnection cn = null;
            // testCon, ExecuteScalar and ExecuteReader each return a status string. Their results
            // come back through ref parameters, and ExecuteReader also hands back its open
            // connection.
            string res = db.testCon() + db.ExecuteScalar("select count(*) from typeinfo", ref count)
                + db.ExecuteReader("select TypeName from typeinfo where typeID=1", ref reader, ref cn);
            // The caller advances the reader itself and must close cn afterwards, because the
            // reader depends on that connection.
            reader.Read();
            string name = reader.GetString(0);
            cn.Close();
            return new[] { res, count.ToString(), name };
        });
        // typeinfo has three rows, and type 1 is named 计算机.
        Assert.Equal(new[] { "", "3", "计算机" }, r);
    }
}
