<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_custom_ExaminationDocumentPack_ExamDocs_form" %>
<%@ Register TagPrefix="uc" TagName="surfaceField" Src="~/controls/admin/surfaceField.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookups" Src="~/controls/admin/surfaceLookups.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookupCategories" Src="~/controls/admin/surfaceLookupCategories.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceGrids" Src="~/controls/admin/surfaceGrids.ascx" %>
<%@ Register TagPrefix="uc" TagName="userLink" Src="~/controls/module/userLink.ascx" %>
<%-- The pack's exam documents: the pack's code and revision, the documents grid (surface 3038),
     the pack's files and notes, and the moves to the pack's moderation forms. The modals the code
     opens are Bootstrap modals, closed until the code (or their opener) opens them. --%>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <h2>Exam documents</h2>
        <p>
            <asp:LinkButton ID="lnkExamDocuments" runat="server" Text="Exam documents" OnClick="lnkExamDocuments_Click" CausesValidation="false" /> |
            <asp:LinkButton ID="lnkInternalModeration" runat="server" Text="Internal moderation" OnClick="lnkInternalModeration_Click" CausesValidation="false" /> |
            <asp:LinkButton ID="lnkExternalModeration" runat="server" Text="External moderation" OnClick="lnkExternalModeration_Click" CausesValidation="false" />
        </p>
        <p>
            <asp:LinkButton ID="btnNew" runat="server" Text="New" OnClick="btnNew_Click" CausesValidation="false" />
            <asp:LinkButton ID="lnkSave" runat="server" Text="Save" OnClick="btnSave_Click" />
            <asp:LinkButton ID="lnkRefresh" runat="server" Text="Refresh" OnClick="lnkRefresh_Click" CausesValidation="false" />
            <asp:LinkButton ID="lnkGridView" runat="server" Text="Grid" OnClick="lnkGridView_Click" CausesValidation="false" />
            <asp:LinkButton ID="lnkBack" runat="server" Text="Back" OnClick="btnCancel_Click" CausesValidation="false" />
            <asp:LinkButton ID="btnBulkUpdate" runat="server" Text="Bulk update" OnClick="btnBulkUpdate_Click" CausesValidation="false" />
        </p>
        <p>
            <asp:Button ID="btnNewField" runat="server" Text="New field" OnClick="btnNewField_Click" CausesValidation="false" Visible="false" />
            <asp:Label ID="lblPipe1" runat="server" Text="|" Visible="false" />
            <asp:Button ID="btnGrid" runat="server" Text="Grid options" OnClick="btnGrid_Click" CausesValidation="false" Visible="false" />
            <asp:Label ID="lblPipe2" runat="server" Text="|" Visible="false" />
            <asp:Button ID="btnLookCat" runat="server" Text="Picklists" OnClick="btnManagePicklists_Click" CausesValidation="false" Visible="false" />
        </p>
    </ContentTemplate>
    <Triggers><asp:AsyncPostBackTrigger ControlID="chkToggleLayout" EventName="CheckedChanged" /></Triggers>
</asp:UpdatePanel>

<asp:Panel ID="pnlResult" runat="server" Visible="false">
    <p><asp:Label ID="lblResult" runat="server" /></p>
</asp:Panel>

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <asp:Panel ID="pnlSurfaceForm" runat="server">
            <asp:CheckBox ID="chkToggleLayout" runat="server" Text="Design mode" AutoPostBack="true" OnCheckedChanged="chkToggleLayout_CheckedChanged" Visible="false" />

            <div id="divfExaminationWorkbench_DocumentPackInformation" runat="server">
                <h3>Document pack information</h3>
                <asp:Panel ID="pnlInlineDocumentPackInformation_DocumentPack" runat="server" Visible="false">
                    <asp:LinkButton ID="lnkInEdDocumentPackInformation_DocumentPack" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
                    <asp:LinkButton ID="lnkInDelDocumentPackInformation_DocumentPack" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
                </asp:Panel>
                <div id="srtDocumentPackInformation_DocumentPack" runat="server">
                    <asp:Label ID="lblDocumentPackInformation_DocumentPack" runat="server" AssociatedControlID="DocumentPackInformation_DocumentPack" Text="Document pack" />
                    <asp:TextBox ID="DocumentPackInformation_DocumentPack" runat="server" />
                </div>
                <asp:Panel ID="pnlInlineDocumentPackInformation_Revision" runat="server" Visible="false">
                    <asp:LinkButton ID="lnkInEdDocumentPackInformation_Revision" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
                    <asp:LinkButton ID="lnkInDelDocumentPackInformation_Revision" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
                </asp:Panel>
                <div id="srtDocumentPackInformation_Revision" runat="server">
                    <asp:Label ID="lblDocumentPackInformation_Revision" runat="server" AssociatedControlID="DocumentPackInformation_Revision" Text="Revision" />
                    <asp:TextBox ID="DocumentPackInformation_Revision" runat="server" />
                </div>
            </div>

            <div id="divfExaminationWorkbench_ExaminationDocuments" runat="server">
                <h3>Examination documents</h3>
                <asp:Panel ID="pnlInlineExaminationWorkbench_ExaminationDocuments" runat="server" Visible="false">
                    <asp:LinkButton ID="lnkInAdExaminationWorkbench_ExaminationDocuments" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
                </asp:Panel>

                <div id="divExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server">
                    <p>
                        <asp:LinkButton ID="btnNewChild_3038_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" Text="Add a document" OnClick="btnNewChild_Click" CausesValidation="false" />
                        <asp:LinkButton ID="btnGridViewChild_3_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" Text="List" OnClick="btnGridViewChild_Click" CausesValidation="false" />
                        <asp:LinkButton ID="btnCompareViewChild_3_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" Text="Compare" OnClick="btnCompareViewChild_Click" CausesValidation="false" />
                    </p>
                    <asp:Panel ID="pnlSurfaceGrid_3_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server">
                        <asp:Repeater ID="rptExaminationDocumentsChild0ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server"
                            OnItemDataBound="rptSurfaceChildGrid_ItemDataBound" OnPreRender="rptSurfaceChildGrid_PreRender">
                            <HeaderTemplate>
                                <asp:HiddenField ID="hfChildSurfaceId" runat="server" Value="3038" />
                                <table class="surface-child-grid">
                                    <tr>
                                        <th>Document</th>
                                        <th>User</th>
                                        <th id="thRemove" runat="server"></th>
                                    </tr>
                            </HeaderTemplate>
                            <ItemTemplate>
                                    <tr>
                                        <td><%# Server.HtmlEncode(Convert.ToString(Eval("ExaminationDocuments_ExaminationDocumentDetails_DocumentName"))) %></td>
                                        <td><asp:LinkButton ID="lnkUserLinkChild" runat="server" Text="User" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkUserLinkChild_Click" CausesValidation="false" /></td>
                                        <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td>
                                    </tr>
                            </ItemTemplate>
                            <FooterTemplate>
                                    <tr>
                                        <td></td>
                                        <td></td>
                                        <td id="tfRemove" runat="server"></td>
                                    </tr>
                                </table>
                            </FooterTemplate>
                        </asp:Repeater>
                    </asp:Panel>
                    <asp:Panel ID="pnlSurfaceCompare_3_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" Visible="false">
                        <p>Compare the documents side by side.</p>
                    </asp:Panel>
                </div>

                <div id="srtExaminationDocuments_ExaminationDocuments_Files" runat="server">
                    <p>
                        Files
                        <asp:LinkButton ID="ExaminationDocuments_ExaminationDocuments_Files" runat="server" Text="Add a file" OnClick="btnfAddFile_Click" CausesValidation="false" />
                    </p>
                    <div id="ExaminationDocuments_ExaminationDocuments_FilesfAttachments" runat="server"></div>
                </div>

                <div id="srtExaminationDocuments_ExaminationDocuments_Notes" runat="server">
                    <p>
                        Notes
                        <asp:LinkButton ID="ExaminationDocuments_ExaminationDocuments_Notes" runat="server" Text="Add a note" OnClick="btnfAddNotes_Click" CausesValidation="false" />
                    </p>
                    <div id="ExaminationDocuments_ExaminationDocuments_NotesfNotes" runat="server"></div>
                </div>

                <div id="srtExaminationDocuments_ExaminationDocuments_DocumentUploadComplete" runat="server">
                    <asp:Button ID="ExaminationDocuments_ExaminationDocuments_DocumentUploadComplete" runat="server" Text="Document upload complete" OnClick="surfaceButton_Click" CausesValidation="false" />
                </div>
            </div>
        </asp:Panel>

        <asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false">
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>

<asp:UpdatePanel ID="upButtons" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <asp:Panel ID="pnlFormButtons" runat="server">
            <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
            <asp:LinkButton ID="btnSaveAndNew" runat="server" Text="Save and new" OnClick="btnSave_Click" />
            <asp:LinkButton ID="btnSaveBack" runat="server" Text="Save and close" OnClick="btnSave_Click" />
            <asp:LinkButton ID="btnSaveDraft" runat="server" Text="Save draft" OnClick="btnSave_Click" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" />
            <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" CausesValidation="false" />
        </asp:Panel>
        <asp:Panel ID="pnlFormButtonsSingleItem" runat="server" Visible="false">
            <asp:Button ID="btnSaveSingle" runat="server" Text="Save" OnClick="btnSave_Click" />
        </asp:Panel>
        <asp:Panel ID="pnlWizzardButtons" runat="server" Visible="false">
            <asp:Button ID="btnPrevious" runat="server" Text="Previous" OnClick="btnPrevious_Click" CausesValidation="false" />
            <asp:Button ID="btnNext" runat="server" Text="Next" OnClick="btnNext_Click" />
            <asp:Button ID="btnFinish" runat="server" Text="Finish" OnClick="btnFinish_Click" />
            <asp:Button ID="btnCancelWizzard" runat="server" Text="Cancel" OnClick="btnCancelWizzard_Click" CausesValidation="false" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>

<%-- modAddExamDoc: a new document of the pack --%>
<div id="modAddExamDoc" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upExamDoc" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <h4>Add a document</h4>
            <asp:Label ID="lblExamDocName" runat="server" AssociatedControlID="ExaminationDocuments_ExaminationDocumentDetails_DocumentName" Text="Document name" />
            <asp:TextBox ID="ExaminationDocuments_ExaminationDocumentDetails_DocumentName" runat="server" />
            <asp:Button ID="btnAddExamDoc" runat="server" Text="Add document" OnClick="btnAddExamDoc_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<%-- modAddFile: a file of the pack, for the files field whose button opened it --%>
<div id="modAddFileExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upAddFile" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <h4>Add a file</h4>
            <asp:HiddenField ID="hfFieldNameFile" runat="server" />
            <telerik:RadAsyncUpload ID="radUpload" runat="server" OnFileUploaded="radUpload_FileUploaded" />
            <asp:Button ID="btnCloseFileModal" runat="server" Text="Done" OnClick="btnCloseFileModal_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<%-- modAddNote: a note of the pack, with files of its own --%>
<div id="modAddNoteExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upAddNote" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <h4>Add a note</h4>
            <asp:HiddenField ID="hfFieldNameNote" runat="server" />
            <div id="divNoteCustom" runat="server" visible="false">
                <asp:Label ID="lblNoteTypeCustom" runat="server" />
                <asp:DropDownList ID="ddNoteCustom" runat="server" />
            </div>
            <telerik:RadEditor ID="radNewNote" runat="server" />
            <telerik:RadAsyncUpload ID="radUploadNotes" runat="server" OnFileUploaded="radUploadNotes_FileUploaded" />
            <asp:Button ID="btnSaveNote" runat="server" Text="Save note" OnClick="btnSaveNote_Click" CausesValidation="false" />
            <asp:Button ID="btnCancelNote" runat="server" Text="Cancel" OnClick="btnCancelNote_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<%-- modUserLinks: the user linked to an item --%>
<div id="modUserLinksExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <uc:userLink ID="userLink" runat="server" />
    <asp:DropDownList ID="ddUserLink" runat="server" />
</div></div></div>

<%-- modBulkUpdate --%>
<div id="modBulkUpdate" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upBulkUpdate" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlBulkUpdate" runat="server"></asp:Panel>
            <asp:Panel ID="pnlBulkUpdateResult" runat="server" Visible="false">
                <asp:Label ID="lblBulkUpdateResult" runat="server" />
            </asp:Panel>
            <asp:Button ID="btnSaveBulkUpdate" runat="server" Text="Update" OnClick="btnSaveBulkUpdate_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<%-- design mode: modField, modLoookups, modLookupCategories, modGridOptions --%>
<asp:Panel ID="pnlSurfaceFieldModal" runat="server">
    <div id="modFieldExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
        <asp:UpdatePanel ID="upSurfaceField" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <uc:surfaceField ID="surfaceField" runat="server" />
                <asp:Button ID="btnSaveField" runat="server" Text="Save field" OnClick="btnSaveField_Click" CausesValidation="false" />
                <asp:Button ID="btnCloseField" runat="server" Text="Save and close" OnClick="btnCloseField_Click" CausesValidation="false" />
                <asp:Button ID="btnSavePositions" runat="server" Text="Save positions" OnClick="btnSavePositions_Click" CausesValidation="false" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </div></div></div>
    <div id="modLoookups" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
        <asp:UpdatePanel ID="upLookups" runat="server">
            <ContentTemplate>
                <uc:surfaceLookups ID="surfaceLookups1" runat="server" />
                <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modLookupCategories">Picklist categories</button>
                <asp:Button ID="btnClosePicklist" runat="server" Text="Close picklists" OnClick="btnClosePicklist_Click" CausesValidation="false" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </div></div></div>
    <div id="modLookupCategories" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
        <asp:UpdatePanel ID="upLookupCategories" runat="server">
            <ContentTemplate>
                <uc:surfaceLookupCategories ID="surfaceLookupCategories1" runat="server" />
                <asp:Button ID="btnCloseCategory" runat="server" Text="Close picklist categories" OnClick="btnCloseCategory_Click" CausesValidation="false" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </div></div></div>
    <div id="modGridOptions" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
        <asp:UpdatePanel ID="upGridOptions" runat="server">
            <ContentTemplate>
                <uc:surfaceGrids ID="surfaceGrids1" runat="server" />
                <asp:Button ID="btnCloseGridOptions" runat="server" Text="Close grid options" OnClick="btnCloseGridOptions_Click" CausesValidation="false" />
            </ContentTemplate>
            <Triggers><asp:PostBackTrigger ControlID="btnCloseGridOptions" /></Triggers>
        </asp:UpdatePanel>
    </div></div></div>
</asp:Panel>
