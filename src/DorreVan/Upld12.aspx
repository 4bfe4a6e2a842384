<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.Upld12" %>
<!DOCTYPE html>
<html>
<head><title>Upld12</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanelMain" runat="server">
<ContentTemplate>
<asp:DropDownList ID="DropDownListTemplate" runat="server" />
<asp:LinkButton ID="LinkButtonDownloadTemplate" runat="server" Text="下载模板" OnClick="LinkButtonDownloadTemplate_Click" />
<asp:FileUpload ID="FileUploadWisTb" runat="server" />
<textarea id="textAreaNote" runat="server"></textarea>
<asp:Button ID="ButtonWisTbUpload" runat="server" Text="上传" OnClick="ButtonWisTbUpload_Click" />
<input type="text" id="dateTime1" runat="server" />
<input type="text" id="dateTime2" runat="server" />
<asp:Button ID="ButtonQuery" runat="server" Text="查询" OnClick="ButtonQuery_Click" />
<asp:Button ID="ButtonDelete" runat="server" Text="删除" OnClick="ButtonDelete_Click" />
<asp:GridView ID="GridViewRecord" runat="server" AllowPaging="true"
    OnRowEditing="GridViewRecord_RowEditing" OnRowUpdating="GridViewRecord_RowUpdating" OnRowCancelingEdit="GridViewRecord_RowCancelingEdit"
    OnDataBound="GridViewRecord_DataBound" OnRowDataBound="GridViewRecord_RowDataBound">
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
<asp:PostBackTrigger ControlID="LinkButtonDownloadTemplate" />
<asp:PostBackTrigger ControlID="ButtonWisTbUpload" />
</Triggers>
</asp:UpdatePanel>
</form>
</body>
</html>
