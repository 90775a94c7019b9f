<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_imageUpload" %>
<asp:UpdatePanel ID="upImageUpload" runat="server">
    <ContentTemplate>
        <asp:Panel ID="pnlImageUpload" runat="server" CssClass="surface-image-upload">
            <asp:Image ID="imgSurfaceImage" runat="server" CssClass="img-responsive" AlternateText="image" />
            <asp:Label ID="lblNoImage" runat="server" Text="No image yet." />
            <telerik:RadAsyncUpload ID="radUploadImage" runat="server" OnFileUploaded="radUploadImage_FileUploaded" />
            <asp:Label ID="lblImageResult" runat="server" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>
