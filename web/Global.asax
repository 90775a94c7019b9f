<%@ Application Language="C#" ClassName="SiteApplication" Inherits="ASP.global_asax" %>
