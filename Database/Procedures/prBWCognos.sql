-- BW Cognos extract (BWCognosReport): the sales of the user's distributors between two dates ('yyyy-m-d'),
-- one row a distributor and item: quantities and value (quantity at the price to stockist).
CREATE PROCEDURE prBWCognos
    @LoginId varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20)
AS
BEGIN
    SELECT d.ERPCode AS [Distributor Code], d.Distributor, i.ERPCode AS [Item Code], i.Item,
           SUM(s.SaleQuantity) AS [Sale Qty], SUM(s.FreeQuantity) AS [Free Qty],
           SUM(s.SaleQuantity * s.PriceToStockiest) AS [Sale Value]
    FROM Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@LoginId))
      AND s.VoucherDate >= CONVERT(datetime, @FromDate) AND s.VoucherDate < DATEADD(day, 1, CONVERT(datetime, @ToDate))
    GROUP BY d.ERPCode, d.Distributor, i.ERPCode, i.Item
    ORDER BY d.Distributor, i.Item
END
