<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_custom_ExaminationDocumentPack_InternalMod_form" %>
<%@ Register TagPrefix="uc" TagName="surfaceField" Src="~/controls/admin/surfaceField.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookups" Src="~/controls/admin/surfaceLookups.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceLookupCategories" Src="~/controls/admin/surfaceLookupCategories.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfaceGrids" Src="~/controls/admin/surfaceGrids.ascx" %>
<%@ Register TagPrefix="uc" TagName="attachments" Src="~/controls/admin/attachments.ascx" %>
<%@ Register TagPrefix="uc" TagName="criterionFeedback" Src="~/controls/module/criterionFeedback.ascx" %>
<%@ Register TagPrefix="uc" TagName="userLink" Src="~/controls/module/userLink.ascx" %>
<%-- A pack's internal moderation (the pack surface 3): the pack's name and revision, the criteria of parts A to C
     with their progress saves, the overall compliance and the moderation summary, the criterion feedback
     grid and its modal, notes and files, and the moves to the pack's other forms. The modals the code
     opens are Bootstrap modals, closed until the code (or their opener) opens them. --%>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <h2>Internal moderation</h2>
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
            <asp:LinkButton ID="btnBulkUpdate" runat="server" Text="Bulk update" OnClick="btnBulkUpdate_Click" CausesValidation="false" />
            <asp:LinkButton ID="lnkBack" runat="server" Text="Back" OnClick="btnCancel_Click" CausesValidation="false" />
        </p>
    </ContentTemplate>
</asp:UpdatePanel>

<asp:Panel ID="pnlResult" runat="server" Visible="false">
    <p><asp:Label ID="lblResult" runat="server" /></p>
</asp:Panel>

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <asp:Panel ID="pnlSurfaceForm" runat="server">
            <p>
                <asp:CheckBox ID="chkToggleLayout" runat="server" Text="Design mode" AutoPostBack="true" OnCheckedChanged="chkToggleLayout_CheckedChanged" Visible="false" />
                <asp:Button ID="btnNewField" runat="server" Text="New field" OnClick="btnNewField_Click" CausesValidation="false" Visible="false" />
                <asp:Label ID="lblPipe1" runat="server" Text="|" Visible="false" />
                <asp:Button ID="btnGrid" runat="server" Text="Grid options" OnClick="btnGrid_Click" CausesValidation="false" Visible="false" />
                <asp:Label ID="lblPipe2" runat="server" Text="|" Visible="false" />
                <asp:Button ID="btnLookCat" runat="server" Text="Picklists" OnClick="btnManagePicklists_Click" CausesValidation="false" Visible="false" />
                <asp:Button ID="btnSavePositions" runat="server" Text="Save positions" OnClick="btnSavePositions_Click" CausesValidation="false" />
            </p>
            <ul class="nav nav-tabs">
                <li id="li_fExaminationWorkbench" runat="server" class="active">Document pack</li>
                <li id="li_fInternalModeration" runat="server" class="tab">Internal moderation</li>
            </ul>
            <div id="tabExaminationWorkbench">
                <span id="fExaminationWorkbenchHidden3001" runat="server" style="display:none"></span>
                <h3>Document pack</h3>
                <div id="divfExaminationWorkbench_DocumentPackInformation" runat="server">
                    <h4>Document Pack Information</h4> <asp:LinkButton ID="lnkInAdExaminationWorkbench_DocumentPackInformation" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" Visible="false" />
                    <asp:UpdatePanel ID="upExaminationWorkbench_DocumentPackInformation" runat="server" UpdateMode="Conditional">
                        <ContentTemplate>
                            <asp:Panel ID="pnlInlineDocumentPackInformation_DocumentPack" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdDocumentPackInformation_DocumentPack" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelDocumentPackInformation_DocumentPack" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtDocumentPackInformation_DocumentPack" runat="server">
                                <asp:Label ID="lblDocumentPackInformation_DocumentPack" runat="server" AssociatedControlID="DocumentPackInformation_DocumentPack" Text="Document pack" />
                                <asp:TextBox ID="DocumentPackInformation_DocumentPack" runat="server" />
                            </div>
                            <asp:Panel ID="pnlInlineDocumentPackInformation_Revision" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdDocumentPackInformation_Revision" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelDocumentPackInformation_Revision" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtDocumentPackInformation_Revision" runat="server">
                                <asp:Label ID="lblDocumentPackInformation_Revision" runat="server" AssociatedControlID="DocumentPackInformation_Revision" Text="Revision" />
                                <asp:TextBox ID="DocumentPackInformation_Revision" runat="server" />
                            </div>
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </div>
                <a id="btnExaminationWorkbenchLeft" runat="server" href="#">Previous</a> <a id="btnExaminationWorkbenchRight" runat="server" href="#">Next</a>
            </div>
            <div id="tabInternalModeration">
                <span id="fInternalModerationHidden3003" runat="server" style="display:none"></span>
                <h3>Internal moderation</h3>
                <div id="divfInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER" runat="server">
                    <h4>Part A: moderation of the question paper</h4> <asp:LinkButton ID="lnkInAdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" Visible="false" />
                    <asp:UpdatePanel ID="upInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER" runat="server" UpdateMode="Conditional">
                        <ContentTemplate>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server">
                                <span>Criterion 1 compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3001" Text="Yes" />
                                    <asp:ListItem Value="3002" Text="No" />
                                    <asp:ListItem Value="3003" Text="Partially" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:LinkButton ID="btnNewChild_3062_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" Text="Add IMCRITERION1ComplianceFeedback" CausesValidation="false" />
                            <div id="divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server">
                                <h5>Criterion 1 compliance feedback</h5> <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                                <asp:Panel ID="pnlSurfaceGrid_3_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server">
                                    <asp:Repeater ID="rptIMComplianceFeedbackCriterion1Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback" runat="server" OnItemDataBound="rptSurfaceGrid_ItemDataBound" OnItemCreated="rptSurfaceGrid_ItemCreated" OnPreRender="rptSurfaceGrid_PreRender">
                                        <HeaderTemplate><table class="table"><tr><th>Number</th><th>Feedback</th><th id="thUserLink" runat="server">User</th><th id="thRemove" runat="server">Remove</th></tr></HeaderTemplate>
                                        <ItemTemplate><tr><td><asp:HiddenField ID="hfParentSurfaceItemId" runat="server" Value='<%# Eval("ParentSurfaceItemId") %>' /><asp:Label ID="lblIMComplianceFeedbackCriterion1_Number" runat="server" Text='<%# Eval("IMComplianceFeedbackCriterion1_Number") %>' /></td><td><asp:Label ID="lblIMComplianceFeedbackCriterion1_Feedback" runat="server" Text='<%# Eval("IMComplianceFeedbackCriterion1_Feedback") %>' /></td><td id="tdUserLink" runat="server"><asp:LinkButton ID="lnkUserLink" runat="server" Text="Link user" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkUserLink_Click" CausesValidation="false" /></td><td><asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" CausesValidation="false" /></td></tr></ItemTemplate>
                                        <FooterTemplate></table></FooterTemplate>
                                    </asp:Repeater>
                                </asp:Panel>
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave" runat="server" Text="IM - CRITERION 1: Progress Save" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server">
                                <span>Criterion 2 compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3001" Text="Yes" />
                                    <asp:ListItem Value="3002" Text="No" />
                                    <asp:ListItem Value="3003" Text="Partially" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:LinkButton ID="btnNewChild_3063_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback" runat="server" Text="Add IMCRITERION2ComplianceFeedback" CausesValidation="false" />
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave" runat="server" Text="IM - CRITERION 2: Progress Save" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server">
                                <span>Criterion 3 compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3001" Text="Yes" />
                                    <asp:ListItem Value="3002" Text="No" />
                                    <asp:ListItem Value="3003" Text="Partially" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:LinkButton ID="btnNewChild_3064_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable" runat="server" Text="Add IMCRITERION3EvidenceRequirementsTable" CausesValidation="false" />
                            <asp:LinkButton ID="btnNewChild_3065_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback" runat="server" Text="Add IMCRITERION3ComplianceFeedback" CausesValidation="false" />
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave" runat="server" Text="IM - CRITERION 3: Progress Save" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server">
                                <span>Criterion 4 compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3001" Text="Yes" />
                                    <asp:ListItem Value="3002" Text="No" />
                                    <asp:ListItem Value="3003" Text="Partially" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:LinkButton ID="btnNewChild_3066_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback" runat="server" Text="Add IMCRITERION4ComplianceFeedback" CausesValidation="false" />
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave" runat="server" Text="IM - CRITERION 4: Progress Save" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server">
                                <span>Criterion 5 compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3001" Text="Yes" />
                                    <asp:ListItem Value="3002" Text="No" />
                                    <asp:ListItem Value="3003" Text="Partially" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:LinkButton ID="btnNewChild_3074_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable" runat="server" Text="Add IMCRITERION5EvidenceRequirementsTable" CausesValidation="false" />
                            <asp:LinkButton ID="btnNewChild_3067_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback" runat="server" Text="Add IMCRITERION5ComplianceFeedback" CausesValidation="false" />
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave" runat="server" Text="IM - CRITERION 5: Progress Save" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server">
                                <span>Criterion 6 compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3001" Text="Yes" />
                                    <asp:ListItem Value="3002" Text="No" />
                                    <asp:ListItem Value="3003" Text="Partially" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:LinkButton ID="btnNewChild_3068_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback" runat="server" Text="Add IMCRITERION6ComplianceFeedback" CausesValidation="false" />
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave" runat="server" Text="IM - CRITERION 6: Progress Save" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server">
                                <span>Criterion 7 compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3001" Text="Yes" />
                                    <asp:ListItem Value="3002" Text="No" />
                                    <asp:ListItem Value="3003" Text="Partially" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:LinkButton ID="btnNewChild_3069_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback" runat="server" Text="Add IMCRITERION7ComplianceFeedback" CausesValidation="false" />
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave" runat="server" Text="IM - CRITERION 7: Progress Save" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </div>
                <div id="divfInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server">
                    <h4>Part B: moderation of the marking guideline</h4> <asp:LinkButton ID="lnkInAdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" Visible="false" />
                    <asp:UpdatePanel ID="upInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE" runat="server" UpdateMode="Conditional">
                        <ContentTemplate>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server">
                                <span>Criterion 8 compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3001" Text="Yes" />
                                    <asp:ListItem Value="3002" Text="No" />
                                    <asp:ListItem Value="3003" Text="Partially" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:LinkButton ID="btnNewChild_3070_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback" runat="server" Text="Add IMCRITERION8ComplianceFeedback" CausesValidation="false" />
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave" runat="server" Text="IM - CRITERION 8: Progress Save" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server">
                                <span>Criterion 9 compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3001" Text="Yes" />
                                    <asp:ListItem Value="3002" Text="No" />
                                    <asp:ListItem Value="3003" Text="Partially" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:LinkButton ID="btnNewChild_3071_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback" runat="server" Text="Add IMCRITERION9ComplianceFeedback" CausesValidation="false" />
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave" runat="server" Text="IM - CRITERION 9: Progress Save" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server">
                                <span>Criterion 10 compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3001" Text="Yes" />
                                    <asp:ListItem Value="3002" Text="No" />
                                    <asp:ListItem Value="3003" Text="Partially" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:LinkButton ID="btnNewChild_3072_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback" runat="server" Text="Add IMCRITERION10ComplianceFeedback" CausesValidation="false" />
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave" runat="server" Text="IM - CRITERION 10: Progress Save" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </div>
                <div id="divfInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server">
                    <h4>Part C: overall impression and general remarks</h4> <asp:LinkButton ID="lnkInAdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" Visible="false" />
                    <asp:UpdatePanel ID="upInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS" runat="server" UpdateMode="Conditional">
                        <ContentTemplate>
                            <asp:Panel ID="saveGroup" runat="server">
                                <asp:LinkButton ID="btnSaveBack" runat="server" Text="Save and close" OnClick="btnSave_Click" />
                                <asp:LinkButton ID="btnSaveAndNew" runat="server" Text="Save and new" OnClick="btnSave_Click" />
                                <asp:LinkButton ID="btnSaveDraft" runat="server" Text="Save draft" OnClick="btnSave_Click" />
                            </asp:Panel>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server">
                                <span>Criterion 11 compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3001" Text="Yes" />
                                    <asp:ListItem Value="3002" Text="No" />
                                    <asp:ListItem Value="3003" Text="Partially" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" runat="server" ControlToValidate="reasonInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:LinkButton ID="btnNewChild_3073_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback" runat="server" Text="Add IMCRITERION11ComplianceFeedback" CausesValidation="false" />
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave" runat="server" Text="IM - CRITERION 11: Progress Save" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server">
                                <asp:Label ID="lblInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server" AssociatedControlID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" Text="General remarks" />
                                <asp:TextBox ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS" runat="server" TextMode="MultiLine" Rows="3" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server">
                                <span>Overall compliance</span>
                                <asp:RadioButtonList ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="surfaceRadioButtonList_SelectedIndexChanged">
                                    <asp:ListItem Value="3004" Text="Approved" />
                                    <asp:ListItem Value="3005" Text="Approved with changes" />
                                    <asp:ListItem Value="3006" Text="Not approved" />
                                </asp:RadioButtonList>
                                <asp:TextBox ID="reasonInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" Enabled="false" />
                                <asp:RequiredFieldValidator ID="reqInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" runat="server" ControlToValidate="reasonInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary" Enabled="false" ErrorMessage="A reason is required." Display="Dynamic" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server">
                                <asp:Label ID="lblInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server" AssociatedControlID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" Text="Reason for the overall compliance" />
                                <asp:TextBox ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason" runat="server" TextMode="MultiLine" Rows="3" />
                            </div>
                            <asp:Panel ID="pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration" runat="server" Visible="false"><asp:LinkButton ID="lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration" runat="server" Text="Edit field" OnClick="lnkEditField_Click" CausesValidation="false" /> <asp:LinkButton ID="lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration" runat="server" Text="Remove field" OnClick="lnkRemoveField_Click" CausesValidation="false" /></asp:Panel>
                            <div id="srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration" runat="server">
                                <asp:Button ID="InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration" runat="server" Text="Save Moderation" OnClick="surfaceButton_Click" CausesValidation="false" />
                            </div>
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </div>
                <div id="divfInternalModeration_IMMODERATIONSUMMARY" runat="server">
                    <h4>Moderation summary</h4> <asp:LinkButton ID="lnkInAdInternalModeration_IMMODERATIONSUMMARY" runat="server" Text="Add field" OnClick="btnNewGroupField_Click" CausesValidation="false" Visible="false" />
                    <asp:UpdatePanel ID="upInternalModeration_IMMODERATIONSUMMARY" runat="server" UpdateMode="Conditional">
                        <ContentTemplate>
                            <asp:Label ID="lblModerationSummary" runat="server" />
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </div>
                <a id="btnInternalModerationLeft" runat="server" href="#">Previous</a> <a id="btnInternalModerationRight" runat="server" href="#">Next</a>
            </div>

            <h3>Notes</h3>
            <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modAddNoteExaminationDocumentPack">Add a note</button>
            <div id="fNotes" runat="server"></div>
            <h3>Files</h3>
            <div id="fAttachments" runat="server"></div>
            <uc:attachments ID="attachments" runat="server" />
        </asp:Panel>

        <asp:UpdatePanel ID="upButtons" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
        <asp:Panel ID="pnlFormButtons" runat="server">
            <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
            <button id="btnSaveDropdown" runat="server" type="button">More</button>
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
    </ContentTemplate>
</asp:UpdatePanel>

<%-- #modComplianceFeedback: a criterion's feedback row --%>
<div id="modComplianceFeedback" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upCrierionFeedback" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:criterionFeedback ID="CriterionFeedback" runat="server" />
            <asp:Button ID="btnCiterionSave" runat="server" Text="Save feedback" OnClick="btnCiterionSave_Click" CausesValidation="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<%-- #modAddNote: a note on the item, with files --%>
<div id="modAddNoteExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h3>Add a note</h3>
    <asp:HiddenField ID="hfFieldNameNote" runat="server" />
    <asp:DropDownList ID="ddNoteCustom" runat="server" />
    <telerik:RadEditor ID="radNewNote" runat="server" />
    <telerik:RadAsyncUpload ID="radUploadNotes" runat="server" OnFileUploaded="radUploadNotes_FileUploaded" />
    <asp:Button ID="btnSaveNote" runat="server" Text="Save note" OnClick="btnSaveNote_Click" CausesValidation="false" />
    <asp:Button ID="btnCancelNote" runat="server" Text="Cancel" OnClick="btnCancelNote_Click" CausesValidation="false" />
</div></div></div>

<%-- #modBulkUpdate --%>
<div id="modBulkUpdate" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
<asp:UpdatePanel ID="upBulkUpdate" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <asp:Panel ID="pnlBulkUpdate" runat="server"></asp:Panel>
        <asp:Panel ID="pnlBulkUpdateResult" runat="server" Visible="false"><asp:Label ID="lblBulkUpdateResult" runat="server" /></asp:Panel>
        <asp:Button ID="btnSaveBulkUpdate" runat="server" Text="Update selected" OnClick="btnSaveBulkUpdate_Click" CausesValidation="false" />
    </ContentTemplate>
</asp:UpdatePanel>
</div></div></div>

<%-- compare --%>
<asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false">
    <asp:DropDownList ID="ddlCompare_1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompare_SelectedIndexChanged" />
</asp:Panel>

<%-- #modUserLinksExaminationDocumentPack: the user linked to a row --%>
<div id="modUserLinksExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <uc:userLink ID="userLink" runat="server" />
    <asp:DropDownList ID="ddUserLink" runat="server" Visible="false" />
</div></div></div>

<%-- design mode: #modFieldExaminationDocumentPack, #modGridOptions, #modLoookups, #modLookupCategories --%>
<div id="modFieldExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upSurfaceField" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <uc:surfaceField ID="surfaceField" runat="server" />
            <asp:Button ID="btnSaveField" runat="server" Text="Save field" OnClick="btnSaveField_Click" CausesValidation="false" />
            <asp:Button ID="btnCloseField" runat="server" Text="Save and close" OnClick="btnCloseField_Click" CausesValidation="false" />
            <asp:Button ID="btnManagePicklists" runat="server" Text="Manage picklists" OnClick="btnManagePicklists_Click" CausesValidation="false" />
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
