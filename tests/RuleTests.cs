// The rules and error paths that the jobs rest on, one case per path.
using System;
using System.Data;
using BusinessEntity;
using BussnessObject;
using DataAccessLayer;
using Xunit;

/// <summary>
/// Each test drives one rule or error path through the business classes and asserts on the message
/// strings they return, not on exceptions.
/// </summary>
public class RuleTests
{
    [Fact]
    public void DangerousValuesAreRefused()
    {
        string[] r = Site.Run(() =>
        {
            var show = new boShow();
            var searched = new DataSet();
            // A search keyword containing a quote is refused with 传入危险参数！, and the DataSet is left
            // with no tables.
            string search = show.getsearchbook(ref searched, "%' or 1=1", "0");
            string shop = Site.OpenShop("u-danger", "危险书店");
            string book = Site.AddBook(shop, "1", "安全书", "寅", "高教社");
            var cart = new bo_cart();
            // The same refusal covers markup in a cart item's name, a quote in a shop ID and
            // markup in notice text.
            string insert = cart.bo_InsertCartInfo("u-danger", book, shop, "40", "30", "<script>");
            var owner = new boShopOwner();
            var shopRow = new DataSet();
            string shopinfo = owner.getShopinfoByShopID(ref shopRow, "1'");
            var admin = new admin_oprate();
            var notice = new Notice_info { user_id = "admin", content = "<b>通知</b>", dt = new DateTime(2026, 3, 1) };
            string tongzhi = admin.bo_insert_tongzhi(ref notice);
            // a refused call leaves the same object serving the next, clean calls
            DataSet rows = new DataSet(), bookRow = new DataSet(), users = new DataSet();
            // A cart count of 0 here shows that the refused insert wrote no row.
            string after = cart.GetCartInfo(ref rows, "u-danger") + show.getbookbyid(ref bookRow, book)
                + owner.getShopinfoByShopID(ref shopRow, shop) + admin.GetUserInfo(ref users);
            return new[] { search, searched.Tables.Count.ToString(), insert, rows.Tables[0].Rows.Count.ToString(), shopinfo, tongzhi, after, Site.Col(bookRow, "Title") };
        });
        Assert.Equal(new[] { "传入危险参数！", "0", "传入危险参数！", "0", "传入危险参数！", "传入危险参数！", "", "安全书" }, r);
    }

    [Fact]
    public void EmptyCommentIsRefused()
    {
        string[] r = Site.Run(() =>
        {
            string book = Site.AddBook(Site.OpenShop("u-empty", "空评书店"), "1", "评论测试书", "卯", "高教社");
            var show = new boShow();
            // An empty comment returns 评论不能为空！, and the read below finds no comment row.
            string res = show.addbookcomment("u-empty", book, 5, "");
            var comments = new DataSet();
            new boShow().getcommentbybookid(ref comments, book);
            return new[] { res, comments.Tables[0].Rows.Count.ToString() };
        });
        Assert.Equal(new[] { "评论不能为空！", "0" }, r);
    }

    [Fact]
    public void SameBookAgainRaisesNumForMemberAndGuest()
    {
        string[] r = Site.Run(() =>
        {
            string shop = Site.OpenShop("u-twice", "重复书店");
            string book = Site.AddBook(shop, "1", "重复购买书", "辰", "高教社");
            var cart = new bo_cart();
            // The same book is added twice for one user and twice for one IP.
            string res = cart.bo_InsertCartInfo("u-twice", book, shop, "40", "30", "重复购买书") + cart.bo_InsertCartInfo("u-twice", book, shop, "40", "30", "重复购买书")
                + cart.bo_InsertCartInfo_guest("127.0.0.3", book, shop, "40", "30", "重复购买书") + cart.bo_InsertCartInfo_guest("127.0.0.3", book, shop, "40", "30", "重复购买书");
            DataSet member = new DataSet(), guest = new DataSet();
            res += cart.GetCartInfo(ref member, "u-twice") + cart.GetCartInfo_guest(ref guest, "127.0.0.3");
            return new[] { res, Site.Col(member, "Num"), Site.Col(guest, "Num") };
        });
        // Each cart holds one row with Num 2. Col would join several values if a second row had
        // been created.
        Assert.Equal(new[] { "", "2", "2" }, r);
    }

    [Fact]
    public void UnknownSearchTypeFallsBackToTitle()
    {
        string[] r = Site.Run(() =>
        {
            Site.AddBook(Site.OpenShop("u-fallback", "回退书店"), "1", "回退标题书", "回退作者", "回退出版社");
            DataSet byTitle = new DataSet(), byAuthor = new DataSet();
            // Type "9" is none of the known codes, so the search falls back to titles and the
            // author keyword finds nothing.
            string res = new boShow().getsearchbook(ref byTitle, "回退标题", "9") + new boShow().getsearchbook(ref byAuthor, "回退作者", "9");
            return new[] { res, Site.Col(byTitle, "Title"), byAuthor.Tables[0].Rows.Count.ToString() };
        });
        Assert.Equal(new[] { "", "回退标题书", "0" }, r);
    }

    [Fact]
    public void ClosedShopIsHiddenUntilReopened()
    {
        string[] r = Site.Run(() =>
        {
            string shop = Site.OpenShop("u-closed", "关门书店");
            var owner = new boShopOwner();
            var show = new boShow();
            DataSet closed = new DataSet(), closedHot = new DataSet(), open = new DataSet(), openHot = new DataSet();
            // The first updatestatus closes an open shop: getshopbyid then returns no rows and
            // gethotshop leaves it out. The second call reopens it.
            string res = owner.updatestatus(shop) + show.getshopbyid(ref closed, shop) + show.gethotshop(ref closedHot)
                + owner.updatestatus(shop) + show.getshopbyid(ref open, shop) + show.gethotshop(ref openHot);
            return new[]
            {
                res, closed.Tables[0].Rows.Count + "/" + Site.Col(closedHot, "Name").Contains("关门书店"),
                Site.Col(open, "Name") + "/" + Site.Col(openHot, "Name").Contains("关门书店")
            };
        });
        Assert.Equal(new[] { "", "0/False", "关门书店/True" }, r);
    }

    [Fact]
    public void FailingStatementsReturnTheDatabasesMessage()
    {
        string[] r = Site.Run(() =>
        {
            var ds = new DataSet();
            var show = new boShow();
            // The first registration succeeds, and repeating it below breaks the unique UserID.
            show.registeruser("u-again", "重复", "孙七", "女", "student", "13400000000", "西区", "4栋", "6004", "4班", "2026004", "1");
            return new[]
            {
                new DbConnection().GetDataSet("select * from nosuch", ref ds, "x"),
                show.registeruser("u-again", "重复", "孙七", "女", "student", "13400000000", "西区", "4栋", "6004", "4班", "2026004", "1")
            };
        });
        // Database failures come back as the returned string, which contains the database's
        // message, instead of being thrown.
        Assert.Contains("no such table: nosuch", r[0]);
        Assert.Contains("UNIQUE constraint failed: Userinfos.UserID", r[1]);
    }
}
