<%@ Page Language="C#" MasterPageFile="~/beldavikSite.master" Inherits="sudsManager" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <script type="text/javascript">
        // Value keys take letters, digits, '-', '_' and '.' only.
        function filterKey(e) {
            var c = String.fromCharCode(e.which || e.keyCode);
            if (!/[A-Za-z0-9_.\-]/.test(c)) e.preventDefault();
        }
    </script>
    <h2>Site Value Sets</h2>
    <asp:MultiView ID="mvValueSets" runat="server" ActiveViewIndex="0">
        <asp:View ID="vwListValueSets" runat="server">
            <asp:Panel ID="panelAddValueSetButton" runat="server">
                <asp:Button ID="buttonAddValueSet" runat="server" Text="Add Value Set" OnClick="buttonAddValueSet_Click" CausesValidation="false" />
            </asp:Panel>
            <asp:GridView ID="gvValueSets" runat="server" DataSourceID="dsValueSets" AutoGenerateColumns="false" EmptyDataText="No value sets.">
                <Columns>
                    <asp:TemplateField HeaderText="Value Key">
                        <ItemTemplate><asp:HyperLink runat="server" Text='<%# Eval("ValueKey") %>'
                            NavigateUrl='<%# "~/valueSetDetails.aspx?ValueKey=" + HttpUtility.UrlEncode((string)Eval("ValueKey")) %>' /></ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField HeaderText="Name" DataField="ValueName" />
                    <asp:BoundField HeaderText="Description" DataField="ValueDescription" />
                </Columns>
            </asp:GridView>
            <asp:LinqDataSource ID="dsValueSets" runat="server" ContextTypeName="BELDAVIKSiteDataContext" TableName="tb_SUDS_ValueSets" />
        </asp:View>
        <asp:View ID="vwNewValueSet" runat="server">
            <table>
                <tr>
                    <td>Value Key:</td>
                    <td><asp:TextBox ID="textKey" runat="server" MaxLength="50" OnPreRender="textKey_PreRender" />
                        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="textKey" ErrorMessage="Required" /></td>
                </tr>
                <tr>
                    <td>Name:</td>
                    <td><asp:TextBox ID="textName" runat="server" MaxLength="100" />
                        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="textName" ErrorMessage="Required" /></td>
                </tr>
                <tr>
                    <td>Description:</td>
                    <td><asp:TextBox ID="textDescription" runat="server" TextMode="MultiLine" /></td>
                </tr>
            </table>
            <asp:Button ID="buttonInsertValueSet" runat="server" Text="Add" OnClick="buttonInsertValueSet_Click" />
            <asp:Button ID="buttonCancel" runat="server" Text="Cancel" OnClick="buttonCancel_Click" CausesValidation="false" />
            <asp:Panel ID="panelErrorMessage" runat="server">
                <asp:Label ID="labelErrorMessage" runat="server" ForeColor="Maroon" />
            </asp:Panel>
        </asp:View>
    </asp:MultiView>
</asp:Content>
