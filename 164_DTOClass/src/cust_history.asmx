<%@ WebService Language="C#" Class="cust_history" %>
