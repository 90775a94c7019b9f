<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_surfaceGrids" %>
<asp:Panel ID="pnlGridOptions" runat="server" CssClass="surface-grid-options form-horizontal">
    <p><asp:Label ID="lblGridSurface" runat="server" /></p>
    <div class="form-group">
        <asp:Label ID="lblPagingCount" runat="server" AssociatedControlID="txtPagingCount" Text="Rows per page" />
        <asp:TextBox ID="txtPagingCount" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblDefaultSort" runat="server" AssociatedControlID="txtDefaultSort" Text="Default sort (e.g. dateCreated DESC)" />
        <asp:TextBox ID="txtDefaultSort" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblEditType" runat="server" AssociatedControlID="ddlEditType" Text="Edit type" />
        <asp:DropDownList ID="ddlEditType" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:CheckBox ID="chkAllowFilter" runat="server" Text="Allow filter" />
        <asp:CheckBox ID="chkAllowEdit" runat="server" Text="Allow edit" />
        <asp:CheckBox ID="chkAllowView" runat="server" Text="Allow view" />
        <asp:CheckBox ID="chkAllowClone" runat="server" Text="Allow clone" />
        <asp:CheckBox ID="chkAllowRemove" runat="server" Text="Allow remove" />
        <asp:CheckBox ID="chkIsTabbed" runat="server" Text="Tabbed" />
        <asp:CheckBox ID="chkShowAggregate" runat="server" Text="Show aggregate" />
        <asp:CheckBox ID="chkShowWizardStatus" runat="server" Text="Show wizard status" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblAddAccessType" runat="server" AssociatedControlID="ddlAddAccessType" Text="Add: lowest user type" />
        <asp:DropDownList ID="ddlAddAccessType" runat="server" CssClass="form-control" />
        <asp:Label ID="lblEditAccessType" runat="server" AssociatedControlID="ddlEditAccessType" Text="Edit: lowest user type" />
        <asp:DropDownList ID="ddlEditAccessType" runat="server" CssClass="form-control" />
        <asp:Label ID="lblViewAccessType" runat="server" AssociatedControlID="ddlViewAccessType" Text="View: lowest user type" />
        <asp:DropDownList ID="ddlViewAccessType" runat="server" CssClass="form-control" />
        <asp:Label ID="lblCloneAccessType" runat="server" AssociatedControlID="ddlCloneAccessType" Text="Clone: lowest user type" />
        <asp:DropDownList ID="ddlCloneAccessType" runat="server" CssClass="form-control" />
        <asp:Label ID="lblRemoveAccessType" runat="server" AssociatedControlID="ddlRemoveAccessType" Text="Remove: lowest user type" />
        <asp:DropDownList ID="ddlRemoveAccessType" runat="server" CssClass="form-control" />
    </div>
    <asp:Button ID="btnSaveGridOptions" runat="server" Text="Save grid options" CssClass="btn btn-primary" OnClick="btnSaveGridOptions_Click" />
    <asp:Label ID="lblGridOptionsResult" runat="server" />
</asp:Panel>
