<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.Home" %>
<!DOCTYPE html>
<html>
<head><title>Home</title></head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
