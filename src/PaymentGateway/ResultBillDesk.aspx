<%@ Page Language="C#" CodeFile="ResultBillDesk.aspx.cs" Inherits="PaymentGateway_ResultBillDesk" %>
