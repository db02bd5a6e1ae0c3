<%@ Page Language="C#" Inherits="sudsQuery" %>
