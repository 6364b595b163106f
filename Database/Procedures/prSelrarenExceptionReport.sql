-- 168's SelrarenExceptionReport (SelrarenFieldAnalysis.aspx): the salesmen's field transactions (vw_AllOrderBooked)
-- between two dates, each with its deviation: the days from the transaction to its invoice (to today while none
-- answers it). An empty filter takes all: @Executive a salesman (UserMaster's Id), @City an area (the parties of
-- the areas under it), @TransactionType a CollectionType. @Deviation is the page's operator and quoted number
-- (">'3'", "<='0'"): only the transactions whose deviation compares so are listed. EntityId, the customer's id as a
-- number, is matched as PCustomer's 15-digit text (not every CustomerId converts to int).
CREATE PROCEDURE prSelrarenExceptionReport
    @Executive varchar(15), @FromDate datetime, @ToDate datetime, @City varchar(15), @TransactionType varchar(10),
    @Deviation varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Op varchar(2), @Days int
    SET @Op = ''
    IF @Deviation <> ''
    BEGIN
        SET @Op = RTRIM(LEFT(@Deviation, CHARINDEX('''', @Deviation) - 1))
        SET @Days = CAST(REPLACE(SUBSTRING(@Deviation, CHARINDEX('''', @Deviation), 50), '''', '') AS int)
    END

    SELECT u.Name AS Executive, v.TransactionDate, c.Party, v.Visited, v.TransactionId, v.InvoiceNumber, v.InvoiceDate,
           DATEDIFF(day, v.TransactionDate, ISNULL(v.InvoiceDate, GETDATE())) AS Deviation
    INTO #Transactions
    FROM vw_AllOrderBooked v
    INNER JOIN UserMaster u ON u.Id = v.UserId
    LEFT JOIN PCustomer c ON c.CustomerId = RIGHT('000000000000000' + CAST(v.EntityId AS varchar(15)), 15)
    WHERE v.TransactionDate >= @FromDate AND v.TransactionDate < DATEADD(day, 1, @ToDate)
      AND (@Executive = '' OR v.UserId = @Executive)
      AND (@TransactionType = '' OR v.CollectionType = @TransactionType)
      AND (@City = '' OR c.AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @City + '%'))

    SELECT Executive, CONVERT(varchar(11), TransactionDate, 106) AS [Date], ISNULL(Party, '') AS Party,
           Visited AS [Transaction Type], TransactionId AS [Order No], ISNULL(InvoiceNumber, '') AS [Invoice No],
           ISNULL(CONVERT(varchar(11), InvoiceDate, 106), '') AS [Invoice Date], Deviation AS [Deviation (Days)]
    FROM #Transactions
    WHERE @Op = '' OR (@Op = '=' AND Deviation = @Days) OR (@Op = '>' AND Deviation > @Days)
       OR (@Op = '>=' AND Deviation >= @Days) OR (@Op = '<' AND Deviation < @Days) OR (@Op = '<=' AND Deviation <= @Days)
    ORDER BY TransactionDate, TransactionId
END
