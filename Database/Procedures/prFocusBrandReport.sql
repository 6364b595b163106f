-- Focus Brand Report (198's FocusBrandReport): the items set as focus items (FocusBrand) of @AreaId or of an area below
-- it, each with its brand, what the distributors of those areas sold of it between @FromDate and @ToDate and to how
-- many outlets. @UserId is passed by the page and not needed here.
CREATE PROCEDURE prFocusBrandReport
    @UserId varchar(15),
    @AreaId varchar(4000),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT i.Brand, i.Item, ISNULL(SUM(s.SaleQuantity), 0) AS [Sale Quantity], COUNT(DISTINCT s.CustomerId) AS Outlets
    FROM PItem i
    LEFT JOIN Sales s ON s.ItemId = i.ItemId AND s.VoucherDate >= @From AND s.VoucherDate < @To
         AND s.DistributorId IN (SELECT d.DistributorId FROM PDistributor d, AreaParentList a
                                 WHERE a.AreaId = d.AreaId AND a.AreaParentId LIKE '%' + @AreaId + '%')
    WHERE i.ItemId IN (SELECT f.ItemId FROM FocusBrand f, AreaParentList a
                       WHERE a.AreaId = f.AreaId AND a.AreaParentId LIKE '%' + @AreaId + '%')
    GROUP BY i.Brand, i.Item
    ORDER BY i.Brand, i.Item
END
