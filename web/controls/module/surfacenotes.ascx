<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_surfacenotes" %>
<asp:Panel ID="pnlSurfaceNotes" runat="server" CssClass="surface-notes">
    <asp:Panel ID="pnlAddNote" runat="server" CssClass="surface-notes-add">
        <asp:TextBox ID="txtNote" runat="server" TextMode="MultiLine" Rows="3" CssClass="form-control" />
        <asp:Button ID="btnAddNote" runat="server" Text="Add note" CssClass="btn btn-default" OnClick="btnAddNote_Click" />
        <asp:Label ID="lblNoteResult" runat="server" />
    </asp:Panel>
    <asp:Repeater ID="rptNotes" runat="server">
        <ItemTemplate>
            <div class="panel panel-success surface-note">
                <div class="panel-heading"><%# Server.HtmlEncode(Convert.ToString(Eval("title"))) %></div>
                <div class="panel-body">
                    <%# NoteCustomValue(Container.DataItem) %>
                    <div><%# Eval("caption") %></div>
                    <%# NoteAttachments(Container.DataItem) %>
                </div>
            </div>
        </ItemTemplate>
    </asp:Repeater>
    <asp:Label ID="lblNoNotes" runat="server" Text="No notes yet." />
</asp:Panel>
