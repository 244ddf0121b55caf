<%@ Application Codebehind="Global.asax.cs" Inherits="mvcOlx.MvcApplication" Language="C#" %>
