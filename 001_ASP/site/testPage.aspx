<%@ Page Language="C#" MasterPageFile="~/beldavikSite.master" Inherits="testPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Test Page</h2>
    <asp:Label ID="labelIdentityData" runat="server" />
    <p>
        <asp:Button ID="buttonAccessDataBase" runat="server" Text="Access Database" OnClick="buttonAccessDataBase_Click" />
        <asp:Button ID="buttonGenerateError" runat="server" Text="Generate Error" OnClick="buttonGenerateError_Click" />
    </p>
    <asp:GridView ID="gvText" runat="server" />
</asp:Content>
