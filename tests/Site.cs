// The harness: the SQL Server stand-in in this process, and the library inside an ASP.NET application over tests/.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using BusinessEntity;
using BussnessObject;
using Mono.Data.Sqlite;
using SqlServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Derives from MarshalByRefObject so the instance made inside the application's domain is reached
/// through a proxy, and Call runs there.
/// </summary>
public class Site : MarshalByRefObject
{
    /// <summary>
    /// One application host and database for the whole run, so data persists across tests. Every
    /// test uses its own user IDs and titles.
    /// </summary>
    static Site app;

    // Runs a body inside the application, with HttpContext.Current set as for a request.
    // The body must capture nothing: only then can it cross into the application.
    public static T Run<T>(Func<T> body)
    {
        lock (typeof(Site))
            if (app == null)
                app = Create();
        return app.Call(body);
    }

    public T Call<T>(Func<T> body)
    {
        // A fresh context per call, so library code reading HttpContext.Current sees a request.
        HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
        return body();
    }

    static Site Create()
    {
        // BaseDirectory ends in '/'. Trimming it makes GetDirectoryName return the parent folder
        // rather than the base directory itself.
        string folder = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
        // The server must be running before the application opens any connection.
        new TdsServer(14331, Path.Combine(folder, "../src/DataAccessLayer/eshop.sql")).Start();
        string membership = Path.Combine(folder, "App_Data/aspnetdb.sqlite");
        // File.Delete throws when the folder is missing, so the folder is created first. Deleting
        // gives each run an empty membership store.
        Directory.CreateDirectory(Path.GetDirectoryName(membership));
        File.Delete(membership);
        using (var db = new SqliteConnection("Data Source=" + membership))
        {
            db.Open();
            new SqliteCommand("CREATE TABLE Users (pId char(36) NOT NULL, Username nvarchar(255) NOT NULL, ApplicationName nvarchar(255) NOT NULL, Email nvarchar(128) NOT NULL, Comment nvarchar(128) NULL, Password nvarchar(255) NOT NULL, PasswordQuestion nvarchar(255) NULL, PasswordAnswer nvarchar(255) NULL, IsApproved bit NULL, LastActivityDate datetime NULL, LastLoginDate datetime NULL, LastPasswordChangedDate datetime NULL, CreationDate datetime NULL, IsOnLine bit NULL, IsLockedOut bit NULL, LastLockedOutDate datetime NULL, FailedPasswordAttemptCount int NULL, FailedPasswordAttemptWindowStart datetime NULL, FailedPasswordAnswerAttemptCount int NULL, FailedPasswordAnswerAttemptWindowStart datetime NULL, PRIMARY KEY (pId))", db).ExecuteNonQuery();
        }
        return (Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/", folder);
    }

    // Signs a user up and opens a shop for them, as the site's sign-up pages do; returns the ShopID.
    public static string OpenShop(string uid, string shopname)
    {
        var show = new boShow();
        // Registering the same uid twice fails on UserID, so each caller needs a fresh uid.
        show.registeruser(uid, uid + "名", "张三", "男", "student", "13800000000", "东区", "1栋", "6000", "1班", "2026001", "1");
        show.registershop(shopname, uid, "张三", new byte[] { 1, 2, 3 }, "简介", "教材");
        var ds = new DataSet();
        new boShopOwner().getShopIDByUserID(ref ds, uid);
        // Only the first shop row is returned.
        return ds.Tables[0].Rows[0]["ShopID"].ToString();
    }

    // Puts a book on sale in a shop; returns its BookID.
    public static string AddBook(string shopid, string type, string title, string author, string press)
    {
        new boShopOwner().addbookinfo(new Bookinfo { type = type, ShopID = shopid, name = title, price = "40", discount = "30", isbn = "9787000000000", author = author, press = press, presstime = "2020-09", des = "九成新", photo = new byte[] { 7, 0, 255 } });
        var ds = new DataSet();
        // The book is found again by its title, taking the first row, so titles must be unique
        // across the run.
        new boShow().getsearchbook(ref ds, title, "0");
        return ds.Tables[0].Rows[0]["BookID"].ToString();
    }

    // One column of the first table, joined with ",".
    public static string Col(DataSet ds, string column)
    {
        // Convert.ToString turns DBNull into "", and no rows gives "".
        return string.Join(",", ds.Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])));
    }
}
