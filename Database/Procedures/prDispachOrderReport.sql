-- 271's DispatchOrder: the orders taken from the chosen outlets (all of the user's when none is chosen) between the
-- dates, for the distributors of the user (PDistributor.UserId); with @IsNewOrder 'True' only those not yet invoiced.
-- The order number comes first: the page links it to DispatchOrderProducts.aspx?OrderNo=.
CREATE PROCEDURE prDispachOrderReport
    @UserId varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @Outlet varchar(4000),
    @IsNewOrder varchar(10)
AS
BEGIN
    SELECT m.Id AS [Order No], FORMAT(m.CurrentDateTime, 'dd-MMM-yyyy') AS [Order Date], c.Party AS Outlet,
        m.InvoiceNumber AS [Invoice No], FORMAT(m.InvoiceDate, 'dd-MMM-yyyy') AS [Invoice Date]
    FROM SelrarenOrderMaster m INNER JOIN PCustomer c ON CAST(c.CustomerId AS int) = m.EntityId
    WHERE m.DefaultDistributorId IN (SELECT CAST(DistributorId AS int) FROM PDistributor WHERE UserId = @UserId)
        AND m.CurrentDateTime >= CONVERT(datetime, @FromDate) AND m.CurrentDateTime < DATEADD(DAY, 1, CONVERT(datetime, @ToDate))
        AND (ISNULL(@Outlet, '') = '' OR ',' + @Outlet + ',' LIKE '%,' + c.CustomerId + ',%')
        AND (ISNULL(@IsNewOrder, '') <> 'True' OR ISNULL(m.InvoiceNumber, '') = '')
    ORDER BY m.Id
END
