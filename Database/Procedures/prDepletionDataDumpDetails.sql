-- 248's Depletion Data Dump: every sale line of the distributors chosen (a comma list of their ids; empty: every
-- distributor in the user's areas, as the page's list shows them) between two dates, one row a bill line, with the
-- distributor, the outlet and the item, the quantities and the value at the price to the stockist.
CREATE PROCEDURE prDepletionDataDumpDetails
    @UserId varchar(15),
    @DistributorIds varchar(max),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    SET @DistributorIds = ISNULL(@DistributorIds, '')
    DECLARE @From datetime = CONVERT(datetime, @FromDate)
    DECLARE @To datetime = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT d.Distributor, d.ERPCode AS [ERP Code], s.VoucherNumber AS [Invoice No], s.VoucherDate AS [Invoice Date],
           s.CustomerId AS [Outlet Code], c.Party AS Outlet, s.ItemId AS [Item Code], i.Item,
           ISNULL(s.SaleQuantity, 0) AS Quantity, ISNULL(s.FreeQuantity, 0) AS [Free Quantity],
           CAST(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0) AS decimal(18,2)) AS Value
    FROM Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    LEFT JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND d.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping u
                       WHERE u.UserId = @UserId AND a.AreaParentId LIKE '%' + u.UserAreaId + '%')
      AND (@DistributorIds = '' OR ',' + @DistributorIds + ',' LIKE '%,' + d.DistributorId + ',%')
    ORDER BY d.Distributor, s.VoucherDate, s.VoucherNumber, i.Item
END
