<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_custom_ExaminationDocumentPack_form" %>
<%@ Register TagPrefix="uc" TagName="userLink" Src="~/controls/module/userLink.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfacenotes" Src="~/controls/module/surfacenotes.ascx" %>
<%@ Register TagPrefix="uc" TagName="attachments" Src="~/controls/admin/attachments.ascx" %>
<%@ Register TagPrefix="uc" TagName="imageUpload" Src="~/controls/admin/imageUpload.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceField" Src="~/controls/admin/surfaceField.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookups" Src="~/controls/admin/surfaceLookups.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookupCategories" Src="~/controls/admin/surfaceLookupCategories.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceGrids" Src="~/controls/admin/surfaceGrids.ascx" %>
<%-- The examination document pack's form: the controls the class declares (src/ExaminationDocumentPack_form.ControlDeclarations.cs)
     in the containers its code looks in. Grid panels and tab number holders carry this site's surface and field
     recIds (pnlSurfaceGrid_3_<field>, f<Tab>Hidden<recId>), as the code builds their IDs. --%>
<style>.noShow { display: none; }</style>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <h2><asp:Label ID="lblPanelHeading" runat="server" Text="Examination document pack" /> <asp:Label ID="lblSurfaceName" runat="server" /></h2>
        <asp:LinkButton ID="btnNew" runat="server" Text="New" OnClick="btnNew_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkGridView" runat="server" Text="Grid" OnClick="lnkGridView_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkRefresh" runat="server" Text="Refresh" OnClick="lnkRefresh_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:LinkButton ID="lnkBack" runat="server" Text="Back" OnClick="btnCancel_Click" CausesValidation="false" />
        <asp:LinkButton ID="lnkCompareView" runat="server" Text="Compare" OnClick="lnkCompareView_Click" CausesValidation="false" />
        <asp:LinkButton ID="btnBulkUpdate" runat="server" Text="Bulk update" OnClick="btnBulkUpdate_Click" CausesValidation="false" />
    </ContentTemplate>
</asp:UpdatePanel>

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<asp:Panel ID="pnlSurfaceForm" runat="server">
  <div class="design-tools">
    <asp:CheckBox ID="chkToggleLayout" runat="server" Text="Design" AutoPostBack="true" OnCheckedChanged="chkToggleLayout_CheckedChanged" Visible="false" />
    <asp:Button ID="btnNewField" runat="server" Text="New field" OnClick="btnNewField_Click" CausesValidation="false" Visible="false" />
    <asp:Label ID="lblPipe1" runat="server" Text="|" Visible="false" />
    <asp:Button ID="btnGrid" runat="server" Text="Grid options" OnClick="btnGrid_Click" CausesValidation="false" Visible="false" />
    <asp:Label ID="lblPipe2" runat="server" Text="|" Visible="false" />
    <asp:Button ID="btnLookCat" runat="server" Text="Pick list categories" CausesValidation="false" Visible="false" data-toggle="modal" data-target="#modLookupCategories" />
  </div>
  <asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false" />
  <asp:ValidationSummary ID="valSumSurface" runat="server" />
  <asp:Panel ID="pnlResult" runat="server" Visible="false"><asp:Label ID="lblResult" runat="server" Text="The item was saved." /></asp:Panel>
  <asp:TextBox ID="ParentSurfaceItemId" runat="server" CssClass="noShow" />

  <div id="divfExaminationWorkbench_DocumentPackInformation" runat="server" class="surface-group">
    <h4>Document Pack Information</h4> <asp:LinkButton ID="lnkInEdExaminationWorkbench_DocumentPackInformation" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExaminationWorkbench_DocumentPackInformation" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdExaminationWorkbench_DocumentPackInformation" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveExaminationWorkbench_DocumentPackInformation" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upExaminationWorkbench_DocumentPackInformation" runat="server" UpdateMode="Conditional"><ContentTemplate>
      <div class="surface-field">
        <span id="srtDocumentPackInformation_DocumentPack" runat="server" class="srt"></span><label>Document Pack</label> <asp:Panel ID="pnlInlineDocumentPackInformation_DocumentPack" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdDocumentPackInformation_DocumentPack" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelDocumentPackInformation_DocumentPack" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:TextBox ID="DocumentPackInformation_DocumentPack" runat="server" />
      </div>
      <div class="surface-field">
        <span id="srtDocumentPackInformation_Revision" runat="server" class="srt"></span><label>Revision</label> <asp:Panel ID="pnlInlineDocumentPackInformation_Revision" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdDocumentPackInformation_Revision" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelDocumentPackInformation_Revision" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:TextBox ID="DocumentPackInformation_Revision" runat="server" />
      </div>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <ul class="nav nav-tabs">
    <li id="li_fExaminationDocuments" runat="server" class="active"><asp:Label ID="lbl_fExaminationDocuments" runat="server" Text="Examination documents" /></li>
    <li id="li_fInternalModeration" runat="server" class="tab"><asp:Label ID="lbl_fInternalModeration" runat="server" Text="Internal moderation" /></li>
    <li id="li_fExternalModeration" runat="server" class="tab"><asp:Label ID="lbl_fExternalModeration" runat="server" Text="External moderation" /></li>
  </ul>
  <div class="tab-pane" id="tabExaminationDocuments">
  <span id="fExaminationDocumentsHidden3002" runat="server" class="noShow"></span>
  <p class="child-links">Open the pack's <asp:LinkButton ID="lnkChildExamDocs" runat="server" Text="exam documents" CommandArgument="_ExamDocs" OnClick="lnkChildForm_Click" CausesValidation="false" />,
     <asp:LinkButton ID="lnkChildInternalMod" runat="server" Text="internal moderation" CommandArgument="_InternalMod" OnClick="lnkChildForm_Click" CausesValidation="false" />,
     <asp:LinkButton ID="lnkChildExternalMod" runat="server" Text="external moderation" CommandArgument="_ExternalMod" OnClick="lnkChildForm_Click" CausesValidation="false" /></p>
  <div id="divfExaminationWorkbench_ExaminationDocuments" runat="server" class="surface-group">
    <h4>Examination Documents</h4> <asp:LinkButton ID="lnkInEdExaminationWorkbench_ExaminationDocuments" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExaminationWorkbench_ExaminationDocuments" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdExaminationWorkbench_ExaminationDocuments" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveExaminationWorkbench_ExaminationDocuments" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upExaminationWorkbench_ExaminationDocuments" runat="server" UpdateMode="Conditional"><ContentTemplate>
      <div id="divExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" class="surface-field surface-grid">
        <span id="srtExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" class="srt"></span><label>Examination documents</label> <asp:Panel ID="pnlInlineExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3038_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server"><asp:Repeater ID="rptExaminationDocumentsChild0ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th>Document</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("ExaminationDocuments_ExaminationDocumentDetails_DocumentName"))) %></td>
            <td id="tdHandOff" runat="server"><asp:LinkButton ID="lnkUserLink" runat="server" Text="User" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkUserLink_Click" CausesValidation="false" /> <asp:LinkButton ID="btnDebtors" runat="server" Text="Account" CommandArgument='<%# Eval("itemId") %>' OnClick="btnDebtors_Click" CausesValidation="false" /> <asp:LinkButton ID="btnSales" runat="server" Text="Sales" CommandArgument='<%# Eval("itemId") %>' OnClick="btnSales_Click" CausesValidation="false" /> <asp:LinkButton ID="btnComposite" runat="server" Text="Open" CommandArgument='<%# Eval("itemId") %>' OnClick="btnComposite_Click" CausesValidation="false" /> <asp:LinkButton ID="btnMediswitch" runat="server" Text="Switch" OnClick="btnMediswitch_Click" CausesValidation="false" /></td><td><asp:LinkButton ID="lnkUserLinkChild" runat="server" Text="Link" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkUserLinkChild_Click" CausesValidation="false" /></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExaminationDocuments_ExaminationDocuments_DocumentUploadComplete" runat="server" class="srt"></span><label>Document Upload Complete</label> <asp:Panel ID="pnlInlineExaminationDocuments_ExaminationDocuments_DocumentUploadComplete" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExaminationDocuments_ExaminationDocuments_DocumentUploadComplete" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExaminationDocuments_ExaminationDocuments_DocumentUploadComplete" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExaminationDocuments_ExaminationDocuments_DocumentUploadComplete" runat="server" Text="Document Upload Complete" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <a id="btnExaminationDocumentsLeft" runat="server" href="#">&laquo; previous</a> <a id="btnExaminationDocumentsRight" runat="server" href="#">next &raquo;</a>
  </div>
  <div class="tab-pane" id="tabInternalModeration">
  <span id="fInternalModerationHidden3003" runat="server" class="noShow"></span>
  <div id="divfInternalModeration_IMGENERALINSTRUCTIONS" runat="server" class="surface-group">
    <h4>General instructions</h4> <asp:LinkButton ID="lnkInEdInternalModeration_IMGENERALINSTRUCTIONS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMGENERALINSTRUCTIONS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdInternalModeration_IMGENERALINSTRUCTIONS" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveInternalModeration_IMGENERALINSTRUCTIONS" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upInternalModeration_IMGENERALINSTRUCTIONS" runat="server" UpdateMode="Conditional"><ContentTemplate>
      <div class="surface-field">
        <span id="srtInternalModeration_IMGENERALINSTRUCTIONS_InternalModerationInstructions" runat="server" class="srt"></span><label>Internal Moderation Instructions</label> <asp:Panel ID="pnlInlineInternalModeration_IMGENERALINSTRUCTIONS_InternalModerationInstructions" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMGENERALINSTRUCTIONS_InternalModerationInstructions" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMGENERALINSTRUCTIONS_InternalModerationInstructions" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMGENERALINSTRUCTIONS_InternalModerationInstructions" runat="server" />
      </div>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <div id="divfInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER" runat="server" class="surface-group">
    <h4>Part A: moderation of the question paper</h4> <asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER" runat="server" UpdateMode="Conditional"><ContentTemplate>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA" runat="server"><asp:Repeater ID="rptIMCRITERION1TECHNICALCRITERIAChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" class="srt"></span><label>Criterion 1 compliance</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 1 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3062_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server"><asp:Repeater ID="rptIMComplianceFeedbackCRITERION1Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave" runat="server" class="srt"></span><label>Criterion 1 progress save</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave" runat="server" Text="Criterion 1 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION" runat="server"><asp:Repeater ID="rptIMCRITERION2INTERNALMODERATIONChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" class="srt"></span><label>Criterion 2 compliance</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 2 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3063_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback" runat="server"><asp:Repeater ID="rptIMComplianceFeedbackCRITERION2Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave" runat="server" class="srt"></span><label>Criterion 2 progress save</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave" runat="server" Text="Criterion 2 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE" runat="server"><asp:Repeater ID="rptIMCRITERION3CONTENTCOVERAGEChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" class="srt"></span><label>Criterion 3 compliance</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirements" runat="server" class="srt"></span><label>Criterion 3 evidence requirements</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirements" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirements" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirements" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirements" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3064_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable" runat="server"><asp:Repeater ID="rptIMEvidenceRequirementsCRITERION3Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 3 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3065_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback" runat="server"><asp:Repeater ID="rptIMComplianceFeedbackCRITERION3Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave" runat="server" class="srt"></span><label>Criterion 3 progress save</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave" runat="server" Text="Criterion 3 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server"><asp:Repeater ID="rptIMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONSChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" class="srt"></span><label>Criterion 4 compliance</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 4 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3066_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback" runat="server"><asp:Repeater ID="rptIMComplianceFeedbackCRITERION4Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave" runat="server" class="srt"></span><label>Criterion 4 progress save</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave" runat="server" Text="Criterion 4 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS" runat="server"><asp:Repeater ID="rptIMCRITERION5COGNITIVESKILLSChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" class="srt"></span><label>Criterion 5 compliance</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirements" runat="server" class="srt"></span><label>Criterion 5 evidence requirements</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirements" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirements" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirements" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirements" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3074_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable" runat="server"><asp:Repeater ID="rptIMEvidenceRequirementsCRITERION5Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 5 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3067_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback" runat="server"><asp:Repeater ID="rptIMComplianceFeedbackCRITERION5Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave" runat="server" class="srt"></span><label>Criterion 5 progress save</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave" runat="server" Text="Criterion 5 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS" runat="server"><asp:Repeater ID="rptIMCRITERION6LANGUAGEANDBIASChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable" runat="server"><asp:Repeater ID="rptIMFleschReadabilityCRITERION6Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschExplanation" runat="server" class="srt"></span><label>Criterion 6 flesch explanation</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschExplanation" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschExplanation" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschExplanation" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschExplanation" runat="server" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" class="srt"></span><label>Criterion 6 compliance</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 6 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3068_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback" runat="server"><asp:Repeater ID="rptIMComplianceFeedbackCRITERION6Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave" runat="server" class="srt"></span><label>Criterion 6 progress save</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave" runat="server" Text="Criterion 6 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY" runat="server"><asp:Repeater ID="rptIMCRITERION7PREDICTABILITYChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" class="srt"></span><label>Criterion 7 compliance</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 7 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback" runat="server" class="srt"></span><label>InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3069_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback" runat="server"><asp:Repeater ID="rptIMComplianceFeedbackCRITERION7Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave" runat="server" class="srt"></span><label>Criterion 7 progress save</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave" runat="server" Text="Criterion 7 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <div id="divfInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" class="surface-group">
    <h4>Part B: moderation of the marking guideline</h4> <asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" UpdateMode="Conditional"><ContentTemplate>
      <div id="divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT" runat="server" class="srt"></span><label>InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT" runat="server"><asp:Repeater ID="rptIMCRITERION8DEVELOPMENTChild0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" class="srt"></span><label>Criterion 8 compliance</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 8 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback" runat="server" class="srt"></span><label>InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3070_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback" runat="server"><asp:Repeater ID="rptIMComplianceFeedbackCRITERION8Child0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave" runat="server" class="srt"></span><label>Criterion 8 progress save</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave" runat="server" Text="Criterion 8 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" class="srt"></span><label>InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server"><asp:Repeater ID="rptIMCRITERION9CONFORMITYWITHQUESTIONPAPERChild0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" class="srt"></span><label>Criterion 9 compliance</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 9 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback" runat="server" class="srt"></span><label>InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3071_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback" runat="server"><asp:Repeater ID="rptIMComplianceFeedbackCRITERION9Child0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave" runat="server" class="srt"></span><label>Criterion 9 progress save</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave" runat="server" Text="Criterion 9 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" class="srt"></span><label>InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server"><asp:Repeater ID="rptIMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINEChild0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" class="srt"></span><label>Criterion 10 compliance</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 10 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback" runat="server" class="srt"></span><label>InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3072_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback" runat="server"><asp:Repeater ID="rptIMComplianceFeedbackCRITERION10Child0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave" runat="server" class="srt"></span><label>Criterion 10 progress save</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave" runat="server" Text="Criterion 10 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <div id="divfInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" class="surface-group">
    <h4>Part C: overall impression and general remarks</h4> <asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" UpdateMode="Conditional"><ContentTemplate>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMDateModerationComplete" runat="server" class="srt"></span><label>Date Moderation Complete</label> 
        <asp:TextBox ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMDateModerationComplete" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION" runat="server" class="srt"></span><label>InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION" runat="server"><asp:Repeater ID="rptIMCRITERION11OVERALLIMPRESSIONChild0InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" class="srt"></span><label>Criterion 11 compliance</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 11 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback" runat="server" class="srt"></span><label>InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3073_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback" runat="server"><asp:Repeater ID="rptIMComplianceFeedbackCRITERION11Child0InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave" runat="server" class="srt"></span><label>Criterion 11 progress save</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave" runat="server" Text="Criterion 11 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow" runat="server"><asp:PlaceHolder ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow" runat="server" /></div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow" runat="server" class="srt"></span><label>InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server" class="srt"></span><label>Criterion 12 general remarks</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:TextBox ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server" TextMode="MultiLine" Rows="3" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" class="srt"></span><label>Criterion 12 compliance summary</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3004" Text="Approved" />
          <asp:ListItem Value="3005" Text="Approved with changes" />
          <asp:ListItem Value="3006" Text="Not approved" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" ControlToValidate="reasonInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server" class="srt"></span><label>Criterion 12 compliance summary reason</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:TextBox ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server" TextMode="MultiLine" Rows="3" />
      </div>
      <div class="surface-field">
        <span id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration" runat="server" class="srt"></span><label>Criterion 12 save moderation</label> <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration" runat="server" Text="Criterion 12 save moderation" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <div id="divfInternalModeration_IMMODERATIONSUMMARY" runat="server" class="surface-group">
    <h4>Moderation summary</h4> <asp:LinkButton ID="lnkInEdInternalModeration_IMMODERATIONSUMMARY" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMMODERATIONSUMMARY" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdInternalModeration_IMMODERATIONSUMMARY" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveInternalModeration_IMMODERATIONSUMMARY" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upInternalModeration_IMMODERATIONSUMMARY" runat="server" UpdateMode="Conditional"><ContentTemplate>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <a id="btnInternalModerationLeft" runat="server" href="#">&laquo; previous</a> <a id="btnInternalModerationRight" runat="server" href="#">next &raquo;</a>
  </div>
  <div class="tab-pane" id="tabExternalModeration">
  <span id="fExternalModerationHidden3004" runat="server" class="noShow"></span>
  <div id="divfExternalModeration_EMGENERALINSTRUCTIONS" runat="server" class="surface-group">
    <h4>General instructions</h4> <asp:LinkButton ID="lnkInEdExternalModeration_EMGENERALINSTRUCTIONS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMGENERALINSTRUCTIONS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdExternalModeration_EMGENERALINSTRUCTIONS" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveExternalModeration_EMGENERALINSTRUCTIONS" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upExternalModeration_EMGENERALINSTRUCTIONS" runat="server" UpdateMode="Conditional"><ContentTemplate>
      <div class="surface-field">
        <span id="srtExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions" runat="server" class="srt"></span><label>External Moderation Instructions</label> <asp:Panel ID="pnlInlineExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions" runat="server" />
      </div>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <div id="divfExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" class="surface-group">
    <h4>Part A: moderation of the question paper</h4> <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" UpdateMode="Conditional"><ContentTemplate>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server"><asp:Repeater ID="rptEMCRITERION1TECHNICALCRITERIAChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" class="srt"></span><label>Criterion 1 compliance</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 1 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3088_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server"><asp:Repeater ID="rptEMComplianceFeedbackCRITERION1Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave" runat="server" class="srt"></span><label>Criterion 1 progress save</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave" runat="server" Text="Criterion 1 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION" runat="server"><asp:Repeater ID="rptEMCRITERION2INTERNALMODERATIONChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" class="srt"></span><label>Criterion 2 compliance</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 2 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3089_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server"><asp:Repeater ID="rptEMComplianceFeedbackCRITERION2Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave" runat="server" class="srt"></span><label>Criterion 2 progress save</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave" runat="server" Text="Criterion 2 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE" runat="server"><asp:Repeater ID="rptEMCRITERION3CONTENTCOVERAGEChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" class="srt"></span><label>Criterion 3 compliance</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirements" runat="server" class="srt"></span><label>Criterion 3 evidence requirements</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirements" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirements" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirements" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirements" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3090_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server"><asp:Repeater ID="rptEMEvidenceRequirementsCRITERION3Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 3 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3091_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server"><asp:Repeater ID="rptEMComplianceFeedbackCRITERION3Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave" runat="server" class="srt"></span><label>Criterion 3 progress save</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave" runat="server" Text="Criterion 3 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server"><asp:Repeater ID="rptEMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONSChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" class="srt"></span><label>Criterion 4 compliance</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 4 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3092_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server"><asp:Repeater ID="rptEMComplianceFeedbackCRITERION4Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave" runat="server" class="srt"></span><label>Criterion 4 progress save</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave" runat="server" Text="Criterion 4 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS" runat="server"><asp:Repeater ID="rptEMCRITERION5COGNITIVESKILLSChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" class="srt"></span><label>Criterion 5 compliance</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirements" runat="server" class="srt"></span><label>Criterion 5 evidence requirements</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirements" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirements" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirements" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirements" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3100_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server"><asp:Repeater ID="rptEMEvidenceRequirementsCRITERION5Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 5 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3093_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server"><asp:Repeater ID="rptEMComplianceFeedbackCRITERION5Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave" runat="server" class="srt"></span><label>Criterion 5 progress save</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave" runat="server" Text="Criterion 5 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS" runat="server"><asp:Repeater ID="rptEMCRITERION6LANGUAGEANDBIASChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server"><asp:Repeater ID="rptEMFleschReadabilityCRITERION6Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschExplanation" runat="server" class="srt"></span><label>Criterion 6 flesch explanation</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschExplanation" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschExplanation" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschExplanation" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschExplanation" runat="server" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" class="srt"></span><label>Criterion 6 compliance</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 6 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3094_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server"><asp:Repeater ID="rptEMComplianceFeedbackCRITERION6Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave" runat="server" class="srt"></span><label>Criterion 6 progress save</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave" runat="server" Text="Criterion 6 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY" runat="server"><asp:Repeater ID="rptEMCRITERION7PREDICTABILITYChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" class="srt"></span><label>Criterion 7 compliance</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 7 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" class="srt"></span><label>ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3095_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server"><asp:Repeater ID="rptEMComplianceFeedbackCRITERION7Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave" runat="server" class="srt"></span><label>Criterion 7 progress save</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave" runat="server" Text="Criterion 7 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <div id="divfExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" class="surface-group">
    <h4>Part B: moderation of the marking guideline</h4> <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" UpdateMode="Conditional"><ContentTemplate>
      <div id="divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT" runat="server" class="srt"></span><label>ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT" runat="server"><asp:Repeater ID="rptEMCRITERION8DEVELOPMENTChild0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" class="srt"></span><label>Criterion 8 compliance</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 8 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" class="srt"></span><label>ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3096_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server"><asp:Repeater ID="rptEMComplianceFeedbackCRITERION8Child0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave" runat="server" class="srt"></span><label>Criterion 8 progress save</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave" runat="server" Text="Criterion 8 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" class="srt"></span><label>ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server"><asp:Repeater ID="rptEMCRITERION9CONFORMITYWITHQUESTIONPAPERChild0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" class="srt"></span><label>Criterion 9 compliance</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 9 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" class="srt"></span><label>ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3097_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server"><asp:Repeater ID="rptEMComplianceFeedbackCRITERION9Child0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave" runat="server" class="srt"></span><label>Criterion 9 progress save</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave" runat="server" Text="Criterion 9 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" class="srt"></span><label>ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server"><asp:Repeater ID="rptEMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINEChild0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" class="srt"></span><label>Criterion 10 compliance</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 10 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" class="srt"></span><label>ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3098_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server"><asp:Repeater ID="rptEMComplianceFeedbackCRITERION10Child0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave" runat="server" class="srt"></span><label>Criterion 10 progress save</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave" runat="server" Text="Criterion 10 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <div id="divfExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" class="surface-group">
    <h4>Part C: overall impression and general remarks</h4> <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" UpdateMode="Conditional"><ContentTemplate>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMDateModerationComplete" runat="server" class="srt"></span><label>Date Moderation Complete</label> 
        <asp:TextBox ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMDateModerationComplete" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION" runat="server" class="srt"></span><label>ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION" runat="server"><asp:Repeater ID="rptEMCRITERION11OVERALLIMPRESSIONChild0ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" class="srt"></span><label>Criterion 11 compliance</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3001" Text="Yes" />
          <asp:ListItem Value="3002" Text="No" />
          <asp:ListItem Value="3003" Text="Partially" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Requirementsforcomplianceandimprovement" runat="server" class="srt"></span><label>Criterion 11 requirements for compliance and improvement</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Requirementsforcomplianceandimprovement" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Requirementsforcomplianceandimprovement" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Requirementsforcomplianceandimprovement" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Label ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Requirementsforcomplianceandimprovement" runat="server" />
      </div>
      <div id="divExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" class="surface-field surface-grid">
        <span id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" class="srt"></span><label>ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:LinkButton ID="btnNewChild_3099_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" Text="+" CausesValidation="false" />
        <asp:UpdatePanel ID="upSurfaceGrid3_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" UpdateMode="Conditional"><ContentTemplate>
        <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server"><asp:Repeater ID="rptEMComplianceFeedbackCRITERION11Child0ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td>
            <td id="tdRemove" runat="server"><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
        </ContentTemplate></asp:UpdatePanel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave" runat="server" class="srt"></span><label>Criterion 11 progress save</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave" runat="server" Text="Criterion 11 progress save" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
      <div id="divExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow" runat="server"><asp:PlaceHolder ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow" runat="server" /></div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow" runat="server" class="srt"></span><label>ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" class="srt"></span><label>Criterion 12 general remarks</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:TextBox ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" TextMode="MultiLine" Rows="3" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" class="srt"></span><label>Criterion 12 compliance summary</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:RadioButtonList ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
          <asp:ListItem Value="3004" Text="Approved" />
          <asp:ListItem Value="3005" Text="Approved with changes" />
          <asp:ListItem Value="3006" Text="Not approved" />
        </asp:RadioButtonList>
        <asp:TextBox ID="reasonExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" Enabled="false" />
        <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" ControlToValidate="reasonExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" class="srt"></span><label>Criterion 12 compliance summary reason</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:TextBox ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" TextMode="MultiLine" Rows="3" />
      </div>
      <div class="surface-field">
        <span id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration" runat="server" class="srt"></span><label>Criterion 12 save moderation</label> <asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration" runat="server" Visible="false" CssClass="inline-tools"><asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> </asp:Panel>
        <asp:Button ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration" runat="server" Text="Criterion 12 save moderation" OnClick="surfaceButton_Click" CausesValidation="false" />
      </div>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <div id="divfExternalModeration_EMMODERATIONSUMMARY" runat="server" class="surface-group">
    <h4>Moderation summary</h4> <asp:LinkButton ID="lnkInEdExternalModeration_EMMODERATIONSUMMARY" runat="server" Text="edit" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelExternalModeration_EMMODERATIONSUMMARY" runat="server" Text="remove" OnClick="lnkRemoveField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInAdExternalModeration_EMMODERATIONSUMMARY" runat="server" Text="add field" OnClick="btnNewGroupField_Click" CausesValidation="false" /> <a id="lnkInMoveExternalModeration_EMMODERATIONSUMMARY" runat="server" href="#">move</a>
    <asp:UpdatePanel ID="upExternalModeration_EMMODERATIONSUMMARY" runat="server" UpdateMode="Conditional"><ContentTemplate>
    </ContentTemplate></asp:UpdatePanel>
  </div>
  <a id="btnExternalModerationLeft" runat="server" href="#">&laquo; previous</a> <a id="btnExternalModerationRight" runat="server" href="#">next &raquo;</a>
  </div>
  <asp:Panel ID="pnlUserLink" runat="server" Visible="false">
    <label>Linked user</label> <asp:DropDownList ID="ddUserLink" runat="server" />
  </asp:Panel>
  <asp:UpdatePanel ID="upButtons" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <asp:Panel ID="pnlWizzardButtons" runat="server" Visible="false">
      <asp:Button ID="btnPrevious" runat="server" Text="Previous" OnClick="btnPrevious_Click" CausesValidation="false" />
      <asp:Button ID="btnCancelWizzard" runat="server" Text="Cancel" OnClick="btnCancelWizzard_Click" CausesValidation="false" />
      <asp:Button ID="btnNext" runat="server" Text="Next" OnClick="btnNext_Click" />
      <asp:Button ID="btnFinish" runat="server" Text="Finish" OnClick="btnFinish_Click" />
    </asp:Panel>
    <asp:Panel ID="pnlFormButtons" runat="server">
      <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
      <button id="btnSaveDropdown" runat="server" type="button">more</button>
      <asp:LinkButton ID="btnSaveAndNew" runat="server" Text="Save and new" OnClick="btnSave_Click" />
      <asp:LinkButton ID="btnSaveBack" runat="server" Text="Save and back" OnClick="btnSave_Click" />
      <asp:LinkButton ID="btnSaveDraft" runat="server" Text="Save draft" OnClick="btnSave_Click" />
      <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" />
      <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" CausesValidation="false" />
    </asp:Panel>
    <asp:Panel ID="pnlFormButtonsSingleItem" runat="server" Visible="false">
      <asp:Button ID="btnSaveSingle" runat="server" Text="Save" OnClick="btnSave_Click" />
    </asp:Panel>
  </ContentTemplate></asp:UpdatePanel>
</asp:Panel>
</ContentTemplate>
</asp:UpdatePanel>

<div id="modUserLinksExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <h4>User link</h4>
  <uc:userLink ID="userLink" runat="server" />
</div></div></div>

<button type="button" class="btn btn-default" data-toggle="modal" data-target="#modAddFile">Add a file</button>
<div id="modAddFile" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <h4>Files</h4>
  <asp:UpdatePanel ID="upAddFile" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <asp:Panel ID="pnlFiles" runat="server">
      <asp:HiddenField ID="hfFieldNameFile" runat="server" />
      <telerik:RadAsyncUpload ID="radUpload" runat="server" />
      <telerik:RadProgressManager ID="radProgress" runat="server" />
      <uc:attachments ID="files" runat="server" />
      <asp:Button ID="btnCloseFileModal" runat="server" Text="Close" CausesValidation="false" />
      <button type="button" class="btn btn-default" data-dismiss="modal">Close</button>
    </asp:Panel>
  </ContentTemplate></asp:UpdatePanel>
</div></div></div>

<button type="button" class="btn btn-default" data-toggle="modal" data-target="#modAddNote">Add a note</button>
<div id="modAddNote" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <h4>Notes</h4>
  <uc:surfacenotes ID="notes" runat="server" />
  <asp:UpdatePanel ID="upAddNote" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <asp:Panel ID="pnlNotes" runat="server">
      <asp:HiddenField ID="hfFieldNameNote" runat="server" />
      <div id="divNoteCustom" runat="server"><asp:Label ID="lblNoteTypeCustom" runat="server" /> <asp:DropDownList ID="ddNoteCustom" runat="server" /></div>
      <telerik:RadEditor ID="radNewNote" runat="server" />
      <telerik:RadAsyncUpload ID="radUploadNotes" runat="server" />
      <telerik:RadProgressManager ID="radProgressNotes" runat="server" />
      <asp:Button ID="btnSaveNote" runat="server" Text="Save note" CausesValidation="false" />
      <asp:Button ID="btnCancelNote" runat="server" Text="Cancel" CausesValidation="false" />
      <button type="button" class="btn btn-default" data-dismiss="modal">Close</button>
    </asp:Panel>
  </ContentTemplate></asp:UpdatePanel>
</div></div></div>

<button type="button" class="btn btn-default" data-toggle="modal" data-target="#modImageUpload">Add an image</button>
<div id="modImageUpload" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <uc:imageUpload ID="imageUpload" runat="server" />
</div></div></div>

<div id="modBulkUpdate" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <h4>Bulk update</h4>
  <asp:UpdatePanel ID="upBulkUpdate" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <asp:ValidationSummary ID="sumBulkUpdate" runat="server" ValidationGroup="bulkUpdate" />
    <asp:Panel ID="pnlBulkUpdate" runat="server" />
    <asp:Panel ID="pnlBulkUpdateResult" runat="server" Visible="false"><asp:Label ID="lblBulkUpdateResult" runat="server" /></asp:Panel>
  </ContentTemplate></asp:UpdatePanel>
  <asp:Button ID="btnSaveBulkUpdate" runat="server" Text="Update" OnClick="btnSaveBulkUpdate_Click" ValidationGroup="bulkUpdate" />
</div></div></div>

<div id="modCleanExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <asp:UpdatePanel ID="upModClean" runat="server"><ContentTemplate>
  <h4><asp:Label ID="lblModCleanTitle" runat="server" /></h4>
  <asp:Literal ID="litModCleanBody" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</div></div></div>

<div id="modFieldExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <asp:UpdatePanel ID="upSurfaceField" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <uc:surfaceField ID="surfaceField" runat="server" />
    <asp:Button ID="btnNewGroupField" runat="server" Text="New group" OnClick="btnNewField_Click" CausesValidation="false" Visible="false" />
    <asp:Button ID="btnManagePicklists" runat="server" Text="Picklists" OnClick="btnManagePicklists_Click" CausesValidation="false" />
    <asp:Button ID="btnSaveField" runat="server" Text="Save field" OnClick="btnSaveField_Click" CausesValidation="false" />
    <asp:Button ID="btnCloseField" runat="server" Text="Save and close" OnClick="btnCloseField_Click" CausesValidation="false" />
  </ContentTemplate></asp:UpdatePanel>
</div></div></div>

<div id="modLoookups" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <asp:UpdatePanel ID="upLookups" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <uc:surfaceLookups ID="surfaceLookups1" runat="server" />
    <asp:Button ID="btnClosePicklist" runat="server" Text="Close" OnClick="btnClosePicklist_Click" CausesValidation="false" />
  </ContentTemplate></asp:UpdatePanel>
</div></div></div>

<div id="modLookupCategories" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <asp:UpdatePanel ID="upLookupCategories" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <uc:surfaceLookupCategories ID="surfaceLookupCategories1" runat="server" />
    <asp:Button ID="btnCloseCategory" runat="server" Text="Close" OnClick="btnCloseCategory_Click" CausesValidation="false" />
  </ContentTemplate></asp:UpdatePanel>
</div></div></div>

<div id="modGridOptions" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <asp:UpdatePanel ID="upGridOptions" runat="server" UpdateMode="Conditional"><Triggers><asp:AsyncPostBackTrigger ControlID="btnGrid" EventName="Click" /></Triggers><ContentTemplate>
    <uc:surfaceGrids ID="surfaceGrids1" runat="server" />
    <asp:Button ID="btnCloseGridOptions" runat="server" Text="Close" OnClick="btnCloseGridOptions_Click" CausesValidation="false" />
    <button type="button" class="btn btn-default" data-dismiss="modal">Close</button>
  </ContentTemplate></asp:UpdatePanel>
</div></div></div>
