<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.TemplatePage" %>
<!DOCTYPE html>
<html>
<head><title>tmpl</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanelMain" runat="server">
<ContentTemplate>
<asp:TreeView ID="TreeViewTemplate" runat="server" OnSelectedNodeChanged="TreeViewTemplate_SelectedNodeChanged" />
<asp:LinkButton ID="LinkButtonAddTemplate" runat="server" Text="添加模板" OnClick="LinkButtonAddTemplate_Click" />
<asp:LinkButton ID="LinkButtonEditNode" runat="server" Text="修改" OnClick="LinkButtonEditNode_Click" />
<asp:LinkButton ID="LinkButtonDeleteNode" runat="server" Text="删除" OnClick="LinkButtonDeleteNode_Click" />
<asp:LinkButton ID="LinkButtonUpNode" runat="server" Text="上移" OnClick="LinkButtonUpNode_Click" />
<asp:LinkButton ID="LinkButtonDownNode" runat="server" Text="下移" OnClick="LinkButtonDownNode_Click" />
<asp:DropDownList ID="DropDownListQuery" runat="server" />
<input type="text" id="textQuery" runat="server" />
<asp:Button ID="ButtonQuery" runat="server" Text="查询" OnClick="ButtonQuery_Click" />
<asp:Button ID="ButtonAddWisField" runat="server" Text="添加" OnClick="ButtonAddWisField_Click" />
<asp:Button ID="ButtonDelete" runat="server" Text="删除" OnClick="ButtonDelete_Click" />
<asp:Button ID="ButtonDownloadTemplate" runat="server" Text="下载模板" OnClick="ButtonDownloadTemplate_Click" />
<asp:Button ID="ButtonSetHeader" runat="server" Text="设置表头" OnClick="ButtonSetHeader_Click" />
<asp:GridView ID="GridViewWisField" runat="server" AllowPaging="true"
    OnRowEditing="GridViewWisField_RowEditing" OnRowUpdating="GridViewWisField_RowUpdating" OnRowCancelingEdit="GridViewWisField_RowCancelingEdit"
    OnDataBound="GridViewWisField_DataBound" OnRowDataBound="GridViewWisField_RowDataBound">
<Columns>
<asp:TemplateField>
<HeaderTemplate><asp:CheckBox ID="CheckBoxSelectAll" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelectAll_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBoxSelect" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelect_CheckedChanged" /></ItemTemplate>
</asp:TemplateField>
<asp:TemplateField>
<EditItemTemplate>
<asp:LinkButton ID="LinkButtonAddOk" runat="server" Text="确定" OnClick="LinkButtonAddOk_Click" />
<asp:LinkButton ID="LinkButtonAddCancel" runat="server" Text="取消" OnClick="LinkButtonAddCancel_Click" />
</EditItemTemplate>
</asp:TemplateField>
</Columns>
<PagerTemplate>
<asp:LinkButton ID="LinkButtonFirst" runat="server" Text="首页" OnClick="LinkButtonFirst_Click" />
<asp:LinkButton ID="LinkButtonPrev" runat="server" Text="上一页" OnClick="LinkButtonPrev_Click" />
<asp:LinkButton ID="LinkButtonNext" runat="server" Text="下一页" OnClick="LinkButtonNext_Click" />
<asp:LinkButton ID="LinkButtonLast" runat="server" Text="末页" OnClick="LinkButtonLast_Click" />
<asp:DropDownList ID="DropDownListGo" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListGo_SelectedIndexChanged" />
<asp:DropDownList ID="DropDownListPageSize" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListPageSize_SelectedIndexChanged">
<asp:ListItem>10</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>50</asp:ListItem>
</asp:DropDownList>
</PagerTemplate>
</asp:GridView>
</ContentTemplate>
<Triggers>
<asp:PostBackTrigger ControlID="ButtonDownloadTemplate" />
</Triggers>
</asp:UpdatePanel>
<asp:Panel ID="PanelAddNodeModal" runat="server">
<asp:UpdatePanel ID="UpdatePanelAddNode1" runat="server">
<ContentTemplate>
<input type="text" id="textAddNode" runat="server" />
<div id="addNodeMessage" runat="server"><img id="addNodeCheck" runat="server" alt="" /><span id="addNodeTips" runat="server"></span></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelAddNode2" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonAddNodeOk" runat="server" Text="确定" OnClick="ButtonAddNodeOk_Click" />
</ContentTemplate>
</asp:UpdatePanel>
</asp:Panel>
<asp:Panel ID="PanelEditNodeModal" runat="server">
<asp:UpdatePanel ID="UpdatePanelEditNode1" runat="server">
<ContentTemplate>
<input type="text" id="textEditNode" runat="server" />
<div id="editNodeMessage" runat="server"><img id="editNodeCheck" runat="server" alt="" /><span id="editNodeTips" runat="server"></span></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelEditNode2" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonEditNodeOk" runat="server" Text="确定" OnClick="ButtonEditNodeOk_Click" />
</ContentTemplate>
</asp:UpdatePanel>
</asp:Panel>
<asp:Panel ID="PanelSetHeader" runat="server">
<asp:UpdatePanel ID="UpdatePanelSetHeader1" runat="server">
<ContentTemplate>
<textarea id="textAreaHeader" runat="server"></textarea>
<div id="setHeaderMessage" runat="server"><img id="setHeaderCheck" runat="server" alt="" /><span id="setHeaderTips" runat="server"></span></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelSetHeader2" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonSetHeaderOk" runat="server" Text="确定" OnClick="ButtonSetHeaderOk_Click" />
</ContentTemplate>
</asp:UpdatePanel>
</asp:Panel>
</form>
</body>
</html>
