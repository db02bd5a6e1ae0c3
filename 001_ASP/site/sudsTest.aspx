<%@ Page Language="C#" MasterPageFile="~/beldavikSite.master" Inherits="sudsTest" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Site Value Tester</h2>
    <table>
        <tr>
            <td>Value Set:</td>
            <td><asp:DropDownList ID="dropValueSet" runat="server" DataSourceID="dsValueSets" DataTextField="DisplayName" DataValueField="ValueKey" />
                <asp:ObjectDataSource ID="dsValueSets" runat="server" TypeName="ValueSetManager" SelectMethod="GetValueSets" /></td>
        </tr>
        <tr>
            <td>Computer Name:</td>
            <td><asp:TextBox ID="textComputerName" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="textComputerName" ErrorMessage="Required" /></td>
        </tr>
    </table>
    <asp:Button ID="buttonGetSiteValueTest" runat="server" Text="Get Site Value" OnClick="buttonGetSiteValueTest_Click" />
    <asp:Panel ID="panelResults" runat="server" Visible="false">
        <p>Computer OU: <asp:Label ID="labelResultOU" runat="server" /></p>
        <p>Site Value: <asp:Label ID="labelResultValue" runat="server" /></p>
    </asp:Panel>
</asp:Content>
