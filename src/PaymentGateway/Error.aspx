<%@ Page Language="C#" %>
Sorry, your payment could not be processed.
