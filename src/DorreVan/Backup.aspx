<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.Backup" %>
<!DOCTYPE html>
<html>
<head><title>Backup</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanelMain" runat="server">
<ContentTemplate>
<input type="text" id="textFileName" runat="server" />
<asp:Button ID="ButtonBackup" runat="server" Text="备份" OnClick="ButtonBackup_Click" />
<input type="text" id="dateTime1" runat="server" />
<input type="text" id="dateTime2" runat="server" />
<asp:Button ID="ButtonQuery" runat="server" Text="查询" OnClick="ButtonQuery_Click" />
<asp:Button ID="ButtonDelete" runat="server" Text="删除" OnClick="ButtonDelete_Click" />
<div id="tips" runat="server"></div>
<asp:GridView ID="GridViewBackup" runat="server" AllowPaging="true"
    OnRowCommand="GridViewBackup_RowCommand" OnPageIndexChanging="GridViewBackup_PageIndexChanging"
    OnDataBound="GridViewBackup_DataBound" OnRowDataBound="GridViewBackup_RowDataBound">
<Columns>
<asp:TemplateField>
<HeaderTemplate><asp:CheckBox ID="CheckBoxSelectAll" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelectAll_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBoxSelect" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelect_CheckedChanged" /></ItemTemplate>
</asp:TemplateField>
</Columns>
<PagerTemplate>
<asp:DropDownList ID="DropDownListGo" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListGo_SelectedIndexChanged" />
<asp:DropDownList ID="DropDownListPageSize" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListPageSize_SelectedIndexChanged">
<asp:ListItem>10</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>50</asp:ListItem>
</asp:DropDownList>
</PagerTemplate>
</asp:GridView>
</ContentTemplate>
</asp:UpdatePanel>
</form>
</body>
</html>
