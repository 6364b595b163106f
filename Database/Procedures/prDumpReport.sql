-- Dump report: every sales line (@SalesPurchase '1') or purchase line ('2') of the dealers allocated to the user or
-- the users below it, between two dates, narrowed by dealer, franchise (division) and region ids (comma-separated,
-- quoted or not; empty = all) and an invoice number; with @IsValidatedDealers 'true' only dealers validated for a
-- division, with @IsActiveItems 'true' only active products, and only products of the user's item classifications
-- (@ItemClassification, empty = all). Sales to another dealer (the customer code is a dealer's TransferCode) count
-- only with @IncludeTransfer 'true'; @SalesAdditionalDetails 'true' adds the challan and expiry columns. The UOM
-- column names the chosen unit (@UOMId, '0' = the product's reporting unit). Adjustments ('3') have no table here:
-- they give no rows.
CREATE PROCEDURE prDumpReport
    @UserId varchar(15),
    @SalesPurchase varchar(1) = '1',
    @DistributorId varchar(max) = '',
    @DivisionId varchar(max) = '',
    @FromDate varchar(30) = '',
    @ToDate varchar(30) = '',
    @UOMId varchar(15) = '0',
    @ItemClassification varchar(max) = '',
    @IsValidatedDealers varchar(5) = 'true',
    @IsActiveItems varchar(5) = 'true',
    @IncludeTransfer varchar(5) = 'false',
    @CustomerCode varchar(50) = '',
    @SalesAdditionalDetails varchar(5) = 'false',
    @InvoiceNumber varchar(50) = '',
    @RegionId varchar(max) = ''
AS
BEGIN
    SET NOCOUNT ON
    SET @DistributorId = REPLACE(REPLACE(REPLACE(ISNULL(@DistributorId, ''), '"', ''), '''', ''), ' ', '')
    SET @DivisionId = REPLACE(REPLACE(REPLACE(ISNULL(@DivisionId, ''), '"', ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(REPLACE(ISNULL(@RegionId, ''), '"', ''), '''', ''), ' ', '')
    SET @ItemClassification = REPLACE(REPLACE(ISNULL(@ItemClassification, ''), '"', ''), ' ', '')
    DECLARE @UOM varchar(100)
    SELECT @UOM = UOMDescription FROM UOMMaster WHERE CAST(Id AS varchar(15)) = @UOMId

    SELECT DISTINCT d.DistributorId, p.ERPCode, p.Distributor
    INTO #Dealers
    FROM DistributorDivisionSalesman d
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + d.DistributorId + ',%')
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + d.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@IsValidatedDealers <> 'true' OR EXISTS (SELECT 1 FROM DistributorDivisionVerification v
                                                    WHERE v.DistributorId = d.DistributorId AND v.DivisionId = d.DivisionId AND v.IsValidated = 1))

    IF @SalesPurchase = '1'
        SELECT x.ERPCode AS [Dealer Code], x.Distributor AS [Dealer Name], s.VoucherNumber AS [Invoice Number],
               CONVERT(varchar(11), s.VoucherDate, 106) AS [Invoice Date], ISNULL(c.CustomerId, 'AAAA') AS [JALTELIO Account Code],
               s.CustomerCode AS [Dealer Account Code], ISNULL(c.Party, l.Name) AS [Account Name], i.ERPCode AS [Product Code],
               i.Item AS [Product Name], ISNULL(@UOM, i.ItemSize) AS [UOM], s.SaleQuantity AS [Quantity], s.FreeQuantity AS [Free Quantity],
               s.PriceToStockiest AS [Rate], ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0) AS [Value],
               CASE WHEN @SalesAdditionalDetails = 'true' THEN s.ChalanNumber END AS [Challan Number],
               CASE WHEN @SalesAdditionalDetails = 'true' THEN CONVERT(varchar(11), s.ChalanDate, 106) END AS [Challan Date],
               CASE WHEN @SalesAdditionalDetails = 'true' THEN CONVERT(varchar(11), s.ExpiryDate, 106) END AS [Expiry Date]
        FROM Sales s
        INNER JOIN #Dealers x ON x.DistributorId = s.DistributorId
        LEFT JOIN PItem i ON i.ItemId = s.ItemId
        LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
        LEFT JOIN CustomerLink l ON l.DistributorId = s.DistributorId AND l.Code = s.CustomerCode
        WHERE (ISNULL(@FromDate, '') = '' OR s.VoucherDate >= CAST(@FromDate AS datetime))
          AND (ISNULL(@ToDate, '') = '' OR s.VoucherDate < DATEADD(day, 1, CAST(@ToDate AS datetime)))
          AND (ISNULL(@InvoiceNumber, '') = '' OR s.VoucherNumber = @InvoiceNumber)
          AND (ISNULL(@CustomerCode, '') = '' OR s.CustomerCode = @CustomerCode)
          AND (@IsActiveItems <> 'true' OR ISNULL(i.IsActive, 1) = 1)
          AND (@ItemClassification = '' OR ',' + @ItemClassification + ',' LIKE '%,' + i.ClassificationId + ',%')
          AND (@IncludeTransfer = 'true' OR NOT EXISTS (SELECT 1 FROM DistributorMaster t WHERE t.TransferCode = s.CustomerCode))
        ORDER BY x.ERPCode, s.VoucherDate, s.VoucherNumber
    ELSE IF @SalesPurchase = '2'
        SELECT x.ERPCode AS [Dealer Code], x.Distributor AS [Dealer Name], s.VoucherNumber AS [Invoice Number],
               CONVERT(varchar(11), s.VoucherDate, 106) AS [Invoice Date], s.SupplierCode AS [Supplier Code], i.ERPCode AS [Product Code],
               i.Item AS [Product Name], ISNULL(@UOM, i.ItemSize) AS [UOM], s.PurchaseQuantity AS [Quantity], s.FreeQuantity AS [Free Quantity],
               s.Rate AS [Rate], s.Value AS [Value]
        FROM Purchases s
        INNER JOIN #Dealers x ON x.DistributorId = s.DistributorId
        LEFT JOIN PItem i ON i.ItemId = s.ItemId
        WHERE (ISNULL(@FromDate, '') = '' OR s.VoucherDate >= CAST(@FromDate AS datetime))
          AND (ISNULL(@ToDate, '') = '' OR s.VoucherDate < DATEADD(day, 1, CAST(@ToDate AS datetime)))
          AND (ISNULL(@InvoiceNumber, '') = '' OR s.VoucherNumber = @InvoiceNumber)
          AND (@IsActiveItems <> 'true' OR ISNULL(i.IsActive, 1) = 1)
          AND (@ItemClassification = '' OR ',' + @ItemClassification + ',' LIKE '%,' + i.ClassificationId + ',%')
        ORDER BY x.ERPCode, s.VoucherDate, s.VoucherNumber

    DROP TABLE #Dealers
END
