-- Dump report: every sales line (@SalePurchaseFlag '1') or purchase line ('2') of the dealers allocated to the user or
-- the users below it, between two dates, narrowed by dealer, franchise (division) and region ids (comma-separated,
-- quoted or not; empty = all) and an invoice number; with @IncludeValidation only dealers validated for a division,
-- and only products of the user's item classifications (@ItemClassification, empty = all). Sales to another dealer
-- (the customer code is a dealer's TransferCode) count only with @IncludeTransfer; @IncludePromotion fills the free
-- quantity; @AdditionalDetails adds the challan and expiry columns; without @IncludeExceptionEntries the lines whose
-- customer is linked to no account or whose product is no product (the exception report's) are left out. Flags come
-- as 'true'/'false' or bits. The UOM column names the chosen unit (@OutputIn, '0' = the product's reporting unit).
-- Adjustments ('3') have no table here: they give no rows. The parameters keep the portal's (161) and 163's positions:
-- @RegionId, which only the portal passes (15th), comes before the two that 150's DumpReports names.
-- @WhereClause (the criteria upload's SQL condition) and @PortalColumn are accepted as the callers pass them, not used.
CREATE PROCEDURE prDumpReport
    @UserId varchar(15),
    @SalePurchaseFlag varchar(1) = '1',
    @DistributorID varchar(max) = '',
    @DivisionId varchar(max) = '',
    @FromDate varchar(30) = '',
    @ToDate varchar(30) = '',
    @OutputIn varchar(15) = '0',
    @ItemClassification varchar(max) = '',
    @IncludeValidation varchar(5) = 'true',
    @IncludePromotion varchar(5) = 'true',
    @IncludeTransfer varchar(5) = 'false',
    @WhereClause varchar(max) = '',
    @AdditionalDetails varchar(5) = 'false',
    @InvoiceNo varchar(50) = '',
    @RegionId varchar(max) = '',
    @IncludeExceptionEntries varchar(5) = 'true',
    @PortalColumn varchar(max) = ''
AS
BEGIN
    SET NOCOUNT ON
    SET @DistributorID = REPLACE(REPLACE(REPLACE(ISNULL(@DistributorID, ''), '"', ''), '''', ''), ' ', '')
    SET @DivisionId = REPLACE(REPLACE(REPLACE(ISNULL(@DivisionId, ''), '"', ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(REPLACE(ISNULL(@RegionId, ''), '"', ''), '''', ''), ' ', '')
    SET @ItemClassification = REPLACE(REPLACE(ISNULL(@ItemClassification, ''), '"', ''), ' ', '')
    DECLARE @UOM varchar(100)
    SELECT @UOM = UOMDescription FROM UOMMaster WHERE CAST(Id AS varchar(15)) = @OutputIn

    SELECT DISTINCT d.DistributorId, p.ERPCode, p.Distributor
    INTO #Dealers
    FROM DistributorDivisionSalesman d
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND (@DistributorID = '' OR ',' + @DistributorID + ',' LIKE '%,' + d.DistributorId + ',%')
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + d.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@IncludeValidation NOT IN ('true', '1') OR EXISTS (SELECT 1 FROM DistributorDivisionVerification v
                                                    WHERE v.DistributorId = d.DistributorId AND v.DivisionId = d.DivisionId AND v.IsValidated = 1))

    IF @SalePurchaseFlag = '1'
        SELECT x.ERPCode AS [Dealer Code], x.Distributor AS [Dealer Name], s.VoucherNumber AS [Invoice Number],
               CONVERT(varchar(11), s.VoucherDate, 106) AS [Invoice Date], ISNULL(c.CustomerId, 'AAAA') AS [JALTELIO Account Code],
               s.CustomerCode AS [Dealer Account Code], ISNULL(c.Party, l.Name) AS [Account Name], i.ERPCode AS [Product Code],
               i.Item AS [Product Name], ISNULL(@UOM, i.ItemSize) AS [UOM], s.SaleQuantity AS [Quantity], CASE WHEN @IncludePromotion IN ('true', '1') THEN s.FreeQuantity END AS [Free Quantity],
               s.PriceToStockiest AS [Rate], ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0) AS [Value],
               CASE WHEN @AdditionalDetails IN ('true', '1') THEN s.ChalanNumber END AS [Challan Number],
               CASE WHEN @AdditionalDetails IN ('true', '1') THEN CONVERT(varchar(11), s.ChalanDate, 106) END AS [Challan Date],
               CASE WHEN @AdditionalDetails IN ('true', '1') THEN CONVERT(varchar(11), s.ExpiryDate, 106) END AS [Expiry Date]
        FROM Sales s
        INNER JOIN #Dealers x ON x.DistributorId = s.DistributorId
        LEFT JOIN PItem i ON i.ItemId = s.ItemId
        LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
        LEFT JOIN CustomerLink l ON l.DistributorId = s.DistributorId AND l.Code = s.CustomerCode
        WHERE (ISNULL(@FromDate, '') = '' OR s.VoucherDate >= CAST(@FromDate AS datetime))
          AND (ISNULL(@ToDate, '') = '' OR s.VoucherDate < DATEADD(day, 1, CAST(@ToDate AS datetime)))
          AND (ISNULL(@InvoiceNo, '') = '' OR s.VoucherNumber = @InvoiceNo)
          AND (@IncludeExceptionEntries IN ('true', '1') OR (c.CustomerId IS NOT NULL AND i.ItemId IS NOT NULL))
          AND (@ItemClassification = '' OR ',' + @ItemClassification + ',' LIKE '%,' + i.ClassificationId + ',%')
          AND (@IncludeTransfer IN ('true', '1') OR NOT EXISTS (SELECT 1 FROM DistributorMaster t WHERE t.TransferCode = s.CustomerCode))
        ORDER BY x.ERPCode, s.VoucherDate, s.VoucherNumber
    ELSE IF @SalePurchaseFlag = '2'
        SELECT x.ERPCode AS [Dealer Code], x.Distributor AS [Dealer Name], s.VoucherNumber AS [Invoice Number],
               CONVERT(varchar(11), s.VoucherDate, 106) AS [Invoice Date], s.SupplierCode AS [Supplier Code], i.ERPCode AS [Product Code],
               i.Item AS [Product Name], ISNULL(@UOM, i.ItemSize) AS [UOM], s.PurchaseQuantity AS [Quantity], CASE WHEN @IncludePromotion IN ('true', '1') THEN s.FreeQuantity END AS [Free Quantity],
               s.Rate AS [Rate], s.Value AS [Value]
        FROM Purchases s
        INNER JOIN #Dealers x ON x.DistributorId = s.DistributorId
        LEFT JOIN PItem i ON i.ItemId = s.ItemId
        WHERE (ISNULL(@FromDate, '') = '' OR s.VoucherDate >= CAST(@FromDate AS datetime))
          AND (ISNULL(@ToDate, '') = '' OR s.VoucherDate < DATEADD(day, 1, CAST(@ToDate AS datetime)))
          AND (ISNULL(@InvoiceNo, '') = '' OR s.VoucherNumber = @InvoiceNo)
          AND (@IncludeExceptionEntries IN ('true', '1') OR i.ItemId IS NOT NULL)
          AND (@ItemClassification = '' OR ',' + @ItemClassification + ',' LIKE '%,' + i.ClassificationId + ',%')
        ORDER BY x.ERPCode, s.VoucherDate, s.VoucherNumber

    DROP TABLE #Dealers
END
