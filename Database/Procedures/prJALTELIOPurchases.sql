-- Purchases: the invoices (Purchases) of the dealers allocated to the user or the users below it between
-- @FromDate and @ToDate, one row an invoice and item: the dealer's quantity and its value at the price list's
-- rate. Id lists come comma-separated (quoted or not): franchises (@DivisionId, the items' divisions), regions,
-- dealers, product categories and sub categories; an empty list leaves its level open.
CREATE PROCEDURE prJALTELIOPurchases
    @UserId varchar(15),
    @FromDate datetime = NULL,
    @ToDate datetime = NULL,
    @DivisionId varchar(max) = NULL,
    @RegionId varchar(max) = NULL,
    @DistributorId varchar(max) = NULL,
    @MajorId varchar(max) = NULL,
    @MinorId varchar(max) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SET @DivisionId = REPLACE(REPLACE(ISNULL(@DivisionId, ''), '''', ''), ' ', '')
    SET @RegionId = REPLACE(REPLACE(ISNULL(@RegionId, ''), '''', ''), ' ', '')
    SET @DistributorId = REPLACE(REPLACE(ISNULL(@DistributorId, ''), '''', ''), ' ', '')
    SET @MajorId = REPLACE(REPLACE(ISNULL(@MajorId, ''), '''', ''), ' ', '')
    SET @MinorId = REPLACE(REPLACE(ISNULL(@MinorId, ''), '''', ''), ' ', '')

    SELECT p.ERPCode AS [Dealer Code], p.Distributor AS Dealer, u.VoucherNumber AS [Invoice No],
           CONVERT(varchar(11), u.VoucherDate, 106) AS [Invoice Date], i.Major AS [Product Category],
           i.Minor AS [Product Sub Category], i.ERPCode AS [Item Code], i.Item,
           SUM(u.PurchaseQuantity) AS [Dealer Qty],
           SUM(u.PurchaseQuantity * u.Rate) AS [Value - as per Price list_(Dealer Qty * JALTELIO Price)]
    FROM Purchases u
    INNER JOIN PDistributor p ON p.DistributorId = u.DistributorId
    LEFT JOIN AreaLevelMaster a ON a.AreaId = p.AreaId
    LEFT JOIN PItem i ON i.ItemId = u.ItemId
    WHERE u.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND (@FromDate IS NULL OR u.VoucherDate >= @FromDate)
      AND (@ToDate IS NULL OR u.VoucherDate < DATEADD(day, 1, @ToDate))
      AND (@DivisionId = '' OR ',' + @DivisionId + ',' LIKE '%,' + i.DivisionId + ',%')
      AND (@RegionId = '' OR ',' + @RegionId + ',' LIKE '%,' + a.RegionId + ',%')
      AND (@DistributorId = '' OR ',' + @DistributorId + ',' LIKE '%,' + u.DistributorId + ',%')
      AND (@MajorId = '' OR ',' + @MajorId + ',' LIKE '%,' + i.MajorId + ',%')
      AND (@MinorId = '' OR ',' + @MinorId + ',' LIKE '%,' + i.MinorId + ',%')
    GROUP BY p.ERPCode, p.Distributor, u.VoucherNumber, u.VoucherDate, i.Major, i.Minor, i.ERPCode, i.Item
    ORDER BY p.Distributor, u.VoucherDate, u.VoucherNumber, i.Item
END
