<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_custom_ExaminationAuthoringandModeration_view" %>
<%@ Register TagPrefix="uc" TagName="surfacenotes" Src="~/controls/module/surfacenotes.ascx" %>
<%@ Register TagPrefix="uc" TagName="attachments" Src="~/controls/admin/attachments.ascx" %>
<%@ Register TagPrefix="uc" TagName="imageUpload" Src="~/controls/admin/imageUpload.ascx" %>
<%@ Register TagPrefix="uc" TagName="userLink" Src="~/controls/module/userLink.ascx" %>
<style>.noShow, .noShowSurfaceAdd { display: none; }</style>
<script type="text/javascript">
    function copyToClipboard(selector) { var box = document.getElementById(selector.replace('#', '')); if (box) { box.select(); document.execCommand('copy'); } }
</script>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <h2><asp:Label ID="lblPanelHeading" runat="server" Text="Examination authoring and moderation" /> <small><asp:Label ID="lblSurfaceName" runat="server" /></small></h2>
        <asp:LinkButton ID="btnNew" runat="server" Text="New" OnClick="btnNew_Click" />
        <asp:LinkButton ID="btnEdit" runat="server" Text="Edit" OnClick="btnViewEdit_Click" />
        <asp:LinkButton ID="lnkCompareView" runat="server" Text="Compare" OnClick="lnkCompareView_Click" Visible="false" />
        <asp:LinkButton ID="lnkGridView" runat="server" Text="Grid view" OnClick="lnkGridView_Click" />
        <asp:LinkButton ID="lnkRefresh" runat="server" Text="Refresh" OnClick="lnkRefresh_Click" />
        <asp:LinkButton ID="lnkBack" runat="server" Text="Back" OnClick="btnClose_Click" />
        <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modBulkUpdate">Bulk update</button>
    </ContentTemplate>
</asp:UpdatePanel>

<asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false">
    <table class="table surface-compare">
        <tr>
            <td><asp:DropDownList ID="ddlCompare_1__2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompare_SelectedIndexChanged" />
                <asp:LinkButton ID="lnkEdit_1__2" runat="server" Text="Edit" OnClick="lnkEditCompare_Click" />
                <asp:LinkButton ID="lnkClone_1__2" runat="server" Text="Clone" OnClick="lnkCloneCompare_Click" /></td>
            <td><asp:DropDownList ID="ddlCompare_2__2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompare_SelectedIndexChanged" />
                <asp:LinkButton ID="lnkEdit_2__2" runat="server" Text="Edit" OnClick="lnkEditCompare_Click" />
                <asp:LinkButton ID="lnkClone_2__2" runat="server" Text="Clone" OnClick="lnkCloneCompare_Click" /></td>
        </tr>
    </table>
</asp:Panel>

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
<asp:Panel ID="pnlSurfaceView" runat="server">
<asp:UpdatePanel ID="upvNone_SubjectSummary" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divvNone_SubjectSummary" runat="server" class="surface-summary">
    <div><asp:Label ID="lblvNone_SubjectSummary_SubjectNameLabel" runat="server" Text="Subject" />: <asp:Label ID="lblvNone_SubjectSummary_SubjectNameValue" runat="server" /></div>
    <div><asp:Label ID="lblvNone_SubjectSummary_LevelLabel" runat="server" Text="Level" />: <asp:Label ID="lblvNone_SubjectSummary_LevelValue" runat="server" /></div>
    <div><asp:Label ID="lblvNone_SubjectSummary_DocumentPasswordLabel" runat="server" Text="Document password" />: <asp:Label ID="lblvNone_SubjectSummary_DocumentPasswordValue" runat="server" /></div>
    <div><asp:Label ID="lblvNone_SubjectSummary_StatusLabel" runat="server" Text="Status" />: <asp:Label ID="lblvNone_SubjectSummary_StatusValue" runat="server" /></div>
</div>
</ContentTemplate></asp:UpdatePanel>
<ul id="vsurfaceTabsExaminationAuthoringandModeration" class="nav nav-tabs">
    <li id="li_vSubjectOverview" runat="server"><a href="#vSubjectOverview"><asp:Label ID="lbl_vSubjectOverview" runat="server" Text="Subject overview" /></a></li>
    <li id="li_vDocumentsandModeration" runat="server"><a href="#vDocumentsandModeration"><asp:Label ID="lbl_vDocumentsandModeration" runat="server" Text="Documents and moderation" /></a></li>
    <li id="li_vInternalCollaborationLog" runat="server"><a href="#vInternalCollaborationLog"><asp:Label ID="lbl_vInternalCollaborationLog" runat="server" Text="Internal collaboration log" /></a></li>
    <li id="li_vExternalCollaborationLog" runat="server"><a href="#vExternalCollaborationLog"><asp:Label ID="lbl_vExternalCollaborationLog" runat="server" Text="External collaboration log" /></a></li>
</ul>
<div id="vSubjectOverview" class="tab-pane">
<span id="vSubjectOverviewHidden2001" runat="server" class="noShow"></span>
<asp:UpdatePanel ID="upvSubjectOverview_SubjectInformation" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divvSubjectOverview_SubjectInformation" runat="server">
<h4>Subject information</h4>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectInformation_YearDisplay" runat="server" Text="Year" />: <asp:Label ID="lblvSubjectOverview_SubjectInformation_Year" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectInformation_TypeDisplay" runat="server" Text="Type" />: <asp:Label ID="lblvSubjectOverview_SubjectInformation_Type" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectInformation_LevelDisplay" runat="server" Text="Level" />: <asp:Label ID="lblvSubjectOverview_SubjectInformation_Level" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectInformation_PaperDisplay" runat="server" Text="Paper" />: <asp:Label ID="lblvSubjectOverview_SubjectInformation_Paper" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectInformation_SubjectNameDisplay" runat="server" Text="Subject" />: <asp:Label ID="lblvSubjectOverview_SubjectInformation_SubjectName" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectInformation_SubjectCodeDisplay" runat="server" Text="Subject code" />: <asp:Label ID="lblvSubjectOverview_SubjectInformation_SubjectCode" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectInformation_StatusDisplay" runat="server" Text="Status" />: <asp:Label ID="lblvSubjectOverview_SubjectInformation_Status" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectInformation_DocumentPasswordDisplay" runat="server" Text="Document password" />: <asp:Label ID="lblvSubjectOverview_SubjectInformation_DocumentPassword" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectInformation_TimeSinceStatusChangeDisplay" runat="server" Text="Status changed" />: <asp:Label ID="lblvSubjectOverview_SubjectInformation_TimeSinceStatusChange" runat="server" /></div>
<div><asp:Label ID="lblvSubjectOverview_SubjectInformation_PasswordPlaceholderDisplay" runat="server" /><asp:PlaceHolder ID="vSubjectOverview_SubjectInformation_PasswordPlaceholder" runat="server" /></div>
<asp:Button ID="btnvSubjectOverview_SubjectInformation_CopyToClipboard" runat="server" Text="Copy password" OnClientClick="return false;" />
</div>
</ContentTemplate></asp:UpdatePanel>
<asp:UpdatePanel ID="upvSubjectOverview_SubjectResources" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divvSubjectOverview_SubjectResources" runat="server">
<h4>Subject resources</h4>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectResources_ExaminerDisplay" runat="server" Text="Examiner" />: <asp:Label ID="lblvSubjectOverview_SubjectResources_Examiner" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectResources_InternalModeratorDisplay" runat="server" Text="Internal moderator" />: <asp:Label ID="lblvSubjectOverview_SubjectResources_InternalModerator" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectResources_ReviewerDisplay" runat="server" Text="Reviewer" />: <asp:Label ID="lblvSubjectOverview_SubjectResources_Reviewer" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectResources_ExternalModeratorDisplay" runat="server" Text="External moderator" />: <asp:Label ID="lblvSubjectOverview_SubjectResources_ExternalModerator" runat="server" /></div>
<div class="form-group"><asp:Label ID="lblvSubjectOverview_SubjectResources_AssessmentSpecialistDisplay" runat="server" Text="Assessment specialist" />: <asp:Label ID="lblvSubjectOverview_SubjectResources_AssessmentSpecialist" runat="server" /></div>
</div>
</ContentTemplate></asp:UpdatePanel>
</div>
<div id="vDocumentsandModeration" class="tab-pane">
<span id="vDocumentsandModerationHidden2002" runat="server" class="noShow"></span>
<asp:UpdatePanel ID="upvDocumentsandModeration_ExaminationDocumentPacks" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divvDocumentsandModeration_ExaminationDocumentPacks" runat="server">
<h4>Examination document packs</h4>
<div id="divvExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server">
<asp:LinkButton ID="btnNewChild_3_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server" Text="New document pack" OnClick="btnNewChild_Click" />
<asp:LinkButton ID="btnGridViewChild_v0_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server" Text="Grid" OnClick="btnGridViewChild_Click" />
<asp:LinkButton ID="btnCompareViewChild_v0_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server" Text="Compare" OnClick="btnCompareViewChild_Click" Visible="false" />
<asp:UpdatePanel ID="upSurfaceGrid_v0_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server" UpdateMode="Conditional"><ContentTemplate>
<asp:Panel ID="pnlSurfaceGrid_v0_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server">
<asp:Repeater ID="rptvExaminationDocumentPackChild0ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks" runat="server" OnItemCreated="rptSurfaceGrid_ItemCreated" OnItemDataBound="rptSurfaceChildGrid_ItemDataBound" OnPreRender="rptSurfaceChildGrid_PreRender">
    <HeaderTemplate>
        <table class="table surface-child-grid">
            <thead><tr>
                <th><asp:HiddenField ID="hfChildSurfaceId" runat="server" Value="3" />Document pack</th><th>Revision</th>
                <th id="thStatus" runat="server">Status</th>
                <th>User</th><th>Hand-offs</th><th>Link</th>
                <th id="thRemove" runat="server">Delete</th>
            </tr></thead>
            <tbody>
    </HeaderTemplate>
    <ItemTemplate>
            <tr>
                <td><%# Server.HtmlEncode(Convert.ToString(Eval("DocumentPackInformation_DocumentPack"))) %><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /></td>
                <td><%# Server.HtmlEncode(Convert.ToString(Eval("DocumentPackInformation_Revision"))) %></td>
                <td id="tdStatus" runat="server" visible="false"></td>
                <td id="tdUserLink" runat="server"><asp:LinkButton ID="lnkUserLink" runat="server" Text="User" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkUserLink_Click" /></td>
                <td><asp:LinkButton ID="btnDebtors" runat="server" Text="Debtors" CommandArgument='<%# Eval("itemId") %>' OnClick="btnDebtors_Click" />
                    <asp:LinkButton ID="btnSales" runat="server" Text="Sales" CommandArgument='<%# Eval("itemId") %>' OnClick="btnSales_Click" />
                    <asp:LinkButton ID="btnMediswitch" runat="server" Text="Mediswitch" CommandArgument='<%# Eval("itemId") %>' OnClick="btnMediswitch_Click" />
                    <asp:LinkButton ID="btnComposite" runat="server" Text="Composite" CommandArgument='<%# Eval("itemId") %>' OnClick="btnComposite_Click" /></td>
                <td><asp:LinkButton ID="lnkUserLinkChild" runat="server" Text="Link user" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkUserLinkChild_Click" /></td>
                <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Delete" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" OnClientClick="return confirm('Delete this document pack?');" />
                    <asp:LinkButton ID="lnkSaveRow" runat="server" Text="Save" CssClass="noShow" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkSaveRow_Click" />
                    <asp:LinkButton ID="lnkCancel" runat="server" Text="Cancel" CssClass="noShow" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkCancel_Click" /></td>
            </tr>
    </ItemTemplate>
    <FooterTemplate>
            </tbody>
            <tfoot><tr>
                <td colspan="2"></td>
                <td id="tfStatus" runat="server"></td>
                <td></td><td></td><td></td>
                <td id="tfRemove" runat="server"></td>
            </tr></tfoot>
        </table>
    </FooterTemplate>
</asp:Repeater>
</asp:Panel>
</ContentTemplate></asp:UpdatePanel>
</div>
</div>
</ContentTemplate></asp:UpdatePanel>
</div>
<div id="vInternalCollaborationLog" class="tab-pane">
<span id="vInternalCollaborationLogHidden2003" runat="server" class="noShow"></span>
<asp:UpdatePanel ID="upvInternalCollaborationLog_CollaborationLogExaminerandInternalModerator" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divvInternalCollaborationLog_CollaborationLogExaminerandInternalModerator" runat="server">
<h4>Collaboration log: examiner and internal moderator</h4>
<uc:surfacenotes ID="InternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetailsView" runat="server" />
</div>
</ContentTemplate></asp:UpdatePanel>
</div>
<div id="vExternalCollaborationLog" class="tab-pane">
<span id="vExternalCollaborationLogHidden2004" runat="server" class="noShow"></span>
<asp:UpdatePanel ID="upvExternalCollaborationLog_CollaborationLogAllStakeholders" runat="server" UpdateMode="Conditional"><ContentTemplate>
<div id="divvExternalCollaborationLog_CollaborationLogAllStakeholders" runat="server">
<h4>Collaboration log: all stakeholders</h4>
<uc:surfacenotes ID="ExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetailsView" runat="server" />
</div>
</ContentTemplate></asp:UpdatePanel>
</div>
<div class="surface-view-buttons">
    <asp:Button ID="btnCancelView" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Back" OnClick="btnCancel_Click" Visible="false" />
    <asp:Button ID="btnCancelWizzard" runat="server" Text="Cancel wizard" OnClick="btnCancelWizzard_Click" Visible="false" />
    <asp:LinkButton ID="btnfAddNotes" runat="server" Text="Add a note" OnClick="btnfAddNotes_Click" />
    <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modNotesExaminationAuthoringandModeration">Notes</button>
    <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modAddFileExaminationAuthoringandModeration">Add a file</button>
</div>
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
                <telerik:RadAsyncUpload ID="radUpload" runat="server" OnFileUploaded="radUpload_FileUploaded" />
                <telerik:RadProgressManager ID="radProgress" runat="server" />
                <asp:HiddenField ID="hfFieldNameFile" runat="server" />
                <asp:Button ID="btnCloseFileModal" runat="server" Text="Close" OnClick="btnCloseFileModal_Click" />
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
                <asp:Button ID="btnCancelNote" runat="server" Text="Cancel" OnClick="btnCancelNote_Click" />
                <asp:Button ID="btnSaveNote" runat="server" Text="Save note" OnClick="btnSaveNote_Click" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<uc:imageUpload ID="imageUpload" runat="server" Visible="false" />

<div id="modBulkUpdate" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upBulkUpdate" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:ValidationSummary ID="sumBulkUpdate" runat="server" ValidationGroup="bulkUpdate" />
            <asp:Panel ID="pnlBulkUpdateResult" runat="server" Visible="false"><asp:Label ID="lblBulkUpdateResult" runat="server" /></asp:Panel>
            <asp:Panel ID="pnlBulkUpdate" runat="server"></asp:Panel>
            <asp:Button ID="btnSaveBulkUpdate" runat="server" Text="Update selected" Visible="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modCleanExaminationAuthoringandModeration" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h4><asp:Label ID="lblModCleanTitle" runat="server" /></h4>
    <asp:Literal ID="litModCleanBody" runat="server" />
</div></div></div>
