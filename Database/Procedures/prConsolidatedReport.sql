-- Consolidated report (MarketPerformanceReports, 103): all of the page's reports in one answer, for the same distributors,
-- region filter (@WhereClause) and day; the customer classes and octroi zones are the large group report's. Answers the
-- list of tables (their titles) and then each report's last invoice date and tables, in the order of the workbook's
-- sheets: market share, volume and coverage performance, the wall bay initiative (market share and other metrics),
-- the large group market initiative. Each report is asked with @Consolidated = 1, so that it leaves out its own list.
CREATE PROCEDURE prConsolidatedReport
    @LoginId varchar(15),
    @DistributorIds varchar(max),
    @CustomerClassIds varchar(max),
    @OctroiZoneIds varchar(max),
    @WhereClause varchar(max),
    @ToDate varchar(20),
    @Consolidated int = 1
AS
BEGIN
    SET NOCOUNT ON
    SELECT 'Max Invoice Date' AS TableName
    UNION ALL SELECT 'Market Share Performance'
    UNION ALL SELECT 'Max Invoice Date'
    UNION ALL SELECT 'Volume Performance'
    UNION ALL SELECT 'Max Invoice Date'
    UNION ALL SELECT 'Coverage Performance'
    UNION ALL SELECT 'Max Invoice Date'
    UNION ALL SELECT 'Wallbay Market Share'
    UNION ALL SELECT 'Wallbay Other Metrics'
    UNION ALL SELECT 'Max Invoice Date'
    UNION ALL SELECT 'Large Group Market Initiative'

    EXEC prMarketSharePerformance @LoginId, @DistributorIds, @WhereClause, @ToDate, 1
    EXEC prMarketVolumePerformance @LoginId, @DistributorIds, @WhereClause, @ToDate, 1
    EXEC prMarketCoveragePerformance @LoginId, @DistributorIds, @WhereClause, @ToDate, 1
    EXEC prWallBayInitiative @LoginId, @DistributorIds, @WhereClause, 1, @ToDate
    EXEC prMarketLargeGroupInitiative @LoginId, @DistributorIds, @CustomerClassIds, @OctroiZoneIds, @WhereClause, @ToDate, 1
END
