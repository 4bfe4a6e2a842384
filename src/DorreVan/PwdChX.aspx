<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.PasswordChangePage" %>
<!DOCTYPE html>
<html>
<head>
<title>PwdChX</title>
<script type="text/javascript">
function hideconfirm(id) { document.getElementById(id).style.display = 'none'; }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanelChX" runat="server">
<ContentTemplate>
原密码 <input type="password" id="txtOldPwd" runat="server" /><br />
新密码 <input type="password" id="txtNewPwd" runat="server" /><br />
确认新密码 <input type="password" id="txtNewPwdConfirm" runat="server" /><br />
<asp:Button ID="ButtonOk" runat="server" Text="确定" OnClick="ButtonOk_Click" />
</ContentTemplate>
</asp:UpdatePanel>
</form>
</body>
</html>
