<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="prescriptionreport.aspx.cs" Inherits="ObsaRen.PrescriptionUpload.prescriptionreport" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>prescriptionreport</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
