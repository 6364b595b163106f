-- Productivity of each distributor of the login (fnGetDistributorOfUser) up to @AccDate: TOTAL OUTLETS, the outlets
-- (PCustomer) it sold to from the start of the date's financial year (PDate's FYear); PRODUCTIVE OUTLETS, those it sold
-- to in the date's month; PRODUCTIVITY %, the one over the other; MTD and YTD SALES, its sales (Sales.SaleQuantity) to
-- them in the month and the year. Outlets: of @OutletType (PCustomer.OutletType; 0: all), of the CDOS class @CDOS
-- (CustomerClass2Id; '': all), @OnOff 1 ON and 2 OFF (PCustomer.OnOff; 0: both), @Contract 1: contracted ones alone.
CREATE PROCEDURE prProductivityDashboard
    @LoginId varchar(15),
    @AccDate varchar(30),
    @OutletType int,
    @CDOS varchar(15),
    @OnOff int,
    @Contract int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @To datetime, @Month datetime, @Year datetime
    SET @To = DATEADD(day, 1, CONVERT(datetime, @AccDate))
    SET @Month = DATEADD(day, 1 - DAY(CONVERT(datetime, @AccDate)), CONVERT(datetime, @AccDate))
    SELECT @Year = MIN(Date) FROM PDate WHERE FYear = (SELECT FYear FROM PDate WHERE Date = @Month)

    SELECT s.DistributorId, s.CustomerId, s.VoucherDate, s.SaleQuantity
    INTO #Sales
    FROM Sales s
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@LoginId))
      AND s.VoucherDate >= @Year AND s.VoucherDate < @To
      AND (@OutletType = 0 OR c.OutletType = @OutletType)
      AND (ISNULL(@CDOS, '') = '' OR c.CustomerClass2Id = @CDOS)
      AND (@OnOff = 0 OR c.OnOff = CASE @OnOff WHEN 1 THEN 'ON' ELSE 'OFF' END)
      AND (@Contract = 0 OR c.Contracted = 1)

    SELECT ISNULL(d.ERPCode, '') AS CODE, d.Distributor AS DISTRIBUTOR, ISNULL(d.Area, '') AS AREA,
           COUNT(DISTINCT s.CustomerId) AS [TOTAL OUTLETS],
           COUNT(DISTINCT CASE WHEN s.VoucherDate >= @Month THEN s.CustomerId END) AS [PRODUCTIVE OUTLETS],
           CAST(ROUND(100.0 * COUNT(DISTINCT CASE WHEN s.VoucherDate >= @Month THEN s.CustomerId END) / COUNT(DISTINCT s.CustomerId), 2) AS numeric(18, 2)) AS [PRODUCTIVITY %],
           CAST(SUM(CASE WHEN s.VoucherDate >= @Month THEN s.SaleQuantity ELSE 0 END) AS numeric(18, 2)) AS [MTD SALES],
           CAST(SUM(s.SaleQuantity) AS numeric(18, 2)) AS [YTD SALES]
    FROM #Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    GROUP BY d.DistributorId, d.ERPCode, d.Distributor, d.Area
    ORDER BY d.Distributor
END
