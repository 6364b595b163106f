-- Exception report: the dealers' sales lines (Sales) whose customer is not linked to a JALTELIO account ('AAAA') or
-- whose product is not a JALTELIO product, by transaction date and/or upload date (LastEditDate) ranges, summed a
-- dealer, dealer's account code and exception, then the grand total row marked 'ZZZZZ:GRANDTOTAL'. Dealers are those
-- allocated to the user or the users below it, narrowed by franchise (division), region and dealer ids
-- (comma-separated, quoted or not; empty = all); products by major and minor ids, customers by segment ('' = all).
-- Sales to another dealer (the customer code is a dealer's TransferCode) count only with @IncludeTransfer 1.
-- @SaleDistDiv (the user's dealer/division pairs, which the portal never fills) is not used.
CREATE PROCEDURE prJALTELIOExceptionReport
    @UserId varchar(15),
    @DivisionId varchar(max) = NULL,
    @RegionId varchar(max) = NULL,
    @DistributorId varchar(max) = NULL,
    @MajorId varchar(max) = NULL,
    @MinorId varchar(max) = NULL,
    @TransactionFromDate varchar(30) = '',
    @TransactionToDate varchar(30) = '',
    @UploadFromDate varchar(30) = '',
    @UploadToDate varchar(30) = '',
    @CustomerSegmentId varchar(15) = '',
    @IncludeTransfer bit = 0,
    @SaleDistDiv varchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SET @DivisionId = REPLACE(REPLACE(ISNULL(@DivisionId, ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SET @DistributorId = REPLACE(REPLACE(ISNULL(@DistributorId, ''), '''', ''), ' ', '')
    SET @MajorId = REPLACE(REPLACE(ISNULL(@MajorId, ''), '''', ''), ' ', '')
    SET @MinorId = REPLACE(REPLACE(ISNULL(@MinorId, ''), '''', ''), ' ', '')

    SELECT DISTINCT d.DistributorId, p.ERPCode, p.Distributor
    INTO #Dealers
    FROM DistributorDivisionSalesman d
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + d.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + d.DistributorId + ',%')

    SELECT x.ERPCode AS DealerCode, x.Distributor AS DealerName, s.CustomerCode AS DealerAccountCode, l.Name AS DealerAccountName,
           CASE WHEN c.CustomerId IS NULL THEN 'Unmapped Account' ELSE 'Unmapped Product' END AS Exception,
           s.VoucherNumber, ISNULL(s.SaleQuantity, 0) AS Quantity, ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0) AS Value
    INTO #Rows
    FROM Sales s
    INNER JOIN #Dealers x ON x.DistributorId = s.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    LEFT JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN CustomerLink l ON l.DistributorId = s.DistributorId AND l.Code = s.CustomerCode
    WHERE (c.CustomerId IS NULL OR i.ItemId IS NULL)
      AND (ISNULL(@TransactionFromDate, '') = '' OR s.VoucherDate >= CAST(@TransactionFromDate AS datetime))
      AND (ISNULL(@TransactionToDate, '') = '' OR s.VoucherDate < DATEADD(day, 1, CAST(@TransactionToDate AS datetime)))
      AND (ISNULL(@UploadFromDate, '') = '' OR s.LastEditDate >= CAST(@UploadFromDate AS datetime))
      AND (ISNULL(@UploadToDate, '') = '' OR s.LastEditDate < DATEADD(day, 1, CAST(@UploadToDate AS datetime)))
      AND (@MajorId = '' OR ',' + @MajorId + ',' LIKE '%,' + i.MajorId + ',%')
      AND (@MinorId = '' OR ',' + @MinorId + ',' LIKE '%,' + i.MinorId + ',%')
      AND (ISNULL(@CustomerSegmentId, '') = '' OR c.CustomerSegmentId = @CustomerSegmentId)
      AND (@IncludeTransfer = 1 OR NOT EXISTS (SELECT 1 FROM DistributorMaster t WHERE t.TransferCode = s.CustomerCode))

    SELECT DealerCode, DealerName, DealerAccountCode, MAX(DealerAccountName) AS DealerAccountName, Exception,
           COUNT(DISTINCT VoucherNumber) AS Invoices, SUM(Quantity) AS Quantity, SUM(Value) AS InvoiceValue
    FROM #Rows GROUP BY DealerCode, DealerName, DealerAccountCode, Exception
    UNION ALL
    SELECT 'ZZZZZ:GRANDTOTAL', '', '', '', '', COUNT(DISTINCT DealerCode + ':' + VoucherNumber), ISNULL(SUM(Quantity), 0), ISNULL(SUM(Value), 0)
    FROM #Rows HAVING COUNT(*) > 0
    ORDER BY DealerCode, DealerAccountCode

    DROP TABLE #Rows
    DROP TABLE #Dealers
END
