<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_surfaceLookupCategories" %>
<asp:Panel ID="pnlLookupCategories" runat="server" CssClass="surface-lookup-categories">
    <asp:Repeater ID="rptCategories" runat="server" OnItemCommand="rptCategories_ItemCommand">
        <HeaderTemplate><table class="table table-condensed"><tr><th>Picklist</th><th>Active</th><th></th></tr></HeaderTemplate>
        <ItemTemplate>
            <tr>
                <td><%# Server.HtmlEncode(Convert.ToString(Eval("lookupCategory"))) %></td>
                <td><%# (bool)Eval("isActive") ? "yes" : "no" %></td>
                <td><asp:LinkButton ID="lnkEditCategory" runat="server" CommandName="edit" CommandArgument='<%# Eval("recId") %>' Text="Edit" /></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
    <div class="form-group">
        <asp:Label ID="lblCategoryName" runat="server" AssociatedControlID="txtCategoryName" Text="New picklist" />
        <asp:TextBox ID="txtCategoryName" runat="server" CssClass="form-control" />
        <asp:CheckBox ID="chkCategoryActive" runat="server" Text="Active" Checked="true" />
    </div>
    <asp:Button ID="btnSaveCategory" runat="server" Text="Save picklist" CssClass="btn btn-primary" OnClick="btnSaveCategory_Click" />
    <asp:Button ID="btnNewCategory" runat="server" Text="New picklist" CssClass="btn btn-default" OnClick="btnNewCategory_Click" />
    <asp:Label ID="lblCategoryResult" runat="server" />
</asp:Panel>
