<%@ Page Language="C#" Inherits="XbasePagePublisher.TakeMeThere" AutoEventWireup="false" %>
<!DOCTYPE html>
<html>
<head><title>Log in</title></head>
<body>
<form id="Form1" runat="server">
	<asp:TextBox id="admin" runat="server" /><br />
	<asp:TextBox id="Password" runat="server" TextMode="Password" /><br />
	<asp:Button id="Button1" runat="server" Text="Log in" />
</form>
</body>
</html>
