<%@ Application Inherits="JALTELIO.MvcApplication" Language="C#" %>
