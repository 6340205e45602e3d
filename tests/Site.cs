/*
 * Runs the site under test as its own process and drives it the way a browser would. The
 * constructor copies the web source tree into a fresh temp folder, leaving out App_Data so the
 * database starts empty. It then picks a free loopback port, launches the start script and polls
 * Install.aspx until it answers. Get and Post both go through Send, which stores the response text
 * in Body, and Post builds its form from the hidden fields in that Body. So each Post has to
 * follow a request for the page carrying the form. Table reads the database file the server saved,
 * and Dispose stops the server and deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

// The site started by the project's start command on a copy of the web root, with its own
// fresh database, and a browser's session on it: cookies kept, forms posted back.
class Site : IDisposable
{
    /// <summary>
    /// Four directories above the test binaries' folder; the web source tree and the start script
    /// are both found from here.
    /// </summary>
    static readonly string top = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
    /// <summary>
    /// A new GUID-named folder under the temp path, so every Site gets its own web root and its own
    /// database file.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    readonly Uri home;
    readonly Process server;
    /// <summary>
    /// Redirects are not followed, so tests can assert on the Location header. The cookie container
    /// keeps the session cookie between requests, which the login and the attempt counter depend
    /// on.
    /// </summary>
    readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });
    /// <summary>
    /// Text of the last response. Post reads hidden fields from it, and a test may assign it to
    /// replay an older form.
    /// </summary>
    public string Body;

    public Site()
    {
        Copy(Path.Combine(top, "XbasePagePublisher/src"), root);
        // Port 0 lets the OS pick a free port; the listener is stopped right after so the server
        // can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        home = new Uri("http://127.0.0.1:" + port + "/");
        var start = new ProcessStartInfo("bash", "start-site " + port) { WorkingDirectory = top, UseShellExecute = false };
        // The script gets the copied tree through WEBROOT rather than the source folder, so the
        // server writes its database inside the copy.
        start.EnvironmentVariables["WEBROOT"] = root;
        start.EnvironmentVariables["NOBUILD"] = "1";
        server = Process.Start(start);
        // Polls every 500 ms. Connection errors are swallowed for the first 120 tries, about a
        // minute; after that the filter fails and the exception leaves the constructor.
        for (int i = 0; ; i++)
        {
            try { if (Get("Install.aspx").StatusCode == HttpStatusCode.OK) return; }
            catch (Exception) when (i < 120) { }
            Thread.Sleep(500);
        }
    }

    /// <summary>
    /// Recursive copy that skips every directory named App_Data at any depth, not just at the top.
    /// </summary>
    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from))
            if (Path.GetFileName(dir) != "App_Data")
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    public void Dispose()
    {
        // Sends kill to the server's process id, then waits up to 10 seconds for it to exit before
        // its folder is deleted.
        Process.Start("kill", server.Id.ToString()).WaitForExit();
        server.WaitForExit(10000);
        Directory.Delete(root, true);
    }

    public HttpResponseMessage Get(string page)
    {
        return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(home, page)));
    }

    // Posts the last page's hidden fields back to page with the given name, value pairs.
    public HttpResponseMessage Post(string page, params string[] fields)
    {
        var form = new Dictionary<string, string>();
        // Matches only hidden inputs whose attributes come in the order type, name, id, value.
        // Values are HTML-decoded because they are read from attribute text.
        foreach (Match m in Regex.Matches(Body, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        // Fields come in name, value pairs and override hidden fields with the same name, e.g.
        // ("Button1", "Install") sets form["Button1"] to "Install".
        for (int i = 0; i < fields.Length; i += 2)
            form[fields[i]] = fields[i + 1];
        return Send(new HttpRequestMessage(HttpMethod.Post, new Uri(home, page)) { Content = new FormUrlEncodedContent(form) });
    }

    HttpResponseMessage Send(HttpRequestMessage request)
    {
        HttpResponseMessage response = http.SendAsync(request).Result;
        Body = response.Content.ReadAsStringAsync().Result;
        return response;
    }

    public void Install()
    {
        // The Get fills Body with the form's hidden fields for the Post that follows.
        Get("Install.aspx");
        Post("Install.aspx", "Button1", "Install");
    }

    public HttpResponseMessage LogIn(string name, string password)
    {
        Get("TakeMehere.aspx");
        return Post("TakeMehere.aspx", "admin", name, "Password", password, "Button1", "Log in");
    }

    // Adds a page as the admin does and returns its ID.
    public string NewPage(string title, string text)
    {
        Get("Default.aspx");
        // Clicking ImageButton1 is sent as its x and y coordinates; the response is the edit form
        // whose hidden fields the save Post reuses.
        Post("Default.aspx", "ImageButton1.x", "1", "ImageButton1.y", "1");
        HttpResponseMessage saved = Post("Default.aspx", "edittitle", title, "PostText", text, "Button2", "Save");
        // The new ID is read from the save redirect, e.g. "/Default.aspx?ID=abc" gives "abc"; any
        // other location throws.
        Match id = Regex.Match(saved.Headers.Location.OriginalString, "^/Default.aspx\\?ID=(.+)$");
        if (!id.Success)
            throw new Exception("Saving a new page went to " + saved.Headers.Location);
        return id.Groups[1].Value;
    }

    public DataTable Table(string name)
    {
        var saved = new DataSet();
        // Reads the saved file with its schema; the indexer gives null when no table has that
        // name.
        saved.ReadXml(Path.Combine(root, "App_Data/xbase.xml"), XmlReadMode.ReadSchema);
        return saved.Tables[name];
    }
}
