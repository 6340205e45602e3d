/*
 * Binds a TabMenu to two xPage objects, renders it to a string, and checks that there is one link
 * per item. It also checks that titles are HTML-encoded and that the item matching CurrentID is
 * marked Current.
 */
using System.IO;
using System.Web.UI;
using EvveRa;
using XbasePagePublisher;
using Xunit;

public class TabMenuTests
{
    [Fact]
    public void RendersOneLinkPerItemAndMarksTheCurrentOne()
    {
        var a = new xPage { Title = "Home & <b>away</b>" };
        var b = new xPage { Title = "News" };
        var menu = new TabMenu();
        menu.IDColumn = "ID";
        menu.ValueColumn = "Title";
        menu.BaseUrl = "Default.aspx?ID=";
        menu.CurrentID = b.ID;
        menu.DataSource = new object[] { a, b };
        menu.Bind();

        var text = new StringWriter();
        menu.RenderControl(new HtmlTextWriter(text));
        string html = text.ToString();

        // Splitting on the link prefix gives one more piece than there are matches, so 3 pieces
        // means 2 links.
        Assert.Equal(2, html.Split(new[] { "<a href=" }, System.StringSplitOptions.None).Length - 1);
        Assert.Contains("<li>\r\n<a href=\"Default.aspx?ID=" + a.ID + "\"><span>Home &amp; &lt;b&gt;away&lt;/b&gt;</span>", html);
        Assert.Contains("<li ID=\"Current\">\r\n<a href=\"Default.aspx?ID=" + b.ID + "\"><span>News</span>", html);
    }
}
