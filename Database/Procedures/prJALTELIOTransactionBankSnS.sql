-- Stock and sales (SNS): for each dealer allocated to the user or the users below it, and each item, the stock
-- at @FromDate (purchases less sales before it), the purchases (Purchases) and sales (Sales) between @FromDate
-- and @ToDate, and the closing stock, in the items' own units; then the grand total row (Dealer
-- 'ZZZZZ:GRANDTOTAL'). Id lists come comma-separated (quoted or not): franchises (@DivisionId, the items'
-- divisions), regions, dealers, product categories and sub categories; an empty list leaves its level open.
-- @UOMId: callers send '' or '0' (the item's unit). @SaleDistDiv (the user's dealer/division pairs, which LSReports
-- sends, as to the portal's other reports) is not read.
CREATE PROCEDURE prJALTELIOTransactionBankSnS
    @UserId varchar(15),
    @FromDate datetime = NULL,
    @ToDate datetime = NULL,
    @DivisionId varchar(max) = NULL,
    @RegionId varchar(max) = NULL,
    @DistributorId varchar(max) = NULL,
    @MajorId varchar(max) = NULL,
    @MinorId varchar(max) = NULL,
    @UOMId varchar(15) = NULL,
    @SaleDistDiv varchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SET @DivisionId = REPLACE(REPLACE(ISNULL(@DivisionId, ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SET @DistributorId = REPLACE(REPLACE(ISNULL(@DistributorId, ''), '''', ''), ' ', '')
    SET @MajorId = REPLACE(REPLACE(ISNULL(@MajorId, ''), '''', ''), ' ', '')
    SET @MinorId = REPLACE(REPLACE(ISNULL(@MinorId, ''), '''', ''), ' ', '')
    SET @FromDate = ISNULL(@FromDate, '19000101')
    SET @ToDate = DATEADD(day, 1, ISNULL(@ToDate, '99991230'))

    SELECT m.DistributorId, m.ItemId,
           SUM(CASE WHEN m.VoucherDate < @FromDate THEN m.Purchased - m.Sold ELSE 0 END) AS Opening,
           SUM(CASE WHEN m.VoucherDate >= @FromDate AND m.VoucherDate < @ToDate THEN m.Purchased ELSE 0 END) AS Purchase,
           SUM(CASE WHEN m.VoucherDate >= @FromDate AND m.VoucherDate < @ToDate THEN m.Sold ELSE 0 END) AS Sale
    INTO #Movements
    FROM (SELECT DistributorId, ItemId, VoucherDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0) AS Purchased, 0 AS Sold FROM Purchases
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales) m
    WHERE m.VoucherDate < @ToDate
      AND m.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + m.DistributorId + ',%')
    GROUP BY m.DistributorId, m.ItemId

    SELECT p.ERPCode AS DealerCode, p.Distributor AS Dealer, i.ERPCode AS ItemCode, i.Item,
           x.Opening AS Opening_Qty, x.Purchase AS Purchase_Qty, x.Sale AS Sales_Qty, x.Opening + x.Purchase - x.Sale AS Closing_Qty
    INTO #Sns
    FROM #Movements x
    INNER JOIN PDistributor p ON p.DistributorId = x.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    LEFT JOIN PItem i ON i.ItemId = x.ItemId
    WHERE (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + i.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@MajorId = '' OR ',' + @MajorId + ',' LIKE '%,' + i.MajorId + ',%')
      AND (@MinorId = '' OR ',' + @MinorId + ',' LIKE '%,' + i.MinorId + ',%')

    SELECT DealerCode, Dealer, ItemCode, Item, Opening_Qty, Purchase_Qty, Sales_Qty, Closing_Qty
    FROM (SELECT 0 AS Sort, DealerCode, Dealer, ItemCode, Item, Opening_Qty, Purchase_Qty, Sales_Qty, Closing_Qty FROM #Sns
          UNION ALL
          SELECT 1, '', 'ZZZZZ:GRANDTOTAL', '', '', SUM(Opening_Qty), SUM(Purchase_Qty), SUM(Sales_Qty), SUM(Closing_Qty) FROM #Sns HAVING COUNT(*) > 0) r
    ORDER BY Sort, Dealer, Item

    DROP TABLE #Movements
    DROP TABLE #Sns
END
