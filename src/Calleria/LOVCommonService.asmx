<%@ WebService Language="C#" Class="Calleria.LOVCommonService" %>
