<%@ Page Language="C#" MasterPageFile="~/beldavikSite.master" Inherits="editPermissions" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <h2>Permissions</h2>
    <p>
        <asp:TextBox ID="textAddUser" runat="server" MaxLength="50" ValidationGroup="AddUser" />
        <ajaxToolkit:TextBoxWatermarkExtender ID="textAddUser_TextBoxWatermarkExtender" runat="server"
            TargetControlID="textAddUser" WatermarkText="DOMAIN\user" />
        <asp:Button ID="buttonAddUser" runat="server" Text="Add User" OnClick="buttonAddUser_Click" ValidationGroup="AddUser" />
        <asp:RegularExpressionValidator ID="validAddUserRegex" runat="server" ControlToValidate="textAddUser" ValidationGroup="AddUser"
            ValidationExpression="^\s*([^\\\s]+\\)?[^\\\s]+\s*$" ErrorMessage="Enter DOMAIN\user or user." />
        <asp:RequiredFieldValidator ID="requiredAddUser" runat="server" ControlToValidate="textAddUser" ValidationGroup="AddUser"
            ErrorMessage="Enter a user." />
    </p>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <table>
                <tr>
                    <td style="vertical-align: top">
                        <asp:ListBox ID="listUsers" runat="server" DataSourceID="dsSiteUsers" DataTextField="NTUserID" DataValueField="NTUserID"
                            AutoPostBack="true" OnSelectedIndexChanged="listUsers_SelectedIndexChanged" OnDataBound="listUsers_DataBound" />
                        <asp:ObjectDataSource ID="dsSiteUsers" runat="server" TypeName="SiteAccess" SelectMethod="GetSiteUsers" />
                        <br />
                        <asp:Button ID="buttonDeleteUser" runat="server" Text="Delete User" OnClick="buttonDeleteUser_Click" ValidationGroup="DeleteUser"
                            OnClientClick="return confirm('Delete the selected user?');" />
                        <asp:RequiredFieldValidator ID="requiredListAdminSelected" runat="server" ControlToValidate="listUsers" ValidationGroup="DeleteUser"
                            ErrorMessage="Select a user." />
                    </td>
                    <td style="vertical-align: top">
                        <asp:Panel ID="panelPermissions" runat="server" Visible="false">
                            <asp:CheckBoxList ID="cbListPermissions" runat="server" AutoPostBack="true"
                                OnSelectedIndexChanged="cbListPermissions_SelectedIndexChanged" />
                        </asp:Panel>
                    </td>
                </tr>
            </table>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
