<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.Default" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>DorreVan</title>
    <script type="text/javascript">
        function UpdateLogin() {
            document.getElementById("tips").style.display = "block";
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h1 id="title1" runat="server">DorreVan</h1>
        <div id="announcement" runat="server"></div>
        <table>
            <tr>
                <td><input type="text" id="txtUser" runat="server" /></td>
            </tr>
            <tr>
                <td><input type="password" id="txtPwd" runat="server" /></td>
            </tr>
            <tr id="trRandomCodeInput" runat="server">
                <td>
                    <input type="text" id="txtRandomCode" runat="server" onkeyup="document.getElementById('ButtonOnKeyUp').click();" />
                    <img src="Create.aspx" alt="" />
                    <asp:UpdatePanel ID="UpdatePanelCheck" runat="server" UpdateMode="Conditional" RenderMode="Inline">
                        <Triggers>
                            <asp:AsyncPostBackTrigger ControlID="ButtonOnKeyUp" EventName="Click" />
                        </Triggers>
                        <ContentTemplate>
                            <img id="imgCheck" runat="server" src="Images/false.png" alt="" style="display: none" />
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </td>
            </tr>
        </table>
        <asp:UpdatePanel ID="UpdatePanelLogin" runat="server">
            <ContentTemplate>
                <div id="tips" runat="server" style="display: none"></div>
                <asp:Button ID="ButtonLogin" runat="server" Text="Login" OnClick="ButtonLogin_Click" />
                <asp:Button ID="ButtonOnKeyUp" runat="server" OnClick="ButtonOnKeyUp_Click" style="display: none" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
