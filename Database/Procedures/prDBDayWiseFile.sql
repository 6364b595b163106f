-- 312's Distributor Database Compare Report: a distributor's rows of one file type (IN sales, DN purchases, OT other
-- transactions) held in the database between the dates (dd/MMM/yyyy) of its backed-up file. With @IsMinMaxDate 1:
-- the rows counted in the tables they went to (sales, competition sales, sales exceptions, competition exceptions,
-- unlinked, in that order: the page reads them by position), the first and last voucher date held, and the rows
-- themselves (one a row, counted against the file's lines). Without it: the rows, for the day-wise difference popup.
-- The rows come with the backed-up file's columns, in its order (VoucherNumber, VoucherDate, VendorCode, ProductCode,
-- SaleQuantity, FreeQuantity, ChalanNumber, ChalanDate, Packing, Prst), as the database holds them: 317's
-- DistributorDayWiseDBDifference reads the file's lines into these columns by position and matches them row by row
-- (sales: the customer's and item's codes, the item's BPC as packing where the line is linked; the other tables and
-- file types give what they hold, the rest empty).
CREATE PROCEDURE prDBDayWiseFile
    @distributorid varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @FileType varchar(10),
    @IsMinMaxDate bit = 0
AS
BEGIN
    CREATE TABLE #DBRows (Seq int, Source varchar(50), VoucherDate datetime, VoucherNumber varchar(50), VendorCode varchar(50), ProductCode varchar(50),
                          SaleQuantity numeric(18, 3), FreeQuantity numeric(18, 3), ChalanNumber varchar(50), ChalanDate datetime, Packing numeric(18, 3), Prst numeric(18, 4))
    DECLARE @From datetime = CONVERT(datetime, @FromDate), @To datetime = DATEADD(DAY, 1, CONVERT(datetime, @ToDate))

    IF @FileType = 'IN'
    BEGIN
        INSERT INTO #DBRows SELECT 1, 'Sales', s.VoucherDate, s.VoucherNumber, s.CustomerCode, s.ItemCode, s.SaleQuantity, s.FreeQuantity, s.ChalanNumber, s.ChalanDate, i.BPC, s.PriceToStockiest
            FROM Sales s LEFT JOIN PItem i ON i.ItemId = s.ItemId WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 2, 'CompetitionSales', VoucherDate FROM CompetitionSales WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 3, 'SalesException', VoucherDate FROM SALES_EXCEPTION WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 4, 'CompetitionException', VoucherDate FROM CompetitionSales_Exception WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 5, 'Unlinked', VoucherDate, VoucherNumber, CustomerCode, ItemCode, SaleQuantity, FreeQuantity, ChalanNumber, ChalanDate, Packing, PRST
            FROM UnlinkedSales WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
    END
    IF @FileType = 'DN'
    BEGIN
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 1, 'Sales', VoucherDate FROM Purchases WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 2, 'CompetitionSales', VoucherDate FROM CompetitionPurchases WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 3, 'SalesException', VoucherDate FROM PURCHASES_EXCEPTION WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 4, 'CompetitionException', VoucherDate FROM CompetitionPurchases_Exception WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 5, 'Unlinked', VoucherDate FROM UnlinkedPurchases WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
    END
    IF @FileType = 'OT'
    BEGIN
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 1, 'Sales', VoucherDate FROM OtherTransaction WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 2, 'CompetitionSales', VoucherDate FROM CompetitionOtherTransaction WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 3, 'SalesException', VoucherDate FROM OTHERTRANSACTION_EXCEPTION WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 4, 'CompetitionException', VoucherDate FROM CompetitionOtherTransaction_Exception WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows (Seq, Source, VoucherDate) SELECT 5, 'Unlinked', VoucherDate FROM UnlinkedOtherTransaction WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
    END

    IF @IsMinMaxDate = 1
    BEGIN
        SELECT t.Source, (SELECT COUNT(*) FROM #DBRows r WHERE r.Seq = t.Seq) AS RecordsCount
        FROM (SELECT 1 AS Seq, 'Sales' AS Source UNION ALL SELECT 2, 'CompetitionSales' UNION ALL SELECT 3, 'SalesException'
              UNION ALL SELECT 4, 'CompetitionException' UNION ALL SELECT 5, 'Unlinked') t
        ORDER BY t.Seq
        SELECT FORMAT(MIN(VoucherDate), 'dd/MMM/yyyy') AS DBMinDate, FORMAT(MAX(VoucherDate), 'dd/MMM/yyyy') AS DBMaxDate FROM #DBRows
    END
    SELECT VoucherNumber, VoucherDate, VendorCode, ProductCode, SaleQuantity, FreeQuantity, ChalanNumber, ChalanDate, Packing, Prst FROM #DBRows ORDER BY VoucherDate, Seq
    DROP TABLE #DBRows
END
