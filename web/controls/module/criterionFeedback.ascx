<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_criterionFeedback" %>
<asp:Panel ID="pnlCriterionFeedback" runat="server" CssClass="criterion-feedback">
    <h4><asp:Label ID="lblCriterionTitle" runat="server" /></h4>
    <asp:HiddenField ID="hfCriterionItemId" runat="server" />
    <asp:Repeater ID="rptCriterionFields" runat="server" OnItemDataBound="rptCriterionFields_ItemDataBound">
        <ItemTemplate>
            <div class="form-group">
                <asp:HiddenField ID="hfFieldId" runat="server" Value='<%# Eval("recId") %>' />
                <asp:Label ID="lblField" runat="server" Text='<%# Eval("surfaceFieldDisplay") %>' />
                <asp:TextBox ID="txtValue" runat="server" CssClass="form-control" />
                <asp:DropDownList ID="ddlValue" runat="server" CssClass="form-control" />
            </div>
        </ItemTemplate>
    </asp:Repeater>
    <asp:Label ID="lblCriterionResult" runat="server" CssClass="text-danger" />
</asp:Panel>
