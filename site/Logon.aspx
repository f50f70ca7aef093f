<%@ Page Language="C#" Inherits="ASPBootstrap.Logon" AutoEventWireup="false" %>
