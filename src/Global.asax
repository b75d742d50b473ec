<%@ Application Codebehind="Global.asax.cs" Inherits="RalvoRa.WebApiApplication" Language="C#" %>
