-- 170's Asset Reports: the wall bays of PostedTransactionWallBay in the region, state and city chosen (ids; '': all),
-- installed between @FromDate and @ToDate ('': no limit), of the description, executive and, for the visit plan, the
-- asset type chosen ('All AssetType': all). @ReportId: 1 Installation Listing and 4 Contract Analysis list the assets;
-- 6 Asset MJP lists them by asset type and executive; 2 Asset Valuation, 3 Payout and 5 Asset Verification sum them by
-- @GroupBy (an area level's name, Region, State or City, or SALESMAN for the executive).
CREATE PROCEDURE prWallBayAssetReports
    @UserId varchar(15),
    @RegionId varchar(15) = '',
    @StateId varchar(15) = '',
    @CityId varchar(15) = '',
    @FromDate varchar(30) = '',
    @ToDate varchar(30) = '',
    @WallBayDescription varchar(200) = '',
    @GroupBy varchar(50) = '',
    @ReportId varchar(2) = '1',
    @ExecutiveId varchar(15) = '',
    @AssetType varchar(100) = ''
AS
BEGIN
    SET NOCOUNT ON
    SELECT w.*, CASE @GroupBy WHEN 'SALESMAN' THEN w.Salesman WHEN 'Region' THEN w.Region WHEN 'State' THEN w.State
                               WHEN 'City' THEN w.City ELSE '' END AS GroupName
    INTO #Assets
    FROM PostedTransactionWallBay w
    WHERE (ISNULL(@RegionId, '') = '' OR w.RegionId = @RegionId)
      AND (ISNULL(@StateId, '') = '' OR w.StateId = @StateId)
      AND (ISNULL(@CityId, '') = '' OR w.CityId = @CityId)
      AND (ISNULL(@FromDate, '') = '' OR w.InstallationDate >= CONVERT(datetime, @FromDate))
      AND (ISNULL(@ToDate, '') = '' OR w.InstallationDate < DATEADD(day, 1, CONVERT(datetime, @ToDate)))
      AND (ISNULL(@WallBayDescription, '') = '' OR w.WallBayDescription = @WallBayDescription)
      AND (ISNULL(@ExecutiveId, '') = '' OR w.SalesmanId = @ExecutiveId)
      AND (@ReportId <> '6' OR ISNULL(@AssetType, '') IN ('', 'All AssetType') OR w.AssetType = @AssetType)

    IF @ReportId = '1'
        SELECT AssetId AS [Asset], Customer AS [Outlet], Region, State, City, Salesman AS [Executive],
               WallBayDescription AS [Description], CONVERT(varchar(11), InstallationDate, 106) AS [Installed On]
        FROM #Assets ORDER BY InstallationDate, AssetId
    ELSE IF @ReportId = '4'
        SELECT AssetId AS [Asset], Customer AS [Outlet], CONVERT(varchar(11), InstallationDate, 106) AS [Installed On],
               MonthlyPayout AS [Monthly Payout], AssetValue AS [Value]
        FROM #Assets ORDER BY InstallationDate, AssetId
    ELSE IF @ReportId = '6'
        SELECT AssetType AS [Asset Type], Salesman AS [Executive], AssetId AS [Asset], Customer AS [Outlet]
        FROM #Assets ORDER BY Salesman, Customer
    ELSE IF @ReportId = '2'
        SELECT GroupName AS [Name], COUNT(*) AS [Wall Bays], SUM(ISNULL(AssetValue, 0)) AS [Value]
        FROM #Assets GROUP BY GroupName ORDER BY GroupName
    ELSE IF @ReportId = '3'
        SELECT GroupName AS [Name], COUNT(*) AS [Wall Bays], SUM(ISNULL(MonthlyPayout, 0)) AS [Monthly Payout]
        FROM #Assets GROUP BY GroupName ORDER BY GroupName
    ELSE
        SELECT GroupName AS [Name], COUNT(*) AS [Wall Bays], SUM(CASE WHEN IsVerified = 1 THEN 1 ELSE 0 END) AS [Verified]
        FROM #Assets GROUP BY GroupName ORDER BY GroupName
END
