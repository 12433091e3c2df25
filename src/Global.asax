<%@ Application Codebehind="Global.asax.cs" Inherits="Dorrabex.QMagic.WebApi.WebApiApplication" Language="C#" %>
