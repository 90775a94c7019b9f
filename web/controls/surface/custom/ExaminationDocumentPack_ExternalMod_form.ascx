<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_custom_ExaminationDocumentPack_ExternalMod_form" %>
<%@ Register TagPrefix="uc" TagName="criterionFeedback" Src="~/controls/module/criterionFeedback.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfacenotes" Src="~/controls/module/surfacenotes.ascx" %>
<%@ Register TagPrefix="uc" TagName="attachments" Src="~/controls/admin/attachments.ascx" %>
<%@ Register TagPrefix="uc" TagName="userLink" Src="~/controls/module/userLink.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceField" Src="~/controls/admin/surfaceField.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookups" Src="~/controls/admin/surfaceLookups.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookupCategories" Src="~/controls/admin/surfaceLookupCategories.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceGrids" Src="~/controls/admin/surfaceGrids.ascx" %>
<%-- The external moderation of a pack, over the pack surface 3 and its item (its fields in
     db/seed_ExaminationDocumentPack.sql): the pack's code and revision, the eleven criteria (rating,
     child rows, progress save), the overall compliance and the moderation summary. The modals the
     code opens are Bootstrap modals, closed until the code (or their opener) opens them. --%>
<style>.noShowSurfaceAdd { display: none; }</style>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <h2>External moderation</h2>
        <p>
            <asp:LinkButton ID="lnkExamDocuments" runat="server" Text="Exam documents" OnClick="lnkExamDocuments_Click" CausesValidation="false" /> |
            <asp:LinkButton ID="lnkInternalModeration" runat="server" Text="Internal moderation" OnClick="lnkInternalModeration_Click" CausesValidation="false" /> |
            <asp:LinkButton ID="lnkExternalModeration" runat="server" Text="External moderation" OnClick="lnkExternalModeration_Click" CausesValidation="false" />
        </p>
        <p>
            <asp:LinkButton ID="btnNew" runat="server" Text="New" OnClick="btnNew_Click" CausesValidation="false" />
            <asp:LinkButton ID="lnkSave" runat="server" Text="Save" OnClick="btnSave_Click" CausesValidation="false" />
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

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <asp:Panel ID="pnlResult" runat="server" Visible="false">
            <p><asp:Label ID="lblResult" runat="server" /></p>
        </asp:Panel>
        <asp:Panel ID="pnlSurfaceForm" runat="server">
            <asp:CheckBox ID="chkToggleLayout" runat="server" Text="Design mode" AutoPostBack="true" OnCheckedChanged="chkToggleLayout_CheckedChanged" Visible="false" />
            <asp:ValidationSummary ID="valSummary" runat="server" DisplayMode="List" />

<ul class="nav nav-tabs">
    <li id="li_fExternalModeration" runat="server"><a id="btnExternalModerationLeft" runat="server" href="#">&lt;</a> External moderation <span id="fExternalModerationHidden3004" runat="server"></span> <a id="btnExternalModerationRight" runat="server" href="#">&gt;</a></li>
</ul>
<asp:Panel ID="pnlInlineExternalModeration" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
<asp:UpdatePanel ID="grdControl" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<div id="divfExaminationWorkbench_DocumentPackInformation" runat="server" class="panel panel-default">
<h3>Document pack information</h3>
<asp:Panel ID="pnlInlineExaminationWorkbench_DocumentPackInformation" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExaminationWorkbench_DocumentPackInformation" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInAdExaminationWorkbench_DocumentPackInformation" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExaminationWorkbench_DocumentPackInformation" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
<asp:UpdatePanel ID="upExaminationWorkbench_DocumentPackInformation" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<div id="srtDocumentPackInformation_DocumentPack" runat="server" class="form-group">
<asp:Panel ID="pnlInlineDocumentPackInformation_DocumentPack" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdDocumentPackInformation_DocumentPack" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelDocumentPackInformation_DocumentPack" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblDocumentPackInformation_DocumentPack" runat="server" Text="Document pack" AssociatedControlID="DocumentPackInformation_DocumentPack" />
    <asp:TextBox ID="DocumentPackInformation_DocumentPack" runat="server" CssClass="form-control" />
</div>
<div id="srtDocumentPackInformation_Revision" runat="server" class="form-group">
<asp:Panel ID="pnlInlineDocumentPackInformation_Revision" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdDocumentPackInformation_Revision" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelDocumentPackInformation_Revision" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblDocumentPackInformation_Revision" runat="server" Text="Revision" AssociatedControlID="DocumentPackInformation_Revision" />
    <asp:TextBox ID="DocumentPackInformation_Revision" runat="server" CssClass="form-control" />
</div>
</ContentTemplate>
</asp:UpdatePanel>
</div>
<div id="divfExternalModeration_EMGENERALINSTRUCTIONS" runat="server" class="panel panel-default">
<h3>General instructions</h3>
<asp:Panel ID="pnlInlineExternalModeration_EMGENERALINSTRUCTIONS" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMGENERALINSTRUCTIONS" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInAdExternalModeration_EMGENERALINSTRUCTIONS" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMGENERALINSTRUCTIONS" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
<asp:UpdatePanel ID="upExternalModeration_EMGENERALINSTRUCTIONS" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<div id="srtExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructionsLabel" runat="server" />: <asp:Label ID="lblExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructionsValue" runat="server" />
</div>
</ContentTemplate>
</asp:UpdatePanel>
</div>
<div id="divfExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" class="panel panel-default">
<h3>Part A: moderation of the question paper</h3>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInAdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
<asp:UpdatePanel ID="upExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" Text="Criterion 1 compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
        <asp:ListItem Value="3001" Text="Yes" />
        <asp:ListItem Value="3002" Text="No" />
        <asp:ListItem Value="3003" Text="Partially" />
    </asp:RadioButtonList>
    <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" Enabled="false" placeholder="Reason" CssClass="form-control" />
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" ValidationGroup="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" Enabled="false" ErrorMessage="A reason is required for this rating." Display="Dynamic" />
</div>
<div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server" class="criterion-grid">
    <h5>Criterion 1 technical criteria</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server">
        <asp:Repeater ID="rptEMCRITERION1TECHNICALCRITERIAChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA" runat="server">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" class="criterion-grid">
    <h5>Criterion 1 compliance feedback</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3088_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedbackChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server">
        <asp:Repeater ID="rptEMComplianceFeedbackCRITERION1Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave" runat="server" Text="EM - CRITERION 1: Progress Save" OnClick="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" Text="Criterion 2 compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
        <asp:ListItem Value="3001" Text="Yes" />
        <asp:ListItem Value="3002" Text="No" />
        <asp:ListItem Value="3003" Text="Partially" />
    </asp:RadioButtonList>
    <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" Enabled="false" placeholder="Reason" CssClass="form-control" />
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" ValidationGroup="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" Enabled="false" ErrorMessage="A reason is required for this rating." Display="Dynamic" />
</div>
<div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" class="criterion-grid">
    <h5>Criterion 2 compliance feedback</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3089_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedbackChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server">
        <asp:Repeater ID="rptEMComplianceFeedbackCRITERION2Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave" runat="server" Text="EM - CRITERION 2: Progress Save" OnClick="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" Text="Criterion 3 compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
        <asp:ListItem Value="3001" Text="Yes" />
        <asp:ListItem Value="3002" Text="No" />
        <asp:ListItem Value="3003" Text="Partially" />
    </asp:RadioButtonList>
    <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" Enabled="false" placeholder="Reason" CssClass="form-control" />
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" ValidationGroup="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" Enabled="false" ErrorMessage="A reason is required for this rating." Display="Dynamic" />
</div>
<div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" class="criterion-grid">
    <h5>Criterion 3 evidence requirements</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3090_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTableChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server">
        <asp:Repeater ID="rptEMEvidenceRequirementsCRITERION3Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" class="criterion-grid">
    <h5>Criterion 3 compliance feedback</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3091_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedbackChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server">
        <asp:Repeater ID="rptEMComplianceFeedbackCRITERION3Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave" runat="server" Text="EM - CRITERION 3: Progress Save" OnClick="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" Text="Criterion 4 compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
        <asp:ListItem Value="3001" Text="Yes" />
        <asp:ListItem Value="3002" Text="No" />
        <asp:ListItem Value="3003" Text="Partially" />
    </asp:RadioButtonList>
    <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" Enabled="false" placeholder="Reason" CssClass="form-control" />
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" ValidationGroup="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" Enabled="false" ErrorMessage="A reason is required for this rating." Display="Dynamic" />
</div>
<div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" class="criterion-grid">
    <h5>Criterion 4 compliance feedback</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3092_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedbackChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server">
        <asp:Repeater ID="rptEMComplianceFeedbackCRITERION4Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave" runat="server" Text="EM - CRITERION 4: Progress Save" OnClick="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" Text="Criterion 5 compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
        <asp:ListItem Value="3001" Text="Yes" />
        <asp:ListItem Value="3002" Text="No" />
        <asp:ListItem Value="3003" Text="Partially" />
    </asp:RadioButtonList>
    <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" Enabled="false" placeholder="Reason" CssClass="form-control" />
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" ValidationGroup="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" Enabled="false" ErrorMessage="A reason is required for this rating." Display="Dynamic" />
</div>
<div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" class="criterion-grid">
    <h5>Criterion 5 evidence requirements</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3100_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTableChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server">
        <asp:Repeater ID="rptEMEvidenceRequirementsCRITERION5Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" class="criterion-grid">
    <h5>Criterion 5 compliance feedback</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3093_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedbackChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server">
        <asp:Repeater ID="rptEMComplianceFeedbackCRITERION5Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave" runat="server" Text="EM - CRITERION 5: Progress Save" OnClick="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" Text="Criterion 6 compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
        <asp:ListItem Value="3001" Text="Yes" />
        <asp:ListItem Value="3002" Text="No" />
        <asp:ListItem Value="3003" Text="Partially" />
    </asp:RadioButtonList>
    <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" Enabled="false" placeholder="Reason" CssClass="form-control" />
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" ValidationGroup="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" Enabled="false" ErrorMessage="A reason is required for this rating." Display="Dynamic" />
</div>
<div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" class="criterion-grid">
    <h5>Criterion 6 Flesch readability</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_0_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTableChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server">
        <asp:Repeater ID="rptEMFleschReadabilityCRITERION6Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" class="criterion-grid">
    <h5>Criterion 6 compliance feedback</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3094_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedbackChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server">
        <asp:Repeater ID="rptEMComplianceFeedbackCRITERION6Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave" runat="server" Text="EM - CRITERION 6: Progress Save" OnClick="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" Text="Criterion 7 compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
        <asp:ListItem Value="3001" Text="Yes" />
        <asp:ListItem Value="3002" Text="No" />
        <asp:ListItem Value="3003" Text="Partially" />
    </asp:RadioButtonList>
    <asp:TextBox ID="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" Enabled="false" placeholder="Reason" CssClass="form-control" />
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" ValidationGroup="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" Enabled="false" ErrorMessage="A reason is required for this rating." Display="Dynamic" />
</div>
<div id="divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" class="criterion-grid">
    <h5>Criterion 7 compliance feedback</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3095_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedbackChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server">
        <asp:Repeater ID="rptEMComplianceFeedbackCRITERION7Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave" runat="server" Text="EM - CRITERION 7: Progress Save" OnClick="ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
</ContentTemplate>
</asp:UpdatePanel>
</div>
<div id="divfExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" class="panel panel-default">
<h3>Part B: moderation of the marking guideline</h3>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInAdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
<asp:UpdatePanel ID="upExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<div id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" Text="Criterion 8 compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
        <asp:ListItem Value="3001" Text="Yes" />
        <asp:ListItem Value="3002" Text="No" />
        <asp:ListItem Value="3003" Text="Partially" />
    </asp:RadioButtonList>
    <asp:TextBox ID="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" Enabled="false" placeholder="Reason" CssClass="form-control" />
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" ValidationGroup="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" Enabled="false" ErrorMessage="A reason is required for this rating." Display="Dynamic" />
</div>
<div id="divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" class="criterion-grid">
    <h5>Criterion 8 compliance feedback</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3096_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedbackChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server">
        <asp:Repeater ID="rptEMComplianceFeedbackCRITERION8Child0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave" runat="server" Text="EM - CRITERION 8: Progress Save" OnClick="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
<div id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" Text="Criterion 9 compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
        <asp:ListItem Value="3001" Text="Yes" />
        <asp:ListItem Value="3002" Text="No" />
        <asp:ListItem Value="3003" Text="Partially" />
    </asp:RadioButtonList>
    <asp:TextBox ID="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" Enabled="false" placeholder="Reason" CssClass="form-control" />
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" ValidationGroup="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" Enabled="false" ErrorMessage="A reason is required for this rating." Display="Dynamic" />
</div>
<div id="divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" class="criterion-grid">
    <h5>Criterion 9 compliance feedback</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3097_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedbackChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server">
        <asp:Repeater ID="rptEMComplianceFeedbackCRITERION9Child0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave" runat="server" Text="EM - CRITERION 9: Progress Save" OnClick="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
<div id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" Text="Criterion 10 compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
        <asp:ListItem Value="3001" Text="Yes" />
        <asp:ListItem Value="3002" Text="No" />
        <asp:ListItem Value="3003" Text="Partially" />
    </asp:RadioButtonList>
    <asp:TextBox ID="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" Enabled="false" placeholder="Reason" CssClass="form-control" />
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" ValidationGroup="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" Enabled="false" ErrorMessage="A reason is required for this rating." Display="Dynamic" />
</div>
<div id="divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" class="criterion-grid">
    <h5>Criterion 10 compliance feedback</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3098_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedbackChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server">
        <asp:Repeater ID="rptEMComplianceFeedbackCRITERION10Child0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave" runat="server" Text="EM - CRITERION 10: Progress Save" OnClick="ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
</ContentTemplate>
</asp:UpdatePanel>
</div>
<div id="divfExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" class="panel panel-default">
<h3>Part C: overall impression and general remarks</h3>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInAdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
<asp:UpdatePanel ID="upExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<div id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" Text="Criterion 11 compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
        <asp:ListItem Value="3001" Text="Yes" />
        <asp:ListItem Value="3002" Text="No" />
        <asp:ListItem Value="3003" Text="Partially" />
    </asp:RadioButtonList>
    <asp:TextBox ID="reasonExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" Enabled="false" placeholder="Reason" CssClass="form-control" />
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" ControlToValidate="reasonExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" ValidationGroup="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" Enabled="false" ErrorMessage="A reason is required for this rating." Display="Dynamic" />
</div>
<div id="divExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" class="criterion-grid">
    <h5>Criterion 11 compliance feedback</h5>
<asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:LinkButton ID="btnNewChild_3099_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" Text="Add" OnClick="grdAddNeweExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedbackChild_Click" CausesValidation="false" />
    <asp:Panel ID="pnlSurfaceGrid_3_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server">
        <asp:Repeater ID="rptEMComplianceFeedbackCRITERION11Child0ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback" runat="server" OnItemCreated="rptCriterionRows_ItemCreated">
            <HeaderTemplate><table class="table table-condensed"></HeaderTemplate>
            <ItemTemplate><tr><%# CriterionRowCells(Container.DataItem) %><td><asp:LinkButton ID="lnkEditChild" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' CausesValidation="false" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</div>
<div id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave" runat="server" Text="EM - CRITERION 11: Progress Save" OnClick="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
<div id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" Text="General remarks" AssociatedControlID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" />
    <asp:TextBox ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" TextMode="MultiLine" Rows="3" CssClass="form-control" />
</div>
<div id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" Text="Overall compliance" />
    <asp:RadioButtonList ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" RepeatDirection="Horizontal">
        <asp:ListItem Value="3004" Text="Approved" />
        <asp:ListItem Value="3005" Text="Approved with changes" />
        <asp:ListItem Value="3006" Text="Not approved" />
    </asp:RadioButtonList>
    <asp:RequiredFieldValidator ID="reqExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" ControlToValidate="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" ValidationGroup="ExternalModeration" ErrorMessage="Overall compliance is required." Display="Dynamic" />
</div>
<div id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Label ID="lblExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" Text="Reason for the overall compliance" AssociatedControlID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" />
    <asp:TextBox ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" TextMode="MultiLine" Rows="3" CssClass="form-control" />
</div>
<div id="srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <asp:Button ID="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration" runat="server" Text="Save Moderation" OnClick="ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration_Click" CausesValidation="false" CssClass="btn btn-primary" />
</div>
</ContentTemplate>
</asp:UpdatePanel>
</div>
<div id="divfExternalModeration_EMMODERATIONSUMMARY" runat="server" class="panel panel-default">
<h3>Moderation summary</h3>
<asp:Panel ID="pnlInlineExternalModeration_EMMODERATIONSUMMARY" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMMODERATIONSUMMARY" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInAdExternalModeration_EMMODERATIONSUMMARY" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMMODERATIONSUMMARY" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
<asp:UpdatePanel ID="upExternalModeration_EMMODERATIONSUMMARY" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<asp:Label ID="lblModerationSummary" runat="server" />
<p><asp:LinkButton ID="ExternalModeration_EMMODERATIONSUMMARY_lnkNext" runat="server" Text="Next" OnClick="ExternalModeration_EMMODERATIONSUMMARY_lnkNext_Click" CausesValidation="false" /></p>
<div id="srtExternalModeration_EMMODERATIONSUMMARY_ModerationNotes" runat="server" class="form-group">
<asp:Panel ID="pnlInlineExternalModeration_EMMODERATIONSUMMARY_ModerationNotes" runat="server" Visible="false">
    <asp:LinkButton ID="lnkInEdExternalModeration_EMMODERATIONSUMMARY_ModerationNotes" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" />
    <asp:LinkButton ID="lnkInDelExternalModeration_EMMODERATIONSUMMARY_ModerationNotes" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" />
</asp:Panel>
    <h5>Moderation notes</h5>
    <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modNote">Add a note</button>
    <div id="ExternalModeration_EMMODERATIONSUMMARY_ModerationNotesfNotes" runat="server"></div>
</div>
</ContentTemplate>
</asp:UpdatePanel>
</div>
</ContentTemplate>
</asp:UpdatePanel>

            <h3>Notes</h3>
            <uc:surfacenotes ID="notes" runat="server" />
            <h3>Files</h3>
            <uc:attachments ID="attachments" runat="server" />
        </asp:Panel>

        <asp:Panel ID="pnlFormButtons" runat="server">
            <div id="saveGroup" runat="server">
                <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
                <button id="btnSaveDropdown" runat="server" type="button">More</button>
                <asp:LinkButton ID="btnSaveAndNew" runat="server" Text="Save and new" OnClick="btnSave_Click" />
                <asp:LinkButton ID="btnSaveBack" runat="server" Text="Save and back" OnClick="btnSave_Click" />
                <asp:LinkButton ID="btnSaveDraft" runat="server" Text="Save draft" OnClick="btnSave_Click" />
            </div>
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" />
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
        <asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false">
            <asp:LinkButton ID="lnkCompareView" runat="server" Text="Compare" OnClick="lnkCompareView_Click" CausesValidation="false" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>

<%-- modComplianceFeedback: a criterion's child row (the shared criterion feedback control) --%>
<div id="modComplianceFeedback" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upCrierionFeedback" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:criterionFeedback ID="CriterionFeedback" runat="server" />
            <asp:Button ID="btnCiterionSave" runat="server" Text="Save feedback" OnClick="btnCiterionSave_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<%-- the note modal (btnSaveNote / btnCancelNote) --%>
<div id="modNote" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:HiddenField ID="hfFieldNameNote" runat="server" />
    <asp:DropDownList ID="ddNoteCustom" runat="server" />
    <telerik:RadEditor ID="radNewNote" runat="server" />
    <telerik:RadAsyncUpload ID="radUploadNotes" runat="server" OnFileUploaded="radUploadNotes_FileUploaded" />
    <asp:Button ID="btnSaveNote" runat="server" Text="Save note" OnClick="btnSaveNote_Click" CausesValidation="false" />
    <asp:Button ID="btnCancelNote" runat="server" Text="Cancel" OnClick="btnCancelNote_Click" CausesValidation="false" />
</div></div></div>

<%-- design mode: a field (modField<surface>), picklists, categories and grid options --%>
<div id="modFieldExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upSurfaceField" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlSurfaceFieldModal" runat="server">
                <uc:surfaceField ID="surfaceField" runat="server" />
                <asp:Button ID="btnSaveField" runat="server" Text="Save field" OnClick="btnSaveField_Click" CausesValidation="false" />
                <asp:Button ID="btnCloseField" runat="server" Text="Save and close" OnClick="btnCloseField_Click" CausesValidation="false" />
                <asp:Button ID="btnSavePositions" runat="server" Text="Save positions" OnClick="btnSavePositions_Click" CausesValidation="false" />
                <asp:Button ID="btnManagePicklists" runat="server" Text="Picklists" OnClick="btnManagePicklists_Click" CausesValidation="false" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>
<div id="modLoookups" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upLookups" runat="server">
        <ContentTemplate>
            <uc:surfaceLookups ID="surfaceLookups1" runat="server" />
            <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modLookupCategories">Picklist categories</button>
            <asp:Button ID="btnClosePicklist" runat="server" Text="Close" OnClick="btnClosePicklist_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>
<div id="modLookupCategories" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upLookupCategories" runat="server">
        <ContentTemplate>
            <uc:surfaceLookupCategories ID="surfaceLookupCategories1" runat="server" />
            <asp:Button ID="btnCloseCategory" runat="server" Text="Close" OnClick="btnCloseCategory_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>
<div id="modGridOptions" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upGridOptions" runat="server">
        <ContentTemplate>
            <uc:surfaceGrids ID="surfaceGrids1" runat="server" />
            <asp:Button ID="btnCloseGridOptions" runat="server" Text="Close" OnClick="btnCloseGridOptions_Click" CausesValidation="false" />
        </ContentTemplate>
        <Triggers><asp:PostBackTrigger ControlID="btnCloseGridOptions" /></Triggers>
    </asp:UpdatePanel>
</div></div></div>

<%-- bulk update and user link --%>
<div id="modBulkUpdate" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upBulkUpdate" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlBulkUpdate" runat="server" />
            <asp:Panel ID="pnlBulkUpdateResult" runat="server" Visible="false"><asp:Label ID="lblBulkUpdateResult" runat="server" /></asp:Panel>
            <asp:Button ID="btnSaveBulkUpdate" runat="server" Text="Update" OnClick="btnSaveBulkUpdate_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>
<div id="modUserLinksExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:DropDownList ID="ddUserLink" runat="server" />
    <uc:userLink ID="userLink" runat="server" />
</div></div></div>
<asp:UpdatePanel ID="upButtons" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
