<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_userLink" %>
<asp:UpdatePanel ID="upUserLink" runat="server">
    <ContentTemplate>
        <asp:Panel ID="pnlUserLink" runat="server" CssClass="surface-user-link">
            <p>Linked user: <asp:Label ID="lblLinkedUser" runat="server" /></p>
            <asp:DropDownList ID="ddUsers" runat="server" CssClass="form-control" />
            <asp:Button ID="btnLinkUser" runat="server" Text="Link user" CssClass="btn btn-primary" OnClick="btnLinkUser_Click" />
            <asp:Button ID="btnRemoveUserLink" runat="server" Text="Remove link" CssClass="btn btn-default" OnClick="btnRemoveUserLink_Click" />
            <asp:Label ID="lblUserLinkResult" runat="server" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>
