-- Makes the distributor the default one for each of the customers and items (lists of quoted ids,
-- 'id1','id2') from the date: the rows then in force for those customers and items end the day before,
-- rows from that date on are replaced. Answers with the message the screen shows.
CREATE PROCEDURE prDefaultDistributor
    @DistributorId varchar(15),
    @FromDate varchar(30),
    @CustomerIds varchar(max),
    @ItemIds varchar(max)
AS
BEGIN
    DECLARE @From datetime, @Rows int
    SET @From = CONVERT(datetime, @FromDate)

    SELECT CustomerId INTO #Customers FROM PCustomer WHERE @CustomerIds LIKE '%''' + CustomerId + '''%'
    SELECT ItemId INTO #Items FROM PItem WHERE @ItemIds LIKE '%''' + ItemId + '''%'

    SELECT @Rows = COUNT(*) FROM #Customers c, #Items i

    DELETE FROM DefaultDistributor
    WHERE FromDate >= @From AND CustomerId IN (SELECT CustomerId FROM #Customers) AND ItemId IN (SELECT ItemId FROM #Items)

    UPDATE DefaultDistributor SET ToDate = DATEADD(day, -1, @From)
    WHERE (ToDate IS NULL OR ToDate >= @From)
      AND CustomerId IN (SELECT CustomerId FROM #Customers) AND ItemId IN (SELECT ItemId FROM #Items)

    INSERT INTO DefaultDistributor (DistributorId, CustomerId, ItemId, FromDate, ToDate, InsertDate)
    SELECT @DistributorId, c.CustomerId, i.ItemId, @From, NULL, GETDATE() FROM #Customers c, #Items i

    SELECT CAST(@Rows AS varchar(10)) + ' default distributor rows saved successfully!'
END
