-- Top 10 Accounts (189's JALTELIOInventoryTop10), written from its page: the ten customers with the largest sales
-- value from @FromDate to @ToDate (the whole of the last day), each sale at its PriceToStockiest, free quantities
-- not valued: of the distributor @DistributorId ('' for every distributor of the user's areas) and the items of the
-- division @DivisionId ('' for all); the largest first. @ItemClassificationId (the session's division choice, ''
-- after log in) is accepted as the page passes it.
CREATE PROCEDURE prJALTELIOInventoryTop10
    @UserId varchar(15),
    @ItemClassificationId varchar(100),
    @DistributorId varchar(15),
    @DivisionId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT TOP 10 c.Party AS ACCOUNT, p.Distributor AS DISTRIBUTOR,
           CAST(SUM(ISNULL(s.SaleQuantity, 0)) AS numeric(18, 2)) AS QUANTITY,
           CAST(SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) AS numeric(18, 2)) AS VALUE
    FROM Sales s
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    INNER JOIN PDistributor p ON p.DistributorId = s.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND (@DivisionId = '' OR i.DivisionId = @DivisionId)
      AND ((@DistributorId <> '' AND p.DistributorId = @DistributorId)
           OR (@DistributorId = '' AND p.AreaId IN (SELECT l.AreaId FROM AreaParentList l, UserAreaMapping u
                                                    WHERE u.UserId = @UserId AND l.AreaParentId LIKE '%' + u.UserAreaId + '%')))
    GROUP BY c.CustomerId, c.Party, p.DistributorId, p.Distributor
    ORDER BY SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) DESC, c.Party
END
