-- Executive wise daily achievement (ExecutiveWiseDailyAchievementReport.aspx): for each executive under the login
-- (fnGetUserChildren; @UserCode: that one alone), the sales of the distributors mapped to him
-- (DISTRIBUTORDIVISIONSALESMAN) on each day from @FromDate to @ToDate (empty: the current month up to today),
-- counted in unit @UOMId (UOMMaster.ConvToBase 'PITEM.BPC': the item's BPC; otherwise the items' own units).
-- A row an executive and day: Executive, Date, Achievement; the page's export makes the days columns.
CREATE PROCEDURE prExecutiveWiseDailyAchievementReport
    @LoginId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @UOMId int,
    @UserCode varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @Conv varchar(50) = '1'
    SET @From = DATEADD(MONTH, DATEDIFF(MONTH, 0, GETDATE()), 0)
    SET @To = DATEADD(DAY, DATEDIFF(DAY, 0, GETDATE()), 1)
    IF @FromDate <> '' SET @From = CONVERT(datetime, @FromDate)
    IF @ToDate <> '' SET @To = DATEADD(DAY, 1, CONVERT(datetime, @ToDate))
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE Id = @UOMId

    SELECT u.UserName AS Executive, DATEADD(DAY, DATEDIFF(DAY, 0, s.VoucherDate), 0) AS [Date],
           CAST(SUM(s.SaleQuantity / CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND i.BPC > 0 THEN i.BPC ELSE 1 END) AS numeric(18, 2)) AS Achievement
    FROM fnGetUserChildren(@LoginId) u
    INNER JOIN (SELECT DISTINCT UserId, DistributorId FROM DISTRIBUTORDIVISIONSALESMAN) m ON m.UserId = u.UserCode
    INNER JOIN Sales s ON s.DistributorId = m.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE (@UserCode = '' OR u.UserCode = @UserCode)
      AND s.VoucherDate >= @From AND s.VoucherDate < @To
    GROUP BY u.UserName, DATEADD(DAY, DATEDIFF(DAY, 0, s.VoucherDate), 0)
    ORDER BY u.UserName, DATEADD(DAY, DATEDIFF(DAY, 0, s.VoucherDate), 0)
END
