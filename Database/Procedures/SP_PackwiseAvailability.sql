-- Pack-wise availability (078's PackwiseAvailabilityReport): of the outlets allocated to @UserId or to those
-- under him (of customer class @CustClassId), how many bought each pack (PItem.ItemSize, of brand @BrandId) from
-- @FromDate to @ToDate, and that share of the outlets. An empty filter takes all; @Unused is not read.
CREATE PROCEDURE SP_PackwiseAvailability
    @UserId varchar(15), @FromDate datetime, @ToDate datetime, @Unused varchar(15), @BrandId varchar(15),
    @CustClassId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Outlets int
    SELECT c.CustomerId INTO #Outlets
    FROM PCustomer c
    WHERE c.CustomerId IN (SELECT CustomerId FROM fnGetCustomersOnly(@UserId))
      AND (@CustClassId = '' OR c.CustomerClassId = @CustClassId)
    SELECT @Outlets = COUNT(*) FROM #Outlets

    SELECT i.ItemSize AS Pack, @Outlets AS Outlets, COUNT(DISTINCT s.CustomerId) AS [Outlets Billed],
           CAST(ROUND(COUNT(DISTINCT s.CustomerId) * 100.0 / @Outlets, 2) AS numeric(18, 2)) AS [Availability %]
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    WHERE s.CustomerId IN (SELECT CustomerId FROM #Outlets)
      AND s.VoucherDate >= @FromDate AND s.VoucherDate < DATEADD(day, 1, @ToDate)
      AND (@BrandId = '' OR i.BrandId = @BrandId)
    GROUP BY i.ItemSize
    ORDER BY i.ItemSize
END
