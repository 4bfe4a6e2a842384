<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.Staff12" %>
<!DOCTYPE html>
<html>
<head><title>Staff12</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanelMain" runat="server">
<ContentTemplate>
<asp:TreeView ID="TreeViewDepartment" runat="server" OnSelectedNodeChanged="TreeViewDepartment_SelectedNodeChanged" />
<asp:LinkButton ID="LinkButtonAddRootNode" runat="server" Text="添加根部门" OnClick="LinkButtonAddRootNode_Click" />
<asp:LinkButton ID="LinkButtonAddChildNode" runat="server" Text="添加子部门" OnClick="LinkButtonAddChildNode_Click" />
<asp:LinkButton ID="LinkButtonEditNode" runat="server" Text="修改" OnClick="LinkButtonEditNode_Click" />
<asp:LinkButton ID="LinkButtonDeleteNode" runat="server" Text="删除" OnClick="LinkButtonDeleteNode_Click" />
<asp:LinkButton ID="LinkButtonUpNode" runat="server" Text="上移" OnClick="LinkButtonUpNode_Click" />
<asp:LinkButton ID="LinkButtonDownNode" runat="server" Text="下移" OnClick="LinkButtonDownNode_Click" />
<asp:DropDownList ID="DropDownListQuery" runat="server" />
<input type="text" id="textQuery" runat="server" />
<asp:Button ID="ButtonQuery" runat="server" Text="查询" OnClick="ButtonQuery_Click" />
<asp:Button ID="ButtonAddStaff" runat="server" Text="添加" OnClick="ButtonAddStaff_Click" />
<asp:Button ID="ButtonDelete" runat="server" Text="删除" OnClick="ButtonDelete_Click" />
<asp:Button ID="ButtonImportStaff" runat="server" Text="导入" />
<asp:Button ID="ButtonExportStaff" runat="server" Text="导出" OnClick="ButtonExportStaff_Click" />
<asp:GridView ID="GridViewStaff" runat="server" AllowPaging="true"
    OnRowEditing="GridViewStaff_RowEditing" OnRowUpdating="GridViewStaff_RowUpdating" OnRowCancelingEdit="GridViewStaff_RowCancelingEdit"
    OnDataBound="GridViewStaff_DataBound" OnRowDataBound="GridViewStaff_RowDataBound">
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
<asp:DropDownList ID="WgCombosDropDownList" runat="server" />
</PagerTemplate>
</asp:GridView>
</ContentTemplate>
<Triggers>
<asp:PostBackTrigger ControlID="ButtonExportStaff" />
</Triggers>
</asp:UpdatePanel>
<asp:Panel ID="PanelAddRootNodeModal" runat="server">
<asp:UpdatePanel ID="UpdatePanelAddRootNode1" runat="server">
<ContentTemplate>
<input type="text" id="textRootNode" runat="server" />
<div id="addRootNodeMessage" runat="server"><img id="addRootNodeCheck" runat="server" alt="" /><span id="addRootNodeTips" runat="server"></span></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelAddRootNode2" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonAddRootNodeOk" runat="server" Text="确定" OnClick="ButtonAddRootNodeOk_Click" />
</ContentTemplate>
</asp:UpdatePanel>
</asp:Panel>
<asp:Panel ID="PanelAddChildNodeModal" runat="server">
<asp:UpdatePanel ID="UpdatePanelAddChildNode1" runat="server">
<ContentTemplate>
<input type="text" id="textChildNode" runat="server" />
<div id="addChildNodeMessage" runat="server"><img id="addChildNodeCheck" runat="server" alt="" /><span id="addChildNodeTips" runat="server"></span></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelAddChildNode2" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonAddChildNodeOk" runat="server" Text="确定" OnClick="ButtonAddChildNodeOk_Click" />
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
<asp:Panel ID="PanelImportStaffModal" runat="server">
<asp:UpdatePanel ID="UpdatePanelImportStaff1" runat="server">
<ContentTemplate>
<asp:FileUpload ID="FileUploadStaff" runat="server" />
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelImportStaff2" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonImportStaffOk" runat="server" Text="导入" OnClick="ButtonImportStaffOk_Click" />
</ContentTemplate>
<Triggers>
<asp:PostBackTrigger ControlID="ButtonImportStaffOk" />
</Triggers>
</asp:UpdatePanel>
</asp:Panel>
</form>
</body>
</html>
