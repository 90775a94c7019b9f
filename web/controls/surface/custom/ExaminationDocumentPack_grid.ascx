<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_custom_ExaminationDocumentPack_grid" %>
<%@ Register TagPrefix="uc" TagName="userLink" Src="~/controls/module/userLink.ascx" %>
<%@ Register TagPrefix="site" Namespace="site" Assembly="web" %>
<%-- The examination document packs' grid (publ_ExaminationDocumentPack, or the query table when the surface is not published). --%>
<style>.noShow { display: none; }</style>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <h2>Examination document packs</h2>
        <asp:LinkButton ID="btnNew" runat="server" Text="New" CssClass="btn btn-primary" OnClick="btnNew_Click" />
        <asp:LinkButton ID="btnBulkUpdate" runat="server" Text="Bulk update" CssClass="btn btn-default" OnClick="btnBulkUpdate_Click" />
        <asp:LinkButton ID="btnEdit" runat="server" Text="Edit" CssClass="btn btn-default" Visible="false" />
        <asp:LinkButton ID="lnkGridView" runat="server" Text="Grid view" Visible="false" />
    </ContentTemplate>
</asp:UpdatePanel>

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <div class="surface-search">
            <input type="text" id="txbSearchSurface" runat="server" placeholder="Search" />
            <asp:LinkButton ID="btnSearch" runat="server" Text="Search" CssClass="btn btn-default" OnClick="btnSearch_Click" />
        </div>

        <div id="divFilterColumns" runat="server" class="surface-filters">
            <div id="divFilter_DocumentPackInformation_InternalModerationStatus" runat="server">
                <label>Internal moderation status</label>
                <site:ListBox ID="colFilter_DocumentPackInformation_InternalModerationStatus" runat="server" SelectionMode="Multiple" />
            </div>
            <div id="divFilter_DocumentPackInformation_ExternalModerationStatus" runat="server">
                <label>External moderation status</label>
                <site:ListBox ID="colFilter_DocumentPackInformation_ExternalModerationStatus" runat="server" SelectionMode="Multiple" />
            </div>
            <asp:LinkButton ID="lnkFilterSurfaceGrid" runat="server" Text="Filter" OnClick="lnkFilterSurfaceGrid_Click" />
            <asp:LinkButton ID="lnkRefreshFilterSurfaceGrid" runat="server" Text="Refresh filters" OnClick="lnkRefreshFilterSurfaceGrid_Click" />
            <asp:LinkButton ID="lnkRemoveFilterSurfaceGrid" runat="server" Text="Remove filters" OnClick="lnkRemoveFilterSurfaceGrid_Click" />
        </div>

        <asp:Panel ID="pnlSurfaceGrid" runat="server"><asp:Repeater ID="rptSurfaceGrid" runat="server" OnItemCreated="rptSurfaceGrid_ItemCreated" OnItemDataBound="rptSurfaceGrid_ItemDataBound" OnPreRender="rptSurfaceGrid_PreRender">
                <HeaderTemplate>
                    <table class="table surface-grid">
                        <thead>
                            <tr>
                                <th><asp:CheckBox ID="chkBulkUpdateAll" runat="server" AutoPostBack="true" OnCheckedChanged="chkBulkUpdateAll_OnCheckedChanged" /></th>
                                <th id="thDocumentPackInformation_DocumentPack" runat="server">Document pack</th>
                                <th id="thDocumentPackInformation_Revision" runat="server">Revision</th>
                                <th id="thDocumentPackInformation_InternalModerationStatus" runat="server">Internal moderation</th>
                                <th id="thDocumentPackInformation_ExternalModerationStatus" runat="server">External moderation</th>
                                <th id="thStatus" runat="server">Status</th>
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
                                <td>
                                    <asp:Label ID="lblDocumentPackInformation_DocumentPack" runat="server" Text='<%# Server.HtmlEncode(Convert.ToString(Eval("DocumentPackInformation_DocumentPack"))) %>' />
                                    <asp:Label ID="lblToSortDocumentPackInformation_DocumentPack" runat="server" CssClass="noShow" />
                                    <asp:TextBox ID="DocumentPackInformation_DocumentPack" runat="server" CssClass="noShow" />
                                </td>
                                <td>
                                    <asp:Label ID="lblDocumentPackInformation_Revision" runat="server" Text='<%# Server.HtmlEncode(Convert.ToString(Eval("DocumentPackInformation_Revision"))) %>' />
                                    <asp:Label ID="lblToSortDocumentPackInformation_Revision" runat="server" CssClass="noShow" />
                                    <asp:TextBox ID="DocumentPackInformation_Revision" runat="server" CssClass="noShow" />
                                </td>
                                <td><asp:Label ID="lblDocumentPackInformation_InternalModerationStatus" runat="server" Text='<%# Server.HtmlEncode(Convert.ToString(Eval("DocumentPackInformation_InternalModerationStatus"))) %>' /></td>
                                <td><asp:Label ID="lblDocumentPackInformation_ExternalModerationStatus" runat="server" Text='<%# Server.HtmlEncode(Convert.ToString(Eval("DocumentPackInformation_ExternalModerationStatus"))) %>' /></td>
                                <td id="tdStatus" runat="server" visible="false"></td>
                                <td id="tdUserLink" runat="server"><asp:LinkButton ID="lnkUserLink" runat="server" Text="User" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkUserLink_Click" /></td>
                                <td id="tdEdit" runat="server">
                                    <asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkEdit_Click" />
                                    <asp:LinkButton ID="lnkSaveRow" runat="server" Text="Save" CssClass="noShow" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkSaveRow_Click" />
                                    <asp:LinkButton ID="btnViewEdit" runat="server" Text="Open" CommandArgument='<%# Eval("itemId") %>' OnClick="btnViewEdit_Click" />
                                </td>
                                <td id="tdView" runat="server"><asp:LinkButton ID="lnkView" runat="server" Text="View" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkView_Click" />
                                    <asp:LinkButton ID="ProfileHeader_SBFCandidateReport" runat="server" Text="Report" CommandArgument='<%# Eval("itemId") %>' /></td>
                                <td id="tdClone" runat="server"><asp:LinkButton ID="lnkClone" runat="server" Text="Clone" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkClone_Click" /></td>
                                <td id="tdRemove" runat="server">
                                    <asp:LinkButton ID="lnkRemove" runat="server" Text="Delete" CommandArgument='<%# Eval("itemId") %>' OnClick="lnkRemove_Click" />
                                    <asp:LinkButton ID="lnkCancel" runat="server" Text="Cancel" CssClass="noShow" CommandArgument='<%# Eval("itemId") %>' />
                                </td>
                            </tr>
                </ItemTemplate>
                <FooterTemplate>
                        </tbody>
                        <tfoot>
                            <tr>
                                <td colspan="5"></td>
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
                    <td><asp:DropDownList ID="ddlCompare_1__3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompare_SelectedIndexChanged" /></td>
                    <td><asp:DropDownList ID="ddlCompare_2__3" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompare_SelectedIndexChanged" /></td>
                </tr>
                <tr>
                    <td><asp:Label ID="lblC_1DocumentPackInformation_DocumentPack" runat="server" /></td>
                    <td><asp:Label ID="lblC_2DocumentPackInformation_DocumentPack" runat="server" /></td>
                </tr>
                <tr>
                    <td><asp:Label ID="lblC_1DocumentPackInformation_Revision" runat="server" /></td>
                    <td><asp:Label ID="lblC_2DocumentPackInformation_Revision" runat="server" /></td>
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

<div id="modBulkUpdate" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h3>Bulk update</h3>
    <asp:UpdatePanel ID="upBulkUpdate" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Panel ID="pnlBulkUpdate" runat="server">
                <label>Revision</label>
                <asp:TextBox ID="bulk_DocumentPackInformation_Revision" runat="server" />
            </asp:Panel>
            <asp:Panel ID="pnlBulkUpdateResult" runat="server" Visible="false">
                <asp:Label ID="lblBulkUpdateResult" runat="server" />
            </asp:Panel>
            <asp:LinkButton ID="btnSaveBulkUpdate" runat="server" Text="Update selected" CssClass="btn btn-primary" OnClick="btnSaveBulkUpdate_Click" />
        </ContentTemplate>
    </asp:UpdatePanel>
</div></div></div>

<button type="button" class="btn btn-default" data-toggle="modal" data-target="#modNotes">Add a note</button>
<div id="modNotes" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h3>Note</h3>
    <asp:HiddenField ID="hfFieldNameNote" runat="server" />
    <asp:DropDownList ID="ddNoteCustom" runat="server" />
    <telerik:RadEditor ID="radNewNote" runat="server" />
    <telerik:RadAsyncUpload ID="radUploadNotes" runat="server" OnFileUploaded="radUploadNotes_FileUploaded" />
    <asp:LinkButton ID="btnSaveNote" runat="server" Text="Save note" CssClass="btn btn-primary" OnClick="btnSaveNote_Click" />
    <asp:LinkButton ID="btnCancelNote" runat="server" Text="Cancel" CssClass="btn btn-default" OnClick="btnCancelNote_Click" />
</div></div></div>

<div id="modUserLinksExaminationDocumentPack" class="modal" tabindex="-1"><div class="modal-dialog"><div class="modal-content">
    <h3>User link</h3>
    <uc:userLink ID="userLink" runat="server" />
</div></div></div>
