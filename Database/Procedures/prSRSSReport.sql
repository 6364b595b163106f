-- 317's SRSS Report (SRSSReport.aspx), written from its page: for each item of each distributor (@Distributor, a
-- DistributorId; '' for every distributor of the user's areas), over the last @NoOfMonths months up to today, its
-- stock, receipts, sales and the stock's sufficiency: the stock before those months (OpeningStock's corrections,
-- purchases less sales, free quantities included), what it received and sold in them, the closing stock these leave,
-- its average monthly sale, the months that stock lasts at that rate and the quantity to order to hold one month's
-- sale; counted in unit @UOM (a UOMMaster Id, its ConvToBase 'PITEM.BPC': the item's BPC; '0', the reporting unit,
-- and the others: the items' own units). After each distributor's items a row TOTAL, and at the end GRANDTOTAL. The
-- page draws the column names 'Group_Column' as two header rows (the first group two columns wide, then groups of
-- seven), so they are named so. @ItemClassification (the session's item classification, '' after log in) is
-- accepted as the page passes it.
CREATE PROCEDURE prSRSSReport
    @UserId varchar(15),
    @Distributor varchar(15),
    @ItemClassification varchar(1000),
    @UOM varchar(15),
    @NoOfMonths varchar(10)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Conv varchar(50) = '1', @Months int, @From datetime, @To datetime
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE CAST(Id AS varchar(15)) = @UOM
    SET @Months = CAST(CAST(@NoOfMonths AS numeric(18, 2)) AS int)
    IF @Months < 1 SET @Months = 1
    SET @To = DATEADD(DAY, 1, CAST(CONVERT(varchar(10), GETDATE(), 120) AS datetime))
    SET @From = DATEADD(MONTH, -@Months, @To)

    SELECT p.DistributorId, p.Distributor, i.ItemId, i.Item,
           SUM(CASE WHEN m.MoveDate < @From THEN (m.Bought - m.Sold) ELSE 0 END) / MAX(CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND i.BPC > 0 THEN i.BPC ELSE 1 END) AS Opening,
           SUM(CASE WHEN m.MoveDate >= @From THEN m.Bought ELSE 0 END) / MAX(CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND i.BPC > 0 THEN i.BPC ELSE 1 END) AS Receipts,
           SUM(CASE WHEN m.MoveDate >= @From THEN m.Sold ELSE 0 END) / MAX(CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND i.BPC > 0 THEN i.BPC ELSE 1 END) AS Sold
    INTO #Moves
    FROM (SELECT DistributorId, ItemId, Date AS MoveDate, ISNULL(Stock, 0) AS Bought, 0 AS Sold FROM OpeningStock
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0), 0 FROM Purchases
          UNION ALL
          SELECT DistributorId, ItemId, VoucherDate, 0, ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0) FROM Sales) m
    INNER JOIN PDistributor p ON p.DistributorId = m.DistributorId
    INNER JOIN PItem i ON i.ItemId = m.ItemId
    WHERE m.MoveDate < @To
      AND ((@Distributor <> '' AND p.DistributorId = @Distributor)
           OR (@Distributor = '' AND p.AreaId IN (SELECT l.AreaId FROM AreaParentList l, UserAreaMapping u
                                                  WHERE u.UserId = @UserId AND l.AreaParentId LIKE '%' + u.UserAreaId + '%')))
    GROUP BY p.DistributorId, p.Distributor, i.ItemId, i.Item

    SELECT 1 AS Seq, Distributor, Item, Opening, Receipts, Sold INTO #Rows FROM #Moves
    INSERT INTO #Rows SELECT 2, Distributor, 'TOTAL', SUM(Opening), SUM(Receipts), SUM(Sold) FROM #Moves GROUP BY DistributorId, Distributor
    INSERT INTO #Rows SELECT 3, '', 'GRANDTOTAL', SUM(Opening), SUM(Receipts), SUM(Sold) FROM #Moves HAVING COUNT(*) > 0

    SELECT Distributor AS [Distributor_Name], Item AS [Distributor_Item],
           CAST(Opening AS numeric(18, 2)) AS [Stock And Sales_Opening Stock],
           CAST(Receipts AS numeric(18, 2)) AS [Stock And Sales_Receipts],
           CAST(Sold AS numeric(18, 2)) AS [Stock And Sales_Sales],
           CAST(Opening + Receipts - Sold AS numeric(18, 2)) AS [Stock And Sales_Closing Stock],
           CAST(Sold / @Months AS numeric(18, 2)) AS [Stock And Sales_Avg Monthly Sales],
           CAST(CASE WHEN Sold > 0 THEN (Opening + Receipts - Sold) * @Months / Sold ELSE 0 END AS numeric(18, 2)) AS [Stock And Sales_Stock Months],
           CAST(CASE WHEN Sold / @Months > Opening + Receipts - Sold THEN Sold / @Months - (Opening + Receipts - Sold) ELSE 0 END AS numeric(18, 2)) AS [Stock And Sales_Suggested Order]
    FROM #Rows
    ORDER BY CASE WHEN Seq = 3 THEN 1 ELSE 0 END, Distributor, Seq, Item
    DROP TABLE #Rows
    DROP TABLE #Moves
END
