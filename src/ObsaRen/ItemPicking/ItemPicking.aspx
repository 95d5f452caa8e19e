<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ItemPicking.aspx.cs" Inherits="ObsaRen.ItemPicking.ItemPicking" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>ItemPicking</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
