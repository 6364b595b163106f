-- Distributor, party wise octroi reimbursement summary (321's DistPartyOctroiReimbSummary), as 286's
-- prDistOctroiReimbSummary with the party: the sales between two dates ('dd-MMM-yyyy') to the user's customers
-- (fnGetCustomersOnly), by distributor, party, brand and the party's octroi zone, with the zone's rate (OctroiZoneRate,
-- per cent) and the octroi reimbursed on their value. Each filter left empty takes all: the distributor, the party, the
-- area (the party's area under it), the brand, the octroi zone, the division. Four plain columns, then pairs named
-- Group_Name that the export heads with Group over Name.
CREATE PROCEDURE prDistPartyOctroiReimbSummary
    @LoginId varchar(15),
    @Distributor varchar(15),
    @Customer varchar(15),
    @Area varchar(15),
    @Brand varchar(15),
    @OctroiZone varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @Devision varchar(15)
AS
BEGIN
    SELECT d.Distributor, c.Party, i.Brand, c.OctroiZone,
           SUM(s.SaleQuantity) AS Sales_Quantity, SUM(s.SaleQuantity * s.PriceToStockiest) AS Sales_Value,
           ISNULL(r.Rate, 0) AS Octroi_Rate, SUM(s.SaleQuantity * s.PriceToStockiest) * ISNULL(r.Rate, 0) / 100 AS Octroi_Reimbursement
    FROM Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN OctroiZoneRate r ON r.OctroiZoneId = c.OctroiZoneId
    WHERE s.CustomerId IN (SELECT CustomerId FROM fnGetCustomersOnly(@LoginId))
      AND s.VoucherDate BETWEEN CONVERT(datetime, @FromDate) AND CONVERT(datetime, @ToDate)
      AND (@Distributor = '' OR s.DistributorId = @Distributor)
      AND (@Customer = '' OR s.CustomerId = @Customer)
      AND (@Area = '' OR c.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @Area + '%'))
      AND (@Brand = '' OR i.BrandId = @Brand)
      AND (@OctroiZone = '' OR c.OctroiZoneId = @OctroiZone)
      AND (@Devision = '' OR i.DivisionId = @Devision)
    GROUP BY d.Distributor, c.CustomerId, c.Party, i.Brand, c.OctroiZone, r.Rate
    ORDER BY d.Distributor, c.Party, i.Brand, c.OctroiZone
END
