-- The Omron stock and sales dashboard (125's OmronStockSalesDashboard): each distributor of the city @cityid
-- (PDistributor.AreaId; @distributor one of them, 'All' every one) with its stock and sales in value over the period
-- @fromdate to @todate: the opening stock (its purchases less its sales, and its stock corrections in OpeningStock,
-- before @fromdate), the period's purchases, sales and corrections (Adjustment), and the closing stock. Quantities take
-- the free quantities in; a purchase or sale line is valued at its PriceToStockiest, a correction at its Value.
-- @region and @state are the names the page shows; they are given back as columns.
CREATE PROCEDURE prOmronStockAndSalesDistCodeWise
    @region varchar(100),
    @state varchar(100),
    @cityid varchar(15),
    @distributor varchar(15),
    @fromdate smalldatetime,
    @todate smalldatetime
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @to datetime = DATEADD(day, 1, @todate)

    SELECT p.DistributorId, @region AS Region, @state AS State, p.ERPCode AS [Distributor Code], p.Distributor,
           ISNULL(SUM(CASE WHEN m.MoveDate < @fromdate THEN m.Purchased - m.Sold + m.Adjusted ELSE 0 END), 0) AS [Opening Value],
           ISNULL(SUM(CASE WHEN m.MoveDate >= @fromdate THEN m.Purchased ELSE 0 END), 0) AS [Purchase Value],
           ISNULL(SUM(CASE WHEN m.MoveDate >= @fromdate THEN m.Sold ELSE 0 END), 0) AS [Sales Value],
           ISNULL(SUM(CASE WHEN m.MoveDate >= @fromdate THEN m.Adjusted ELSE 0 END), 0) AS Adjustment,
           ISNULL(SUM(m.Purchased - m.Sold + m.Adjusted), 0) AS [Closing Value]
    FROM PDistributor p
    LEFT JOIN (SELECT DistributorId, VoucherDate AS MoveDate,
                      (ISNULL(PurchaseQuantity, 0) + ISNULL(FreeQuantity, 0)) * ISNULL(PriceToStockiest, 0) AS Purchased, 0 AS Sold, 0 AS Adjusted
               FROM Purchases
               UNION ALL
               SELECT DistributorId, VoucherDate, 0, (ISNULL(SaleQuantity, 0) + ISNULL(FreeQuantity, 0)) * ISNULL(PriceToStockiest, 0), 0 FROM Sales
               UNION ALL
               SELECT DistributorId, Date, 0, 0, ISNULL(Value, 0) FROM OpeningStock) m
        ON m.DistributorId = p.DistributorId AND m.MoveDate < @to
    WHERE p.AreaId = @cityid AND (ISNULL(@distributor, 'All') = 'All' OR p.DistributorId = @distributor)
    GROUP BY p.DistributorId, p.ERPCode, p.Distributor
    ORDER BY p.Distributor
END
