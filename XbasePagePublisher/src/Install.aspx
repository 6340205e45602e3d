<%@ Page Language="C#" Inherits="XbasePagePublisher.Install" AutoEventWireup="false" %>
<!DOCTYPE html>
<html>
<head><title>Install</title></head>
<body>
<form id="Form1" runat="server">
	<asp:Button id="Button1" runat="server" Text="Install" />
</form>
</body>
</html>
