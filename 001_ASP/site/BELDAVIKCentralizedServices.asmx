<%@ WebService Language="C#" Class="BELDAVIKCentralizedServices" %>
