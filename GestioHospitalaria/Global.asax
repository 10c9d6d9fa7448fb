<%@ Application Codebehind="Global.asax.cs" Inherits="GestioHospitalaria.MvcApplication" Language="C#" %>
