-- Makes the distributor the default one for each of the customers and items (lists of quoted ids,
-- 'id1','id2') from the date: the rows then in force for those customers and items end the day before,
-- rows from that date on are replaced. Answers with the message the screen shows. 127's DefaultDistributorCsv
-- passes NULL for these and sends its file's rows as @tblDefaultDistributor (distributor, customer, item, from
-- date), each saved the same way.
CREATE PROCEDURE prDefaultDistributor
    @DistributorId varchar(15),
    @FromDate varchar(30),
    @customerValues varchar(max),
    @itemValues varchar(max),
    @tblDefaultDistributor DefaultDistributorType READONLY
AS
BEGIN
    DECLARE @From datetime, @Rows int
    IF EXISTS (SELECT * FROM @tblDefaultDistributor)
    BEGIN
        SELECT DistributorId, CustomerId, ItemId, CONVERT(datetime, FromDate) AS FromDate INTO #Rows FROM @tblDefaultDistributor
        SELECT @Rows = COUNT(*) FROM #Rows

        DELETE FROM DefaultDistributor
        WHERE EXISTS (SELECT * FROM #Rows r WHERE r.CustomerId = DefaultDistributor.CustomerId AND r.ItemId = DefaultDistributor.ItemId AND DefaultDistributor.FromDate >= r.FromDate)

        UPDATE DefaultDistributor SET ToDate = (SELECT MIN(DATEADD(day, -1, r.FromDate)) FROM #Rows r WHERE r.CustomerId = DefaultDistributor.CustomerId AND r.ItemId = DefaultDistributor.ItemId)
        WHERE EXISTS (SELECT * FROM #Rows r WHERE r.CustomerId = DefaultDistributor.CustomerId AND r.ItemId = DefaultDistributor.ItemId AND (DefaultDistributor.ToDate IS NULL OR DefaultDistributor.ToDate >= r.FromDate))

        INSERT INTO DefaultDistributor (DistributorId, CustomerId, ItemId, FromDate, ToDate, InsertDate)
        SELECT DistributorId, CustomerId, ItemId, FromDate, NULL, GETDATE() FROM #Rows

        SELECT CAST(@Rows AS varchar(10)) + ' default distributor rows saved successfully!'
        RETURN
    END

    SET @From = CONVERT(datetime, @FromDate)

    SELECT CustomerId INTO #Customers FROM PCustomer WHERE @customerValues LIKE '%''' + CustomerId + '''%'
    SELECT ItemId INTO #Items FROM PItem WHERE @itemValues LIKE '%''' + ItemId + '''%'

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
