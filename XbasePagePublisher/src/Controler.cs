/*
 * Shows or hides the owner page's ShowPannel, EditPannel and ControlPannel according to a state
 * string kept in session under the "state" key. A page creates a Controler around itself and calls
 * SetPageState again each time it changes that session value.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace XbasePagePublisher
{
	public class Controler
	{
		public const string PageStateKey="state";
		System.Web.UI.Page src;
		string State;
		public Controler(System.Web.UI.Page owner)
		{
			src=owner;
		}
		public void SetPageState()
		{
 
			// A missing session value falls back to "default", so a visitor without a state sees
			// only the show panel.
			State=(src.Session[PageStateKey]!=null)?src.Session[PageStateKey].ToString():"default";
			#region Declare
			Panel show=(Panel)src.FindControl("ShowPannel");
			Panel edit=(Panel)src.FindControl("EditPannel");
			Panel control=(Panel)src.FindControl("ControlPannel");
			#endregion
			switch(State)
			{
				case "Edit":
							#region Edit
							show.Visible=false;
							edit.Visible=true;
							control.Visible=true;
							break;
							#endregion
				case "Authed":
							show.Visible=true;
							edit.Visible=false;
							control.Visible=true;
							break;
				default:
							show.Visible=true;
							edit.Visible=false;
							control.Visible=false;
							break;
			}
		}
		public void SetState()
		{
			
		}
	}
}
