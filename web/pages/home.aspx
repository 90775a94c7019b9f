<%@ Page Language="C#" AutoEventWireup="true" Inherits="pages_home" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Home</title></head>
<body>
    <form id="form1" runat="server">
        <p>Signed in as <asp:Label ID="lblUser" runat="server" /> · <a href="/signin">sign in as another user</a></p>
        <h1>Canvases</h1>
        <asp:Repeater ID="rptCanvases" runat="server">
            <ItemTemplate>
                <p><a href='/pages/<%# Eval("name") %>'><%# Eval("display") %></a></p>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
