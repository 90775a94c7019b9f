<%@ Page Language="C#" AutoEventWireup="true" Inherits="pages_signin" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Sign in</h1>
        <p>Stand-in for the larger program's sign-in service: pick a user.</p>
        <asp:Repeater ID="rptUsers" runat="server" OnItemCommand="rptUsers_ItemCommand">
            <ItemTemplate>
                <p><asp:LinkButton ID="lnkSignIn" runat="server" CommandArgument='<%# Eval("recId") %>'
                    Text='<%# Eval("name") + " " + Eval("surname") + " (user type " + Eval("userType") + ")" %>' /></p>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
