-- ABC for dealers: the distributors under the user's areas (with a validated division; one distributor or
-- division when given), ranked by the value of their sales (@Option 'Sale') or of the stock they bought in
-- (purchases, @Option 'Stock') between the two dates, with each one's share and the running share; class A
-- for those that start within the first 70% of the total, B within 90%, C the rest.
-- @ItemClassificationId (the session's item classification) is taken and not used.
CREATE PROCEDURE prJNJABCDealers
    @UserId varchar(15),
    @ItemClassificationId varchar(15),
    @DistributorId varchar(15),
    @DivisionId varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @Option varchar(10)
AS
BEGIN
    SET NOCOUNT ON
    WITH Dealers AS (
        SELECT d.Distributor,
               CASE WHEN @Option = 'Stock' THEN
                   (SELECT SUM(p.PurchaseQuantity * p.PriceToStockiest) FROM Purchases p INNER JOIN PItem i ON i.ItemId = p.ItemId
                    WHERE p.DistributorId = d.DistributorId AND (@DivisionId = '' OR i.DivisionId = @DivisionId)
                      AND (@FromDate = '' OR p.VoucherDate >= CONVERT(datetime, @FromDate))
                      AND (@ToDate = '' OR p.VoucherDate <= CONVERT(datetime, @ToDate)))
               ELSE
                   (SELECT SUM(s.SaleQuantity * s.PriceToStockiest) FROM Sales s INNER JOIN PItem i ON i.ItemId = s.ItemId
                    WHERE s.DistributorId = d.DistributorId AND (@DivisionId = '' OR i.DivisionId = @DivisionId)
                      AND (@FromDate = '' OR s.VoucherDate >= CONVERT(datetime, @FromDate))
                      AND (@ToDate = '' OR s.VoucherDate <= CONVERT(datetime, @ToDate)))
               END AS Value
        FROM PDistributor d
        WHERE (@DistributorId = '' OR d.DistributorId = @DistributorId)
          AND d.DistributorId IN (SELECT v.DistributorId FROM DistributorDivisionVerification v
                                  WHERE v.IsValidated = 1 AND (@DivisionId = '' OR v.DivisionId = @DivisionId))
          AND d.AreaId IN (SELECT a.AreaId FROM AreaParentList a, UserAreaMapping m
                           WHERE m.UserId = @UserId AND a.AreaParentId LIKE '%' + m.UserAreaId + '%')
    ),
    Ranked AS (
        SELECT Distributor, Value,
               SUM(Value) OVER (ORDER BY Value DESC, Distributor ROWS UNBOUNDED PRECEDING) AS Running,
               SUM(Value) OVER () AS Total
        FROM Dealers
        WHERE Value > 0
    )
    SELECT Distributor, CAST(Value AS numeric(18,2)) AS Value,
           CAST(ROUND(100.0 * Value / Total, 2) AS numeric(18,2)) AS [Share %],
           CAST(ROUND(100.0 * Running / Total, 2) AS numeric(18,2)) AS [Cumulative %],
           CASE WHEN Running - Value < 0.7 * Total THEN 'A' WHEN Running - Value < 0.9 * Total THEN 'B' ELSE 'C' END AS Class
    FROM Ranked
    ORDER BY Value DESC, Distributor
END
