-- Rebuilds PostedTransaction up to @Date (of one distributor, or of all when @DistributorId is ''): the sales
-- summed by distributor, day and the three classifications that the GraphParameters setting names, each the
-- item's (PItem.<GroupId>Id) or the customer's (PCustomer.<GroupId>Id) as GroupApplicability says.
CREATE PROCEDURE prCreatePostedTransaction
    @DistributorId varchar(15),
    @Date datetime
AS
BEGIN
    DECLARE @Keys varchar(500), @Key varchar(50), @Cols varchar(1000), @Sql nvarchar(max), @i int, @p int
    SELECT @Keys = Name FROM Settings WHERE Id = 'GraphParameters'
    SET @Keys = ISNULL(@Keys, '') + ','
    SET @Cols = ''
    SET @i = 1
    WHILE @i <= 3
    BEGIN
        SET @p = CHARINDEX(',', @Keys)
        SET @Key = CASE WHEN @p > 0 THEN LTRIM(RTRIM(LEFT(@Keys, @p - 1))) ELSE '' END
        SET @Keys = CASE WHEN @p > 0 THEN SUBSTRING(@Keys, @p + 1, 500) ELSE '' END
        SET @Cols = @Cols + CASE WHEN EXISTS (SELECT 1 FROM GroupApplicability WHERE Applicable = 'ITEM' AND GroupId = @Key) THEN 'i.' + QUOTENAME(@Key + 'Id')
            WHEN EXISTS (SELECT 1 FROM GroupApplicability WHERE Applicable = 'CUSTOMER' AND GroupId = @Key) THEN 'c.' + QUOTENAME(@Key + 'Id')
            ELSE 'NULL' END + ' AS Key' + CAST(@i AS varchar(1)) + ', '
        SET @i = @i + 1
    END
    DELETE FROM PostedTransaction WHERE (@DistributorId = '' OR DistributorId = @DistributorId) AND VoucherDate <= @Date
    SET @Sql = 'INSERT INTO PostedTransaction (DistributorId, VoucherDate, Key1, Key2, Key3, SaleQuantity, FreeQuantity, InvoiceYear)'
        + ' SELECT DistributorId, VoucherDate, Key1, Key2, Key3, SUM(SaleQuantity), SUM(FreeQuantity), YEAR(VoucherDate) FROM ('
        + 'SELECT s.DistributorId, s.VoucherDate, ' + @Cols + 's.SaleQuantity, s.FreeQuantity FROM Sales s'
        + ' LEFT JOIN PItem i ON i.ItemId = s.ItemId LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId'
        + ' WHERE s.VoucherDate <= @Date AND (@DistributorId = '''' OR s.DistributorId = @DistributorId)) t'
        + ' GROUP BY DistributorId, VoucherDate, Key1, Key2, Key3'
    EXEC sp_executesql @Sql, N'@DistributorId varchar(15), @Date datetime', @DistributorId, @Date
END
