<%@ Application Inherits="WelreVan.FLU.DiffTool.WebApiApplication" %>
