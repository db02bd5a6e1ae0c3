<%@ Application Language="C#" ClassName="BeldavikApplication" Inherits="ASP.global_asax" %>
