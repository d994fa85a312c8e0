<%@ Page Language="C#" Inherits="Elderel.Library2.Web.WebXmlPage" %>
