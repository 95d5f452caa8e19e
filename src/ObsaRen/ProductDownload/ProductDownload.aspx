<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ProductDownload.aspx.cs" Inherits="ObsaRen.ProductDownload.ProductDownload" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>ProductDownload</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
