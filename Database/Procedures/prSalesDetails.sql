-- One procedure, two callers (T-SQL has no overloads), told apart by the values given:
-- With one value (179's SalesDetailsRemarksReport, "exec prSalesDetails ?"): the Sales Details Remarks Report, the
-- hospital, surgeon, sales representative and remark recorded for the vouchers (SalesAdditionalDetails) of the
-- distributor @Id ('' all), a row a recorded set.
-- With five (280's SalesDetails, "EXEC prSalesDetails ?,?,?,?,?": salesman, stockist, from and to dates, area): the
-- Sales Details, day by day. The sales (Sales) of the vouchers whose sales representative (SalesAdditionalDetails) is
-- the salesman @Id or a user under him (fnGetUserChildren), of the stockist @DistributorId ('' all), to customers of
-- the area @AreaId or an area under it ('' all), a row a salesman, customer, stockist and item: SALESMAN, CUSTOMER,
-- DISTRIBUTOR, ITEM, then for every day from @FromDate to @ToDate two columns "dd Mon yyyy-QTY" and "dd Mon yyyy-VALUE"
-- (the page heads each day over its pair), then REMARKS (the vouchers' remark). A last row, CUSTOMER 'TOTAL', sums
-- the days.
CREATE PROCEDURE prSalesDetails
    @Id varchar(15),
    @DistributorId varchar(15) = NULL,
    @FromDate varchar(30) = NULL,
    @ToDate varchar(30) = NULL,
    @AreaId varchar(15) = NULL
AS
BEGIN
    SET NOCOUNT ON
    IF @FromDate IS NULL
    BEGIN
        SELECT d.Distributor, a.VoucherNumber, ISNULL(h.ERPCode, '') AS HospitalCode, ISNULL(h.Party, '') AS Hospital,
               ISNULL(s.SurgeonName, '') AS Surgeon, ISNULL(u.Name, '') AS SalesRepresentative, ISNULL(a.Remark, '') AS Remark
        FROM SalesAdditionalDetails a
        INNER JOIN PDistributor d ON d.DistributorId = a.DistributorId
        LEFT JOIN PCustomer h ON h.CustomerId = a.HospitalId
        LEFT JOIN SurgeonMaster s ON CONVERT(varchar(15), s.Id) = a.SurgeonId
        LEFT JOIN UserMaster u ON u.Id = a.SalesRepId
        WHERE ISNULL(@Id, '') = '' OR a.DistributorId = @Id
        ORDER BY d.Distributor, a.VoucherNumber
        RETURN
    END

    DECLARE @From datetime, @To datetime, @Day datetime, @Label nvarchar(20), @Days nvarchar(max), @Sums nvarchar(max), @Cols nvarchar(max), @Sql nvarchar(max)
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = CONVERT(datetime, @ToDate)
    SET @Days = N''
    SET @Sums = N''
    SET @Cols = N''
    SET @Day = @From
    WHILE @Day <= @To
    BEGIN
        SET @Label = CONVERT(nvarchar(11), @Day, 106)
        SET @Days = @Days + N', SUM(CASE WHEN s.VoucherDate >= ''' + CONVERT(nvarchar(10), @Day, 120) + N''' AND s.VoucherDate < '''
            + CONVERT(nvarchar(10), DATEADD(day, 1, @Day), 120) + N''' THEN ISNULL(s.SaleQuantity, 0) ELSE 0 END) AS [' + @Label + N'-QTY]'
            + N', SUM(CASE WHEN s.VoucherDate >= ''' + CONVERT(nvarchar(10), @Day, 120) + N''' AND s.VoucherDate < '''
            + CONVERT(nvarchar(10), DATEADD(day, 1, @Day), 120) + N''' THEN ISNULL(s.Value, 0) ELSE 0 END) AS [' + @Label + N'-VALUE]'
        SET @Sums = @Sums + N', SUM([' + @Label + N'-QTY]), SUM([' + @Label + N'-VALUE])'
        SET @Cols = @Cols + N', [' + @Label + N'-QTY], [' + @Label + N'-VALUE]'
        SET @Day = DATEADD(day, 1, @Day)
    END

    SET @Sql = N'SELECT 0 AS K, ISNULL(u.Name, a.SalesRepId) AS SALESMAN, ISNULL(c.Party, s.CustomerId) AS CUSTOMER,
            ISNULL(d.Distributor, s.DistributorId) AS DISTRIBUTOR, ISNULL(i.Item, s.ItemId) AS ITEM' + @Days + N', ISNULL(MAX(a.Remark), '''') AS REMARKS
        INTO #SalesDetails
        FROM Sales s
        INNER JOIN SalesAdditionalDetails a ON a.DistributorId = s.DistributorId AND a.VoucherNumber = s.VoucherNumber
        LEFT JOIN UserMaster u ON u.Id = a.SalesRepId
        LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
        LEFT JOIN PDistributor d ON d.DistributorId = s.DistributorId
        LEFT JOIN PItem i ON i.ItemId = s.ItemId
        WHERE a.SalesRepId IN (SELECT UserCode FROM fnGetUserChildren(@Id))
          AND (ISNULL(@DistributorId, '''') = '''' OR s.DistributorId = @DistributorId)
          AND (ISNULL(@AreaId, '''') = '''' OR c.AreaId IN (SELECT AreaCode FROM fnGetAreaChildren(@AreaId)))
          AND s.VoucherDate >= @From AND s.VoucherDate < DATEADD(day, 1, @To)
        GROUP BY u.Name, a.SalesRepId, c.Party, s.CustomerId, d.Distributor, s.DistributorId, i.Item, s.ItemId
        IF EXISTS (SELECT 1 FROM #SalesDetails)
            INSERT INTO #SalesDetails SELECT 1, '''', ''TOTAL'', '''', ''''' + @Sums + N', '''' FROM #SalesDetails
        SELECT SALESMAN, CUSTOMER, DISTRIBUTOR, ITEM' + @Cols + N', REMARKS FROM #SalesDetails ORDER BY K, SALESMAN, CUSTOMER, DISTRIBUTOR, ITEM
        DROP TABLE #SalesDetails'
    EXEC sp_executesql @Sql, N'@Id varchar(15), @DistributorId varchar(15), @AreaId varchar(15), @From datetime, @To datetime',
        @Id, @DistributorId, @AreaId, @From, @To
END
