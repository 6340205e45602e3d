/*
 * Tests the running site end to end through Site, with a separate server and database for each
 * test. The tests cover installing, logging in, viewing, creating, editing and deleting pages, and
 * logging out. They assert on redirect Location headers, on the rendered HTML in Body, and on the
 * xPage and Admin tables read from the saved file.
 */
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

// Each page job through the running site over HTTP, as a browser does it.
public class SiteTests
{
    /// <summary>
    /// The ID of every xPage row, in the order the rows are stored in the file.
    /// </summary>
    static string[] IDs(Site site)
    {
        return site.Table("xPage").Rows.Cast<DataRow>().Select(r => (string)r["ID"]).ToArray();
    }

    [Fact]
    public void Install()
    {
        using (var site = new Site())
        {
            // Before installing, the home page redirects to the installer.
            Assert.Equal("/Install.aspx", site.Get("Default.aspx").Headers.Location.OriginalString);
            site.Get("Install.aspx");
            // Keeps the install form's HTML from before the install so it can be posted again
            // later.
            string form = site.Body;
            HttpResponseMessage r = site.Post("Install.aspx", "Button1", "Install");
            Assert.Equal("/Default.aspx", r.Headers.Location.OriginalString);
            Assert.Empty(IDs(site));
            // Installing leaves xPage empty and creates exactly one Admin row, named admin.
            Assert.Equal("admin", site.Table("Admin").Rows.Cast<DataRow>().Single()["AdminName"]);

            site.Get("Install.aspx");
            Assert.Contains("Install is disabled!", site.Body);
            // The database file under App_Data is not served to clients.
            Assert.Equal(HttpStatusCode.Forbidden, site.Get("App_Data/xbase.xml").StatusCode);

            // The install form posted once more, as a second click does, keeps the pages.
            site.LogIn("admin", "admin");
            string id = site.NewPage("Home", "home");
            // Restoring Body makes Post send the hidden fields captured before the install, as a
            // page left open in a browser would.
            site.Body = form;
            site.Post("Install.aspx", "Button1", "Install");
            Assert.Contains("Install is disabled!", site.Body);
            Assert.Equal(new[] { id }, IDs(site));
        }
    }

    [Fact]
    public void LogIn()
    {
        using (var site = new Site())
        {
            site.Install();
            site.LogIn("admin", "wrong");
            // A wrong password gives the message asserted here; an unknown user name gives the one
            // checked next.
            Assert.Contains("密码错误！", site.Body);
            site.Post("TakeMehere.aspx", "admin", "nobody", "Password", "admin", "Button1", "Log in");
            Assert.Contains("该用户不存在！", site.Body);
            // Correct credentials redirect home, and the page then carries the ControlPannel
            // element shown only to a logged-in admin.
            Assert.Equal("/Default.aspx", site.Post("TakeMehere.aspx", "admin", "admin", "Password", "admin", "Button1", "Log in").Headers.Location.OriginalString);
            site.Get("Default.aspx");
            Assert.Contains("id=\"ControlPannel\"", site.Body);

            // The fourth try in the session is refused, and loading the page again does not start over.
            site.LogIn("admin", "wrong");
            // Wrong password, unknown user and correct login make three posts, so this one is the
            // fourth. The whole body is just the refusal message, and the later correct login gets
            // it too.
            Assert.Equal("超过尝试的次数，你的IP将被记录！", site.Body);
            site.LogIn("admin", "admin");
            Assert.Equal("超过尝试的次数，你的IP将被记录！", site.Body);
        }
    }

    [Fact]
    public void View()
    {
        using (var site = new Site())
        {
            site.Install();
            HttpResponseMessage r = site.Get("Default.aspx");
            // The response declares UTF-8, which the non-ASCII text on the page relies on.
            Assert.Equal("utf-8", r.Content.Headers.ContentType.CharSet);
            // With no pages yet, the home page shows the message asserted here.
            Assert.Contains("页码超出范围", site.Body);

            site.LogIn("admin", "admin");
            string a = site.NewPage("First", "first text"), b = site.NewPage("Second", "second text");
            site.Get("Default.aspx?ID=" + b);
            Assert.Contains("second text", site.Body);
            // The tab menu renders a plain li for other pages and an li with ID="Current" for the
            // page being viewed, with CRLF before each link.
            Assert.Contains("<li>\r\n<a href=\"Default.aspx?ID=" + a + "\"><span>First</span>", site.Body);
            Assert.Contains("<li ID=\"Current\">\r\n<a href=\"Default.aspx?ID=" + b + "\"><span>Second</span>", site.Body);

            // An unknown ID falls back to showing the first page instead of an error.
            site.Get("Default.aspx?ID=nosuch");
            Assert.Contains("first text", site.Body);
            Assert.DoesNotContain("second text", site.Body);
        }
    }

    [Fact]
    public void NewPage()
    {
        using (var site = new Site())
        {
            site.Install();
            site.LogIn("admin", "admin");
            string id = site.NewPage("Home", "Welcome <b>home</b>");
            site.Get("Default.aspx?ID=" + id);
            // The page text is stored and rendered as given, markup included, while the title
            // appears inside a span in the menu.
            Assert.Contains("Welcome <b>home</b>", site.Body);
            Assert.Contains("<span>Home</span>", site.Body);
            Assert.Equal("Welcome <b>home</b>", site.Table("xPage").Rows.Cast<DataRow>().Single()["Text"]);
        }
    }

    [Fact]
    public void EditCurrentPage()
    {
        using (var site = new Site())
        {
            site.Install();
            site.LogIn("admin", "admin");
            site.NewPage("First", "first text");
            string b = site.NewPage("Second", "second text");
            site.Get("Default.aspx?ID=" + b);
            // ImageButton2 opens the editor for the page named in the query, so Body holds its
            // current text.
            site.Post("Default.aspx?ID=" + b, "ImageButton2.x", "1", "ImageButton2.y", "1");
            Assert.Contains("second text", site.Body);
            HttpResponseMessage r = site.Post("Default.aspx?ID=" + b, "edittitle", "Changed", "PostText", "new <i>text</i>", "Button2", "Save");
            // Saving an edit redirects back to the same page rather than creating a new ID.
            Assert.Equal("/Default.aspx?ID=" + b, r.Headers.Location.OriginalString);

            site.Get("Default.aspx?ID=" + b);
            Assert.Contains("new <i>text</i>", site.Body);
            Assert.Contains("<span>Changed</span>", site.Body);
            // Sorting by PostDate gives creation order, which shows that only the second row
            // changed.
            DataRow[] rows = site.Table("xPage").Select("", "PostDate");
            Assert.Equal(new object[] { "First", "Changed" }, rows.Select(row => row["Title"]));
            Assert.Equal(new object[] { "first text", "new <i>text</i>" }, rows.Select(row => row["Text"]));
        }
    }

    [Fact]
    public void DeleteCurrentPage()
    {
        using (var site = new Site())
        {
            site.Install();
            site.LogIn("admin", "admin");
            string a = site.NewPage("Keep", "kept"), b = site.NewPage("Gone", "gone");
            site.Get("Default.aspx?ID=" + b);
            // ImageButton3 deletes the current page; its redirect target is followed to check the
            // menu.
            HttpResponseMessage r = site.Post("Default.aspx?ID=" + b, "ImageButton3.x", "1", "ImageButton3.y", "1");
            site.Get(r.Headers.Location.OriginalString);
            Assert.Contains("<a href=\"Default.aspx?ID=" + a + "\">", site.Body);
            Assert.DoesNotContain("<a href=\"Default.aspx?ID=" + b + "\">", site.Body);
            Assert.Equal(new[] { a }, IDs(site));
        }
    }

    [Fact]
    public void LogOut()
    {
        using (var site = new Site())
        {
            site.Install();
            site.LogIn("admin", "admin");
            site.Get("Default.aspx");
            // LinkButton1 is triggered by posting its name as __EVENTTARGET, the way an ASP.NET
            // link postback submits it.
            HttpResponseMessage r = site.Post("Default.aspx", "__EVENTTARGET", "LinkButton1");
            site.Get(r.Headers.Location.OriginalString);
            // Logged out with no pages, the home page shows the empty-site message and no control
            // panel.
            Assert.Contains("页码超出范围", site.Body);
            Assert.DoesNotContain("ControlPannel", site.Body);
        }
    }
}
