-- Each dealer's (distributor's) sales in each franchise (division) from @FromDate to @ToDate ('dd-MMM-yyyy'): the
-- value (Sales.SaleQuantity * PriceToStockiest) and the last invoice date, for the dealers under the user's area (as the
-- page's dealer list: AreaParentList) that sold in that span. @DistributorId and @DivisionId narrow it (' ' for all);
-- @Validated '1' keeps the dealer and franchise pairs that are validated (DistributorDivisionVerification).
-- Five dealer columns, then for each franchise [<franchise>_Amount] and [<franchise>_LastInvoiceDate]: the page heads
-- each pair with the name before the last '_' of the columns whose names hold 'Amount' (one caption a pair).
CREATE PROCEDURE prDealerFranchiseValueSummary
    @UserId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30),
    @DistributorId varchar(15),
    @DivisionId varchar(15),
    @Validated varchar(1)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime, @To datetime, @UserAreaId varchar(15)
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))
    SELECT @UserAreaId = ISNULL(AreaId, '') FROM UserMaster WHERE Id = @UserId

    SELECT s.DistributorId, i.DivisionId, ISNULL(MAX(i.Division), i.DivisionId) AS Division,
           SUM(ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0)) AS Amount, MAX(s.VoucherDate) AS LastInvoiceDate
    INTO #DfvSales
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
    WHERE s.VoucherDate >= @From AND s.VoucherDate < @To AND i.DivisionId IS NOT NULL
      AND (LTRIM(@DistributorId) = '' OR s.DistributorId = @DistributorId)
      AND (LTRIM(@DivisionId) = '' OR i.DivisionId = @DivisionId)
      AND d.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + ISNULL(@UserAreaId, '') + '%')
      AND (@Validated <> '1' OR EXISTS (SELECT 1 FROM DistributorDivisionVerification v
                                        WHERE v.DistributorId = s.DistributorId AND v.DivisionId = i.DivisionId AND v.IsValidated = 1))
    GROUP BY s.DistributorId, i.DivisionId

    DECLARE @Columns nvarchar(max) = '', @DivId varchar(15), @Division varchar(100), @When nvarchar(200)
    DECLARE Franchises CURSOR FOR SELECT DivisionId, MAX(Division) FROM #DfvSales GROUP BY DivisionId ORDER BY MAX(Division)
    OPEN Franchises
    FETCH NEXT FROM Franchises INTO @DivId, @Division
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @When = 'CASE WHEN s.DivisionId = ''' + REPLACE(@DivId, '''', '''''') + ''' THEN '
        SET @Columns = @Columns + ', CAST(ISNULL(MAX(' + @When + 's.Amount END), 0) AS numeric(18, 2)) AS ' + QUOTENAME(@Division + '_Amount')
                     + ', ISNULL(MAX(' + @When + 'REPLACE(CONVERT(varchar(11), s.LastInvoiceDate, 106), '' '', ''-'') END), '''') AS '
                     + QUOTENAME(@Division + '_LastInvoiceDate')
        FETCH NEXT FROM Franchises INTO @DivId, @Division
    END
    CLOSE Franchises
    DEALLOCATE Franchises

    DECLARE @Sql nvarchar(max) = 'SELECT d.Region, d.State, d.Area, d.ERPCode AS [Dealer Code], d.Distributor AS [Dealer Name]' + @Columns + '
        FROM #DfvSales s
        INNER JOIN PDistributor d ON d.DistributorId = s.DistributorId
        GROUP BY d.DistributorId, d.Region, d.State, d.Area, d.ERPCode, d.Distributor
        ORDER BY d.Region, d.State, d.Distributor'
    EXEC sp_executesql @Sql

    DROP TABLE #DfvSales
END
