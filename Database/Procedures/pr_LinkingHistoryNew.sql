-- 239's Linking History Report: the distributors' own codes (@ItemCustomer 0: ItemLink, 1: CustomerLink) of the
-- distributor @DistId (else of every distributor of the branch @BranchId), linked to the company's item or customer
-- (@LinkedNew 0) or still new, not linked (1), whose code holds @Code ('' all); each with its lag in days, the last
-- column: from the code's arrival (InsertDate) to its link (LastEditDate), or to today while it is new; only the
-- lags of at least @LagDays ('' all).
CREATE PROCEDURE pr_LinkingHistoryNew
    @ItemCustomer varchar(1),
    @LinkedNew int,
    @DistId varchar(15),
    @BranchId varchar(15),
    @Code varchar(50),
    @LagDays varchar(10)
AS
BEGIN
    SET NOCOUNT ON
    SET @DistId = LTRIM(RTRIM(ISNULL(@DistId, '')))
    SET @BranchId = LTRIM(RTRIM(ISNULL(@BranchId, '')))
    SET @Code = LTRIM(RTRIM(ISNULL(@Code, '')))
    SET @LagDays = LTRIM(RTRIM(ISNULL(@LagDays, '')))

    CREATE TABLE #Links (Distributor varchar(200), Code varchar(50), Name varchar(200), LinkedTo varchar(200),
        InsertDate datetime, LinkDate datetime, LagDays int)

    IF @ItemCustomer = '0'
        INSERT INTO #Links
        SELECT d.Distributor, l.Code, l.Name, i.Item, l.InsertDate,
               CASE WHEN @LinkedNew = 0 THEN l.LastEditDate END,
               DATEDIFF(day, l.InsertDate, CASE WHEN @LinkedNew = 0 THEN ISNULL(l.LastEditDate, l.InsertDate) ELSE GETDATE() END)
        FROM ItemLink l
        INNER JOIN PDistributor d ON d.DistributorId = l.DistributorId
        LEFT JOIN PItem i ON i.ItemId = l.TargetId
        WHERE ((@DistId <> '' AND l.DistributorId = @DistId) OR (@DistId = '' AND d.BranchId = @BranchId))
          AND ((@LinkedNew = 0 AND ISNULL(l.TargetId, '') <> '') OR (@LinkedNew <> 0 AND ISNULL(l.TargetId, '') = ''))
          AND (@Code = '' OR l.Code LIKE '%' + @Code + '%')
    ELSE
        INSERT INTO #Links
        SELECT d.Distributor, l.Code, l.Name, c.Party, l.InsertDate,
               CASE WHEN @LinkedNew = 0 THEN l.LastEditDate END,
               DATEDIFF(day, l.InsertDate, CASE WHEN @LinkedNew = 0 THEN ISNULL(l.LastEditDate, l.InsertDate) ELSE GETDATE() END)
        FROM CustomerLink l
        INNER JOIN PDistributor d ON d.DistributorId = l.DistributorId
        LEFT JOIN PCustomer c ON c.CustomerId = l.TargetId
        WHERE ((@DistId <> '' AND l.DistributorId = @DistId) OR (@DistId = '' AND d.BranchId = @BranchId))
          AND ((@LinkedNew = 0 AND ISNULL(l.TargetId, '') <> '') OR (@LinkedNew <> 0 AND ISNULL(l.TargetId, '') = ''))
          AND (@Code = '' OR l.Code LIKE '%' + @Code + '%')

    SELECT Distributor AS [DISTRIBUTOR], Code AS [CODE], Name AS [NAME], LinkedTo AS [LINKED TO],
           CONVERT(varchar(11), InsertDate, 106) AS [RECEIVED ON], CONVERT(varchar(11), LinkDate, 106) AS [LINKED ON],
           LagDays AS [LAG DAYS]
    FROM #Links
    WHERE @LagDays = '' OR LagDays >= CONVERT(int, @LagDays)
    ORDER BY Distributor, Code
END
