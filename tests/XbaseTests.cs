/*
 * Tests xConnection and xCommand directly against a temporary XML file, without the web site. The
 * constructor writes an empty dataset with its schema, opens the file and creates the xPage table.
 * Tests insert through Insert and read back through Titles, or reload the file with
 * DataSet.ReadXml to see what was saved. They cover inserting, selecting, updating and deleting, a
 * failing filter, altering and dropping the table, saving on disconnect, transactions, and a
 * second file. Dispose deletes the file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Dalmevan.Xbase;
using XbasePagePublisher;
using Xunit;

// The store is one per process and serves one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class XbaseTests : IDisposable
{
    /// <summary>
    /// GetTempFileName creates an empty file, which the constructor then overwrites with the empty
    /// dataset.
    /// </summary>
    readonly string path = Path.GetTempFileName();
    readonly xConnection conn;
    readonly xCommand cmd;

    public XbaseTests()
    {
        // An empty database, as Install.aspx.cs writes it.
        new DataSet("XbaseSitePublisher").WriteXml(path, XmlWriteMode.WriteSchema);
        conn = new xConnection(path);
        cmd = new xCommand(conn);
        conn.Init();
        cmd.Create(new xPage());
    }

    public void Dispose() { File.Delete(path); }

    xPage Insert(string title)
    {
        var p = new xPage { Title = title, Text = title + " text" };
        // Copies PostDate into EditDate so both date fields hold a value.
        p.EditDate = p.PostDate;
        cmd.Insert(p);
        return p;
    }

    string[] Titles(string query = "", string sort = "")
    {
        // The query is a filter expression and sort a sort string; for rows A and B, sort "Title
        // DESC" gives B then A.
        return cmd.Select(query, sort, new xPage()).Cast<xPage>().Select(p => p.Title).ToArray();
    }

    [Fact]
    public void InsertSelectUpdateDelete()
    {
        var a = Insert("A");
        Insert("B");
        Assert.Equal(new[] { "A" }, Titles("Title='A'"));
        Assert.Equal(new[] { "B", "A" }, Titles("", "Title DESC"));
        Assert.Empty(Titles("Title='C'"));

        a.Title = "C";
        // The row is matched by its ID, so after renaming A to C a sort by title gives B then C.
        cmd.Update(a, "ID='" + a.ID + "'");
        Assert.Equal(new[] { "B", "C" }, Titles("", "Title"));

        cmd.Delete(new xPage(), "Title='B'");
        Assert.Equal(new[] { "C" }, Titles());

        cmd.Insert(new xPage { Title = "D" });
        // A property left unset, such as Text here, comes back null after insert and select.
        Assert.Null(((xPage)cmd.Select("Title='D'", "", new xPage())[0]).Text);
    }

    [Fact]
    public void SelectWithBadFilterThrowsAndReleasesTheStore()
    {
        Insert("A");
        Assert.ThrowsAny<Exception>(() => cmd.Select("NoSuchColumn='x'", "", new xPage()));
        // The select after the failed one still works, which shows the store was not left locked.
        Assert.Equal(new[] { "A" }, Titles());
    }

    [Fact]
    public void DropAndAlert()
    {
        cmd.Alert(new xPage(), "Author");
        var saved = new DataSet();
        // Altering the table is checked in the saved file, not in memory.
        saved.ReadXml(path, XmlReadMode.ReadSchema);
        Assert.True(saved.Tables["xPage"].Columns.Contains("Author"));

        cmd.drop(new xPage());
        saved = new DataSet();
        saved.ReadXml(path, XmlReadMode.ReadSchema);
        Assert.Null(saved.Tables["xPage"]);
        // Once the table is dropped, it is missing from the file and a select on it throws.
        Assert.ThrowsAny<Exception>(() => cmd.Select("", "", new xPage()));
    }

    [Fact]
    public void DisConnectSavesToTheFile()
    {
        var a = Insert("A");
        conn.DisConnect();
        var saved = new DataSet();
        // DisConnect writes the data to the file, and the ID and PostDate read back equal the
        // inserted values.
        saved.ReadXml(path, XmlReadMode.ReadSchema);
        DataRow row = saved.Tables["xPage"].Rows.Cast<DataRow>().Single();
        Assert.Equal(a.ID, row["ID"]);
        Assert.Equal(a.PostDate, (DateTime)row["PostDate"]);
    }

    [Fact]
    public void RollBackUndoesAndCommitKeeps()
    {
        conn.BeginTranscation();
        Insert("A");
        conn.RollBack();
        // Rolling back removes the row inserted since BeginTranscation, while Commit below keeps
        // its row.
        Assert.Empty(Titles());

        conn.BeginTranscation();
        Insert("B");
        conn.Commit();
        Assert.Equal(new[] { "B" }, Titles());
    }

    [Fact]
    public void SecondFileDoesNotShowTheFirstOnesRows()
    {
        Insert("A");
        conn.DisConnect();
        string other = Path.GetTempFileName();
        try
        {
            new DataSet("XbaseSitePublisher").WriteXml(other, XmlWriteMode.WriteSchema);
            var cmd2 = new xCommand(new xConnection(other));
            cmd2.Create(new xPage());
            // A connection on another file sees only that file's empty table, not the row saved in
            // the first.
            Assert.Empty(cmd2.Select("", "", new xPage()));
        }
        finally { File.Delete(other); }
    }
}
