-- 273's Current Sales Status, for an executive whom the DBOARDSPECIFIC setting names: the sales of the executive's
-- distributors (fnGetDistributorOfUser) from @FromDate to @ToDate (the chosen month), summed a distributor and brand:
-- the quantity sold and its value.
CREATE PROCEDURE prCurrentSalesStatusSpecific
    @Executive varchar(15),
    @FromDate datetime,
    @ToDate datetime
AS
BEGIN
    SET NOCOUNT ON
    SELECT u.Name AS Distributor, i.Brand, SUM(s.SaleQuantity) AS SaleQuantity, SUM(s.Value) AS SaleValue
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN DistributorMaster d ON d.Id = s.DistributorId
    LEFT JOIN UserMaster u ON u.Id = d.UserId
    WHERE s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@Executive))
      AND s.VoucherDate >= @FromDate AND s.VoucherDate < DATEADD(day, 1, @ToDate)
    GROUP BY u.Name, i.Brand
    ORDER BY u.Name, i.Brand
END
