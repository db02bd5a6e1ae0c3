<%@ Page Language="C#" MasterPageFile="~/beldavikSite.master" Inherits="valueSetDetails" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Value Set</h2>
    <asp:HiddenField ID="hiddenValueKey" runat="server" />
    <asp:DetailsView ID="dvValueSet" runat="server" DataSourceID="dsValueSet" DataKeyNames="ValueKey" AutoGenerateRows="false"
        OnItemDeleted="dvValueSet_ItemDeleted">
        <Fields>
            <asp:BoundField HeaderText="Value Key" DataField="ValueKey" ReadOnly="true" />
            <asp:BoundField HeaderText="Name" DataField="ValueName" ConvertEmptyStringToNull="false" />
            <asp:BoundField HeaderText="Description" DataField="Description" ConvertEmptyStringToNull="false" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:LinkButton ID="linkEdit" runat="server" CommandName="Edit" Text="Edit" Visible='<%# HasPermission("EDIT") %>' />
                    <asp:LinkButton ID="linkDelete" runat="server" CommandName="Delete" Text="Delete" Visible='<%# HasPermission("DELETE") %>'
                        OnClientClick="return confirm('Delete this value set and its values?');" />
                </ItemTemplate>
                <EditItemTemplate>
                    <asp:LinkButton ID="linkUpdate" runat="server" CommandName="Update" Text="Update" />
                    <asp:LinkButton ID="linkCancel" runat="server" CommandName="Cancel" Text="Cancel" />
                </EditItemTemplate>
            </asp:TemplateField>
        </Fields>
    </asp:DetailsView>
    <asp:ObjectDataSource ID="dsValueSet" runat="server" TypeName="ValueSetManager"
        SelectMethod="GetValueSet" UpdateMethod="UpdateValueSet" DeleteMethod="DeleteValueSet">
        <SelectParameters>
            <asp:ControlParameter Name="ValueKey" ControlID="hiddenValueKey" PropertyName="Value" />
        </SelectParameters>
    </asp:ObjectDataSource>

    <h3>Site Values</h3>
    <asp:GridView ID="gvSiteValues" runat="server" DataSourceID="dsSiteValues" DataKeyNames="ValueID" AutoGenerateColumns="false"
        OnRowCommand="gvSiteValues_RowCommand" EmptyDataText="No site values.">
        <Columns>
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:ImageButton ID="imageMoveUp" runat="server" CommandName="MoveUp" ImageUrl="~/images/up.gif" AlternateText="Up" />
                    <asp:ImageButton ID="imageMoveDown" runat="server" CommandName="MoveDown" ImageUrl="~/images/down.gif" AlternateText="Down" />
                    <asp:HiddenField ID="hiddenValueID" runat="server" Value='<%# Eval("ValueID") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" />
            <asp:BoundField HeaderText="OU Mask" DataField="OUMask" />
            <asp:BoundField HeaderText="Value" DataField="ValueData" />
        </Columns>
    </asp:GridView>
    <asp:ObjectDataSource ID="dsSiteValues" runat="server" TypeName="ValueSetManager"
        SelectMethod="GetSiteValues" UpdateMethod="UpdateSiteValue" DeleteMethod="DeleteSiteValue">
        <SelectParameters>
            <asp:ControlParameter Name="ValueKey" ControlID="hiddenValueKey" PropertyName="Value" />
        </SelectParameters>
    </asp:ObjectDataSource>

    <asp:Panel ID="panelAddValue" runat="server">
        OU Mask: <asp:TextBox ID="textOUMask" runat="server" MaxLength="100" />
        Value: <asp:TextBox ID="textValue" runat="server" MaxLength="1000" />
        <asp:Button ID="buttonAddSiteValue" runat="server" Text="Add Value" OnClick="buttonAddSiteValue_Click" />
    </asp:Panel>
    <asp:Panel ID="panelAddResult" runat="server">
        <asp:Label ID="labelAddResult" runat="server" />
    </asp:Panel>
</asp:Content>
