-- Distributor octroi reimbursement summary (286's DistOctroiReimbSummary): the sales between two dates ('dd-MMM-yyyy')
-- to the user's customers (fnGetCustomersOnly), by distributor, brand and the customer's octroi zone, with the zone's
-- rate (OctroiZoneRate, per cent) and the octroi reimbursed on their value. Each filter left empty takes all: the
-- distributor, the area (the customer's area under it), the brand, the octroi zone, the division.
-- Three plain columns, then pairs named Group_Name that the export heads with Group over Name.
CREATE PROCEDURE prDistOctroiReimbSummary
    @LoginId varchar(15),
    @DistributorId varchar(15),
    @AreaIds varchar(15),
    @BrandId varchar(15),
    @OctroiZoneId varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @Devision varchar(15)
AS
BEGIN
    SELECT d.Distributor, i.Brand, c.OctroiZone,
           SUM(s.SaleQuantity) AS Sales_Quantity, SUM(s.SaleQuantity * s.PriceToStockiest) AS Sales_Value,
           ISNULL(r.Rate, 0) AS Octroi_Rate, SUM(s.SaleQuantity * s.PriceToStockiest) * ISNULL(r.Rate, 0) / 100 AS Octroi_Reimbursement
    FROM Sales s
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN OctroiZoneRate r ON r.OctroiZoneId = c.OctroiZoneId
    WHERE s.CustomerId IN (SELECT CustomerId FROM fnGetCustomersOnly(@LoginId))
      AND s.VoucherDate BETWEEN CONVERT(datetime, @FromDate) AND CONVERT(datetime, @ToDate)
      AND (@DistributorId = '' OR s.DistributorId = @DistributorId)
      AND (@AreaIds = '' OR c.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaIds + '%'))
      AND (@BrandId = '' OR i.BrandId = @BrandId)
      AND (@OctroiZoneId = '' OR c.OctroiZoneId = @OctroiZoneId)
      AND (@Devision = '' OR i.DivisionId = @Devision)
    GROUP BY d.Distributor, i.Brand, c.OctroiZone, r.Rate
    ORDER BY d.Distributor, i.Brand, c.OctroiZone
END
