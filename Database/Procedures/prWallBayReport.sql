-- Wall bay report of a state (@State, AreaLevelMaster.StateId; '' for all): each outlet with a wall bay (PWallBay),
-- its details, and the quantity it bought (Sales.SaleQuantity) of the brands in @Brands ('''B1'',''B2''' as the page
-- builds it; '' for all) in each quarter of the financial year @FYear (PDate.FYear) and in the whole year.
-- @UOM is the unit the page shows (the 9-litre case); the quantities are given as sold. The page heads each run of
-- columns named Group_Name with Group and reads the column after each such one, so the last column has no '_'.
CREATE PROCEDURE prWallBayReport
    @UserId varchar(15),
    @State varchar(15),
    @FYear varchar(10),
    @UOM varchar(15),
    @Brands varchar(1000)
AS
BEGIN
    SET NOCOUNT ON
    SELECT PCustomer.Party AS [Outlet Name], ISNULL(AreaLevelMaster.City, '') AS [City], ISNULL(AreaLevelMaster.State, '') AS [State],
        PWallBay.WallBayDescription AS [Wall Bay Description], PWallBay.WallBaySize AS [Wall Bay Size -Sq Feet],
        SUM(CASE WHEN PDate.Quarter = 'Q1' THEN Sales.SaleQuantity ELSE 0 END) AS [Sales_Q1],
        SUM(CASE WHEN PDate.Quarter = 'Q2' THEN Sales.SaleQuantity ELSE 0 END) AS [Sales_Q2],
        SUM(CASE WHEN PDate.Quarter = 'Q3' THEN Sales.SaleQuantity ELSE 0 END) AS [Sales_Q3],
        SUM(CASE WHEN PDate.Quarter = 'Q4' THEN Sales.SaleQuantity ELSE 0 END) AS [Sales_Q4],
        ISNULL(SUM(Sales.SaleQuantity), 0) AS [Total]
    FROM PWallBay
    JOIN PCustomer ON PCustomer.CustomerId = PWallBay.CustomerId
    LEFT JOIN AreaLevelMaster ON AreaLevelMaster.AreaId = PCustomer.AreaId
    LEFT JOIN Sales ON Sales.CustomerId = PCustomer.CustomerId
        AND (@Brands = '' OR Sales.ItemId IN (SELECT ItemId FROM PItem WHERE CHARINDEX('''' + BrandId + '''', @Brands) > 0))
        AND CONVERT(date, Sales.VoucherDate) IN (SELECT CONVERT(date, Date) FROM PDate WHERE FYear = @FYear)
    LEFT JOIN PDate ON CONVERT(date, PDate.Date) = CONVERT(date, Sales.VoucherDate)
    WHERE @State = '' OR AreaLevelMaster.StateId = @State
    GROUP BY PCustomer.Party, AreaLevelMaster.City, AreaLevelMaster.State, PWallBay.WallBayDescription, PWallBay.WallBaySize
    ORDER BY PCustomer.Party
END
