<%@ Page Language="C#" MasterPageFile="~/beldavikSite.master" Inherits="siteError" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Site Error</h2>
    <asp:Literal ID="literalErrorDetails" runat="server" />
</asp:Content>
