<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_surfaceLookups" %>
<asp:Panel ID="pnlLookups" runat="server" CssClass="surface-lookups">
    <div class="form-group">
        <asp:Label ID="lblLookupCategory" runat="server" AssociatedControlID="ddlLookupCategory" Text="Picklist" />
        <asp:DropDownList ID="ddlLookupCategory" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddlLookupCategory_SelectedIndexChanged" />
    </div>
    <asp:Repeater ID="rptLookups" runat="server" OnItemCommand="rptLookups_ItemCommand">
        <HeaderTemplate><table class="table table-condensed"><tr><th>Value</th><th>Code</th><th>Asks a reason</th><th>Active</th><th></th></tr></HeaderTemplate>
        <ItemTemplate>
            <tr>
                <td><%# Server.HtmlEncode(Convert.ToString(Eval("display"))) %></td>
                <td><%# Server.HtmlEncode(Convert.ToString(Eval("customCode"))) %></td>
                <td><%# (bool)Eval("wantsReason") ? "yes" : "no" %></td>
                <td><%# (bool)Eval("isActive") ? "yes" : "no" %></td>
                <td><asp:LinkButton ID="lnkEditLookup" runat="server" CommandName="edit" CommandArgument='<%# Eval("recId") %>' Text="Edit" /></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
    <asp:Panel ID="pnlEditLookup" runat="server">
        <div class="form-group">
            <asp:Label ID="lblLookupDisplay" runat="server" AssociatedControlID="txtLookupDisplay" Text="New value" />
            <asp:TextBox ID="txtLookupDisplay" runat="server" CssClass="form-control" />
            <asp:Label ID="lblLookupCode" runat="server" AssociatedControlID="txtLookupCode" Text="Code" />
            <asp:TextBox ID="txtLookupCode" runat="server" CssClass="form-control" />
            <asp:CheckBox ID="chkLookupWantsReason" runat="server" Text="Asks a reason" />
            <asp:CheckBox ID="chkLookupActive" runat="server" Text="Active" Checked="true" />
        </div>
        <asp:Button ID="btnSaveLookup" runat="server" Text="Save value" CssClass="btn btn-primary" OnClick="btnSaveLookup_Click" />
        <asp:Button ID="btnNewLookup" runat="server" Text="New value" CssClass="btn btn-default" OnClick="btnNewLookup_Click" />
    </asp:Panel>
    <asp:Label ID="lblLookupResult" runat="server" />
</asp:Panel>
