<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.Frame" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>DorreVan</title>
</head>
<body>
    <form id="form1" runat="server">
        <span id="title" runat="server"></span>
        <span id="navbarTitle" runat="server"></span>
        <ul id="ulNavbar" runat="server"></ul>
        <div id="admin" runat="server"></div>
        <asp:LinkButton ID="LinkButtonReload" runat="server" OnClick="LinkButtonReload_Click">Logout</asp:LinkButton>
        <iframe id="iframeMain" runat="server"></iframe>
    </form>
</body>
</html>
