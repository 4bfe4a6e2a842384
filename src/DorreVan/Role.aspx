<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.Role" %>
<!DOCTYPE html>
<html>
<head><title>Role</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanelMain" runat="server">
<ContentTemplate>
<asp:TreeView ID="TreeViewRole" runat="server" OnSelectedNodeChanged="TreeViewRole_SelectedNodeChanged" />
<asp:DropDownList ID="DropDownListQuery1" runat="server" />
<input type="text" id="textQuery1" runat="server" />
<asp:Button ID="ButtonQuery1" runat="server" Text="Query" OnClick="ButtonQuery1_Click" />
<asp:Button ID="ButtonDeleteRole" runat="server" Text="Delete" OnClick="ButtonDeleteRole_Click" />
<asp:GridView ID="GridViewRole1" runat="server" AllowPaging="true" DataKeyNames="UID" OnDataBound="GridViewRole1_DataBound">
<Columns>
<asp:TemplateField>
<HeaderTemplate><asp:CheckBox ID="CheckBoxSelectAll1" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelectAll1_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBoxSelect1" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelect1_CheckedChanged" /></ItemTemplate>
</asp:TemplateField>
</Columns>
<PagerTemplate>
<asp:LinkButton ID="LinkButtonFirst1" runat="server" Text="&lt;&lt;" OnClick="LinkButtonFirst1_Click" />
<asp:LinkButton ID="LinkButtonPrev1" runat="server" Text="&lt;" OnClick="LinkButtonPrev1_Click" />
<asp:LinkButton ID="LinkButtonNext1" runat="server" Text="&gt;" OnClick="LinkButtonNext1_Click" />
<asp:LinkButton ID="LinkButtonLast1" runat="server" Text="&gt;&gt;" OnClick="LinkButtonLast1_Click" />
<asp:DropDownList ID="DropDownListGo1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListGo1_SelectedIndexChanged" />
/ <asp:Label ID="LabelTotalPages1" runat="server" />
<asp:DropDownList ID="DropDownListPageSize1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListPageSize1_SelectedIndexChanged">
<asp:ListItem>10</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>50</asp:ListItem>
</asp:DropDownList>
</PagerTemplate>
</asp:GridView>
<asp:DropDownList ID="DropDownListQuery2" runat="server" />
<input type="text" id="textQuery2" runat="server" />
<asp:Button ID="ButtonQuery2" runat="server" Text="Query" OnClick="ButtonQuery2_Click" />
<asp:Button ID="ButtonAddRole" runat="server" Text="Add" OnClick="ButtonAddRole_Click" />
<asp:GridView ID="GridViewRole2" runat="server" AllowPaging="true" DataKeyNames="UID" OnDataBound="GridViewRole2_DataBound">
<Columns>
<asp:TemplateField>
<HeaderTemplate><asp:CheckBox ID="CheckBoxSelectAll2" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelectAll2_CheckedChanged" /></HeaderTemplate>
<ItemTemplate><asp:CheckBox ID="CheckBoxSelect2" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxSelect2_CheckedChanged" /></ItemTemplate>
</asp:TemplateField>
</Columns>
<PagerTemplate>
<asp:LinkButton ID="LinkButtonFirst2" runat="server" Text="&lt;&lt;" OnClick="LinkButtonFirst2_Click" />
<asp:LinkButton ID="LinkButtonPrev2" runat="server" Text="&lt;" OnClick="LinkButtonPrev2_Click" />
<asp:LinkButton ID="LinkButtonNext2" runat="server" Text="&gt;" OnClick="LinkButtonNext2_Click" />
<asp:LinkButton ID="LinkButtonLast2" runat="server" Text="&gt;&gt;" OnClick="LinkButtonLast2_Click" />
<asp:DropDownList ID="DropDownListGo2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListGo2_SelectedIndexChanged" />
/ <asp:Label ID="LabelTotalPages2" runat="server" />
<asp:DropDownList ID="DropDownListPageSize2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListPageSize2_SelectedIndexChanged">
<asp:ListItem>10</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>50</asp:ListItem>
</asp:DropDownList>
</PagerTemplate>
</asp:GridView>
</ContentTemplate>
</asp:UpdatePanel>
</form>
</body>
</html>
