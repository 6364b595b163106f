-- [prPartyWiseBrandWiseAverage/ContributionSales]: each party's (PCustomer) sales of each brand at the distributors
-- under the login's area (UserMaster's AreaId, as the screen's list of distributors; @DistributorId '': all of them),
-- between @FromDate and @ToDate (empty: all dates), for the brands in @Brand (their ids quoted and separated by
-- commas; empty: every brand). @Type 1: CONTRIBUTION %, the party's share of the brand's sales; otherwise the party's
-- sales a month of the dates, then a GRANDTOTAL and an AVAILABILITY row (see below). @Top: the parties with the most
-- sales (0: all).
CREATE PROCEDURE [prPartyWiseBrandWiseAverage/ContributionSales]
    @LoginId varchar(15),
    @DistributorId varchar(15),
    @Brand varchar(4000),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @Type int,
    @Top int
AS
BEGIN
    SELECT s.CustomerId, i.BrandId, MAX(i.Brand) AS Brand, SUM(s.SaleQuantity) AS Qty,
           COUNT(DISTINCT CONVERT(varchar(7), s.VoucherDate, 120)) AS Months
    INTO #PartyBrand
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE d.AreaId IN (SELECT AreaId FROM AreaParentList
                       WHERE AreaParentId LIKE '%' + (SELECT ISNULL(MAX(AreaId), '') FROM UserMaster WHERE Id = @LoginId) + '%')
      AND (@DistributorId = '' OR s.DistributorId = @DistributorId)
      AND (@Brand = '' OR CHARINDEX('''' + i.BrandId + '''', @Brand) > 0)
      AND (@FromDate = '' OR s.VoucherDate >= CONVERT(datetime, @FromDate))
      AND (@ToDate = '' OR s.VoucherDate < DATEADD(day, 1, CONVERT(datetime, @ToDate)))
    GROUP BY s.CustomerId, i.BrandId

    SELECT CustomerId, SUM(Qty) AS Qty INTO #Parties FROM #PartyBrand GROUP BY CustomerId
    IF @Top > 0
        DELETE FROM #Parties WHERE CustomerId NOT IN (SELECT TOP (@Top) CustomerId FROM #Parties ORDER BY Qty DESC)

    SELECT c.Party AS PARTY, b.Brand AS BRAND, CAST(b.Qty AS numeric(18, 2)) AS SALES,
           CAST(CASE WHEN @Type = 1
                     THEN ROUND(100.0 * b.Qty / NULLIF((SELECT SUM(x.Qty) FROM #PartyBrand x WHERE x.BrandId = b.BrandId), 0), 2)
                     ELSE ROUND(b.Qty / b.Months, 2) END AS numeric(18, 2)) AS [CONTRIBUTION %],
           0 AS Seq, p.Qty AS PartyQty
    INTO #Out
    FROM #PartyBrand b
    INNER JOIN #Parties p ON p.CustomerId = b.CustomerId
    INNER JOIN PCustomer c ON c.CustomerId = b.CustomerId
    -- The averages (@Type not 1) end with two rows that 090's PartyWiseBrandWiseReport names GRANDTOTAL (the sales
    -- and averages summed) and AVAILABILITY (the parties that bought, and the party-brand pairs).
    IF @Type <> 1 AND EXISTS (SELECT 1 FROM #Out)
    BEGIN
        INSERT INTO #Out (PARTY, BRAND, SALES, [CONTRIBUTION %], Seq, PartyQty)
        SELECT NULL, NULL, SUM(SALES), SUM([CONTRIBUTION %]), 1, 0 FROM #Out
        INSERT INTO #Out (PARTY, BRAND, SALES, [CONTRIBUTION %], Seq, PartyQty)
        SELECT NULL, NULL, COUNT(DISTINCT PARTY), COUNT(*), 2, 0 FROM #Out WHERE Seq = 0
    END
    SELECT PARTY, BRAND, SALES, [CONTRIBUTION %] FROM #Out ORDER BY Seq, PartyQty DESC, PARTY, BRAND
END
