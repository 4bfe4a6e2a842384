<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.Setting" %>
<!DOCTYPE html>
<html>
<head>
<title>Setting</title>
<script type="text/javascript">
function popup(msg) { alert(msg); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanelMain" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonSubmit" runat="server" Text="提交" OnClick="ButtonSubmit_Click" />
<div id="registerInfo" runat="server"></div>
<div id="display" runat="server"></div>
<input type="text" id="registerId" runat="server" />
<asp:Button ID="GenerateRequestCode" runat="server" Text="生成申请码" OnClick="GenerateRequestCode_Click" />
<asp:FileUpload ID="FileUploadRegisterFile" runat="server" />
<asp:Button ID="ButtonRegister" runat="server" Text="注册" OnClick="ButtonRegister_Click" />
</ContentTemplate>
<Triggers>
<asp:PostBackTrigger ControlID="ButtonRegister" />
</Triggers>
</asp:UpdatePanel>
</form>
</body>
</html>
