-- A distributor's stock of each item as on @AsOnDate (OpeningStockEntry): its opening-stock corrections, purchases
-- and sales (free quantities included) up to that day, in the item's units. @DivisionId '' takes every division.
-- @UOMId is the unit to count in (0: the DefaultUOM setting's); Conversion is its units (UOMMaster.ConvToBase:
-- 'PITEM.BPC' the item's BPC, else 1), and Stock reads 'whole units of it (units)'. @InvTP 0 dates sales by
-- invoice and takes OpeningStock; else by challan date and OpeningStockTPWise.
CREATE PROCEDURE prPostedDailyStockAndSalesDistItem
    @DistributorId varchar(15),
    @AsOnDate varchar(30),
    @DivisionId varchar(15) = '',
    @UOMId varchar(15) = '0',
    @InvTP int = 0
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @To datetime, @Conv varchar(50)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @AsOnDate))
    IF @UOMId = '0' OR @UOMId = ''
        SELECT @UOMId = Name FROM Settings WHERE Id = 'DefaultUOM'
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE Id = @UOMId

    SELECT r.Item, r.ERPCode, r.Conversion, r.Purchases, r.Sales,
           CAST(CAST((r.Opening + r.Purchases - r.Sales) / r.Conversion AS int) AS varchar(20)) + ' ('
               + CAST(CAST(r.Opening + r.Purchases - r.Sales AS numeric(18, 2)) AS varchar(20)) + ')' AS Stock,
           r.Opening, r.ItemId, r.BPC, @Conv AS ConvToBase, CASE WHEN r.BPC > 1 THEN 1 ELSE 0 END AS Loose
    FROM (SELECT i.ItemId, i.Item, i.ERPCode, ISNULL(i.BPC, 1) AS BPC,
                 CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND i.BPC > 0 THEN i.BPC ELSE 1 END AS Conversion,
                 CAST(ISNULL(SUM(m.Opening), 0) AS numeric(18, 2)) AS Opening,
                 CAST(ISNULL(SUM(m.Purchased), 0) AS numeric(18, 2)) AS Purchases,
                 CAST(ISNULL(SUM(m.Sold), 0) AS numeric(18, 2)) AS Sales
          FROM PItem i
          LEFT JOIN (SELECT ItemId, Date AS MoveDate, Stock AS Opening, 0 AS Purchased, 0 AS Sold FROM OpeningStock
                         WHERE @InvTP = 0 AND DistributorId = @DistributorId
                     UNION ALL
                     SELECT ItemId, Date, Stock, 0, 0 FROM OpeningStockTPWise WHERE @InvTP <> 0 AND DistributorId = @DistributorId
                     UNION ALL
                     SELECT ItemId, VoucherDate, 0, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0), 0 FROM Purchases
                         WHERE DistributorId = @DistributorId
                     UNION ALL
                     SELECT ItemId, CASE WHEN @InvTP = 0 THEN VoucherDate ELSE ISNULL(ChalanDate, VoucherDate) END, 0, 0,
                            ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales WHERE DistributorId = @DistributorId) m
              ON m.ItemId = i.ItemId AND m.MoveDate < @To
          WHERE @DivisionId = '' OR i.DivisionId = @DivisionId
          GROUP BY i.ItemId, i.Item, i.ERPCode, i.BPC) r
    ORDER BY r.Item
END
