<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.MsgX" %>
<!DOCTYPE html>
<html>
<head><title>MsgX</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanelMain" runat="server">
<ContentTemplate>
<asp:TreeView ID="TreeViewMessage" runat="server" OnSelectedNodeChanged="TreeViewMessage_SelectedNodeChanged" />
<div id="queryPart" runat="server">
<asp:DropDownList ID="DropDownListQuery" runat="server" />
<input type="text" id="textQuery" runat="server" />
<asp:Button ID="ButtonQuery" runat="server" Text="查询" OnClick="ButtonQuery_Click" />
</div>
<asp:Button ID="ButtonAddMessage" runat="server" Text="留言" OnClick="ButtonAddMessage_Click" />
<asp:Button ID="ButtonDeleteMessage" runat="server" Text="删除" OnClick="ButtonDeleteMessage_Click" />
<asp:GridView ID="GridViewMessage" runat="server" AllowPaging="true" DataKeyNames="staff_id"
    OnDataBound="GridViewMessage_DataBound" OnRowDataBound="GridViewMessage_RowDataBound" OnRowCommand="GridViewMessage_RowCommand">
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
/ <asp:Label ID="LabelPages" runat="server" />
<asp:DropDownList ID="DropDownListPageSize" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListPageSize_SelectedIndexChanged">
<asp:ListItem>10</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>50</asp:ListItem>
</asp:DropDownList>
</PagerTemplate>
</asp:GridView>
</ContentTemplate>
</asp:UpdatePanel>
<asp:Panel ID="PanelAddMessage" runat="server">
<asp:UpdatePanel ID="UpdatePanelAddMessage1" runat="server">
<ContentTemplate>
<asp:Label ID="LabelIdentityX1" runat="server" />
<asp:Label ID="LabelUserName1" runat="server" />
<asp:Label ID="LabelDepartment1" runat="server" />
<textarea id="textAreaMessage" runat="server"></textarea>
<div id="addMessageMessage" runat="server"><img id="addMessageCheck" runat="server" alt="" /><span id="addMessageTips" runat="server"></span></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelAddMessage2" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonAddMessageOk" runat="server" Text="确定" OnClick="ButtonAddMessageOk_Click" />
</ContentTemplate>
</asp:UpdatePanel>
</asp:Panel>
<asp:Panel ID="PanelFeedbackModal" runat="server">
<asp:UpdatePanel ID="UpdatePanelFeedback1" runat="server">
<ContentTemplate>
<table>
<tr><td><asp:Label ID="LabelID" runat="server" /></td></tr>
<tr><td><asp:Label ID="LabelIdentityX2" runat="server" /> <asp:Label ID="LabelUserName2" runat="server" /> <asp:Label ID="LabelDepartment2" runat="server" /></td></tr>
<tr><td><asp:Label ID="LabelMessageTime" runat="server" /> <asp:Label ID="LabelMessage" runat="server" /></td></tr>
<tr><td><asp:Label ID="LabelFeedbackTime" runat="server" /> <asp:Label ID="LabelFeedback" runat="server" /></td></tr>
<tr id="feedBack" runat="server"><td><textarea id="textAreaFeedback" runat="server"></textarea></td></tr>
</table>
<div id="feedbackMessage" runat="server"><img id="feedbackCheck" runat="server" alt="" /><span id="feedbackTips" runat="server"></span></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelFeedback2" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonFeedbackOk" runat="server" Text="回复" OnClick="ButtonFeedbackOk_Click" />
</ContentTemplate>
</asp:UpdatePanel>
</asp:Panel>
</form>
</body>
</html>
