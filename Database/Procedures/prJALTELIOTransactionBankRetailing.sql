-- Retailing: the sales (Sales) of the dealers allocated to the user or the users below it to their customers
-- between @FromDate and @ToDate, one row a dealer and customer (invoices, quantity, value = quantity * price),
-- then the grand total row (Dealer 'ZZZZZ:GRANDTOTAL'). Id lists come comma-separated (quoted or not): franchises
-- (@DivisionId, the items' divisions), regions, dealers, product categories and sub categories; an empty list
-- leaves its level open. @CustomerCode is the customer's account code (PCustomer.ERPCode). Sales to another
-- dealer (a customer code that is a dealer's TransferCode) count only with @IncludeTransfer 1.
CREATE PROCEDURE prJALTELIOTransactionBankRetailing
    @UserId varchar(15),
    @FromDate datetime = NULL,
    @ToDate datetime = NULL,
    @DivisionId varchar(max) = NULL,
    @RegionId varchar(max) = NULL,
    @DistributorId varchar(max) = NULL,
    @MajorId varchar(max) = NULL,
    @MinorId varchar(max) = NULL,
    @CustomerCode varchar(50) = NULL,
    @IncludeTransfer bit = 0,
    @customersegmentid varchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SET @DivisionId = REPLACE(REPLACE(ISNULL(@DivisionId, ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SET @DistributorId = REPLACE(REPLACE(ISNULL(@DistributorId, ''), '''', ''), ' ', '')
    SET @MajorId = REPLACE(REPLACE(ISNULL(@MajorId, ''), '''', ''), ' ', '')
    SET @MinorId = REPLACE(REPLACE(ISNULL(@MinorId, ''), '''', ''), ' ', '')
    SET @customersegmentid = REPLACE(REPLACE(ISNULL(@customersegmentid, ''), '''', ''), ' ', '')
    SET @CustomerCode = ISNULL(@CustomerCode, '')

    SELECT p.ERPCode AS DealerCode, p.Distributor AS Dealer, ISNULL(c.ERPCode, s.CustomerCode) AS AccountCode, c.Party AS Customer,
           COUNT(DISTINCT s.VoucherNumber) AS Invoices, SUM(s.SaleQuantity) AS Quantity,
           SUM(s.SaleQuantity * s.PriceToStockiest) AS InvoiceValue
    INTO #Retailing
    FROM Sales s
    INNER JOIN PDistributor p ON p.DistributorId = s.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    LEFT JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND (@FromDate IS NULL OR s.VoucherDate >= @FromDate)
      AND (@ToDate IS NULL OR s.VoucherDate < DATEADD(day, 1, @ToDate))
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + i.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + s.DistributorId + ',%')
      AND (@MajorId = '' OR ',' + @MajorId + ',' LIKE '%,' + i.MajorId + ',%')
      AND (@MinorId = '' OR ',' + @MinorId + ',' LIKE '%,' + i.MinorId + ',%')
      AND (@CustomerCode = '' OR c.ERPCode = @CustomerCode)
      AND (@customersegmentid = '' OR ',' + @customersegmentid + ',' LIKE '%,' + c.CustomerSegmentId + ',%')
      AND (@IncludeTransfer = 1 OR NOT EXISTS (SELECT 1 FROM DistributorMaster t WHERE t.TransferCode = s.CustomerCode))
    GROUP BY p.ERPCode, p.Distributor, ISNULL(c.ERPCode, s.CustomerCode), c.Party

    SELECT DealerCode, Dealer, AccountCode, Customer, Invoices, Quantity, InvoiceValue
    FROM (SELECT 0 AS Sort, DealerCode, Dealer, AccountCode, Customer, Invoices, Quantity, InvoiceValue FROM #Retailing
          UNION ALL
          SELECT 1, '', 'ZZZZZ:GRANDTOTAL', '', '', SUM(Invoices), SUM(Quantity), SUM(InvoiceValue) FROM #Retailing HAVING COUNT(*) > 0) r
    ORDER BY Sort, Dealer, AccountCode

    DROP TABLE #Retailing
END
