<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.InquiryPage" %>
<!DOCTYPE html>
<html>
<head><title>Query</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanelMain" runat="server">
<ContentTemplate>
<asp:TreeView ID="TreeViewTemplate" runat="server" OnSelectedNodeChanged="TreeViewTemplate_SelectedNodeChanged" />
<asp:DropDownList ID="DropDownListQuery" runat="server" />
<input type="text" id="textQuery" runat="server" />
<asp:Button ID="ButtonQuery1" runat="server" Text="查询" OnClick="ButtonQuery1_Click" />
<input type="text" id="dateTime1" runat="server" />
<input type="text" id="dateTime2" runat="server" />
<asp:Button ID="ButtonQuery2" runat="server" Text="按日期查询" OnClick="ButtonQuery2_Click" />
<asp:Button ID="ButtonQuery3" runat="server" Text="组合查询" OnClick="ButtonQuery3_Click" />
<asp:Button ID="ButtonAddWage" runat="server" Text="添加" OnClick="ButtonAddWage_Click" />
<asp:Button ID="ButtonDelete" runat="server" Text="删除" OnClick="ButtonDelete_Click" />
<asp:Button ID="ButtonExportWisTb" runat="server" Text="导出" OnClick="ButtonExportWisTb_Click" />
<asp:GridView ID="GridViewWisTb" runat="server" AllowPaging="true" ShowFooter="true"
    OnRowCommand="GridViewWisTb_RowCommand" OnRowCreated="GridViewWisTb_RowCreated"
    OnDataBound="GridViewWisTb_DataBound" OnRowDataBound="GridViewWisTb_RowDataBound">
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
<asp:DropDownList ID="DropDownListPageSize" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListPageSize_SelectedIndexChanged">
<asp:ListItem>10</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>50</asp:ListItem>
</asp:DropDownList>
</PagerTemplate>
</asp:GridView>
</ContentTemplate>
<Triggers>
<asp:PostBackTrigger ControlID="ButtonExportWisTb" />
</Triggers>
</asp:UpdatePanel>
<asp:Panel ID="PanelAddWageModal" runat="server">
<asp:UpdatePanel ID="UpdatePanelAddWage1" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<div id="addWageTable" runat="server"></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelAddWage2" runat="server">
<ContentTemplate>
<div id="addWageMessage" runat="server"><img id="addWageCheck" runat="server" alt="" /><span id="addWageTips" runat="server"></span></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelAddWage3" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonAddWageOk" runat="server" Text="确定" OnClick="ButtonAddWageOk_Click" />
</ContentTemplate>
</asp:UpdatePanel>
</asp:Panel>
<asp:Panel ID="PanelEditWageModal" runat="server">
<asp:UpdatePanel ID="UpdatePanelEditWage1" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<input type="hidden" id="editWageId" runat="server" />
<div id="editWageTable" runat="server"></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelEditWage2" runat="server">
<ContentTemplate>
<div id="editWageMessage" runat="server"><img id="editWageCheck" runat="server" alt="" /><span id="editWageTips" runat="server"></span></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelEditWage3" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonEditWageOk" runat="server" Text="确定" OnClick="ButtonEditWageOk_Click" />
</ContentTemplate>
</asp:UpdatePanel>
</asp:Panel>
</form>
</body>
</html>
