/*
 * Creates the Xbase data file when it does not exist yet. The button writes an empty DataSet with
 * its schema to the dbpath file, calls xCommand.Create for xPage and Admin, and inserts one
 * administrator whose password is stored as a SHA1 hash. Once the file exists, Page_Load answers
 * each request with a notice and ends the response, so installing can only happen while the file
 * is absent.
 */
namespace XbasePagePublisher
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Dalmevan.Xbase;
	
	/// <summary>
	/// Summary description for Install.
	/// </summary>
	public class Install : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			string path=Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["dbpath"]);
			if(System.IO.File.Exists(path))
			{					
				Response.Write("<h1>Install is disabled!</h1>");
				Response.End();
			}				
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e)
		{
			string path=Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["dbpath"]);

			System.Data.DataSet ds=new System.Data.DataSet("XbaseSitePublisher");
			// XmlWriteMode.WriteSchema produces the file that the xConnection below opens and
			// initialises.
			ds.WriteXml(path,System.Data.XmlWriteMode.WriteSchema);
			xConnection conn=new xConnection(Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["dbpath"]));
			xCommand cmd=new xCommand(conn);
			conn.Init();
			cmd.Create(new xPage());
			Admin a=new Admin();
			a.AdminName="admin";
			// The stored value is the hexadecimal SHA1 digest of the text admin, the same form the
			// login page compares hashed input against.
			a.AdminPassword=System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile("admin","sha1");
			cmd.Create(a);
			cmd.Insert(a);
			conn.DisConnect();
			// Default.aspx now finds the file and stops redirecting here.
			Response.Redirect("Default.aspx");
		}
	}
}
