-- Distributor group wise sales (DashboardDistributorGroupWiseReport.aspx): the sales of the distributors chosen
-- (@DistributorIds, ids separated by commas; '': every distributor the user may see, as the screen's list: its own
-- for user type 3, those of DISTRIBUTORDIVISIONSALESMAN for 7 and 8) in the financial year that starts in @Year
-- (PDate.FYear '<@Year>-...'; or the financial year @Year, '2020-2021', as 221's ExpandCollapseGrid passes its year list's value), counted in the unit whose UOMKey is @UOMKey (UOMMaster.ConvToBase 'PITEM.BPC': the
-- item's BPC; otherwise, or no unit, the items' own units). First result: a row a group (PDistributor.DistributorGroup,
-- the Dealer; distributors of no group are left out), its distributors and sales; second: a row a distributor of
-- those groups, under its Dealer.
CREATE PROCEDURE prDashboardDistributorGroupWiseSA
    @UserId varchar(15),
    @DistributorIds varchar(4000),
    @UOMKey varchar(50),
    @Year varchar(10)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Conv varchar(50) = '1', @UserType varchar(10) = ''
    SELECT @Conv = ISNULL(ConvToBase, '1') FROM UOMMaster WHERE UOMKey = @UOMKey
    SELECT @UserType = ISNULL(CAST(Type AS varchar(10)), '') FROM UserMaster WHERE Id = @UserId
    DECLARE @List varchar(4000) = ',' + REPLACE(ISNULL(@DistributorIds, ''), ' ', '') + ','

    SELECT DISTINCT d.DistributorId, d.Distributor, ISNULL(d.DistributorGroup, '') AS Dealer
    INTO #Dist
    FROM PDistributor d INNER JOIN DistributorDivisionVerification v ON v.DistributorId = d.DistributorId
    WHERE ISNULL(d.DistributorGroup, '') <> ''
      AND (@List = ',,' OR CHARINDEX(',' + CAST(CAST(d.DistributorId AS int) AS varchar(15)) + ',', @List) > 0)
      AND (@UserType <> '3' OR d.UserId = @UserId)
      AND (@UserType NOT IN ('7', '8') OR d.DistributorId IN (SELECT DistributorId FROM DISTRIBUTORDIVISIONSALESMAN WHERE UserId = @UserId))

    SELECT x.Dealer, x.Distributor,
           CAST(ISNULL(SUM(s.SaleQuantity / CASE WHEN UPPER(@Conv) = 'PITEM.BPC' AND i.BPC > 0 THEN i.BPC ELSE 1 END), 0) AS numeric(18, 2)) AS Sales
    INTO #Rows
    FROM #Dist x
    LEFT JOIN Sales s ON s.DistributorId = x.DistributorId
         AND CONVERT(varchar(8), s.VoucherDate, 112) IN (SELECT CONVERT(varchar(8), p.Date, 112) FROM PDate p WHERE p.FYear LIKE @Year + '-%' OR p.FYear = @Year)
    LEFT JOIN PItem i ON i.ItemId = s.ItemId
    GROUP BY x.Dealer, x.DistributorId, x.Distributor

    SELECT Dealer, COUNT(*) AS Distributors, SUM(Sales) AS Sales
    FROM #Rows GROUP BY Dealer ORDER BY Dealer

    SELECT Dealer, Distributor, Sales FROM #Rows ORDER BY Dealer, Distributor
END
