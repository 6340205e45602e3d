<%@ Page Language="C#" Inherits="XbasePagePublisher._Default" AutoEventWireup="false" ValidateRequest="false" %>
<%@ Register TagPrefix="evvera" Namespace="EvveRa" Assembly="EvveRa" %>
<!DOCTYPE html>
<html>
<head><title>Xbase Page Publisher</title></head>
<body>
<form id="Form1" runat="server">
	<evvera:TabMenu id="Menu" runat="server" />
	<asp:Panel id="ControlPannel" runat="server">
		<asp:ImageButton id="ImageButton1" runat="server" ImageUrl="images/new.gif" AlternateText="New page" />
		<asp:ImageButton id="ImageButton2" runat="server" ImageUrl="images/edit.gif" AlternateText="Edit page" />
		<asp:ImageButton id="ImageButton3" runat="server" ImageUrl="images/delete.gif" AlternateText="Delete page" />
		<asp:LinkButton id="LinkButton1" runat="server">Log out</asp:LinkButton>
	</asp:Panel>
	<asp:Panel id="ShowPannel" runat="server">
		<asp:Literal id="PageText" runat="server" />
	</asp:Panel>
	<asp:Panel id="EditPannel" runat="server">
		<asp:TextBox id="edittitle" runat="server" /><br />
		<asp:TextBox id="PostText" runat="server" TextMode="MultiLine" Rows="20" Columns="80" /><br />
		<asp:Button id="Button2" runat="server" Text="Save" />
	</asp:Panel>
</form>
</body>
</html>
