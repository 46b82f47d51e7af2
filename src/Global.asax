<%@ Application Inherits="DRAVATRO.MvcApplication" Language="C#" %>
