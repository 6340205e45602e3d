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
	using System.Web.Security;
	using Dalmevan.Xbase;
	
	/// <summary>
	/// Summary description for TakeMehere.
	/// </summary>
	public class TakeMeThere : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox admin;
		protected System.Web.UI.WebControls.TextBox Password;
		protected System.Web.UI.WebControls.Button Button1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["c"]==null)
				Session["c"]=0;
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
		protected xConnection conn;
		protected xCommand cmd;
		private void Button1_Click(object sender, System.EventArgs e)
		{
			// Counted before the check, so the first three clicks are tried and the fourth and
			// later ones are refused, even with the right password.
			Session["c"]=int.Parse(Session["c"].ToString())+1;
			if(int.Parse(Session["c"].ToString())>3)
			{
				Response.Write("超过尝试的次数，你的IP将被记录！");//Ìø×ªµÄ  Î¢ÈíÌáÊ¾  
				// Ends the request before the database is opened.
				Response.End();
			}
			
			conn=new xConnection(Server.MapPath(System.Configuration.ConfigurationSettings.AppSettings["dbpath"]));
			cmd=new xCommand(conn);
			conn.Init();
			// Doubling single quotes keeps the name inside the filter's quoted literal. For
			// example, O'Neil becomes 'O''Neil'.
			object[] admins=cmd.Select("AdminName='"+(admin.Text==null?"":admin.Text.Replace("'","''"))+"'","",new Admin());
			// A null result and an empty result both show the unknown-user message.
			if(admins!=null)
				if(admins.Length>0)
				{
					// Hashing the typed password the same way as Install.aspx makes the hash texts
					// match.
					if(((Admin)admins[0]).AdminPassword.Equals(FormsAuthentication.HashPasswordForStoringInConfigFile(Password.Text,"sha1")))
					{
                        Session["admin"]=true;
						Response.Redirect("Default.aspx");
					}
					else
						RegisterStartupScript("Error","密码错误！");//Ìø×ªµÄ  Î¢ÈíÌáÊ¾
				}
				else
					RegisterStartupScript("Error","该用户不存在！");//Ìø×ªµÄ  Î¢ÈíÌáÊ¾
			else
				RegisterStartupScript("Error","该用户不存在！");//Ìø×ªµÄ  Î¢ÈíÌáÊ¾
		}
	}
}
