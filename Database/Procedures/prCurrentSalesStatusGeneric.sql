-- 273's Current Sales Status, for an executive whom the DBOARDSPECIFIC setting does not name: the sales of the
-- executive's distributors (fnGetDistributorOfUser: allocated to the executive or to a user below it) from @FromDate
-- to @ToDate (the chosen month), summed a brand: the quantity sold and its value.
CREATE PROCEDURE prCurrentSalesStatusGeneric
    @Executive varchar(15),
    @FromDate datetime,
    @ToDate datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT i.Brand, SUM(s.SaleQuantity) AS SaleQuantity, SUM(s.Value) AS SaleValue
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@Executive))
      AND s.VoucherDate >= @FromDate AND s.VoucherDate < DATEADD(day, 1, @ToDate)
    GROUP BY i.Brand
    ORDER BY i.Brand
END
