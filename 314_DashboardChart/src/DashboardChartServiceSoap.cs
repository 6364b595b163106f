namespace DashboardChart {
    
    
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="DashboardChart.DashboardChartServiceSoap")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface DashboardChartServiceSoap {
        
        // CODEGEN: Generating message contract since the operation getRegionwiseSales is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getRegionwiseSales", ReplyAction="*")]
        DashboardChart.getRegionwiseSalesResponse getRegionwiseSales(DashboardChart.getRegionwiseSalesRequest request);
        
        // CODEGEN: Generating message contract since the operation getLevel1NamesunderCriteria is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getLevel1NamesunderCriteria", ReplyAction="*")]
        DashboardChart.getLevel1NamesunderCriteriaResponse getLevel1NamesunderCriteria(DashboardChart.getLevel1NamesunderCriteriaRequest request);
        
        // CODEGEN: Generating message contract since the operation getStateNamesUnderPerticularRegion is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getStateNamesUnderPerticularRegion", ReplyAction="*")]
        DashboardChart.getStateNamesUnderPerticularRegionResponse getStateNamesUnderPerticularRegion(DashboardChart.getStateNamesUnderPerticularRegionRequest request);
        
        // CODEGEN: Generating message contract since the operation getSKUNamesUnderPerticularState is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getSKUNamesUnderPerticularState", ReplyAction="*")]
        DashboardChart.getSKUNamesUnderPerticularStateResponse getSKUNamesUnderPerticularState(DashboardChart.getSKUNamesUnderPerticularStateRequest request);
        
        // CODEGEN: Generating message contract since the operation getStatewiseSale is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getStatewiseSale", ReplyAction="*")]
        DashboardChart.getStatewiseSaleResponse getStatewiseSale(DashboardChart.getStatewiseSaleRequest request);
        
        // CODEGEN: Generating message contract since the operation getSKUwiseSale is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getSKUwiseSale", ReplyAction="*")]
        DashboardChart.getSKUwiseSaleResponse getSKUwiseSale(DashboardChart.getSKUwiseSaleRequest request);
        
        // CODEGEN: Generating message contract since the operation getItemwiesSales is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getItemwiesSales", ReplyAction="*")]
        DashboardChart.getItemwiesSalesResponse getItemwiesSales(DashboardChart.getItemwiesSalesRequest request);
        
        // CODEGEN: Generating message contract since the operation saleswiseGraph is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/saleswiseGraph", ReplyAction="*")]
        DashboardChart.saleswiseGraphResponse saleswiseGraph(DashboardChart.saleswiseGraphRequest request);
        
        // CODEGEN: Generating message contract since the operation PercentagePerState is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/PercentagePerState", ReplyAction="*")]
        DashboardChart.PercentagePerStateResponse PercentagePerState(DashboardChart.PercentagePerStateRequest request);
        
        // CODEGEN: Generating message contract since the operation PercentagePerSKU is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/PercentagePerSKU", ReplyAction="*")]
        DashboardChart.PercentagePerSKUResponse PercentagePerSKU(DashboardChart.PercentagePerSKURequest request);
        
        // CODEGEN: Generating message contract since the operation getStatesinRegionforLinegraph is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getStatesinRegionforLinegraph", ReplyAction="*")]
        DashboardChart.getStatesinRegionforLinegraphResponse getStatesinRegionforLinegraph(DashboardChart.getStatesinRegionforLinegraphRequest request);
        
        // CODEGEN: Generating message contract since the operation getSKUinStatesperRegionforLinegraph is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getSKUinStatesperRegionforLinegraph", ReplyAction="*")]
        DashboardChart.getSKUinStatesperRegionforLinegraphResponse getSKUinStatesperRegionforLinegraph(DashboardChart.getSKUinStatesperRegionforLinegraphRequest request);
        
        // CODEGEN: Generating message contract since the operation GetRegionLineChartJSON is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetRegionLineChartJSON", ReplyAction="*")]
        DashboardChart.GetRegionLineChartJSONResponse GetRegionLineChartJSON(DashboardChart.GetRegionLineChartJSONRequest request);
        
        // CODEGEN: Generating message contract since the operation GetRegionChartJSON is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetRegionChartJSON", ReplyAction="*")]
        DashboardChart.GetRegionChartJSONResponse GetRegionChartJSON(DashboardChart.GetRegionChartJSONRequest request);
    }
}
