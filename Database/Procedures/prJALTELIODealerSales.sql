-- Dealer wise sales value (285's JALTELIODealerSales), written from its page: one row a dealer (customer) of each
-- distributor (@DistributorId; '' for every distributor of the user's areas) with the value of its sales from
-- @FromDate to @ToDate in the division @DivisionId ('' for all), each sale at its PriceToStockiest, and the total.
-- @ItemClassificationId (the session's division choice, '' after log in) is accepted as the page passes it.
CREATE PROCEDURE prJALTELIODealerSales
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

    SELECT p.Distributor AS DISTRIBUTOR, c.Party AS DEALER,
           CAST(SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) AS numeric(18, 2)) AS [SALES VALUE]
    FROM Sales s
    INNER JOIN PDistributor p ON p.DistributorId = s.DistributorId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To
      AND (@DivisionId = '' OR i.DivisionId = @DivisionId)
      AND ((@DistributorId <> '' AND p.DistributorId = @DistributorId)
           OR (@DistributorId = '' AND p.AreaId IN (SELECT l.AreaId FROM AreaParentList l, UserAreaMapping u
                                                    WHERE u.UserId = @UserId AND l.AreaParentId LIKE '%' + u.UserAreaId + '%')))
    GROUP BY p.DistributorId, p.Distributor, c.CustomerId, c.Party
    ORDER BY p.Distributor, c.Party
END
