-- 302's Stock Sale Report (SelrarenStockSaleReport): the stock and sales from @FromDate to @ToDate of the distributors
-- under @UserId's areas, of the region @Region (PDistributor.ZoneId), the state @State (SubZoneId), the TM @TM
-- (DistributorDivisionSalesman) and the distributors @Distributor (a quoted list, 'D1','D2'; '' for all of them).
-- A row a distributor's item (@SummaryYN 1: a row a distributor), with the quantities that @Columns names, in its
-- order ('OPNG,RCPT,ISSU,CLSG,'): Opening (purchases less sales before @FromDate), Purchase and Sale in the period,
-- and Closing (Opening + Purchase - Sale), as Quantity_<name> columns; after each TM's rows its subtotal (TM
-- '<TM>-SubTotal') and last the GrandTotal row (Region 'GrandTotal'). The page numbers the rows by SRNo.
CREATE PROCEDURE prSelrarenStockSaleReport
    @UserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @Region varchar(15),
    @State varchar(15),
    @TM varchar(15),
    @Distributor varchar(4000),
    @Columns varchar(100),
    @SummaryYN int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SET @Region = ISNULL(@Region, '')
    SET @State = ISNULL(@State, '')
    SET @TM = ISNULL(@TM, '')
    SET @Distributor = ISNULL(@Distributor, '')
    SET @Columns = ISNULL(@Columns, '')

    SELECT d.DistributorId, d.Distributor,
        ISNULL((SELECT TOP 1 l.Zone FROM AreaLevelMaster l WHERE l.ZoneId = d.ZoneId), '') AS Region,
        ISNULL((SELECT TOP 1 l.SubZone FROM AreaLevelMaster l WHERE l.SubZoneId = d.SubZoneId), '') AS State,
        ISNULL((SELECT MIN(u.Name) FROM DistributorDivisionSalesman s INNER JOIN UserMaster u ON u.Id = s.UserId
                WHERE s.DistributorId = d.DistributorId AND (@TM = '' OR s.UserId = @TM)), '') AS TM
    INTO #Dist
    FROM PDistributor d
    WHERE d.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping m WHERE m.UserId = @UserId AND a.AreaParentId LIKE '%' + m.UserAreaId + '%')
      AND (@Region = '' OR d.ZoneId = @Region)
      AND (@State = '' OR d.SubZoneId = @State)
      AND (@TM = '' OR d.DistributorId IN (SELECT DistributorId FROM DistributorDivisionSalesman WHERE UserId = @TM))
      AND (@Distributor = '' OR CHARINDEX('''' + d.DistributorId + '''', @Distributor) > 0)

    SELECT t.DistributorId, t.ItemId,
        SUM(CASE WHEN t.VoucherDate < @From THEN t.Qty ELSE 0 END) AS Opening,
        SUM(CASE WHEN t.VoucherDate >= @From AND t.VoucherDate < @To AND t.Qty > 0 THEN t.Qty ELSE 0 END) AS Purchase,
        SUM(CASE WHEN t.VoucherDate >= @From AND t.VoucherDate < @To AND t.Qty < 0 THEN -t.Qty ELSE 0 END) AS Sale
    INTO #Stock
    FROM (
        SELECT p.DistributorId, p.ItemId, p.VoucherDate, ISNULL(p.PurchaseQuantity, 0) AS Qty FROM Purchases p
        WHERE p.DistributorId IN (SELECT DistributorId FROM #Dist) AND p.VoucherDate < @To
        UNION ALL
        SELECT s.DistributorId, s.ItemId, s.VoucherDate, -ISNULL(s.SaleQuantity, 0) FROM Sales s
        WHERE s.DistributorId IN (SELECT DistributorId FROM #Dist) AND s.VoucherDate < @To
    ) t
    GROUP BY t.DistributorId, t.ItemId

    SELECT d.Region, d.State, d.TM, d.Distributor,
        CASE WHEN @SummaryYN = 1 THEN '' ELSE ISNULL(i.Name, s.ItemId) END AS Item,
        SUM(s.Opening) AS Opening, SUM(s.Purchase) AS Purchase, SUM(s.Sale) AS Sale,
        SUM(s.Opening + s.Purchase - s.Sale) AS Closing
    INTO #Lines
    FROM #Stock s
    INNER JOIN #Dist d ON d.DistributorId = s.DistributorId
    LEFT JOIN ItemMaster i ON i.Id = s.ItemId
    GROUP BY d.Region, d.State, d.TM, d.Distributor, CASE WHEN @SummaryYN = 1 THEN '' ELSE ISNULL(i.Name, s.ItemId) END

    SELECT 0 AS Grp, TM AS TMKey, 0 AS Seq, Region, State, TM, Distributor, Item, Opening, Purchase, Sale, Closing INTO #Report FROM #Lines
    INSERT INTO #Report
    SELECT 0, TM, 1, '', '', TM + '-SubTotal', '', '', SUM(Opening), SUM(Purchase), SUM(Sale), SUM(Closing) FROM #Lines GROUP BY TM
    INSERT INTO #Report
    SELECT 1, '', 2, 'GrandTotal', '', '', '', '', ISNULL(SUM(Opening), 0), ISNULL(SUM(Purchase), 0), ISNULL(SUM(Sale), 0), ISNULL(SUM(Closing), 0)
    FROM #Lines HAVING COUNT(*) > 0

    DECLARE @Cols nvarchar(1000), @sql nvarchar(4000), @Rest varchar(100), @Col varchar(20)
    SET @Cols = N''
    SET @Rest = @Columns
    WHILE CHARINDEX(',', @Rest) > 0
    BEGIN
        SET @Col = LTRIM(RTRIM(LEFT(@Rest, CHARINDEX(',', @Rest) - 1)))
        SET @Rest = SUBSTRING(@Rest, CHARINDEX(',', @Rest) + 1, 100)
        SET @Cols = @Cols + CASE UPPER(@Col)
            WHEN 'OPNG' THEN N', Opening AS Quantity_Opening'
            WHEN 'RCPT' THEN N', Purchase AS Quantity_Purchase'
            WHEN 'ISSU' THEN N', Sale AS Quantity_Sale'
            WHEN 'CLSG' THEN N', Closing AS Quantity_Closing'
            ELSE N'' END
    END

    SET @sql = N'SELECT CAST(ROW_NUMBER() OVER (ORDER BY Grp, TMKey, Seq, Region, State, Distributor, Item) AS int) AS SRNo, Region, State, TM, Distributor'
        + CASE WHEN @SummaryYN = 1 THEN N'' ELSE N', Item' END + @Cols
        + N' FROM #Report ORDER BY Grp, TMKey, Seq, Region, State, Distributor, Item'
    EXEC sp_executesql @sql
END
