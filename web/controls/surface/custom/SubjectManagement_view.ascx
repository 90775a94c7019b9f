<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_custom_SubjectManagement_view" %>
<%@ Register TagPrefix="uc" TagName="surfacenotes" Src="~/controls/module/surfacenotes.ascx" %>
<%@ Register TagPrefix="uc" TagName="attachments" Src="~/controls/admin/attachments.ascx" %>
<style>.noShow, .noShowSurfaceAdd { display: none; }</style>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <h2>Subject</h2>
        <asp:LinkButton ID="btnNew" runat="server" Text="New" CssClass="btn btn-primary" OnClick="btnNew_Click" />
        <asp:LinkButton ID="btnEdit" runat="server" Text="Edit" CssClass="btn btn-default" OnClick="btnViewEdit_Click" />
        <asp:LinkButton ID="lnkRefresh" runat="server" Text="Refresh" OnClick="lnkRefresh_Click" />
        <asp:LinkButton ID="lnkGridView" runat="server" Text="Subjects" OnClick="lnkGridView_Click" />
        <asp:LinkButton ID="lnkCompareView" runat="server" Text="Compare" Visible="false" OnClick="lnkCompareView_Click" />
        <asp:LinkButton ID="lnkBack" runat="server" Text="Back" OnClick="btnCancel_Click" />
    </ContentTemplate>
</asp:UpdatePanel>

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <asp:Panel ID="pnlSurfaceView" runat="server">
            <div id="divvSubjects" runat="server">
                <h3>Subjects</h3>
                <div id="divvSubjects_SubjectDetails" runat="server" class="surface-group">
                    <h4>Subject details</h4>
                    <div id="srtvSubjects_SubjectDetails_SubjectName" runat="server">
                        <label>Subject name</label>
                        <asp:Label ID="lblvSubjects_SubjectDetails_SubjectName" runat="server" />
                    </div>
                    <div id="srtvSubjects_SubjectDetails_SubjectCode" runat="server">
                        <label>Subject code</label>
                        <asp:Label ID="lblvSubjects_SubjectDetails_SubjectCode" runat="server" />
                    </div>
                    <div id="srtvSubjects_SubjectDetails_Level" runat="server">
                        <label>Level</label>
                        <asp:Label ID="lblvSubjects_SubjectDetails_Level" runat="server" />
                    </div>
                </div>
            </div>
            <div class="surface-notes">
                <h4>Notes</h4>
                <uc:surfacenotes ID="notes" runat="server" />
            </div>
            <div class="surface-files">
                <h4>Files</h4>
                <uc:attachments ID="files" runat="server" />
            </div>
        </asp:Panel>
        <asp:Panel ID="pnlSurfaceCompare" runat="server" Visible="false" />
        <div class="surface-buttons">
            <asp:Button ID="btnClose" runat="server" Text="Close" CssClass="btn btn-default" OnClick="btnClose_Click" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" CssClass="btn btn-default" OnClick="btnCancel_Click" />
        </div>
    </ContentTemplate>
</asp:UpdatePanel>
