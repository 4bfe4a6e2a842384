<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.LogX" %>
<!DOCTYPE html>
<html>
<head><title>LogX</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanelMain" runat="server">
<ContentTemplate>
<asp:TreeView ID="TreeViewLog" runat="server" OnSelectedNodeChanged="TreeViewLog_SelectedNodeChanged" />
<input type="text" id="dateTime1" runat="server" />
<input type="text" id="dateTime2" runat="server" />
<asp:Button ID="ButtonQuery" runat="server" Text="查询" OnClick="ButtonQuery_Click" />
<asp:Button ID="ButtonSetLoginAddr" runat="server" Text="设置" OnClick="ButtonSetLoginAddr_Click" />
<asp:Button ID="ButtonExportLog" runat="server" Text="导出" OnClick="ButtonExportLog_Click" />
<asp:GridView ID="GridViewLog" runat="server" AllowPaging="true" DataKeyNames="Keys"
    OnDataBound="GridViewLog_DataBound" OnRowDataBound="GridViewLog_RowDataBound">
<Columns>
<asp:TemplateField>
<HeaderTemplate><asp:CheckBox ID="CheckBoxSelectAll" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelectAll_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBoxSelect" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelect_CheckedChanged" /></ItemTemplate>
</asp:TemplateField>
</Columns>
<PagerTemplate>
<asp:LinkButton ID="LinkButtonFirst" runat="server" Text="首页" OnClick="LinkButtonFirst_Click" />
<asp:LinkButton ID="LinkButtonPrev" runat="server" Text="上一页" OnClick="LinkButtonPrev_Click" />
<asp:LinkButton ID="LinkButtonNext" runat="server" Text="下一页" OnClick="LinkButtonNext_Click" />
<asp:LinkButton ID="LinkButtonLast" runat="server" Text="末页" OnClick="LinkButtonLast_Click" />
<asp:DropDownList ID="DropDownListGo" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListGo_SelectedIndexChanged" />
/ <asp:Label ID="LabelPageCount" runat="server" />
<asp:DropDownList ID="DropDownListPageSize" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListPageSize_SelectedIndexChanged">
<asp:ListItem>10</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>50</asp:ListItem>
</asp:DropDownList>
</PagerTemplate>
</asp:GridView>
</ContentTemplate>
<Triggers>
<asp:PostBackTrigger ControlID="ButtonExportLog" />
</Triggers>
</asp:UpdatePanel>
<asp:Panel ID="PanelSetLoginAddrModal" runat="server">
<asp:UpdatePanel ID="UpdatePanelSetLoginAddr1" runat="server">
<ContentTemplate>
<input type="text" id="textLoginAddr" runat="server" />
<div id="setLoginAddrMessage" runat="server"><img id="setLoginAddrCheck" runat="server" alt="" /><span id="setLoginAddrTips" runat="server"></span></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelSetLoginAddr2" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonSetLoginAddrOk" runat="server" Text="确定" OnClick="ButtonSetLoginAddrOk_Click" />
</ContentTemplate>
</asp:UpdatePanel>
</asp:Panel>
</form>
</body>
</html>
