<%@ WebService Language="C#" Class="DashboardChartService" %>
