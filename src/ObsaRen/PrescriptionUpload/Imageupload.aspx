<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Imageupload.aspx.cs" Inherits="ObsaRen.PrescriptionUpload.Imageupload" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Imageupload</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
