<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_custom_ExaminationAuthoringandModeration_form" %>
<%@ Register TagPrefix="uc" TagName="surfacenotes" Src="~/controls/module/surfacenotes.ascx" %>
<%@ Register TagPrefix="uc" TagName="attachments" Src="~/controls/admin/attachments.ascx" %>
<%@ Register TagPrefix="uc" TagName="imageUpload" Src="~/controls/admin/imageUpload.ascx" %>
<%@ Register TagPrefix="uc" TagName="userLink" Src="~/controls/module/userLink.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceField" Src="~/controls/admin/surfaceField.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookups" Src="~/controls/admin/surfaceLookups.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookupCategories" Src="~/controls/admin/surfaceLookupCategories.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceGrids" Src="~/controls/admin/surfaceGrids.ascx" %>
<style>.noShow, .noShowSurfaceAdd { display: none; }</style>
<script type="text/javascript">
    function copyToClipboard(selector) { var box = document.getElementById(selector.replace('#', '')); if (box) { box.select(); document.execCommand('copy'); } }
</script>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <h2><asp:Label ID="lblPanelHeading" runat="server" Text="Examination authoring and moderation" /> <small><asp:Label ID="lblSurfaceName" runat="server" /></small></h2>
        <asp:LinkButton ID="btnNew" runat="server" Text="New" OnClick="btnNew_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkGridView" runat="server" Text="Grid view" OnClick="lnkGridView_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkCompareView" runat="server" Text="View" OnClick="lnkCompareView_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkRefresh" runat="server" Text="Refresh" OnClick="lnkRefresh_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:LinkButton ID="lnkBack" runat="server" Text="Back" OnClick="btnClose_Click" CausesValidation="false" />
        <asp:LinkButton ID="btnBulkUpdate" runat="server" Text="Bulk update" OnClick="btnBulkUpdate_Click" CausesValidation="false" />
        <div class="surface-design">
            <asp:CheckBox ID="chkToggleLayout" runat="server" Text="Design layout" AutoPostBack="true" OnCheckedChanged="chkToggleLayout_CheckedChanged" />
            <asp:Button ID="btnNewField" runat="server" Text="New field" OnClick="btnNewField_Click" CausesValidation="false" />
            <asp:Label ID="lblPipe1" runat="server" Text="|" />
            <asp:Button ID="btnGrid" runat="server" Text="Grid options" OnClick="btnGrid_Click" CausesValidation="false" />
            <asp:Label ID="lblPipe2" runat="server" Text="|" />
            <asp:Button ID="btnLookCat" runat="server" Text="Picklist categories" OnClientClick="return false;" CausesValidation="false" data-toggle="modal" data-target="#modLookupCategories" />
            <asp:LinkButton ID="btnManagePicklists" runat="server" Text="Picklists" OnClick="btnManagePicklists_Click" CausesValidation="false" />
            <asp:LinkButton ID="btnSavePositions" runat="server" Text="Save positions" OnClick="btnSavePositions_Click" CausesValidation="false" />
        </div>
    </ContentTemplate>
</asp:UpdatePanel>

<asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false"></asp:Panel>

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
<asp:Panel ID="pnlSurfaceForm" runat="server">
<asp:ValidationSummary ID="valSumSurface" runat="server" CssClass="text-danger" />
<asp:Panel ID="pnlResult" runat="server" Visible="false"><asp:Label ID="lblResult" runat="server" /></asp:Panel>
<asp:UpdatePanel ID="upNone_SubjectSummary" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divfNone_SubjectSummary" runat="server" class="surface-summary">
<asp:Panel ID="pnlInlineNone_SubjectSummary" runat="server" Visible="false" CssClass="surface-inline">
    <asp:LinkButton ID="lnkInAdNone_SubjectSummary" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInEdNone_SubjectSummary" runat="server" Text="Edit group" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelNone_SubjectSummary" runat="server" Text="Remove group" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    <a id="lnkInMoveNone_SubjectSummary" runat="server" href="#">Move</a>
</asp:Panel>
<div id="srtNone_SubjectSummary_SubjectName" runat="server"><asp:Label ID="lblNone_SubjectSummary_SubjectNameLabel" runat="server" Text="Subject" />: <asp:Label ID="lblNone_SubjectSummary_SubjectNameValue" runat="server" />
    <asp:Panel ID="pnlInlineNone_SubjectSummary_SubjectName" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdNone_SubjectSummary_SubjectName" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelNone_SubjectSummary_SubjectName" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtNone_SubjectSummary_Level" runat="server"><asp:Label ID="lblNone_SubjectSummary_LevelLabel" runat="server" Text="Level" />: <asp:Label ID="lblNone_SubjectSummary_LevelValue" runat="server" />
    <asp:Panel ID="pnlInlineNone_SubjectSummary_Level" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdNone_SubjectSummary_Level" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelNone_SubjectSummary_Level" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtNone_SubjectSummary_DocumentPassword" runat="server"><asp:Label ID="lblNone_SubjectSummary_DocumentPasswordLabel" runat="server" Text="Document password" />: <asp:Label ID="lblNone_SubjectSummary_DocumentPasswordValue" runat="server" />
    <asp:Panel ID="pnlInlineNone_SubjectSummary_DocumentPassword" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdNone_SubjectSummary_DocumentPassword" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelNone_SubjectSummary_DocumentPassword" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtNone_SubjectSummary_Status" runat="server"><asp:Label ID="lblNone_SubjectSummary_StatusLabel" runat="server" Text="Status" />: <asp:Label ID="lblNone_SubjectSummary_StatusValue" runat="server" />
    <asp:Panel ID="pnlInlineNone_SubjectSummary_Status" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdNone_SubjectSummary_Status" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelNone_SubjectSummary_Status" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
</div>
</ContentTemplate></asp:UpdatePanel>
<ul id="fsurfaceTabsExaminationAuthoringandModeration" class="nav nav-tabs">
    <li id="li_fSubjectOverview" runat="server" class="active"><a href="#fSubjectOverview"><asp:Label ID="lbl_fSubjectOverview" runat="server" Text="Subject overview" /></a></li>
    <li id="li_fDocumentsandModeration" runat="server" class=""><a href="#fDocumentsandModeration"><asp:Label ID="lbl_fDocumentsandModeration" runat="server" Text="Documents and moderation" /></a></li>
    <li id="li_fInternalCollaborationLog" runat="server" class=""><a href="#fInternalCollaborationLog"><asp:Label ID="lbl_fInternalCollaborationLog" runat="server" Text="Internal collaboration log" /></a></li>
    <li id="li_fExternalCollaborationLog" runat="server" class=""><a href="#fExternalCollaborationLog"><asp:Label ID="lbl_fExternalCollaborationLog" runat="server" Text="External collaboration log" /></a></li>
</ul>
<div id="fSubjectOverview" class="tab-pane">
<span id="fSubjectOverviewHidden2001" runat="server" class="noShow"></span>
<asp:UpdatePanel ID="upSubjectOverview_SubjectInformation" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divfSubjectOverview_SubjectInformation" runat="server">
<h4>Subject information</h4>
<asp:Panel ID="pnlInlineSubjectOverview_SubjectInformation" runat="server" Visible="false" CssClass="surface-inline">
    <asp:LinkButton ID="lnkInAdSubjectOverview_SubjectInformation" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectInformation" runat="server" Text="Edit group" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectInformation" runat="server" Text="Remove group" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    <a id="lnkInMoveSubjectOverview_SubjectInformation" runat="server" href="#">Move</a>
</asp:Panel>
<div id="srtSubjectOverview_SubjectInformation_Year" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectInformation_Year" runat="server" AssociatedControlID="SubjectOverview_SubjectInformation_Year" Text="Year" />
    <asp:TextBox ID="SubjectOverview_SubjectInformation_Year" runat="server" MaxLength="4" />
    <asp:RequiredFieldValidator ID="reqSubjectOverview_SubjectInformation_Year" runat="server" ControlToValidate="SubjectOverview_SubjectInformation_Year" ErrorMessage="Year is required." Text="Year is required." Display="Dynamic" CssClass="text-danger" />
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectInformation_Year" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectInformation_Year" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectInformation_Year" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectInformation_Type" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectInformation_Type" runat="server" AssociatedControlID="SubjectOverview_SubjectInformation_Type" Text="Type" />
    <asp:DropDownList ID="SubjectOverview_SubjectInformation_Type" runat="server" AutoPostBack="true" OnSelectedIndexChanged="surfaceDropDownList_SelectedIndexChanged"><asp:ListItem Value="0" Text="Select" /><asp:ListItem Value="2001" Text="Final examination" /><asp:ListItem Value="2002" Text="Supplementary examination" /></asp:DropDownList>
    <asp:RequiredFieldValidator ID="reqSubjectOverview_SubjectInformation_Type" runat="server" ControlToValidate="SubjectOverview_SubjectInformation_Type" InitialValue="0" ErrorMessage="Type is required." Text="Type is required." Display="Dynamic" CssClass="text-danger" />
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectInformation_Type" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectInformation_Type" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectInformation_Type" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectInformation_Level" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectInformation_Level" runat="server" AssociatedControlID="SubjectOverview_SubjectInformation_Level" Text="Level" />
    <asp:DropDownList ID="SubjectOverview_SubjectInformation_Level" runat="server" AutoPostBack="true" OnSelectedIndexChanged="surfaceDropDownList_SelectedIndexChanged"><asp:ListItem Value="0" Text="Select" /><asp:ListItem Value="1001" Text="NQF Level 2" /><asp:ListItem Value="1002" Text="NQF Level 3" /><asp:ListItem Value="1003" Text="NQF Level 4" /></asp:DropDownList>
    <asp:RequiredFieldValidator ID="reqSubjectOverview_SubjectInformation_Level" runat="server" ControlToValidate="SubjectOverview_SubjectInformation_Level" InitialValue="0" ErrorMessage="Level is required." Text="Level is required." Display="Dynamic" CssClass="text-danger" />
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectInformation_Level" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectInformation_Level" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectInformation_Level" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectInformation_Paper" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectInformation_Paper" runat="server" AssociatedControlID="SubjectOverview_SubjectInformation_Paper" Text="Paper" />
    <asp:DropDownList ID="SubjectOverview_SubjectInformation_Paper" runat="server"><asp:ListItem Value="0" Text="Select" /><asp:ListItem Value="2004" Text="Paper 1" /><asp:ListItem Value="2005" Text="Paper 2" /><asp:ListItem Value="2006" Text="Paper 3" /></asp:DropDownList>
    <asp:RequiredFieldValidator ID="reqSubjectOverview_SubjectInformation_Paper" runat="server" ControlToValidate="SubjectOverview_SubjectInformation_Paper" InitialValue="0" ErrorMessage="Paper is required." Text="Paper is required." Display="Dynamic" CssClass="text-danger" />
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectInformation_Paper" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectInformation_Paper" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectInformation_Paper" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectInformation_SubjectName" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectInformation_SubjectName" runat="server" AssociatedControlID="SubjectOverview_SubjectInformation_SubjectName" Text="Subject" />
    <asp:DropDownList ID="SubjectOverview_SubjectInformation_SubjectName" runat="server" AutoPostBack="true" OnSelectedIndexChanged="surfaceDropDownList_SelectedIndexChanged"><asp:ListItem Value="0" Text="Select" /></asp:DropDownList>
    <asp:RequiredFieldValidator ID="reqSubjectOverview_SubjectInformation_SubjectName" runat="server" ControlToValidate="SubjectOverview_SubjectInformation_SubjectName" InitialValue="0" ErrorMessage="Subject is required." Text="Subject is required." Display="Dynamic" CssClass="text-danger" />
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectInformation_SubjectName" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectInformation_SubjectName" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectInformation_SubjectName" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectInformation_SubjectCode" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectInformation_SubjectCode" runat="server" AssociatedControlID="SubjectOverview_SubjectInformation_SubjectCode" Text="Subject code" />
    <asp:TextBox ID="SubjectOverview_SubjectInformation_SubjectCode" runat="server" />
    <asp:RequiredFieldValidator ID="reqSubjectOverview_SubjectInformation_SubjectCode" runat="server" ControlToValidate="SubjectOverview_SubjectInformation_SubjectCode" ErrorMessage="Subject code is required." Text="Subject code is required." Display="Dynamic" CssClass="text-danger" />
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectInformation_SubjectCode" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectInformation_SubjectCode" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectInformation_SubjectCode" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectInformation_Status" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectInformation_Status" runat="server" AssociatedControlID="SubjectOverview_SubjectInformation_Status" Text="Status" />
    <asp:DropDownList ID="SubjectOverview_SubjectInformation_Status" runat="server"><asp:ListItem Value="0" Text="Select" /><asp:ListItem Value="1" Text="Exam documents uploaded" /><asp:ListItem Value="2" Text="Revised documents uploaded" /><asp:ListItem Value="3" Text="Ready for external moderation" /><asp:ListItem Value="4" Text="External moderation in progress" /><asp:ListItem Value="5" Text="Back from external moderation" /><asp:ListItem Value="6" Text="External moderation complete" /></asp:DropDownList>
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectInformation_Status" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectInformation_Status" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectInformation_Status" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectInformation_DocumentPassword" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectInformation_DocumentPassword" runat="server" AssociatedControlID="SubjectOverview_SubjectInformation_DocumentPassword" Text="Document password" />
    <asp:TextBox ID="SubjectOverview_SubjectInformation_DocumentPassword" runat="server" />
    <asp:RequiredFieldValidator ID="reqSubjectOverview_SubjectInformation_DocumentPassword" runat="server" ControlToValidate="SubjectOverview_SubjectInformation_DocumentPassword" ErrorMessage="Document password is required." Text="Document password is required." Display="Dynamic" CssClass="text-danger" />
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectInformation_DocumentPassword" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectInformation_DocumentPassword" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectInformation_DocumentPassword" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div class="form-group"><label>Time since status change</label> <asp:TextBox ID="SubjectOverview_SubjectInformation_TimeSinceStatusChange" runat="server" ReadOnly="true" /></div>
<div id="srtSubjectOverview_SubjectInformation_PasswordPlaceholder" runat="server"><div id="divSubjectOverview_SubjectInformation_PasswordPlaceholder" runat="server"><asp:PlaceHolder ID="SubjectOverview_SubjectInformation_PasswordPlaceholder" runat="server" /></div>
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectInformation_PasswordPlaceholder" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectInformation_PasswordPlaceholder" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectInformation_PasswordPlaceholder" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectInformation_CopyToClipboard" runat="server"><asp:Button ID="SubjectOverview_SubjectInformation_CopyToClipboard" runat="server" Text="Copy password" CausesValidation="false" />
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectInformation_CopyToClipboard" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectInformation_CopyToClipboard" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectInformation_CopyToClipboard" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
</div>
</ContentTemplate></asp:UpdatePanel>
<asp:UpdatePanel ID="upSubjectOverview_SubjectResources" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divfSubjectOverview_SubjectResources" runat="server">
<h4>Subject resources</h4>
<asp:Panel ID="pnlInlineSubjectOverview_SubjectResources" runat="server" Visible="false" CssClass="surface-inline">
    <asp:LinkButton ID="lnkInAdSubjectOverview_SubjectResources" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectResources" runat="server" Text="Edit group" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectResources" runat="server" Text="Remove group" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    <a id="lnkInMoveSubjectOverview_SubjectResources" runat="server" href="#">Move</a>
</asp:Panel>
<div id="srtSubjectOverview_SubjectResources_Examiner" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectResources_Examiner" runat="server" AssociatedControlID="SubjectOverview_SubjectResources_Examiner" Text="Examiner" />
    <asp:DropDownList ID="SubjectOverview_SubjectResources_Examiner" runat="server"><asp:ListItem Value="0" Text="Select" /></asp:DropDownList>
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectResources_Examiner" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectResources_Examiner" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectResources_Examiner" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectResources_InternalModerator" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectResources_InternalModerator" runat="server" AssociatedControlID="SubjectOverview_SubjectResources_InternalModerator" Text="Internal moderator" />
    <asp:DropDownList ID="SubjectOverview_SubjectResources_InternalModerator" runat="server"><asp:ListItem Value="0" Text="Select" /></asp:DropDownList>
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectResources_InternalModerator" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectResources_InternalModerator" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectResources_InternalModerator" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectResources_Reviewer" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectResources_Reviewer" runat="server" AssociatedControlID="SubjectOverview_SubjectResources_Reviewer" Text="Reviewer" />
    <asp:DropDownList ID="SubjectOverview_SubjectResources_Reviewer" runat="server"><asp:ListItem Value="0" Text="Select" /></asp:DropDownList>
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectResources_Reviewer" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectResources_Reviewer" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectResources_Reviewer" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectResources_ExternalModerator" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectResources_ExternalModerator" runat="server" AssociatedControlID="SubjectOverview_SubjectResources_ExternalModerator" Text="External moderator" />
    <asp:DropDownList ID="SubjectOverview_SubjectResources_ExternalModerator" runat="server"><asp:ListItem Value="0" Text="Select" /></asp:DropDownList>
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectResources_ExternalModerator" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectResources_ExternalModerator" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectResources_ExternalModerator" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
<div id="srtSubjectOverview_SubjectResources_AssessmentSpecialist" runat="server" class="form-group">
    <asp:Label ID="lblSubjectOverview_SubjectResources_AssessmentSpecialist" runat="server" AssociatedControlID="SubjectOverview_SubjectResources_AssessmentSpecialist" Text="Assessment specialist" />
    <asp:DropDownList ID="SubjectOverview_SubjectResources_AssessmentSpecialist" runat="server"><asp:ListItem Value="0" Text="Select" /></asp:DropDownList>
    <asp:Panel ID="pnlInlineSubjectOverview_SubjectResources_AssessmentSpecialist" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdSubjectOverview_SubjectResources_AssessmentSpecialist" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelSubjectOverview_SubjectResources_AssessmentSpecialist" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
</div>
</ContentTemplate></asp:UpdatePanel>
<a id="btnSubjectOverviewLeft" runat="server" href="#">&laquo; Previous</a> <a id="btnSubjectOverviewRight" runat="server" href="#">Next &raquo;</a>
</div>
<div id="fDocumentsandModeration" class="tab-pane">
<span id="fDocumentsandModerationHidden2002" runat="server" class="noShow"></span>
<asp:UpdatePanel ID="upDocumentsandModeration_ExaminationDocumentPacks" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divfDocumentsandModeration_ExaminationDocumentPacks" runat="server">
<h4>Examination document packs</h4>
<asp:Panel ID="pnlInlineDocumentsandModeration_ExaminationDocumentPacks" runat="server" Visible="false" CssClass="surface-inline">
    <asp:LinkButton ID="lnkInAdDocumentsandModeration_ExaminationDocumentPacks" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInEdDocumentsandModeration_ExaminationDocumentPacks" runat="server" Text="Edit group" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelDocumentsandModeration_ExaminationDocumentPacks" runat="server" Text="Remove group" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    <a id="lnkInMoveDocumentsandModeration_ExaminationDocumentPacks" runat="server" href="#">Move</a>
</asp:Panel>
<div id="srtExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server">
<div id="divExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server">
<asp:LinkButton ID="btnNewChild_3037_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server" Text="New document pack" Visible="false" CausesValidation="false" />
<asp:UpdatePanel ID="upSurfaceGrid3041_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server" UpdateMode="Conditional"><ContentTemplate>
<asp:Panel ID="pnlSurfaceGrid_2_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server">
<asp:Repeater ID="rptExaminationDocumentPackChild0ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server" OnItemCreated="rptSurfaceGrid_ItemCreated" OnItemDataBound="rptSurfaceGrid_ItemDataBound" OnPreRender="rptSurfaceGrid_PreRender">
    <HeaderTemplate>
        <table class="table surface-child-grid">
            <thead><tr>
                <th>Document pack</th><th>Revision</th>
                <th id="thStatus" runat="server">Status</th>
                <th id="thUserLink" runat="server">User</th><th>Hand-offs</th>
                <th id="thEdit" runat="server">Edit</th>
                <th id="thView" runat="server">View</th>
                <th id="thClone" runat="server">Clone</th>
                <th id="thRemove" runat="server">Delete</th>
            </tr></thead>
            <tbody>
    </HeaderTemplate>
    <ItemTemplate>
            <tr>
                <td><%# Server.HtmlEncode(Convert.ToString(Eval("DocumentPackInformation_DocumentPack"))) %><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /></td>
                <td><%# Server.HtmlEncode(Convert.ToString(Eval("DocumentPackInformation_Revision"))) %></td>
                <td id="tdStatus" runat="server" visible="false"></td>
                <td id="tdUserLink" runat="server"><asp:LinkButton ID="lnkUserLink" runat="server" Text="User" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkUserLink_Click" CausesValidation="false" /></td>
                <td><asp:LinkButton ID="btnDebtors" runat="server" Text="Debtors" CommandArgument='<%# Eval("itemId") %>' OnClick="btnDebtors_Click" CausesValidation="false" />
                    <asp:LinkButton ID="btnSales" runat="server" Text="Sales" CommandArgument='<%# Eval("itemId") %>' OnClick="btnSales_Click" CausesValidation="false" />
                    <asp:LinkButton ID="btnMediswitch" runat="server" Text="Mediswitch" CommandArgument='<%# Eval("itemId") %>' OnClick="btnMediswitch_Click" CausesValidation="false" />
                    <asp:LinkButton ID="btnComposite" runat="server" Text="Composite" CommandArgument='<%# Eval("itemId") %>' OnClick="btnComposite_Click" CausesValidation="false" /></td>
                <td id="tdEdit" runat="server"><asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td>
                <td id="tdView" runat="server"><asp:LinkButton ID="lnkView" runat="server" Text="View" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td>
                <td id="tdClone" runat="server"><asp:LinkButton ID="lnkClone" runat="server" Text="Clone" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td>
                <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Delete" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" OnClientClick="return confirm('Delete this document pack?');" /></td>
            </tr>
    </ItemTemplate>
    <FooterTemplate>
            </tbody>
            <tfoot><tr>
                <td colspan="2"></td>
                <td id="tfStatus" runat="server"></td>
                <td id="tfUserLink" runat="server"></td><td></td>
                <td id="tfEdit" runat="server"></td>
                <td id="tfView" runat="server"></td>
                <td id="tfClone" runat="server"></td>
                <td id="tfRemove" runat="server"></td>
            </tr></tfoot>
        </table>
    </FooterTemplate>
</asp:Repeater>
</asp:Panel>
</ContentTemplate></asp:UpdatePanel>
</div>
    <asp:Panel ID="pnlInlineExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
</div>
</ContentTemplate></asp:UpdatePanel>
<a id="btnDocumentsandModerationLeft" runat="server" href="#">&laquo; Previous</a> <a id="btnDocumentsandModerationRight" runat="server" href="#">Next &raquo;</a>
</div>
<div id="fInternalCollaborationLog" class="tab-pane">
<span id="fInternalCollaborationLogHidden2003" runat="server" class="noShow"></span>
<asp:UpdatePanel ID="upInternalCollaborationLog_CollaborationLogExaminerandInternalModerator" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divfInternalCollaborationLog_CollaborationLogExaminerandInternalModerator" runat="server">
<h4>Collaboration log: examiner and internal moderator</h4>
<asp:Panel ID="pnlInlineInternalCollaborationLog_CollaborationLogExaminerandInternalModerator" runat="server" Visible="false" CssClass="surface-inline">
    <asp:LinkButton ID="lnkInAdInternalCollaborationLog_CollaborationLogExaminerandInternalModerator" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInEdInternalCollaborationLog_CollaborationLogExaminerandInternalModerator" runat="server" Text="Edit group" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelInternalCollaborationLog_CollaborationLogExaminerandInternalModerator" runat="server" Text="Remove group" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    <a id="lnkInMoveInternalCollaborationLog_CollaborationLogExaminerandInternalModerator" runat="server" href="#">Move</a>
</asp:Panel>
<div id="srtInternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails" runat="server">
<uc:surfacenotes ID="InternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails" runat="server" />
    <asp:Panel ID="pnlInlineInternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdInternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelInternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
</div>
</ContentTemplate></asp:UpdatePanel>
<a id="btnInternalCollaborationLogLeft" runat="server" href="#">&laquo; Previous</a> <a id="btnInternalCollaborationLogRight" runat="server" href="#">Next &raquo;</a>
</div>
<div id="fExternalCollaborationLog" class="tab-pane">
<span id="fExternalCollaborationLogHidden2004" runat="server" class="noShow"></span>
<asp:UpdatePanel ID="upExternalCollaborationLog_CollaborationLogAllStakeholders" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divfExternalCollaborationLog_CollaborationLogAllStakeholders" runat="server">
<h4>Collaboration log: all stakeholders</h4>
<asp:Panel ID="pnlInlineExternalCollaborationLog_CollaborationLogAllStakeholders" runat="server" Visible="false" CssClass="surface-inline">
    <asp:LinkButton ID="lnkInAdExternalCollaborationLog_CollaborationLogAllStakeholders" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInEdExternalCollaborationLog_CollaborationLogAllStakeholders" runat="server" Text="Edit group" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalCollaborationLog_CollaborationLogAllStakeholders" runat="server" Text="Remove group" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    <a id="lnkInMoveExternalCollaborationLog_CollaborationLogAllStakeholders" runat="server" href="#">Move</a>
</asp:Panel>
<div id="srtExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetails" runat="server">
<uc:surfacenotes ID="ExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetails" runat="server" />
    <asp:Panel ID="pnlInlineExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetails" runat="server" Visible="false" CssClass="surface-inline">
        <asp:LinkButton ID="lnkInEdExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetails" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkInDelExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetails" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
    </asp:Panel>
</div>
</div>
</ContentTemplate></asp:UpdatePanel>
<a id="btnExternalCollaborationLogLeft" runat="server" href="#">&laquo; Previous</a> <a id="btnExternalCollaborationLogRight" runat="server" href="#">Next &raquo;</a>
</div>
</asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>

<asp:Panel ID="pnlUserLink" runat="server" Visible="false">
    <label>Linked user</label> <asp:DropDownList ID="ddUserLink" runat="server" />
</asp:Panel>

<asp:UpdatePanel ID="upButtons" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <asp:Panel ID="pnlWizzardButtons" runat="server" Visible="false">
            <asp:Button ID="btnPrevious" runat="server" Text="Previous" OnClick="btnPrevious_Click" CausesValidation="false" />
            <asp:Button ID="btnCancelWizzard" runat="server" Text="Cancel" OnClick="btnCancelWizzard_Click" CausesValidation="false" />
            <asp:Button ID="btnNext" runat="server" Text="Next" OnClick="btnNext_Click" />
            <asp:Button ID="btnFinish" runat="server" Text="Finish" OnClick="btnFinish_Click" />
        </asp:Panel>
        <asp:Panel ID="pnlFormButtons" runat="server">
            <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
            <button id="btnSaveDropdown" runat="server" type="button">More</button>
            <asp:LinkButton ID="btnSaveAndNew" runat="server" Text="Save and new" OnClick="btnSave_Click" />
            <asp:LinkButton ID="btnSaveBack" runat="server" Text="Save and back" OnClick="btnSave_Click" />
            <asp:LinkButton ID="btnSaveDraft" runat="server" Text="Save draft" OnClick="btnSave_Click" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" />
            <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" CausesValidation="false" />
            <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modNotesExaminationAuthoringandModeration">Notes</button>
            <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modAddNoteExaminationAuthoringandModeration">Add a note</button>
            <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modAddFileExaminationAuthoringandModeration">Add a file</button>
        </asp:Panel>
        <asp:Panel ID="pnlFormButtonsSingleItem" runat="server" Visible="false">
            <asp:Button ID="btnSaveSingle" runat="server" Text="Save" OnClick="btnSave_Click" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>

<div id="modUserLinksExaminationAuthoringandModeration" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h4>User link</h4>
    <uc:userLink ID="userLink" runat="server" />
</div></div></div>

<div id="modAddFileExaminationAuthoringandModeration" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h4>Files</h4>
    <asp:UpdatePanel ID="upAddFile" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlFiles" runat="server">
                <telerik:RadAsyncUpload ID="radUpload" runat="server" />
                <telerik:RadProgressManager ID="radProgress" runat="server" />
                <asp:HiddenField ID="hfFieldNameFile" runat="server" />
                <asp:Button ID="btnCloseFileModal" runat="server" Text="Close" CausesValidation="false" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
    <uc:attachments ID="files" runat="server" />
</div></div></div>

<div id="modNotesExaminationAuthoringandModeration" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h4>Notes</h4>
    <uc:surfacenotes ID="notes" runat="server" />
</div></div></div>

<div id="modAddNoteExaminationAuthoringandModeration" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h4>Add a note</h4>
    <asp:UpdatePanel ID="upAddNote" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlNotes" runat="server">
                <telerik:RadEditor ID="radNewNote" runat="server" />
                <telerik:RadAsyncUpload ID="radUploadNotes" runat="server" OnFileUploaded="radUploadNotes_FileUploaded" />
                <telerik:RadProgressManager ID="radProgressNotes" runat="server" />
                <div id="divNoteCustom" runat="server" visible="false">
                    <asp:Label ID="lblNoteTypeCustom" runat="server" />
                    <asp:DropDownList ID="ddNoteCustom" runat="server" />
                </div>
                <asp:HiddenField ID="hfFieldNameNote" runat="server" />
                <asp:Button ID="btnCancelNote" runat="server" Text="Cancel" OnClick="btnCancelNote_Click" CausesValidation="false" />
                <asp:Button ID="btnSaveNote" runat="server" Text="Save note" OnClick="btnSaveNote_Click" CausesValidation="false" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<uc:imageUpload ID="imageUpload" runat="server" />

<div id="modBulkUpdate" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h4>Bulk update</h4>
    <asp:UpdatePanel ID="upBulkUpdate" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:ValidationSummary ID="sumBulkUpdate" runat="server" ValidationGroup="bulkUpdate" />
            <asp:Panel ID="pnlBulkUpdateResult" runat="server" Visible="false"><asp:Label ID="lblBulkUpdateResult" runat="server" /></asp:Panel>
            <asp:Panel ID="pnlBulkUpdate" runat="server"><label>Subject code</label> <asp:TextBox ID="bulk_SubjectOverview_SubjectInformation_SubjectCode" runat="server" /></asp:Panel>
            <asp:Button ID="btnSaveBulkUpdate" runat="server" Text="Update selected" OnClick="btnSaveBulkUpdate_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modCleanExaminationAuthoringandModeration" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h4><asp:Label ID="lblModCleanTitle" runat="server" /></h4>
    <asp:Literal ID="litModCleanBody" runat="server" />
</div></div></div>

<div id="modFieldExaminationAuthoringandModeration" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upSurfaceField" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:surfaceField ID="surfaceField" runat="server" />
            <asp:Button ID="btnSaveField" runat="server" Text="Save field" OnClick="btnSaveField_Click" CausesValidation="false" />
            <asp:Button ID="btnCloseField" runat="server" Text="Save and close" OnClick="btnCloseField_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modLoookups" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upLookups" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:surfaceLookups ID="surfaceLookups1" runat="server" />
            <asp:Button ID="btnClosePicklist" runat="server" Text="Close" OnClick="btnClosePicklist_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modLookupCategories" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upLookupCategories" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:surfaceLookupCategories ID="surfaceLookupCategories1" runat="server" />
            <asp:Button ID="btnCloseCategory" runat="server" Text="Close" OnClick="btnCloseCategory_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modGridOptions" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upGridOptions" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:surfaceGrids ID="surfaceGrids1" runat="server" />
            <asp:Button ID="btnCloseGridOptions" runat="server" Text="Close" OnClick="btnCloseGridOptions_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>
