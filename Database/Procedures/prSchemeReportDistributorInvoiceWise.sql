-- Invoice-wise report of the invoice-based scheme @SchemeId: each invoice (Sales, a distributor's voucher to a
-- customer) from the scheme's FromDate to its ToDate, of the scheme's items (SchemeDetails ITEM; none: any), by the
-- distributors of @LoginId (fnGetDistributorsOfUser) that the scheme names (SchemeDetails DISTRIBUTOR; none: any),
-- measured against the scheme's slabs: the highest slab whose LiftingQuantity the invoice's quantity reaches gives
-- the invoice its free quantity and its discount (DiscountType 'P': DiscountRate per cent of the invoice's value,
-- otherwise DiscountRate as an amount).
-- Filters: @CustomerId (one customer; '' any), @DistIds (quoted distributor ids, comma separated; '' any), and
-- @CustClass / @DistClass, conditions on PCustomer's / PDistributor's classification columns ("and PCustomer.XId
-- in ('a','b')"; '' none). @UOM names the unit the page's criteria show; quantities are the items' own.
-- @IsSummary '0': a row an invoice (SL, Distributor, Invoice No, Invoice Date, Customer, the Invoice_ and Scheme_
-- groups, Excess Free Quantity) and a GRANDTOTAL row. '1': Title rows 'Geographical Span' (the scheme's area) and
-- 'Time Period', then a row a distributor and a Total row: invoices, invoices that reached a slab, quantities, discount.
CREATE PROCEDURE prSchemeReportDistributorInvoiceWise
    @LoginId varchar(15),
    @SchemeId varchar(15),
    @CustomerId varchar(100),
    @CustClass varchar(max),
    @DistIds varchar(max),
    @DistClass varchar(max),
    @IsSummary varchar(1),
    @UOM varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Id int, @From datetime, @To datetime, @Area varchar(1000), @sql nvarchar(max)
    SET @Id = CONVERT(int, @SchemeId)
    SET @CustomerId = ISNULL(@CustomerId, '')
    SET @DistIds = ISNULL(@DistIds, '')
    SELECT @From = FromDate, @To = ToDate, @Area = ISNULL(SchemeArea, '') FROM SchemeMaster WHERE Id = @Id

    CREATE TABLE #Lines (DistributorId varchar(15), Distributor varchar(200), VoucherNumber varchar(50), VoucherDate datetime,
        CustomerId varchar(15), Customer varchar(100), Qty decimal(18,3), Free decimal(18,3), Value decimal(18,4))
    SET @sql = N'INSERT INTO #Lines SELECT Sales.DistributorId, ISNULL(PDistributor.Distributor, Sales.DistributorId), Sales.VoucherNumber,
            Sales.VoucherDate, Sales.CustomerId, ISNULL(PCustomer.Party, Sales.CustomerId), ISNULL(Sales.SaleQuantity, 0),
            ISNULL(Sales.FreeQuantity, 0), ISNULL(Sales.SaleQuantity, 0) * ISNULL(Sales.PriceToStockiest, 0)
        FROM Sales
        INNER JOIN PDistributor ON PDistributor.DistributorId = Sales.DistributorId
        LEFT JOIN PCustomer ON PCustomer.CustomerId = Sales.CustomerId
        WHERE (@From IS NULL OR Sales.VoucherDate >= @From) AND (@To IS NULL OR Sales.VoucherDate < DATEADD(day, 1, @To))
          AND Sales.DistributorId IN (SELECT DistributorId FROM fnGetDistributorsOfUser(@LoginId))
          AND (NOT EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = @Id AND sd.ControlId = ''ITEM'')
            OR EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = @Id AND sd.ControlId = ''ITEM'' AND CHARINDEX('''''''' + Sales.ItemId + '''''''', sd.ControlValue) > 0))
          AND (NOT EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = @Id AND sd.ControlId = ''DISTRIBUTOR'')
            OR EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = @Id AND sd.ControlId = ''DISTRIBUTOR'' AND CHARINDEX('''''''' + Sales.DistributorId + '''''''', sd.ControlValue) > 0))
          AND (@CustomerId = '''' OR Sales.CustomerId = @CustomerId)
          AND (@DistIds = '''' OR CHARINDEX('''''''' + Sales.DistributorId + '''''''', @DistIds) > 0) '
        + ISNULL(@CustClass, N'') + N' ' + ISNULL(@DistClass, N'')
    EXEC sp_executesql @sql, N'@Id int, @From datetime, @To datetime, @LoginId varchar(15), @CustomerId varchar(100), @DistIds varchar(max)',
        @Id, @From, @To, @LoginId, @CustomerId, @DistIds

    -- An invoice: its lines summed; the slab it reaches.
    SELECT DistributorId, MAX(Distributor) AS Distributor, VoucherNumber, VoucherDate, CustomerId, MAX(Customer) AS Customer,
        SUM(Qty) AS Qty, SUM(Free) AS Free, SUM(Value) AS Value, 0 AS Slab, CONVERT(decimal(18,3), 0) AS SchemeFree, CONVERT(decimal(18,2), 0) AS Discount
    INTO #Inv
    FROM #Lines
    GROUP BY DistributorId, VoucherNumber, VoucherDate, CustomerId
    UPDATE #Inv SET Slab = ISNULL((SELECT MAX(sl.Slab) FROM SchemeSlabs sl WHERE sl.SchemeId = @Id AND ISNULL(sl.LiftingQuantity, 0) <= #Inv.Qty AND ISNULL(sl.LiftingQuantity, 0) > 0), 0)
    UPDATE #Inv SET
        SchemeFree = ISNULL((SELECT sl.FreeItemQuantity FROM SchemeSlabs sl WHERE sl.SchemeId = @Id AND sl.Slab = #Inv.Slab), 0),
        Discount = ISNULL((SELECT CASE WHEN sl.DiscountType = 'P' THEN #Inv.Value * ISNULL(sl.DiscountRate, 0) / 100 ELSE ISNULL(sl.DiscountRate, 0) END
            FROM SchemeSlabs sl WHERE sl.SchemeId = @Id AND sl.Slab = #Inv.Slab), 0)
    WHERE Slab > 0

    IF @IsSummary = '1'
    BEGIN
        SELECT Title, Invoices, [Scheme Invoices], [Sale Quantity], [Free Quantity], [Scheme Free Quantity], [Scheme Discount]
        FROM (
        SELECT 'Geographical Span' AS Title,
            CASE WHEN @Area = '' THEN 'All' ELSE ISNULL((SELECT MAX(Area) FROM AreaParentList WHERE AreaId = @Area), @Area) END AS Invoices,
            '' AS [Scheme Invoices], '' AS [Sale Quantity], '' AS [Free Quantity], '' AS [Scheme Free Quantity], '' AS [Scheme Discount], 0 AS Seq, '' AS Distributor
        UNION ALL
        SELECT 'Time Period', CONVERT(varchar(11), @From, 106) + ' to ' + CONVERT(varchar(11), @To, 106), '', '', '', '', '', 1, ''
        UNION ALL
        SELECT MAX(Distributor), CONVERT(varchar(20), COUNT(*)), CONVERT(varchar(20), SUM(CASE WHEN Slab > 0 THEN 1 ELSE 0 END)),
            CONVERT(varchar(30), CONVERT(decimal(18,2), SUM(Qty))), CONVERT(varchar(30), CONVERT(decimal(18,2), SUM(Free))),
            CONVERT(varchar(30), CONVERT(decimal(18,2), SUM(SchemeFree))), CONVERT(varchar(30), CONVERT(decimal(18,2), SUM(Discount))), 2, MAX(Distributor)
        FROM #Inv GROUP BY DistributorId
        UNION ALL
        SELECT 'Total', CONVERT(varchar(20), COUNT(*)), CONVERT(varchar(20), ISNULL(SUM(CASE WHEN Slab > 0 THEN 1 ELSE 0 END), 0)),
            CONVERT(varchar(30), CONVERT(decimal(18,2), ISNULL(SUM(Qty), 0))), CONVERT(varchar(30), CONVERT(decimal(18,2), ISNULL(SUM(Free), 0))),
            CONVERT(varchar(30), CONVERT(decimal(18,2), ISNULL(SUM(SchemeFree), 0))), CONVERT(varchar(30), CONVERT(decimal(18,2), ISNULL(SUM(Discount), 0))), 3, ''
        FROM #Inv
        ) r
        ORDER BY Seq, Distributor
    END
    ELSE
    BEGIN
        SELECT CONVERT(varchar(10), ROW_NUMBER() OVER (ORDER BY Distributor, VoucherDate, VoucherNumber)) AS SL, Distributor,
            VoucherNumber AS [Invoice No], CONVERT(varchar(11), VoucherDate, 106) AS [Invoice Date], Customer,
            CONVERT(decimal(18,2), Qty) AS [Invoice_Quantity], CONVERT(decimal(18,2), Free) AS [Invoice_Free Quantity],
            CONVERT(decimal(18,2), Value) AS [Invoice_Value], CONVERT(varchar(10), CASE WHEN Slab > 0 THEN CONVERT(varchar(10), Slab) ELSE '' END) AS [Scheme_Slab],
            CONVERT(decimal(18,2), SchemeFree) AS [Scheme_Free Quantity], CONVERT(decimal(18,2), Discount) AS [Scheme_Discount],
            CONVERT(decimal(18,2), Free - SchemeFree) AS [Excess Free Quantity], 0 AS Seq, VoucherDate AS SortDate
        INTO #Out
        FROM #Inv
        SELECT SL, Distributor, [Invoice No], [Invoice Date], Customer, [Invoice_Quantity], [Invoice_Free Quantity], [Invoice_Value],
            [Scheme_Slab], [Scheme_Free Quantity], [Scheme_Discount], [Excess Free Quantity]
        FROM (
            SELECT * FROM #Out
            UNION ALL
            SELECT '', 'GRANDTOTAL', '', '', '', ISNULL(SUM([Invoice_Quantity]), 0), ISNULL(SUM([Invoice_Free Quantity]), 0), ISNULL(SUM([Invoice_Value]), 0), '',
                ISNULL(SUM([Scheme_Free Quantity]), 0), ISNULL(SUM([Scheme_Discount]), 0), ISNULL(SUM([Excess Free Quantity]), 0), 1, NULL
            FROM #Out
        ) r
        ORDER BY Seq, CONVERT(int, CASE WHEN SL = '' THEN '0' ELSE SL END)
        DROP TABLE #Out
    END
    DROP TABLE #Inv
    DROP TABLE #Lines
END
