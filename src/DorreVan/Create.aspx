<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorreVan.Create" %>
