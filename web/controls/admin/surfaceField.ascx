<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_surfaceField" %>
<asp:Panel ID="pnlSurfaceField" runat="server" CssClass="surface-field-editor form-horizontal">
    <p><asp:Label ID="lblFieldTitle" runat="server" /></p>
    <div class="form-group">
        <asp:Label ID="lblFieldName" runat="server" AssociatedControlID="txtFieldName" Text="Name (letters, digits and _)" />
        <asp:TextBox ID="txtFieldName" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblFieldDisplay" runat="server" AssociatedControlID="txtFieldDisplay" Text="Caption" />
        <asp:TextBox ID="txtFieldDisplay" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblFieldType" runat="server" AssociatedControlID="ddlFieldType" Text="Type" />
        <asp:DropDownList ID="ddlFieldType" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblFieldParent" runat="server" AssociatedControlID="ddlFieldParent" Text="In tab / group" />
        <asp:DropDownList ID="ddlFieldParent" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblFieldSequence" runat="server" AssociatedControlID="txtFieldSequence" Text="Position" />
        <asp:TextBox ID="txtFieldSequence" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblFieldAccessLevel" runat="server" AssociatedControlID="ddlFieldAccessLevel" Text="Lowest user type that sees it" />
        <asp:DropDownList ID="ddlFieldAccessLevel" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblFieldLookupCategory" runat="server" AssociatedControlID="ddlFieldLookupCategory" Text="Picklist (pick lists, radio and check box lists)" />
        <asp:DropDownList ID="ddlFieldLookupCategory" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblFieldRelationalSurface" runat="server" AssociatedControlID="ddlFieldRelationalSurface" Text="Child surface (child surface grids)" />
        <asp:DropDownList ID="ddlFieldRelationalSurface" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblFieldModule" runat="server" AssociatedControlID="ddlFieldModule" Text="Module (controlled fields)" />
        <asp:DropDownList ID="ddlFieldModule" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblFieldDateType" runat="server" AssociatedControlID="ddlFieldDateType" Text="Date type (dates)" />
        <asp:DropDownList ID="ddlFieldDateType" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:Label ID="lblFieldDefaultValue" runat="server" AssociatedControlID="txtFieldDefaultValue" Text="Default value" />
        <asp:TextBox ID="txtFieldDefaultValue" runat="server" CssClass="form-control" />
    </div>
    <div class="form-group">
        <asp:CheckBox ID="chkFieldIsActive" runat="server" Text="Active" />
        <asp:CheckBox ID="chkFieldRequired" runat="server" Text="Required" />
        <asp:CheckBox ID="chkFieldIsGrid" runat="server" Text="Shown in the grid" />
        <asp:CheckBox ID="chkFieldIsFilter" runat="server" Text="Grid filter" />
        <asp:CheckBox ID="chkFieldIsReadOnly" runat="server" Text="Read-only" />
        <asp:CheckBox ID="chkFieldIsUnique" runat="server" Text="Unique" />
        <asp:CheckBox ID="chkFieldIsCloneable" runat="server" Text="Cloned" />
        <asp:CheckBox ID="chkFieldIsComparable" runat="server" Text="Compared" />
        <asp:CheckBox ID="chkFieldEnableBulkUpdate" runat="server" Text="Bulk update" />
        <asp:CheckBox ID="chkFieldIsCurrency" runat="server" Text="Currency" />
        <asp:CheckBox ID="chkFieldDefaultToCurrent" runat="server" Text="Defaults to now / the current user" />
        <asp:CheckBox ID="chkFieldIsControlled" runat="server" Text="Controlled (confidential)" />
        <asp:CheckBox ID="chkFieldAlternateView" runat="server" Text="Alternate view" />
        <asp:CheckBox ID="chkFieldIsHidden" runat="server" Text="Hidden" />
        <asp:CheckBox ID="chkFieldIsHiddenFromForm" runat="server" Text="Hidden from the form" />
        <asp:CheckBox ID="chkFieldIsHiddenFromView" runat="server" Text="Hidden from the view" />
        <asp:CheckBox ID="chkFieldIsHiddenFromWizzard" runat="server" Text="Hidden from the wizard" />
    </div>
    <asp:Label ID="lblFieldResult" runat="server" />
</asp:Panel>
