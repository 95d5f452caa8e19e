<%@ WebService Language="C#" Class="ObsaRen.ItemPicking.Itempicking" %>
