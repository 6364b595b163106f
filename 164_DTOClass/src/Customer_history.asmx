<%@ WebService Language="C#" Class="Customer_history" %>
