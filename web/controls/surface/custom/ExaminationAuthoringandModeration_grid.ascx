<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_custom_ExaminationAuthoringandModeration_grid" %>
<%@ Register TagPrefix="uc" TagName="userLink" Src="~/controls/module/userLink.ascx" %>
<%@ Register TagPrefix="uc" TagName="surfacenotes" Src="~/controls/module/surfacenotes.ascx" %>
<%@ Register TagPrefix="uc" TagName="attachments" Src="~/controls/admin/attachments.ascx" %>
<%@ Register TagPrefix="uc" TagName="imageUpload" Src="~/controls/admin/imageUpload.ascx" %>
<%@ Register TagPrefix="site" Namespace="site" Assembly="web" %>
<style>.noShow, .noShowSurfaceAdd { display: none; }</style>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <h2><asp:Label ID="lblPanelHeading" runat="server" Text="Examination authoring and moderation" /> <small><asp:Label ID="lblSurfaceName" runat="server" /></small></h2>
        <asp:LinkButton ID="btnNew" runat="server" Text="New" CssClass="btn btn-primary" OnClick="btnNew_Click" />
        <asp:LinkButton ID="btnBulkUpdate" runat="server" Text="Bulk update" CssClass="btn btn-default" OnClick="btnBulkUpdate_Click" />
        <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modAddFileExaminationAuthoringandModeration">Add a file</button>
        <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modAddNoteExaminationAuthoringandModeration">Add a note</button>
        <button type="button" class="btn btn-default" data-toggle="modal" data-target="#modClean">Notice</button>
        <asp:LinkButton ID="btnEdit" runat="server" Text="Edit" CssClass="btn btn-default noShowSurfaceAdd" />
        <asp:LinkButton ID="lnkCompareView" runat="server" Text="Compare" Visible="false" />
        <asp:LinkButton ID="lnkGridView" runat="server" Text="Grid view" Visible="false" />
    </ContentTemplate>
</asp:UpdatePanel>

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <asp:Panel ID="pnlSurfaceGridFilter" runat="server" CssClass="surface-search">
            <input type="text" id="txbSearchSurface" runat="server" placeholder="Search" />
            <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        </asp:Panel>

        <div id="divFilterColumns" runat="server" class="surface-filters">
            <div id="divFilter_SubjectOverview_SubjectInformation_Year" runat="server"><label>Year</label> <site:ListBox ID="colFilter_SubjectOverview_SubjectInformation_Year" runat="server" SelectionMode="Multiple" /></div>
            <div id="divFilter_SubjectOverview_SubjectInformation_Type" runat="server"><label>Type</label> <site:ListBox ID="colFilter_SubjectOverview_SubjectInformation_Type" runat="server" SelectionMode="Multiple" /></div>
            <div id="divFilter_SubjectOverview_SubjectInformation_Level" runat="server"><label>Level</label> <site:ListBox ID="colFilter_SubjectOverview_SubjectInformation_Level" runat="server" SelectionMode="Multiple" /></div>
            <div id="divFilter_SubjectOverview_SubjectInformation_Paper" runat="server"><label>Paper</label> <site:ListBox ID="colFilter_SubjectOverview_SubjectInformation_Paper" runat="server" SelectionMode="Multiple" /></div>
            <div id="divFilter_SubjectOverview_SubjectInformation_SubjectName" runat="server"><label>Subject</label> <site:ListBox ID="colFilter_SubjectOverview_SubjectInformation_SubjectName" runat="server" SelectionMode="Multiple" /></div>
            <div id="divFilter_SubjectOverview_SubjectInformation_Status" runat="server"><label>Status</label> <site:ListBox ID="colFilter_SubjectOverview_SubjectInformation_Status" runat="server" SelectionMode="Multiple" /></div>
            <asp:LinkButton ID="lnkFilterSurfaceGrid" runat="server" Text="Filter" OnClick="lnkFilterSurfaceGrid_Click" />
            <asp:LinkButton ID="lnkRefreshFilterSurfaceGrid" runat="server" Text="Refresh filters" OnClick="lnkRefreshFilterSurfaceGrid_Click" />
            <asp:LinkButton ID="lnkRemoveFilterSurfaceGrid" runat="server" Text="Remove filters" OnClick="lnkRemoveFilterSurfaceGrid_Click" />
        </div>

        <asp:Panel ID="pnlSurfaceGrid" runat="server"><asp:Repeater ID="rptExaminationAuthoringandModeration0" runat="server" OnItemCreated="rptSurfaceGrid_ItemCreated" OnItemDataBound="rptSurfaceGrid_ItemDataBound" OnPreRender="rptSurfaceGrid_PreRender">
                <HeaderTemplate>
                    <table class="table surface-grid">
                        <thead>
                            <tr>
                                <th><asp:CheckBox ID="chkBulkUpdateAll" runat="server" AutoPostBack="true" OnCheckedChanged="chkBulkUpdateAll_OnCheckedChanged" /></th>
                                <th id="thSubjectOverview_SubjectInformation_Year" runat="server">Year</th>
                                <th id="thSubjectOverview_SubjectInformation_SubjectName" runat="server">Subject</th>
                                <th id="thSubjectOverview_SubjectInformation_SubjectCode" runat="server">Code</th>
                                <th id="thSubjectOverview_SubjectInformation_Level" runat="server">Level</th>
                                <th id="thSubjectOverview_SubjectInformation_Status" runat="server">Status</th>
                                <th id="thStatus" runat="server">Progress</th>
                                <th id="thUserLink" runat="server">User</th>
                                <th id="thEdit" runat="server">Edit</th>
                                <th id="thView" runat="server">View</th>
                                <th id="thClone" runat="server">Clone</th>
                                <th id="thRemove" runat="server">Delete</th>
                            </tr>
                        </thead>
                        <tbody>
                </HeaderTemplate>
                <ItemTemplate>
                            <tr>
                                <td><asp:CheckBox ID="chkBulkUpdate" runat="server" /></td>
                                <td><%# Server.HtmlEncode(GridText(Container.DataItem, "SubjectOverview_SubjectInformation_Year")) %></td>
                                <td><%# Server.HtmlEncode(GridText(Container.DataItem, "SubjectOverview_SubjectInformation_SubjectName")) %></td>
                                <td><%# Server.HtmlEncode(GridText(Container.DataItem, "SubjectOverview_SubjectInformation_SubjectCode")) %></td>
                                <td><%# Server.HtmlEncode(GridText(Container.DataItem, "SubjectOverview_SubjectInformation_Level")) %></td>
                                <td><%# Server.HtmlEncode(GridText(Container.DataItem, "SubjectOverview_SubjectInformation_Status")) %></td>
                                <td id="tdStatus" runat="server" visible="false"></td>
                                <td id="tdUserLink" runat="server"><asp:LinkButton ID="lnkUserLink" runat="server" Text="User" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkUserLink_Click" /></td>
                                <td id="tdEdit" runat="server">
                                    <asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkEdit_Click" />
                                    <asp:LinkButton ID="lnkSaveRow" runat="server" Text="Save" CssClass="noShow" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkSaveRow_Click" />
                                    <asp:LinkButton ID="btnViewEdit" runat="server" Text="Open" CommandArgument='<%# Eval("itemId") %>' OnClick="btnViewEdit_Click" />
                                </td>
                                <td id="tdView" runat="server"><asp:LinkButton ID="lnkView" runat="server" Text="View" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkView_Click" /></td>
                                <td id="tdClone" runat="server"><asp:LinkButton ID="lnkClone" runat="server" Text="Clone" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkClone_Click" /></td>
                                <td id="tdRemove" runat="server">
                                    <asp:LinkButton ID="lnkRemove" runat="server" Text="Delete" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" OnClientClick="return confirm('Delete this item?');" />
                                    <asp:LinkButton ID="lnkCancel" runat="server" Text="Cancel" CssClass="noShow" CommandArgument='<%# Eval("itemId") %>' />
                                </td>
                            </tr>
                </ItemTemplate>
                <FooterTemplate>
                        </tbody>
                        <tfoot>
                            <tr>
                                <td></td>
                                <td id="tfSubjectOverview_SubjectInformation_Year" runat="server"></td>
                                <td id="tfSubjectOverview_SubjectInformation_SubjectName" runat="server"></td>
                                <td id="tfSubjectOverview_SubjectInformation_SubjectCode" runat="server"></td>
                                <td id="tfSubjectOverview_SubjectInformation_Level" runat="server"></td>
                                <td id="tfSubjectOverview_SubjectInformation_Status" runat="server"></td>
                                <td id="tfStatus" runat="server"></td>
                                <td id="tfUserLink" runat="server"></td>
                                <td id="tfEdit" runat="server"></td>
                                <td id="tfView" runat="server"></td>
                                <td id="tfClone" runat="server"></td>
                                <td id="tfRemove" runat="server"></td>
                            </tr>
                        </tfoot>
                    </table>
                </FooterTemplate>
            </asp:Repeater></asp:Panel>

        <asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false">
            <table class="table surface-compare">
                <tr>
                    <td><asp:DropDownList ID="ddlCompare_1__2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompare_SelectedIndexChanged" /></td>
                    <td><asp:DropDownList ID="ddlCompare_2__2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompare_SelectedIndexChanged" /></td>
                </tr>
                <tr>
                    <td><asp:Literal ID="litCompare_1__2" runat="server" /></td>
                    <td><asp:Literal ID="litCompare_2__2" runat="server" /></td>
                </tr>
            </table>
        </asp:Panel>

        <div class="surface-paging">
            <asp:LinkButton ID="btnPageBack" runat="server" Text="&laquo; Back" OnClick="btnPageBack_Click" />
            Page <input type="text" id="txbPageNumber" runat="server" size="3" /> of <asp:Label ID="lblPageCount" runat="server" />
            <asp:LinkButton ID="btnPageNext" runat="server" Text="Next &raquo;" OnClick="btnPageNext_Click" />
            (<asp:Label ID="lblCount" runat="server" /> entries)
            <asp:DropDownList ID="ddSurfaceEntries" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddSurfaceEntries_SelectedIndexChanged">
                <asp:ListItem Value="2" />
                <asp:ListItem Value="5" />
                <asp:ListItem Value="10" />
                <asp:ListItem Value="25" />
                <asp:ListItem Value="50" Selected="True" />
                <asp:ListItem Value="100" />
            </asp:DropDownList>
        </div>
    </ContentTemplate>
</asp:UpdatePanel>

<div id="modUserLinksExaminationAuthoringandModeration" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h4>User link</h4>
    <uc:userLink ID="userLink" runat="server" />
</div></div></div>

<div id="modAddFileExaminationAuthoringandModeration" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <asp:UpdatePanel ID="upAddFile" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlFiles" runat="server">
                <telerik:RadAsyncUpload ID="radUpload" runat="server" />
                <telerik:RadProgressManager ID="radProgress" runat="server" />
                <asp:HiddenField ID="hfFieldNameFile" runat="server" />
                <asp:Button ID="btnCloseFileModal" runat="server" Text="Close" />
            </asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
    <uc:attachments ID="files" runat="server" Visible="false" />
    <uc:surfacenotes ID="notes" runat="server" Visible="false" />
</div></div></div>

<div id="modAddNoteExaminationAuthoringandModeration" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h4>Note</h4>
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
    <h4>Bulk update</h4>
    <asp:UpdatePanel ID="upBulkUpdate" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:ValidationSummary ID="sumBulkUpdate" runat="server" ValidationGroup="bulkUpdate" />
            <asp:Panel ID="pnlBulkUpdateResult" runat="server" Visible="false"><asp:Label ID="lblBulkUpdateResult" runat="server" /></asp:Panel>
            <asp:Panel ID="pnlBulkUpdate" runat="server"><label>Subject code</label> <asp:TextBox ID="bulk_SubjectOverview_SubjectInformation_SubjectCode" runat="server" /></asp:Panel>
            <asp:Button ID="btnSaveBulkUpdate" runat="server" Text="Update selected" OnClick="btnSaveBulkUpdate_Click" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<div id="modClean" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h4><asp:Label ID="lblModCleanTitle" runat="server" /></h4>
    <asp:Literal ID="litModCleanBody" runat="server" />
</div></div></div>
