-- Field app sale orders taken by the user and the users below it (fnGetUserChildren) between @FromDate and @ToDate,
-- for the distributor given (empty: every distributor). One row an order line; with @MonthWise ('True') one row a
-- month, salesman and distributor, with its orders, quantity and value.
CREATE PROCEDURE prFieldAssistSaleOrderReport
    @UserId varchar(15),
    @DistributorId varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @MonthWise varchar(5)
AS
BEGIN
    SET NOCOUNT ON
    SELECT o.OrderNumber, o.OrderDate, u.Name AS Salesman, d.Distributor, c.Party AS Outlet, i.Item,
           ISNULL(o.Quantity, 0) AS Quantity, ISNULL(o.Rate, 0) AS Rate
    INTO #Orders
    FROM FieldAssistSaleOrders o
    INNER JOIN fnGetUserChildren(@UserId) f ON f.UserCode = o.UserId
    LEFT JOIN UserMaster u ON u.Id = o.UserId
    LEFT JOIN PDistributor d ON d.DistributorId = o.DistributorId
    LEFT JOIN PCustomer c ON c.CustomerId = o.CustomerId
    LEFT JOIN PItem i ON i.ItemId = o.ItemId
    WHERE (ISNULL(@DistributorId, '') = '' OR o.DistributorId = @DistributorId)
      AND o.OrderDate >= CONVERT(datetime, @FromDate)
      AND o.OrderDate < DATEADD(day, 1, CONVERT(datetime, @ToDate))

    IF @MonthWise = 'True'
        SELECT REPLACE(SUBSTRING(CONVERT(varchar(11), MIN(OrderDate), 106), 4, 8), ' ', '-') AS [Month], Salesman, Distributor,
               COUNT(DISTINCT OrderNumber) AS Orders, SUM(Quantity) AS Quantity, SUM(Quantity * Rate) AS [Value]
        FROM #Orders
        GROUP BY YEAR(OrderDate), MONTH(OrderDate), Salesman, Distributor
        ORDER BY YEAR(OrderDate), MONTH(OrderDate), Salesman, Distributor
    ELSE
        SELECT OrderNumber AS [Order Number], REPLACE(CONVERT(varchar(11), OrderDate, 106), ' ', '-') AS [Order Date], Salesman,
               Distributor, Outlet, Item, Quantity, Rate, Quantity * Rate AS [Value]
        FROM #Orders
        ORDER BY OrderDate, OrderNumber, Item
END
