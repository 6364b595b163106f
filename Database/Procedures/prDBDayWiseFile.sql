-- 312's Distributor Database Compare Report: a distributor's rows of one file type (IN sales, DN purchases, OT other
-- transactions) held in the database between the dates (dd/MMM/yyyy) of its backed-up file. With @IsMinMaxDate 1:
-- the rows counted in the tables they went to (sales, competition sales, sales exceptions, competition exceptions,
-- unlinked, in that order: the page reads them by position), the first and last voucher date held, and the rows
-- themselves (one a row, counted against the file's lines). Without it: the rows, for the day-wise difference popup.
CREATE PROCEDURE prDBDayWiseFile
    @distributorid varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @FileType varchar(10),
    @IsMinMaxDate bit = 0
AS
BEGIN
    CREATE TABLE #DBRows (Seq int, Source varchar(50), VoucherDate datetime)
    DECLARE @From datetime = CONVERT(datetime, @FromDate), @To datetime = DATEADD(DAY, 1, CONVERT(datetime, @ToDate))

    IF @FileType = 'IN'
    BEGIN
        INSERT INTO #DBRows SELECT 1, 'Sales', VoucherDate FROM Sales WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 2, 'CompetitionSales', VoucherDate FROM CompetitionSales WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 3, 'SalesException', VoucherDate FROM SALES_EXCEPTION WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 4, 'CompetitionException', VoucherDate FROM CompetitionSales_Exception WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 5, 'Unlinked', VoucherDate FROM UnlinkedSales WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
    END
    IF @FileType = 'DN'
    BEGIN
        INSERT INTO #DBRows SELECT 1, 'Sales', VoucherDate FROM Purchases WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 2, 'CompetitionSales', VoucherDate FROM CompetitionPurchases WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 3, 'SalesException', VoucherDate FROM PURCHASES_EXCEPTION WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 4, 'CompetitionException', VoucherDate FROM CompetitionPurchases_Exception WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 5, 'Unlinked', VoucherDate FROM UnlinkedPurchases WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
    END
    IF @FileType = 'OT'
    BEGIN
        INSERT INTO #DBRows SELECT 1, 'Sales', VoucherDate FROM OtherTransaction WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 2, 'CompetitionSales', VoucherDate FROM CompetitionOtherTransaction WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 3, 'SalesException', VoucherDate FROM OTHERTRANSACTION_EXCEPTION WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 4, 'CompetitionException', VoucherDate FROM CompetitionOtherTransaction_Exception WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
        INSERT INTO #DBRows SELECT 5, 'Unlinked', VoucherDate FROM UnlinkedOtherTransaction WHERE DistributorId = @distributorid AND VoucherDate >= @From AND VoucherDate < @To
    END

    IF @IsMinMaxDate = 1
    BEGIN
        SELECT t.Source, (SELECT COUNT(*) FROM #DBRows r WHERE r.Seq = t.Seq) AS RecordsCount
        FROM (SELECT 1 AS Seq, 'Sales' AS Source UNION ALL SELECT 2, 'CompetitionSales' UNION ALL SELECT 3, 'SalesException'
              UNION ALL SELECT 4, 'CompetitionException' UNION ALL SELECT 5, 'Unlinked') t
        ORDER BY t.Seq
        SELECT FORMAT(MIN(VoucherDate), 'dd/MMM/yyyy') AS DBMinDate, FORMAT(MAX(VoucherDate), 'dd/MMM/yyyy') AS DBMaxDate FROM #DBRows
    END
    SELECT Source, VoucherDate, 'DB' AS RecordType FROM #DBRows ORDER BY VoucherDate, Seq
    DROP TABLE #DBRows
END
