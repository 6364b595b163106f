-- Pocketwise TSE-wise growth (285's PocketwiseTSEwiseGrowth): the sales of the customers allocated
-- (CustomerDivisionSalesman) to the salesman @SalesmanId or to any user below him, by pocket (the customer's area,
-- AreaParentList) and TSE (the user the customer is allocated to): the previous year's sales (@PYFDate to @PYLDate),
-- the previous year's sales to the same month (@PYFDate to a year before @CMonth), this year's to @CMonth (from
-- @CYFDate) and the growth of this year's over the previous year's to the same month, in per cent. An area
-- (@AreaId, or any under it) narrows it; empty: all. @Year and @Month are the choice the dates come from.
CREATE PROCEDURE prPocketwiseTSEwiseGrowth
    @SalesmanId varchar(15),
    @Year varchar(10) = '',
    @Month varchar(10) = '',
    @PYFDate nvarchar(30),
    @PYLDate nvarchar(30),
    @CYFDate nvarchar(30),
    @CMonth nvarchar(30),
    @AreaId varchar(15) = ''
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @PYFrom datetime, @PYTo datetime, @CYFrom datetime, @CYTo datetime, @PYToMonth datetime
    SET @PYFrom = CONVERT(datetime, @PYFDate)
    SET @PYTo = DATEADD(day, 1, CONVERT(datetime, @PYLDate))
    SET @CYFrom = CONVERT(datetime, @CYFDate)
    SET @CYTo = DATEADD(day, 1, CONVERT(datetime, @CMonth))
    SET @PYToMonth = DATEADD(year, -1, @CYTo)

    SELECT ISNULL(a.Area, c.AreaId) AS Pocket, u.Name AS TSE,
           CASE WHEN s.VoucherDate >= @PYFrom AND s.VoucherDate < @PYTo THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END AS PY,
           CASE WHEN s.VoucherDate >= @PYFrom AND s.VoucherDate < @PYToMonth THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END AS PYTD,
           CASE WHEN s.VoucherDate >= @CYFrom AND s.VoucherDate < @CYTo THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END AS CYTD
    INTO #Growth
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PCustomer c ON c.CustomerId = s.CustomerId
    INNER JOIN CustomerDivisionSalesman d ON d.CustomerId = s.CustomerId AND d.DivisionId = i.DivisionId
    INNER JOIN UserMaster u ON u.Id = d.UserId
    LEFT JOIN AreaParentList a ON a.AreaId = c.AreaId
    WHERE s.VoucherDate >= @PYFrom AND s.VoucherDate < @CYTo
      AND d.UserId IN (SELECT UserCode FROM fnGetUserChildren(@SalesmanId))
      AND (ISNULL(@AreaId, '') = '' OR c.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%'))

    SELECT Pocket AS POCKET, TSE,
           CAST(SUM(PY) AS numeric(18, 2)) AS [PY SALES],
           CAST(SUM(PYTD) AS numeric(18, 2)) AS [PY TILL MONTH],
           CAST(SUM(CYTD) AS numeric(18, 2)) AS [CY TILL MONTH],
           CASE WHEN SUM(PYTD) <> 0 THEN CAST(ROUND(100.0 * (SUM(CYTD) - SUM(PYTD)) / SUM(PYTD), 2) AS numeric(18, 2)) END AS [GROWTH%]
    FROM #Growth
    GROUP BY Pocket, TSE
    ORDER BY Pocket, TSE
END
