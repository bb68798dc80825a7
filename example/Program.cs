// The example: the library hosted as the book shop's ASP.NET site hosts it, used as its pages use it.
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Hosting;
using BusinessEntity;
using BussnessObject;

public class Program : MarshalByRefObject
{
    public static void Main()
    {
        // The physical folder for the host is the parent of the folder holding this assembly, e.g.
        // the site folder when the assembly sits in its bin subfolder.
        string folder = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Program).Assembly.Location));
        // CreateApplicationHost builds a new application domain rooted at that folder under the
        // virtual path "/" and creates Program inside it; because Program derives from
        // MarshalByRefObject, the caller gets a proxy, so Run executes in the hosted domain.
        var app = (Program)ApplicationHost.CreateApplicationHost(typeof(Program), "/", folder);
        app.Run();
    }

    static void Say(string res)
    {
        if (res != "") Console.WriteLine(res);
    }

    public void Run()
    {
        // Gives this thread a current HttpContext for the calls below; its response writes to
        // TextWriter.Null, so anything written to the response is discarded.
        HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
        var show = new boShow();
        Say(show.registeruser("u-example", "lily", "李丽", "女", "student", "13800000000", "东区", "5栋", "6000", "计科1班", "2026001", "1"));
        Say(show.registershop("丽丽书屋", "u-example", "李丽", new byte[] { 1, 2, 3 }, "二手教材", "教材"));
        var owner = new boShopOwner();
        var ds = new DataSet();
        Say(owner.getShopIDByUserID(ref ds, "u-example"));
        // Reads ShopID from the first row of the first table, which throws if the lookup returned
        // no table or no row.
        string shopid = ds.Tables[0].Rows[0]["ShopID"].ToString();
        Say(owner.addbookinfo(new Bookinfo { type = "1", ShopID = shopid, name = "C#程序设计", price = "45", discount = "30", isbn = "9787302000001", author = "王明", press = "清华大学出版社", presstime = "2020-09", des = "九成新", photo = new byte[] { 9 } }));
        Say(owner.addbookinfo(new Bookinfo { type = "2", ShopID = shopid, name = "红楼梦", price = "60", discount = "25", isbn = "9787020002207", author = "曹雪芹", press = "人民文学出版社", presstime = "2008-07", des = "全两册", photo = new byte[] { 8 } }));
        // A fresh DataSet for each fetch, so Tables[0] below is the table this call filled rather
        // than one left by the previous call.
        ds = new DataSet();
        Say(show.getnewbook(ref ds));
        Console.WriteLine("Newest books:");
        foreach (DataRow row in ds.Tables[0].Rows)
            Console.WriteLine("  " + row["Title"] + " / " + row["Author"] + " / " + row["Discount"]);
        ds = new DataSet();
        Say(show.getsearchbook(ref ds, "曹雪芹", "1"));
        Console.WriteLine("Search by author 曹雪芹:");
        foreach (DataRow row in ds.Tables[0].Rows)
            Console.WriteLine("  " + row["Title"] + " (BookID " + row["BookID"] + ")");
        string bookid = ds.Tables[0].Rows[0]["BookID"].ToString();
        var cart = new bo_cart();
        // The same book goes into the cart twice; the Num column printed afterwards shows how the
        // cart records the repeat.
        Say(cart.bo_InsertCartInfo("u-example", bookid, shopid, "60", "25", "红楼梦"));
        Say(cart.bo_InsertCartInfo("u-example", bookid, shopid, "60", "25", "红楼梦"));
        ds = new DataSet();
        Say(cart.GetCartInfo(ref ds, "u-example"));
        Console.WriteLine("Cart of u-example:");
        foreach (DataRow row in ds.Tables[0].Rows)
            Console.WriteLine("  " + row["Bookname"] + " x " + row["Num"]);
    }
}
