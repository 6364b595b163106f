-- Posts distributors' sales and purchases to the history tables (HistoricalDataPosting). @Distributors: the
-- ids as numbers, comma separated, each ending in a comma. @Physical '0' (historical) or '1' (physical): the
-- dates ('dd-Mon-yyyy') bound the posting; when they are empty, @Months ('Mon-yyyy,' one a distributor, in
-- the same order) gives each distributor's month, posted from the day after its last cut-off. What was posted
-- for those days before is replaced, and each distributor's cut-off becomes the posting's last day. Answers 1.
CREATE PROCEDURE prPostHistoricalTransData
    @UserId varchar(15),
    @Distributors varchar(max),
    @Physical varchar(1),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @Months varchar(max)
AS
BEGIN
    DECLARE @Id varchar(15), @Month varchar(20), @From datetime, @To datetime, @p int, @q int
    WHILE CHARINDEX(',', @Distributors) > 0
    BEGIN
        SET @p = CHARINDEX(',', @Distributors)
        SELECT @Id = DistributorId FROM PDistributor WHERE ISNUMERIC(DistributorId) = 1 AND CAST(DistributorId AS bigint) = CAST(LEFT(@Distributors, @p - 1) AS bigint)
        SET @Distributors = SUBSTRING(@Distributors, @p + 1, 8000)
        IF @FromDate <> ''
        BEGIN
            SET @From = CONVERT(datetime, @FromDate)
            SET @To = CONVERT(datetime, @ToDate)
        END
        ELSE
        BEGIN
            SET @q = CHARINDEX(',', @Months)
            SET @Month = LEFT(@Months, @q - 1)
            SET @Months = SUBSTRING(@Months, @q + 1, 8000)
            SET @To = DATEADD(day, -1, DATEADD(month, 1, CONVERT(datetime, '01-' + @Month)))
            SELECT @From = ISNULL(DATEADD(day, 1, MAX(CutOffDate)), '19000101') FROM HistoricalCutOffDate WHERE DistributorId = @Id
        END
        DELETE FROM HistoricalSales WHERE DistributorId = @Id AND VoucherDate >= @From AND VoucherDate < DATEADD(day, 1, @To)
        INSERT INTO HistoricalSales (DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, PriceToStockiest)
        SELECT DistributorId, VoucherNumber, VoucherDate, CustomerId, ItemId, SaleQuantity, FreeQuantity, PriceToStockiest
        FROM Sales WHERE DistributorId = @Id AND VoucherDate >= @From AND VoucherDate < DATEADD(day, 1, @To)
        DELETE FROM HistoricalPurchases WHERE DistributorId = @Id AND VoucherDate >= @From AND VoucherDate < DATEADD(day, 1, @To)
        INSERT INTO HistoricalPurchases (DistributorId, VoucherNumber, VoucherDate, SupplierId, ItemId, PurchaseQuantity, FreeQuantity, Value)
        SELECT DistributorId, VoucherNumber, VoucherDate, SupplierId, ItemId, PurchaseQuantity, FreeQuantity, Value
        FROM Purchases WHERE DistributorId = @Id AND VoucherDate >= @From AND VoucherDate < DATEADD(day, 1, @To)
        INSERT INTO HistoricalCutOffDate (DistributorId, CutOffDate, IsPhysical, UserId, PostedOn)
        VALUES (@Id, @To, CASE WHEN @Physical = '1' THEN 1 ELSE 0 END, @UserId, GETDATE())
    END
    SELECT 1
END
