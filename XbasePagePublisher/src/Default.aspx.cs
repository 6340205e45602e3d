/*
 * Displays, creates, edits and deletes xPage records stored in the Xbase file named by the dbpath
 * setting. Each request opens an xConnection, loads all pages into Pages, and lets Controler
 * choose the visible panels from the session state. loaddata then picks the page named by the ID
 * query parameter, or else the first page, and binds the TabMenu. The image buttons switch the
 * session to Edit with Mode "new" or "old", and Button2 then inserts or updates before redirecting
 * to that page's ID.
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
	using EvveRa;
	using Dalmevan.Xbase;
	
	/// <summary>
	///    Summary description for _Default.
	/// </summary>
	public class _Default : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Panel ControlPannel;
		protected System.Web.UI.WebControls.Panel EditPannel;
		protected System.Web.UI.WebControls.Panel ShowPannel;
		protected System.Web.UI.WebControls.ImageButton ImageButton1;
		protected System.Web.UI.WebControls.ImageButton ImageButton2;
		protected System.Web.UI.WebControls.ImageButton ImageButton3;
		protected System.Web.UI.WebControls.Literal PageText;
		protected System.Web.UI.WebControls.TextBox PostText;
		protected xConnection conn;
		protected xCommand cmd;
		protected Controler ctrl;
		protected string path;
		protected bool admin;

		#region Page code
		
		protected object[] Pages;
		protected xPage Current;
		protected System.Web.UI.WebControls.TextBox edittitle;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// With an admin session, each load overwrites the stored state with Authed before
			// SetPageState runs, so Edit lasts only until the next request unless a handler sets
			// it again.
			if(Session["admin"]!=null)
			{
				admin=true;
				Session[Controler.PageStateKey]="Authed";
			}
			if(Request.QueryString["ID"]!=null)
				this.pageid=Request.QueryString["ID"];
			ctrl=new Controler(this);			
			path=Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["dbpath"]);
			// A missing data file means the site has not been installed, so the visitor is sent to
			// Install.aspx, which creates it.
			if(!System.IO.File.Exists(path))
				Response.Redirect("Install.aspx");
			conn=new xConnection(path);
			cmd=new xCommand(conn);
			conn.Init();
			ctrl.SetPageState();			
			Pages=cmd.Select("","",new xPage());			
			// Fields are filled only on the first request, so text typed into the edit boxes
			// survives a postback.
			if(!IsPostBack)
				loaddata();
		}
		/// <summary>
		/// Doubles single quotes so a value can sit inside a '...' literal in a Select filter. For
		/// example, O'Neil becomes O''Neil, and null becomes an empty string.
		/// </summary>
		private static string Quote(string value)
		{
			return value==null?"":value.Replace("'","''");
		}
		void loaddata()
		{
			if(Pages!=null)
			{
				// When pageid is null the filter becomes ID='', and when the select returns no
				// record, the first stored page is shown instead.
				object[] curpage=cmd.Select("ID='"+Quote(pageid)+"'","",new xPage());
				if(curpage!=null&&curpage.Length>0)
				{
					Current=(xPage)curpage[0];
					this.PageText.Text=Current.Text;
					edittitle.Text=Current.Title;
					this.PostText.Text=Current.Text;
				}
				else if(Pages.Length>0)
				{
					Current=(xPage)Pages[0];
					this.PageText.Text=Current.Text;
					edittitle.Text=Current.Title;
					this.PostText.Text=Current.Text;
				}
				else
					this.PageText.Text="页码超出范围";
				// The menu is bound even when no page was chosen, with CurrentID left empty.
				Menu.IDColumn="ID";
				Menu.ValueColumn="Title";
				Menu.BaseUrl="Default.aspx?ID=";
				Menu.CurrentID=Current!=null?Current.ID:"";
				Menu.DataSource=Pages;
				Menu.Bind();
			}
			else
				PageText.Text="还没有数据";
		}

		#endregion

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
			this.ImageButton1.Click += new System.Web.UI.ImageClickEventHandler(this.ImageButton1_Click);
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			this.ImageButton2.Click += new System.Web.UI.ImageClickEventHandler(this.ImageButton2_Click);
			this.ImageButton3.Click += new System.Web.UI.ImageClickEventHandler(this.ImageButton3_Click);
			this.LinkButton1.Click += new System.EventHandler(this.LinkButton1_Click);

		}
		#endregion

		/// <summary>
		/// Starts a new page: it clears the edit boxes and sets Mode to new, so Button2_Click
		/// inserts instead of updating.
		/// </summary>
		private void ImageButton1_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Session[Controler.PageStateKey]="Edit";
			edittitle.Text="";
			this.PostText.Text="";
			Session["Mode"]="new";
			ctrl.SetPageState();
		}

		/// <summary>
		/// Edits the current page. The boxes keep the values loaddata put there, and Mode old makes
		/// Button2_Click update Current.
		/// </summary>
		private void ImageButton2_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Session[Controler.PageStateKey]="Edit";
            Session["Mode"]="old";
			ctrl.SetPageState();
		}

		private void ImageButton3_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Current does not survive between requests, so loaddata resolves it again from the
			// same pageid.
			loaddata();
			if(Current==null)
				return;
			cmd.Delete(Current,"ID='" +Current.ID+"'");
			conn.DisConnect();
			Session[Controler.PageStateKey]="Authed";
			// The redirect uses the deleted page's ID. When that ID finds no record, loaddata
			// falls back to the first page.
			Response.Redirect("Default.aspx?ID="+Current.ID);
		}

		/// <summary>
		/// Clears the admin flag and ends the session. The state key goes with it, so the reload
		/// shows the default panels.
		/// </summary>
		private void LinkButton1_Click(object sender, EventArgs e)
		{
			Session["admin"]=null;
			Session.Abandon();
			Response.Redirect(Request.Url.ToString());
		}

		/// <summary>
		/// Builds one menu item's HTML, an Li element holding a link to Default.aspx?ID= with the
		/// page title, and puts it into the item's Link literal. It reads Current.ID, so Current
		/// must be set before the list is bound.
		/// </summary>
		private void Bind(object sender, System.Web.UI.WebControls.DataListItemEventArgs e)
		{
			System.Text.StringBuilder sb=new System.Text.StringBuilder();
			xPage p=(xPage)e.Item.DataItem;
			Literal l=(Literal)e.Item.FindControl("Link");
			if(Current.ID.Equals(p.ID))			
				sb.Append("<Li>");
			else
				sb.Append("<Li id=current>");
			
			sb.Append("<a href=\"default.aspx?ID="+p.ID+"\">");
			sb.Append("<span>");
			sb.Append(p.Title);
			sb.Append("</span>");
			sb.Append("</Li>");
			l.Text=sb.ToString();
		}

		protected string pageid;

		/// <summary>
		/// Saves the edit form. Current is resolved from pageid in the same way as in loaddata,
		/// because the page object does not survive the postback.
		/// </summary>
		private void Button2_Click(object sender, System.EventArgs e)
		{
			if(Pages!=null)
			{
				object[] curpage=cmd.Select("ID='"+Quote(pageid)+"'","",new xPage());
				if(curpage!=null&&curpage.Length>0)
					Current=(xPage)curpage[0];
				else if(Pages.Length>0)
					Current=(xPage)Pages[0];
				else
					PageText.Text="页码超出范围";
			}
			if(Session["Mode"].ToString().Equals("new"))
			{
				xPage page=new xPage();
				page.Title=edittitle.Text;
				page.Text=PostText.Text;
				// A new page gets EditDate equal to its PostDate, which the xPage constructor set
				// to the creation time.
				page.EditDate=page.PostDate;
				cmd.Insert(page);
				conn.DisConnect();
				Session[Controler.PageStateKey]="Authed";
				// page.ID is the Guid generated by the xPage constructor, so the redirect lands on
				// the newly inserted page.
				Response.Redirect("Default.aspx?ID="+page.ID);
			}
			else if(Current!=null)
			{
				// Any other mode updates Current in place, matched by its ID.
				Current.Text=PostText.Text;
				Current.Title=edittitle.Text;
				cmd.Update(Current,"ID='"+Current.ID+"'");
				conn.DisConnect();
				Session[Controler.PageStateKey]="Authed";
				Response.Redirect("Default.aspx?ID="+Current.ID);
			}
		}
		protected System.Web.UI.WebControls.LinkButton LinkButton1;
		protected TabMenu Menu;
		protected System.Web.UI.WebControls.Button Button2;
	}
}
