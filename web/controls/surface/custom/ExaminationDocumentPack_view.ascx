<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_custom_ExaminationDocumentPack_view" %>
<%@ Register TagPrefix="uc" TagName="userLink" Src="~/controls/module/userLink.ascx" %>
<%-- The examination document pack's view: the pack's values (the lblv labels the class fills), its groups
     (divv<group>) and the exam documents child grid (pnlSurfaceGrid_v0_<field>). --%>
<style>.noShow, .noShowSurfaceAdd { display: none; }</style>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <h2>Examination document pack</h2>
        <asp:LinkButton ID="btnNew" runat="server" Text="New" OnClick="btnNew_Click" />
        <asp:LinkButton ID="btnEdit" runat="server" Text="Edit" OnClick="btnViewEdit_Click" />
        <asp:LinkButton ID="lnkRefresh" runat="server" Text="Refresh" OnClick="lnkRefresh_Click" />
        <asp:LinkButton ID="lnkBack" runat="server" Text="Back" OnClick="btnCancel_Click" />
        <asp:LinkButton ID="lnkGridView" runat="server" Text="Grid" OnClick="lnkGridView_Click" />
        <asp:LinkButton ID="lnkCompareView" runat="server" Text="Compare" OnClick="lnkCompareView_Click" />
    </ContentTemplate>
</asp:UpdatePanel>

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<asp:Panel ID="pnlSurfaceView" runat="server">
  <h3>Document pack</h3>
  <div id="divvExaminationWorkbench_DocumentPackInformation" runat="server" class="view-group">
    <h4>Document Pack Information</h4>
      <div class="view-field"><label>Document Pack</label> <asp:Label ID="lblvDocumentPackInformation_DocumentPack" runat="server" /></div>
      <div class="view-field"><label>Revision</label> <asp:Label ID="lblvDocumentPackInformation_Revision" runat="server" /></div>
      <div class="view-field"><label>Internal moderation status</label> <asp:Label ID="lblvDocumentPackInformation_InternalModerationStatusValue" runat="server" /></div>
      <div class="view-field"><label>External moderation status</label> <asp:Label ID="lblvDocumentPackInformation_ExternalModerationStatusValue" runat="server" /></div>
  </div>
  <h3>Examination documents</h3>
  <div id="divvExaminationWorkbench_ExaminationDocuments" runat="server" class="view-group">
    <h4>Examination Documents</h4>
      <div id="divvExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server" class="view-field">
        <label>Examination documents</label>
        <asp:Panel ID="pnlSurfaceGrid_v0_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server"><asp:Repeater ID="rptvExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid" runat="server">
          <HeaderTemplate><table class="table child-grid"><tr><th>Item</th><th>Document</th></tr></HeaderTemplate>
          <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><%# Eval("itemId") %></td><td><%# Server.HtmlEncode(Convert.ToString(Eval("ExaminationDocuments_ExaminationDocumentDetails_DocumentName"))) %></td><td id="tdHandOff" runat="server"><asp:LinkButton ID="lnkUserLink" runat="server" Text="User" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkUserLink_Click" CausesValidation="false" /> <asp:LinkButton ID="btnDebtors" runat="server" Text="Account" CommandArgument='<%# Eval("itemId") %>' OnClick="btnDebtors_Click" CausesValidation="false" /> <asp:LinkButton ID="btnSales" runat="server" Text="Sales" CommandArgument='<%# Eval("itemId") %>' OnClick="btnSales_Click" CausesValidation="false" /> <asp:LinkButton ID="btnComposite" runat="server" Text="Open" CommandArgument='<%# Eval("itemId") %>' OnClick="btnComposite_Click" CausesValidation="false" /> <asp:LinkButton ID="btnMediswitch" runat="server" Text="Switch" OnClick="btnMediswitch_Click" CausesValidation="false" /></td><td><asp:LinkButton ID="lnkUserLinkChild" runat="server" Text="Link" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkUserLinkChild_Click" CausesValidation="false" /></td></tr></ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater></asp:Panel>
      </div>
  </div>
  <h3>Internal moderation</h3>
  <div id="divvInternalModeration_IMGENERALINSTRUCTIONS" runat="server" class="view-group">
    <h4>General instructions</h4>
  </div>
  <div id="divvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER" runat="server" class="view-group">
    <h4>Part A: moderation of the question paper</h4>
      <div class="view-field"><label>Criterion 1 compliance</label> <asp:Label ID="lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 2 compliance</label> <asp:Label ID="lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 3 compliance</label> <asp:Label ID="lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 4 compliance</label> <asp:Label ID="lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 5 compliance</label> <asp:Label ID="lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 6 compliance</label> <asp:Label ID="lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 7 compliance</label> <asp:Label ID="lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" /></div>
  </div>
  <div id="divvInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" class="view-group">
    <h4>Part B: moderation of the marking guideline</h4>
      <div class="view-field"><label>Criterion 8 compliance</label> <asp:Label ID="lblvInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 9 compliance</label> <asp:Label ID="lblvInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 10 compliance</label> <asp:Label ID="lblvInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" /></div>
  </div>
  <div id="divvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" class="view-group">
    <h4>Part C: overall impression and general remarks</h4>
      <div class="view-field"><label>Criterion 11 compliance</label> <asp:Label ID="lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 12 general remarks</label> <textarea id="lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server" readonly="readonly" rows="3"></textarea></div>
      <div class="view-field"><label>Criterion 12 compliance summary</label> <asp:Label ID="lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" /></div>
      <div class="view-field"><label>Criterion 12 compliance summary reason</label> <textarea id="lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server" readonly="readonly" rows="3"></textarea></div>
  </div>
  <div id="divvInternalModeration_IMMODERATIONSUMMARY" runat="server" class="view-group">
    <h4>Moderation summary</h4>
  </div>
  <h3>External moderation</h3>
  <div id="divvExternalModeration_EMGENERALINSTRUCTIONS" runat="server" class="view-group">
    <h4>General instructions</h4>
  </div>
  <div id="divvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER" runat="server" class="view-group">
    <h4>Part A: moderation of the question paper</h4>
      <div class="view-field"><label>Criterion 1 compliance</label> <asp:Label ID="lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 2 compliance</label> <asp:Label ID="lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 3 compliance</label> <asp:Label ID="lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 4 compliance</label> <asp:Label ID="lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 5 compliance</label> <asp:Label ID="lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 6 compliance</label> <asp:Label ID="lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 7 compliance</label> <asp:Label ID="lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance" runat="server" /></div>
  </div>
  <div id="divvExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" class="view-group">
    <h4>Part B: moderation of the marking guideline</h4>
      <div class="view-field"><label>Criterion 8 compliance</label> <asp:Label ID="lblvExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 9 compliance</label> <asp:Label ID="lblvExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 10 compliance</label> <asp:Label ID="lblvExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance" runat="server" /></div>
  </div>
  <div id="divvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" class="view-group">
    <h4>Part C: overall impression and general remarks</h4>
      <div class="view-field"><label>Criterion 11 compliance</label> <asp:Label ID="lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance" runat="server" /></div>
      <div class="view-field"><label>Criterion 12 general remarks</label> <textarea id="lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS" runat="server" readonly="readonly" rows="3"></textarea></div>
      <div class="view-field"><label>Criterion 12 compliance summary</label> <asp:Label ID="lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary" runat="server" /></div>
      <div class="view-field"><label>Criterion 12 compliance summary reason</label> <textarea id="lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason" runat="server" readonly="readonly" rows="3"></textarea></div>
  </div>
  <div id="divvExternalModeration_EMMODERATIONSUMMARY" runat="server" class="view-group">
    <h4>Moderation summary</h4>
  </div>
</asp:Panel>
<asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false">
  <table class="table surface-compare">
    <tr><td><asp:DropDownList ID="ddlCompare_1__3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompare_SelectedIndexChanged" />
            <asp:LinkButton ID="lnkEdit_1__3" runat="server" Text="Edit" OnClick="lnkEditCompare_Click" /> <asp:LinkButton ID="lnkClone_1__3" runat="server" Text="Clone" OnClick="lnkCloneCompare_Click" /></td>
        <td><asp:DropDownList ID="ddlCompare_2__3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompare_SelectedIndexChanged" />
            <asp:LinkButton ID="lnkEdit_2__3" runat="server" Text="Edit" OnClick="lnkEditCompare_Click" /> <asp:LinkButton ID="lnkClone_2__3" runat="server" Text="Clone" OnClick="lnkCloneCompare_Click" /></td></tr>
    <tr><td><asp:Label ID="lblC_1DocumentPackInformation_DocumentPack" runat="server" /></td><td><asp:Label ID="lblC_2DocumentPackInformation_DocumentPack" runat="server" /></td></tr>
    <tr><td><asp:Label ID="lblC_1DocumentPackInformation_Revision" runat="server" /></td><td><asp:Label ID="lblC_2DocumentPackInformation_Revision" runat="server" /></td></tr>
    <tr><td><asp:Label ID="lblC_1DocumentPackInformation_InternalModerationStatus" runat="server" /></td><td><asp:Label ID="lblC_2DocumentPackInformation_InternalModerationStatus" runat="server" /></td></tr>
  </table>
</asp:Panel>
<asp:Panel ID="pnlViewButtons" runat="server">
  <div class="view-buttons">
    <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Back" OnClick="btnCancel_Click" />
  </div>
</asp:Panel>
</ContentTemplate>
</asp:UpdatePanel>

<div id="modUserLinksExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <h4>User link</h4>
  <uc:userLink ID="userLink" runat="server" />
</div></div></div>
<div id="modCleanExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
  <asp:UpdatePanel ID="upModClean" runat="server"><ContentTemplate>
  <h4><asp:Label ID="lblModCleanTitle" runat="server" /></h4>
  <asp:Literal ID="litModCleanBody" runat="server" />
  </ContentTemplate></asp:UpdatePanel>
</div></div></div>
