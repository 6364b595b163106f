-- 258's Scheme Closure Report: each invoice (Sales, a distributor's voucher) of the schemes @Scheme (quoted ids, comma
-- separated; '' all schemes of the user's areas, UserAreaMapping under AreaParentList) from @FromDate to @ToDate and
-- within the scheme's own dates, of the scheme's items (SchemeDetails ITEM; none: any) and distributors (DISTRIBUTOR;
-- none: any), by the distributors of the user's areas, measured against the scheme's slabs: the highest slab whose
-- LiftingQuantity the invoice's quantity reaches gives the free quantity and the discount due (DiscountType 'P':
-- DiscountRate per cent of the invoice's value, otherwise DiscountRate as an amount). Deviation is 'D' where the free
-- quantity billed is not the one due (the page flags it). Sales Rep: the rep (AreaUserRelevance) of the distributor's
-- state or region, whose names the export offers as the column's list.
-- Filters: @State (quoted ids, else @Region): the distributor's area lies under one of them (AreaParentList, as the
-- page's distributor list); @DistributorId and @DivisionId (the items' PItem.DivisionId), '' any; @Active '1' active
-- schemes, '2' inactive, else any. @ShowAllInvoice '1': every invoice; '0': those that reached a slab or billed free
-- quantity.
CREATE PROCEDURE prInvoiceWiseSchemeClosureReport
    @UserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @Region varchar(max),
    @State varchar(max),
    @Scheme varchar(max),
    @DistributorId varchar(15),
    @DivisionId varchar(15),
    @ShowAllInvoice varchar(1),
    @Active varchar(1)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @List varchar(max), @Pos int
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = CONVERT(datetime, @ToDate)
    SET @DistributorId = ISNULL(@DistributorId, '')
    SET @DivisionId = ISNULL(@DivisionId, '')

    -- The chosen states, else regions, one id a row.
    CREATE TABLE #Areas (Id varchar(15))
    SET @List = CASE WHEN ISNULL(@State, '') <> '' THEN @State ELSE ISNULL(@Region, '') END
    WHILE @List <> ''
    BEGIN
        SET @Pos = CHARINDEX(',', @List)
        IF @Pos = 0 SET @Pos = LEN(@List) + 1
        INSERT INTO #Areas (Id) VALUES (REPLACE(SUBSTRING(@List, 1, @Pos - 1), '''', ''))
        SET @List = SUBSTRING(@List, @Pos + 1, LEN(@List))
    END

    SELECT Id, Name, FromDate, ToDate INTO #Schemes FROM SchemeMaster
    WHERE (@Scheme <> '' AND CHARINDEX('''' + CONVERT(varchar(15), Id) + '''', @Scheme) > 0
           OR @Scheme = '' AND SchemeArea IN (SELECT p.AreaId FROM AreaParentList p, UserAreaMapping u WHERE u.UserId = @UserId AND p.AreaParentId LIKE '%' + u.UserAreaId + '%'))
      AND (@Active = '1' AND Active = 1 OR @Active = '2' AND ISNULL(Active, 0) = 0 OR @Active NOT IN ('1', '2'))
      AND (FromDate IS NULL OR FromDate <= @To) AND (ToDate IS NULL OR ToDate >= @From)

    SELECT s.Id AS SchemeId, s.Name AS Scheme, Sales.DistributorId, ISNULL(PDistributor.Distributor, Sales.DistributorId) AS Distributor,
        PDistributor.AreaId, Sales.VoucherNumber, Sales.VoucherDate, ISNULL(PCustomer.Party, Sales.CustomerId) AS Customer,
        ISNULL(Sales.SaleQuantity, 0) AS Qty, ISNULL(Sales.FreeQuantity, 0) AS Free, ISNULL(Sales.SaleQuantity, 0) * ISNULL(Sales.PriceToStockiest, 0) AS Value
    INTO #Lines
    FROM #Schemes s
    INNER JOIN Sales ON Sales.VoucherDate >= @From AND Sales.VoucherDate < DATEADD(day, 1, @To)
        AND (s.FromDate IS NULL OR Sales.VoucherDate >= s.FromDate) AND (s.ToDate IS NULL OR Sales.VoucherDate < DATEADD(day, 1, s.ToDate))
    INNER JOIN PDistributor ON PDistributor.DistributorId = Sales.DistributorId
    LEFT JOIN PCustomer ON PCustomer.CustomerId = Sales.CustomerId
    WHERE PDistributor.AreaId IN (SELECT p.AreaId FROM AreaParentList p, UserAreaMapping u WHERE u.UserId = @UserId AND p.AreaParentId LIKE '%' + u.UserAreaId + '%')
      AND (NOT EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = s.Id AND sd.ControlId = 'ITEM')
        OR EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = s.Id AND sd.ControlId = 'ITEM' AND CHARINDEX('''' + Sales.ItemId + '''', sd.ControlValue) > 0))
      AND (NOT EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = s.Id AND sd.ControlId = 'DISTRIBUTOR')
        OR EXISTS (SELECT 1 FROM SchemeDetails sd WHERE sd.SchemeId = s.Id AND sd.ControlId = 'DISTRIBUTOR' AND CHARINDEX('''' + Sales.DistributorId + '''', sd.ControlValue) > 0))
      AND (@DistributorId = '' OR Sales.DistributorId = @DistributorId)
      AND (@DivisionId = '' OR Sales.ItemId IN (SELECT ItemId FROM PItem WHERE DivisionId = @DivisionId))
      AND (NOT EXISTS (SELECT 1 FROM #Areas)
        OR EXISTS (SELECT 1 FROM AreaParentList p, #Areas a WHERE p.AreaId = PDistributor.AreaId AND p.AreaParentId LIKE '%' + a.Id + '%'))

    -- An invoice of a scheme: its lines summed; the slab it reaches.
    SELECT SchemeId, MAX(Scheme) AS Scheme, DistributorId, MAX(Distributor) AS Distributor, MAX(AreaId) AS AreaId, VoucherNumber, VoucherDate,
        MAX(Customer) AS Customer, SUM(Qty) AS Qty, SUM(Free) AS Free, SUM(Value) AS Value, 0 AS Slab,
        CONVERT(decimal(18,3), 0) AS SchemeFree, CONVERT(decimal(18,2), 0) AS Discount
    INTO #Inv
    FROM #Lines
    GROUP BY SchemeId, DistributorId, VoucherNumber, VoucherDate
    UPDATE #Inv SET Slab = ISNULL((SELECT MAX(sl.Slab) FROM SchemeSlabs sl WHERE sl.SchemeId = #Inv.SchemeId AND ISNULL(sl.LiftingQuantity, 0) > 0 AND sl.LiftingQuantity <= #Inv.Qty), 0)
    UPDATE #Inv SET
        SchemeFree = ISNULL((SELECT sl.FreeItemQuantity FROM SchemeSlabs sl WHERE sl.SchemeId = #Inv.SchemeId AND sl.Slab = #Inv.Slab), 0),
        Discount = ISNULL((SELECT CASE WHEN sl.DiscountType = 'P' THEN #Inv.Value * ISNULL(sl.DiscountRate, 0) / 100 ELSE ISNULL(sl.DiscountRate, 0) END
            FROM SchemeSlabs sl WHERE sl.SchemeId = #Inv.SchemeId AND sl.Slab = #Inv.Slab), 0)
    WHERE Slab > 0

    SELECT CONVERT(varchar(10), ROW_NUMBER() OVER (ORDER BY Scheme, Distributor, VoucherDate, VoucherNumber)) AS SL, Scheme, Distributor,
        VoucherNumber AS [Invoice No], CONVERT(varchar(11), VoucherDate, 106) AS [Invoice Date], Customer,
        CONVERT(decimal(18,2), Qty) AS [Billed_Quantity], CONVERT(decimal(18,2), Free) AS [Billed_Free Quantity], CONVERT(decimal(18,2), Value) AS [Billed_Value],
        CASE WHEN Slab > 0 THEN CONVERT(varchar(10), Slab) ELSE '' END AS [Due_Slab], CONVERT(decimal(18,2), SchemeFree) AS [Due_Free Quantity],
        CONVERT(decimal(18,2), Discount) AS [Due_Discount], CASE WHEN Free <> SchemeFree THEN 'D' ELSE '' END AS Deviation,
        ISNULL((SELECT MAX(r.SalesRepName) FROM AreaUserRelevance r, AreaParentList p WHERE p.AreaId = #Inv.AreaId
            AND (r.StateId <> '' AND p.AreaParentId LIKE '%' + r.StateId + '%' OR r.RegionId <> '' AND p.AreaParentId LIKE '%' + r.RegionId + '%')), '') AS [Sales Rep]
    FROM #Inv
    WHERE @ShowAllInvoice = '1' OR Slab > 0 OR Free > 0
    ORDER BY Scheme, Distributor, VoucherDate, VoucherNumber

    DROP TABLE #Inv
    DROP TABLE #Lines
    DROP TABLE #Schemes
    DROP TABLE #Areas
END
