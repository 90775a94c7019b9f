<%@ Page Language="C#" AutoEventWireup="true" Inherits="pages_surface" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Surface</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <p><a href="/home">Home</a></p>
        <asp:Label ID="lblMessage" runat="server" />
        <asp:PlaceHolder ID="plcSurface" runat="server" />
    </form>
</body>
</html>
