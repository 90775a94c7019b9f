<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_attachments" %>
<asp:Panel ID="pnlAttachments" runat="server" CssClass="surface-attachments">
    <asp:Panel ID="pnlUploadFiles" runat="server" CssClass="surface-attachments-upload">
        <telerik:RadAsyncUpload ID="radUploadFiles" runat="server" OnFileUploaded="radUploadFiles_FileUploaded" />
        <asp:Label ID="lblFilesResult" runat="server" />
    </asp:Panel>
    <asp:Repeater ID="rptFiles" runat="server" OnItemCommand="rptFiles_ItemCommand">
        <HeaderTemplate><div class="list-group"></HeaderTemplate>
        <ItemTemplate>
            <div class="list-group-item surface-attachment">
                <a target="_blank" href='<%# Server.HtmlEncode(AttachmentUrl(Container.DataItem)) %>'><%# Server.HtmlEncode(Convert.ToString(Eval("display"))) %></a>
                <small><%# Server.HtmlEncode(AttachmentSaved(Container.DataItem)) %></small>
                <asp:LinkButton ID="lnkRemoveFile" runat="server" CommandName="remove" CommandArgument='<%# Eval("recId") %>' Text="Remove" OnClientClick="return confirm('Remove this file?');" />
            </div>
        </ItemTemplate>
        <FooterTemplate></div></FooterTemplate>
    </asp:Repeater>
    <asp:Label ID="lblNoFiles" runat="server" Text="No files yet." />
</asp:Panel>
