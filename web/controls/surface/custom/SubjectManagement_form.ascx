<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_custom_SubjectManagement_form" %>
<%@ Register TagPrefix="uc" TagName="userLink" Src="~/controls/module/userLink.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfacenotes" Src="~/controls/module/surfacenotes.ascx" %>
<%@ Register TagPrefix="uc" TagName="attachments" Src="~/controls/admin/attachments.ascx" %>
<%@ Register TagPrefix="uc" TagName="imageUpload" Src="~/controls/admin/imageUpload.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceField" Src="~/controls/admin/surfaceField.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookups" Src="~/controls/admin/surfaceLookups.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookupCategories" Src="~/controls/admin/surfaceLookupCategories.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceGrids" Src="~/controls/admin/surfaceGrids.ascx" %>
<%-- The subject form: a subject's name, code and level (tab Subjects, group Subject details). The
     level list offers the active entries of the "Subject levels" picklist (pal_surfaceLookup category
     1001, filled at the list's Init). The dialogs are Bootstrap modals, closed until opened. --%>
<style>.noShow, .noShowSurfaceAdd { display: none; }</style>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <h2><asp:Label ID="lblPanelHeading" runat="server" Text="Subject" /> <small><asp:Label ID="lblSurfaceName" runat="server" Text="Subject management" /></small></h2>
        <asp:LinkButton ID="btnNew" runat="server" Text="New" CssClass="btn btn-primary" OnClick="btnNew_Click" />
        <asp:LinkButton ID="btnBulkUpdate" runat="server" Text="Bulk update" CssClass="btn btn-default" OnClick="btnBulkUpdate_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkSave" runat="server" Text="Save" OnClick="btnSave_Click" ValidationGroup="fSubjects" />
        <asp:LinkButton ID="lnkRefresh" runat="server" Text="Refresh" OnClick="lnkRefresh_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkGridView" runat="server" Text="Subjects" OnClick="lnkGridView_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkBack" runat="server" Text="Back" OnClick="btnCancel_Click" CausesValidation="false" />
        <asp:Button ID="btnNewField" runat="server" Text="New field" OnClick="btnNewField_Click" CausesValidation="false" />
        <asp:Label ID="lblPipe1" runat="server" Text="|" />
        <asp:Button ID="btnGrid" runat="server" Text="Grid options" OnClick="btnGrid_Click" CausesValidation="false" />
        <asp:Label ID="lblPipe2" runat="server" Text="|" />
        <asp:Button ID="btnLookCat" runat="server" Text="Picklists" OnClientClick="return false;" CausesValidation="false" data-toggle="modal" data-target="#modLookupCategories" />
    </ContentTemplate>
    <Triggers><asp:AsyncPostBackTrigger ControlID="chkToggleLayout" EventName="CheckedChanged" /></Triggers>
</asp:UpdatePanel>

<asp:Panel ID="pnlResult" runat="server" Visible="false" CssClass="alert alert-info">
    <asp:Label ID="lblResult" runat="server" />
</asp:Panel>
<asp:ValidationSummary ID="valSumSurface" runat="server" ValidationGroup="fSubjects" />
<asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false" />

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <asp:Panel ID="pnlSurfaceForm" runat="server">
            <asp:CheckBox ID="chkToggleLayout" runat="server" Text="Design mode" AutoPostBack="true" OnCheckedChanged="chkToggleLayout_CheckedChanged" Visible="false" />
            <asp:Button ID="btnSavePositions" runat="server" Text="Save layout" OnClick="btnSavePositions_Click" CausesValidation="false" />
            <ul id="fsurfaceTabsSubjectManagement" class="nav nav-tabs">
                <li id="li_fSubjects" runat="server" class="tb-item active">
                    <asp:Label ID="lbl_fSubjects" runat="server" Text="Subjects" />
                    <span id="fSubjectsHidden1001" runat="server" class="noShow fSubjectsHidden1001"></span>
                    <a id="btnSubjectsLeft" runat="server" href="#">&laquo;</a>
                    <a id="btnSubjectsRight" runat="server" href="#">&raquo;</a>
                </li>
            </ul>
            <div id="divfSubjects_SubjectDetails" runat="server" class="surface-group">
                <h4>Subject details
                    <asp:LinkButton ID="lnkInAdSubjects_SubjectDetails" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
                    <asp:LinkButton ID="lnkInEdSubjects_SubjectDetails" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" />
                    <asp:LinkButton ID="lnkInDelSubjects_SubjectDetails" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" />
                    <a id="lnkInMoveSubjects_SubjectDetails" runat="server" href="#">move</a>
                </h4>
                <asp:UpdatePanel ID="upSubjects_SubjectDetails" runat="server" UpdateMode="Conditional">
                    <ContentTemplate>
                        <div id="srtSubjects_SubjectDetails_SubjectName" runat="server" class="form-group">
                            <label>Subject name *</label>
                            <asp:TextBox ID="Subjects_SubjectDetails_SubjectName" runat="server" CssClass="form-control" />
                            <asp:RequiredFieldValidator ID="reqSubjects_SubjectDetails_SubjectName" runat="server" ControlToValidate="Subjects_SubjectDetails_SubjectName" ValidationGroup="fSubjects" Display="Dynamic" Text="Enter the subject name." ErrorMessage="Subject name is required." />
                            <asp:Panel ID="pnlInlineSubjects_SubjectDetails_SubjectName" runat="server">
                                <asp:LinkButton ID="lnkInEdSubjects_SubjectDetails_SubjectName" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" />
                                <asp:LinkButton ID="lnkInDelSubjects_SubjectDetails_SubjectName" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" />
                            </asp:Panel>
                        </div>
                        <div id="srtSubjects_SubjectDetails_SubjectCode" runat="server" class="form-group">
                            <label>Subject code *</label>
                            <asp:TextBox ID="Subjects_SubjectDetails_SubjectCode" runat="server" CssClass="form-control" />
                            <asp:RequiredFieldValidator ID="reqSubjects_SubjectDetails_SubjectCode" runat="server" ControlToValidate="Subjects_SubjectDetails_SubjectCode" ValidationGroup="fSubjects" Display="Dynamic" Text="Enter the subject code." ErrorMessage="Subject code is required." />
                            <asp:Panel ID="pnlInlineSubjects_SubjectDetails_SubjectCode" runat="server">
                                <asp:LinkButton ID="lnkInEdSubjects_SubjectDetails_SubjectCode" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" />
                                <asp:LinkButton ID="lnkInDelSubjects_SubjectDetails_SubjectCode" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" />
                            </asp:Panel>
                        </div>
                        <div id="srtSubjects_SubjectDetails_Level" runat="server" class="form-group">
                            <label>Level *</label>
                            <asp:DropDownList ID="Subjects_SubjectDetails_Level" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="surfaceDropDownList_SelectedIndexChanged" OnInit="surfacePicklist_Init">
                                <asp:ListItem Value="0" Text="Select" />
                            </asp:DropDownList>
                            <asp:RequiredFieldValidator ID="reqSubjects_SubjectDetails_Level" runat="server" ControlToValidate="Subjects_SubjectDetails_Level" InitialValue="0" ValidationGroup="fSubjects" Display="Dynamic" Text="Choose the level." ErrorMessage="Level is required." />
                            <asp:Panel ID="pnlInlineSubjects_SubjectDetails_Level" runat="server">
                                <asp:LinkButton ID="lnkInEdSubjects_SubjectDetails_Level" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" />
                                <asp:LinkButton ID="lnkInDelSubjects_SubjectDetails_Level" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" />
                            </asp:Panel>
                        </div>
                    </ContentTemplate>
                </asp:UpdatePanel>
            </div>
            <asp:Panel ID="pnlUserLink" runat="server" Visible="false">
                <label>Linked user</label>
                <asp:DropDownList ID="ddUserLink" runat="server" />
            </asp:Panel>
        </asp:Panel>

        <div class="surface-notes">
            <h4>Notes</h4>
            <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modAddNoteSubjectManagement">Add a note</button>
            <uc:surfacenotes ID="notes" runat="server" />
        </div>
        <div class="surface-files">
            <h4>Files</h4>
            <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modAddFileSubjectManagement">Add a file</button>
            <uc:attachments ID="files" runat="server" />
        </div>
    </ContentTemplate>
</asp:UpdatePanel>

<asp:UpdatePanel ID="upButtons" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <asp:Panel ID="pnlWizzardButtons" runat="server" Visible="false">
            <asp:Button ID="btnPrevious" runat="server" Text="Previous" OnClick="btnPrevious_Click" CausesValidation="false" />
            <asp:Button ID="btnCancelWizzard" runat="server" Text="Cancel" OnClick="btnCancelWizzard_Click" CausesValidation="false" />
            <asp:Button ID="btnNext" runat="server" Text="Next" OnClick="btnNext_Click" ValidationGroup="fSubjects" />
            <asp:Button ID="btnFinish" runat="server" Text="Finish" OnClick="btnFinish_Click" ValidationGroup="fSubjects" Visible="false" />
        </asp:Panel>
        <asp:Panel ID="pnlFormButtons" runat="server">
            <asp:Button ID="btnSave" runat="server" Text="Save" CssClass="btn btn-primary" OnClick="btnSave_Click" ValidationGroup="fSubjects" />
            <button id="btnSaveDropdown" runat="server" type="button" class="btn btn-primary">More</button>
            <asp:LinkButton ID="btnSaveAndNew" runat="server" Text="Save and new" OnClick="btnSave_Click" ValidationGroup="fSubjects" />
            <asp:LinkButton ID="btnSaveBack" runat="server" Text="Save and close" OnClick="btnSave_Click" ValidationGroup="fSubjects" />
            <asp:LinkButton ID="btnSaveDraft" runat="server" Text="Save draft" OnClick="btnSave_Click" ValidationGroup="fSubjects" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" />
            <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" CausesValidation="false" />
        </asp:Panel>
        <asp:Panel ID="pnlFormButtonsSingleItem" runat="server" Visible="false">
            <asp:Button ID="btnSaveSingle" runat="server" Text="Save" OnClick="btnSave_Click" ValidationGroup="fSubjects" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>

<div id="modUserLinksSubjectManagement" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h3>User link</h3>
    <uc:userLink ID="userLink" runat="server" />
</div></div></div>

<div id="modAddFileSubjectManagement" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upAddFile" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlFiles" runat="server">
                <asp:HiddenField ID="hfFieldNameFile" runat="server" />
                <telerik:RadAsyncUpload ID="radUpload" runat="server" />
                <telerik:RadProgressManager ID="radProgress" runat="server" />
                <asp:Button ID="btnCloseFileModal" runat="server" Text="Close" CausesValidation="false" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modAddNoteSubjectManagement" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upAddNote" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlNotes" runat="server">
                <asp:HiddenField ID="hfFieldNameNote" runat="server" />
                <div id="divNoteCustom" runat="server" visible="false">
                    <asp:Label ID="lblNoteTypeCustom" runat="server" />
                    <asp:DropDownList ID="ddNoteCustom" runat="server" />
                </div>
                <telerik:RadEditor ID="radNewNote" runat="server" />
                <telerik:RadAsyncUpload ID="radUploadNotes" runat="server" />
                <telerik:RadProgressManager ID="radProgressNotes" runat="server" />
                <asp:Button ID="btnSaveNote" runat="server" Text="Save note" CausesValidation="false" />
                <asp:Button ID="btnCancelNote" runat="server" Text="Cancel" CausesValidation="false" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modImageUpload" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <uc:imageUpload ID="imageUpload" runat="server" />
</div></div></div>

<div id="modBulkUpdate" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h3>Bulk update</h3>
    <asp:UpdatePanel ID="upBulkUpdate" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:ValidationSummary ID="sumBulkUpdate" runat="server" ValidationGroup="bulkUpdate" />
            <asp:Panel ID="pnlBulkUpdate" runat="server">
                <label>Level</label>
                <asp:DropDownList ID="bulk_Subjects_SubjectDetails_Level" runat="server">
                    <asp:ListItem Value="0" Text="Select" />
                    <asp:ListItem Value="1001" Text="NQF Level 2" />
                    <asp:ListItem Value="1002" Text="NQF Level 3" />
                    <asp:ListItem Value="1003" Text="NQF Level 4" />
                </asp:DropDownList>
            </asp:Panel>
            <asp:Panel ID="pnlBulkUpdateResult" runat="server" Visible="false">
                <asp:Label ID="lblBulkUpdateResult" runat="server" />
            </asp:Panel>
            <asp:Button ID="btnSaveBulkUpdate" runat="server" Text="Update selected" OnClick="btnSaveBulkUpdate_Click" ValidationGroup="bulkUpdate" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modCleanSubjectManagement" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h3><asp:Label ID="lblModCleanTitle" runat="server" /></h3>
    <asp:Literal ID="litModCleanBody" runat="server" />
</div></div></div>

<div id="modFieldSubjectManagement" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h3>Field</h3>
    <asp:UpdatePanel ID="upSurfaceField" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:surfaceField ID="surfaceField" runat="server" />
            <asp:Button ID="btnManagePicklists" runat="server" Text="Manage picklists" OnClick="btnManagePicklists_Click" CausesValidation="false" />
            <asp:Button ID="btnSaveField" runat="server" Text="Save field" OnClick="btnSaveField_Click" CausesValidation="false" />
            <asp:Button ID="btnCloseField" runat="server" Text="Save and close" OnClick="btnCloseField_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modLoookups" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h3>Picklists</h3>
    <asp:UpdatePanel ID="upLookups" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:surfaceLookups ID="surfaceLookups1" runat="server" />
            <asp:Button ID="btnClosePicklist" runat="server" Text="Close" OnClick="btnClosePicklist_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modLookupCategories" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h3>Picklist categories</h3>
    <asp:UpdatePanel ID="upLookupCategories" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:surfaceLookupCategories ID="surfaceLookupCategories1" runat="server" />
            <asp:Button ID="btnCloseCategory" runat="server" Text="Close" OnClick="btnCloseCategory_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modGridOptions" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h3>Grid options</h3>
    <asp:UpdatePanel ID="upGridOptions" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:surfaceGrids ID="surfaceGrids1" runat="server" />
            <asp:Button ID="btnCloseGridOptions" runat="server" Text="Close" OnClick="btnCloseGridOptions_Click" CausesValidation="false" />
        </ContentTemplate>
        <Triggers><asp:AsyncPostBackTrigger ControlID="btnGrid" EventName="Click" /></Triggers>
    </asp:UpdatePanel>
</div></div></div>
