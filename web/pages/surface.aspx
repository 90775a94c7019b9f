<%@ Page Language="C#" AutoEventWireup="true" Inherits="pages_surface" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Surface</title>
    <link rel="stylesheet" href="/javascript/bootstrap/css/bootstrap.min.css" />
    <script src="/javascript/jquery/jquery.min.js"></script>
    <script src="/javascript/bootstrap/js/bootstrap.min.js"></script>
    <script>
        // called by the surfaces' startup scripts: close the open dialogs; post the whole page back (not through
        // its update panels) to show a saved note or file; open a form's groups (a comma list of ids); show tab
        // index of the tab list with id tabs
        function CloseAllModals() { $('.modal').modal('hide'); }
        function forcePostBack(id) { var f = document.forms[0]; f.__EVENTTARGET.value = id; f.__EVENTARGUMENT.value = ''; f.submit(); }
        function ExpandSurfaceGroupAccordian(ids) { $.each(ids.split(','), function (i, id) { if (id) $(document.getElementById(id)).collapse('show'); }); }
        function setCurrentTab(index, tabs) { $('#' + tabs + ' > li > a').eq(index).tab('show'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <p><a href="/home">Home</a></p>
        <asp:Label ID="lblMessage" runat="server" />
        <asp:PlaceHolder ID="plcSurface" runat="server" />
        <%-- the child surfaces a surface opens (it looks them up on its parent: this page) --%>
        <asp:UpdatePanel ID="upChildApp" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <h2><asp:Label ID="lblChildAppTitle" runat="server" /></h2>
                <asp:PlaceHolder ID="plcChildApp" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdatePanel ID="upChildAppSub" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <h3><asp:Label ID="lblChildAppTitleSub" runat="server" /></h3>
                <asp:PlaceHolder ID="plcChildAppSub" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
