-- Retailing (TransactionBank1's Retailing1 and RetailingDealer): the dealers' sales (Sales) to their customers between two
-- dates. First result: one row a dealer (invoices, quantity, invoice value = quantity x price), then the grand total row,
-- its Dealer Name 'ZZZZZ:GRANDTOTAL' (which sorts it last); second result (RetailingDealer's export): each dealer split by
-- JALTELIO account (the linked customer, 'AAAA' when unmapped). The dealers are those allocated to the user or the users
-- below it, narrowed by franchise (division), region and dealer ids (comma-separated, quoted or not; empty = all);
-- products by major and minor ids; customers by account code (the customer's id) and segment ids. Sales to another
-- dealer (the customer code is a dealer's TransferCode) count only with @IncludeTransfer 1.
-- @SaleDistDiv (the user's dealer/division pairs, which the portal never fills) is not used.
CREATE PROCEDURE prJALTELIOTransactionBankRetailing
    @UserId varchar(15),
    @FromDate varchar(30) = NULL,
    @ToDate varchar(30) = NULL,
    @DivisionId varchar(max) = NULL,
    @RegionId varchar(max) = NULL,
    @DistributorId varchar(max) = NULL,
    @SaleDistDiv varchar(max) = NULL,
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
    IF @customersegmentid = '0' SET @customersegmentid = ''

    SELECT DISTINCT d.DistributorId, p.ERPCode, p.Distributor
    INTO #Dealers
    FROM DistributorDivisionSalesman d
    INNER JOIN PDistributor p ON p.DistributorId = d.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    WHERE d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + d.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + d.DistributorId + ',%')

    SELECT x.DistributorId, x.ERPCode AS DealerCode, x.Distributor AS Dealer, ISNULL(c.CustomerId, 'AAAA') AS AccountCode, c.Party AS Account,
           s.VoucherNumber, ISNULL(s.SaleQuantity, 0) AS Quantity, ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0) AS Value
    INTO #Rows
    FROM Sales s
    INNER JOIN #Dealers x ON x.DistributorId = s.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    LEFT JOIN PItem i ON i.ItemId = s.ItemId
    WHERE (ISNULL(@FromDate, '') = '' OR s.VoucherDate >= CAST(@FromDate AS datetime))
      AND (ISNULL(@ToDate, '') = '' OR s.VoucherDate < DATEADD(day, 1, CAST(@ToDate AS datetime)))
      AND (@MajorId = '' OR ',' + @MajorId + ',' LIKE '%,' + i.MajorId + ',%')
      AND (@MinorId = '' OR ',' + @MinorId + ',' LIKE '%,' + i.MinorId + ',%')
      AND (ISNULL(@CustomerCode, '') = '' OR s.CustomerId = @CustomerCode)
      AND (@customersegmentid = '' OR ',' + @customersegmentid + ',' LIKE '%,' + c.CustomerSegmentId + ',%')
      AND (@IncludeTransfer = 1 OR NOT EXISTS (SELECT 1 FROM DistributorMaster t WHERE t.TransferCode = s.CustomerCode))

    SELECT [Dealer Code], [Dealer Name], [Invoices], [Quantity], [Invoice Value]
    FROM (SELECT 0 AS Sort, DealerCode AS [Dealer Code], Dealer AS [Dealer Name], COUNT(DISTINCT VoucherNumber) AS [Invoices],
                 SUM(Quantity) AS [Quantity], SUM(Value) AS [Invoice Value]
          FROM #Rows GROUP BY DistributorId, DealerCode, Dealer
          UNION ALL
          SELECT 1, '', 'ZZZZZ:GRANDTOTAL', COUNT(DISTINCT DistributorId + ':' + VoucherNumber), ISNULL(SUM(Quantity), 0), ISNULL(SUM(Value), 0)
          FROM #Rows HAVING COUNT(*) > 0) r
    ORDER BY Sort, [Dealer Name]

    SELECT DealerCode AS [Dealer Code], Dealer AS [Dealer Name], AccountCode AS [JALTELIO Account Code], Account AS [JALTELIO Account Name],
           SUM(Quantity) AS [Quantity], SUM(Value) AS [Invoice Value]
    FROM #Rows GROUP BY DistributorId, DealerCode, Dealer, AccountCode, Account
    ORDER BY DealerCode, AccountCode

    DROP TABLE #Rows
    DROP TABLE #Dealers
END
