-- One line of a distributor's sales file (AltaTec's ImportADFile_New) into its unlinked sales. The line holds the
-- sales file's columns (voucher number, voucher date, customer code, item code, sale quantity, free quantity, …):
-- comma separated when the distributor's file type (DistributorFileTypeSettings) is CSV, else ten characters each.
-- The date is in the distributor's DateFormat (dd/MM/yyyy or MM/dd/yyyy). @User is not kept.
CREATE PROCEDURE prImportSales
    @Line varchar(max),
    @DistributorId varchar(15),
    @User varchar(50)
AS
BEGIN
    DECLARE @FileType varchar(100), @DateFormat varchar(20), @Rest varchar(max), @Field varchar(200), @i int
    DECLARE @VoucherNumber varchar(50), @VoucherDate varchar(20), @CustomerCode varchar(50), @ItemCode varchar(50), @SaleQuantity varchar(20), @FreeQuantity varchar(20)
    SELECT @FileType = f.Name, @DateFormat = s.DateFormat FROM DistributorFileTypeSettings s LEFT JOIN FileTypeMaster f ON f.Id = s.FileType WHERE s.DistributorId = @DistributorId
    IF @FileType = 'CSV'
    BEGIN
        SET @Rest = @Line + ','
        SET @i = 0
        WHILE @i < 6
        BEGIN
            SET @Field = LTRIM(RTRIM(SUBSTRING(@Rest, 1, CHARINDEX(',', @Rest) - 1)))
            SET @Rest = SUBSTRING(@Rest, CHARINDEX(',', @Rest) + 1, LEN(@Rest))
            IF @i = 0 SET @VoucherNumber = @Field
            IF @i = 1 SET @VoucherDate = @Field
            IF @i = 2 SET @CustomerCode = @Field
            IF @i = 3 SET @ItemCode = @Field
            IF @i = 4 SET @SaleQuantity = @Field
            IF @i = 5 SET @FreeQuantity = @Field
            SET @i = @i + 1
        END
    END
    ELSE
    BEGIN
        SET @VoucherNumber = LTRIM(RTRIM(SUBSTRING(@Line, 1, 10)))
        SET @VoucherDate = LTRIM(RTRIM(SUBSTRING(@Line, 11, 10)))
        SET @CustomerCode = LTRIM(RTRIM(SUBSTRING(@Line, 21, 10)))
        SET @ItemCode = LTRIM(RTRIM(SUBSTRING(@Line, 31, 10)))
        SET @SaleQuantity = LTRIM(RTRIM(SUBSTRING(@Line, 41, 10)))
        SET @FreeQuantity = LTRIM(RTRIM(SUBSTRING(@Line, 51, 10)))
    END
    INSERT INTO UnlinkedSales (DistributorId, VoucherNumber, VoucherDate, CustomerCode, ItemCode, SaleQuantity, FreeQuantity)
    VALUES (@DistributorId, @VoucherNumber,
        CASE WHEN @DateFormat LIKE 'MM%' THEN CONVERT(datetime, @VoucherDate, 101) ELSE CONVERT(datetime, @VoucherDate, 103) END,
        @CustomerCode, @ItemCode, CONVERT(numeric(18,3), @SaleQuantity), CONVERT(numeric(18,3), ISNULL(NULLIF(@FreeQuantity, ''), '0')))
END
