-- 324's ReportDist: each indent a distributor sent (OrderReceivedMaster/Details), of the day @RecvDate ('' for every
-- day) and the distributor @Distributor ('' for every one), its quantities by item size (ItemDetails' ITEMSIZE, a
-- column a SubGroupMaster ITEMSIZE row and a Total), what was dispatched against it (DispatchMaster through its
-- OrderPlacedMaster, DispatchDetails) and what is pending. Columns: Distributor, Indent No, DistributorId (the page
-- leaves the third column out), Indent Date, I~<size>… I~Total, Dispatch Date, D~<size>… D~Total, P~<size>… P~Total;
-- a pending cell is empty where nothing is pending.
CREATE PROCEDURE pr_DistDispatchPending
    @RecvDate varchar(20),
    @Distributor varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    SET @RecvDate = ISNULL(@RecvDate, '')
    SET @Distributor = ISNULL(@Distributor, '')

    SELECT o.Id AS OrderId, o.DistributorId, o.IndentDate, d.ItemId, ISNULL(d.Qty, 0) AS Qty
    INTO #Indent
    FROM OrderReceivedMaster o
    INNER JOIN OrderReceivedDetails d ON d.OrderId = o.Id
    WHERE (@Distributor = '' OR o.DistributorId = @Distributor)
      AND (@RecvDate = '' OR (o.IndentDate >= CONVERT(datetime, @RecvDate) AND o.IndentDate < DATEADD(day, 1, CONVERT(datetime, @RecvDate))))

    SELECT p.OrderReceivedId AS OrderId, dd.ItemId, ISNULL(dd.Qty, 0) AS Qty, dm.Date
    INTO #Dispatch
    FROM DispatchMaster dm
    INNER JOIN OrderPlacedMaster p ON p.Id = dm.OrderPlacedId
    INNER JOIN DispatchDetails dd ON dd.OrderId = dm.Id
    WHERE p.OrderReceivedId IN (SELECT OrderId FROM #Indent)

    DECLARE @I varchar(max) = '', @D varchar(max) = '', @P varchar(max) = '', @SizeId varchar(15), @Size varchar(100)
    DECLARE @IQ varchar(max), @DQ varchar(max)
    DECLARE sizes CURSOR FOR SELECT Id, Name FROM SubGroupMaster WHERE GroupId = 'ITEMSIZE' ORDER BY Name
    OPEN sizes
    FETCH NEXT FROM sizes INTO @SizeId, @Size
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @IQ = '(SELECT SUM(i.Qty) FROM #Indent i INNER JOIN ItemDetails s ON s.ItemId = i.ItemId AND s.GroupId = ''ITEMSIZE'' WHERE i.OrderId = m.OrderId AND s.SubGroupId = ''' + REPLACE(@SizeId, '''', '''''') + ''')'
        SET @DQ = '(SELECT SUM(x.Qty) FROM #Dispatch x INNER JOIN ItemDetails s ON s.ItemId = x.ItemId AND s.GroupId = ''ITEMSIZE'' WHERE x.OrderId = m.OrderId AND s.SubGroupId = ''' + REPLACE(@SizeId, '''', '''''') + ''')'
        SET @Size = REPLACE(@Size, ']', ']]')
        SET @I = @I + ', ' + @IQ + ' AS [I~' + @Size + ']'
        SET @D = @D + ', ' + @DQ + ' AS [D~' + @Size + ']'
        SET @P = @P + ', NULLIF(ISNULL(' + @IQ + ', 0) - ISNULL(' + @DQ + ', 0), 0) AS [P~' + @Size + ']'
        FETCH NEXT FROM sizes INTO @SizeId, @Size
    END
    CLOSE sizes
    DEALLOCATE sizes

    SET @IQ = '(SELECT SUM(i.Qty) FROM #Indent i WHERE i.OrderId = m.OrderId)'
    SET @DQ = '(SELECT SUM(x.Qty) FROM #Dispatch x WHERE x.OrderId = m.OrderId)'
    DECLARE @Sql nvarchar(max) = 'SELECT ISNULL(u.Name, m.DistributorId) AS Distributor, m.OrderId AS [Indent No], m.DistributorId,'
        + ' CONVERT(varchar(11), m.IndentDate, 106) AS [Indent Date]' + @I + ', ' + @IQ + ' AS [I~Total],'
        + ' (SELECT CONVERT(varchar(11), MAX(x.Date), 106) FROM #Dispatch x WHERE x.OrderId = m.OrderId) AS [Dispatch Date]'
        + @D + ', ' + @DQ + ' AS [D~Total]' + @P + ', NULLIF(ISNULL(' + @IQ + ', 0) - ISNULL(' + @DQ + ', 0), 0) AS [P~Total]'
        + ' FROM (SELECT DISTINCT OrderId, DistributorId, IndentDate FROM #Indent) m'
        + ' LEFT JOIN DistributorMaster dm ON dm.Id = m.DistributorId LEFT JOIN UserMaster u ON u.Id = dm.UserId'
        + ' ORDER BY m.IndentDate, Distributor, m.OrderId'
    EXEC sp_executesql @Sql

    DROP TABLE #Dispatch
    DROP TABLE #Indent
END
