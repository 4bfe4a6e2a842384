<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.View23" %>
<!DOCTYPE html>
<html>
<head><title>View23</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanelMain" runat="server">
<ContentTemplate>
<span id="spanIdentityX" runat="server"></span>
<span id="spanUserName" runat="server"></span>
<span id="spanDepartment" runat="server"></span>
<span id="spanTel" runat="server"></span>
<span id="spanMobile" runat="server"></span>
<span id="spanEmail" runat="server"></span>
<asp:Button ID="ButtonModify" runat="server" Text="修改" OnClick="ButtonModify_Click" />
<asp:DropDownList ID="DropDownListTemplate" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListTemplate_SelectedIndexChanged" />
<input type="text" id="dateTime1" runat="server" />
<input type="text" id="dateTime2" runat="server" />
<asp:Button ID="ButtonQuery" runat="server" Text="查询" OnClick="ButtonQuery_Click" />
<asp:Button ID="ButtonExportWisTb" runat="server" Text="导出" OnClick="ButtonExportWisTb_Click" />
<asp:GridView ID="GridViewWisTb" runat="server" AllowPaging="true" ShowFooter="true" DataKeyNames="Id"
    OnRowCreated="GridViewWisTb_RowCreated" OnDataBound="GridViewWisTb_DataBound"
    OnRowDataBound="GridViewWisTb_RowDataBound" OnRowCommand="GridViewWisTb_RowCommand">
<Columns>
<asp:TemplateField>
<HeaderTemplate><asp:CheckBox ID="CheckBoxSelectAll" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelectAll_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBoxSelect" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelect_CheckedChanged" /></ItemTemplate>
</asp:TemplateField>
<asp:ButtonField CommandName="AddDetailWage" Text="明细" />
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
<asp:PostBackTrigger ControlID="ButtonExportWisTb" />
</Triggers>
</asp:UpdatePanel>
<asp:Panel ID="PanelEditUserInfoModal" runat="server">
<asp:UpdatePanel ID="UpdatePanelEditUserInfo1" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<div id="editUserInfoTable" runat="server">
<input type="text" id="txtIdentityX" runat="server" />
<input type="text" id="txtUserName" runat="server" />
<input type="text" id="txtDepartment" runat="server" />
<input type="text" id="txtTel" runat="server" />
<input type="text" id="txtMobile" runat="server" />
<input type="text" id="txtEmail" runat="server" />
</div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelEditUserInfo2" runat="server">
<ContentTemplate>
<div id="editUserInfoMessage" runat="server"><img id="editUserInfoCheck" runat="server" alt="" /><span id="editUserInfoTips" runat="server"></span></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelEditUserInfo3" runat="server">
<ContentTemplate>
<asp:Button ID="ButtonEditUserInfoOk" runat="server" Text="确定" OnClick="ButtonEditUserInfoOk_Click" />
</ContentTemplate>
</asp:UpdatePanel>
</asp:Panel>
<asp:Panel ID="PanelDetailWageModal" runat="server">
<asp:UpdatePanel ID="UpdatePanelDetailWage1" runat="server">
<ContentTemplate>
<div id="detailWageTable" runat="server"></div>
</ContentTemplate>
</asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanelDetailWage2" runat="server">
<ContentTemplate>
</ContentTemplate>
</asp:UpdatePanel>
</asp:Panel>
</form>
</body>
</html>
