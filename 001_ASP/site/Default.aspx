<%@ Page Language="C#" MasterPageFile="~/beldavikSite.master" Inherits="_Default" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>BELDAVIKScript Centralized Services</h2>
    <p>Site value sets give each computer a value by the organizational unit it sits in. Scripts ask for
    them through the BELDAVIKCentralizedServices web service or sudsQuery.aspx.</p>
</asp:Content>
