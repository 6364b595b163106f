-- Retailing report (260's RetailingReport): the sales of the distributors in the user's areas (UserAreaMapping,
-- AreaParentList, as the page lists them) to their retailers between @FromDate and @ToDate, one row a distributor,
-- retailer and licence type, with the quantity in the chosen unit (@UOM, a UOMMaster id; '0' = the reporting unit:
-- the quantity as sold) and the value. '' in @DistId, @Segment (the item's division) or @LicType (the retailer's
-- licence type, SUBGROUPMASTER LICENCETYPE) sets no limit.
CREATE PROCEDURE prRetailingReport
    @LoginId varchar(15),
    @DistId varchar(15),
    @Segment varchar(15),
    @LicType varchar(15),
    @UOM varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @UOMName varchar(100), @ConvToBase varchar(50)
    SELECT @UOMName = UOMDescription, @ConvToBase = ConvToBase FROM UOMMaster WHERE CAST(Id AS varchar(15)) = @UOM
    SELECT d.Distributor AS [Distributor], c.Party AS [Retailer], c.LICENCETYPE AS [Licence Type],
           ISNULL(@UOMName, 'Reporting Unit') AS [UOM],
           SUM(CASE WHEN @ConvToBase = 'PITEM.BPC' THEN s.SaleQuantity / NULLIF(i.BPC, 0) ELSE s.SaleQuantity END) AS [Quantity],
           SUM(ISNULL(s.Value, 0)) AS [Value]
    FROM Sales s
    JOIN PDistributor d ON d.DistributorId = s.DistributorId
    JOIN PCustomer c ON c.CustomerId = s.CustomerId
    LEFT JOIN PItem i ON i.ItemId = s.ItemId
    WHERE d.AreaId IN (SELECT AreaId FROM AreaParentList, (SELECT UserAreaId FROM UserAreaMapping WHERE UserId = @LoginId) AS u
                       WHERE AreaParentId LIKE '%' + u.UserAreaId + '%')
      AND s.VoucherDate >= CONVERT(datetime, @FromDate) AND s.VoucherDate <= CONVERT(datetime, @ToDate)
      AND (@DistId = '' OR s.DistributorId = @DistId)
      AND (@Segment = '' OR i.DivisionId = @Segment)
      AND (@LicType = '' OR c.LicenceTypeId = @LicType)
    GROUP BY d.Distributor, c.Party, c.LICENCETYPE
    ORDER BY d.Distributor, c.Party
END
