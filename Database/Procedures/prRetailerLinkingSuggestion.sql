-- Suggests links for distributors' customers not yet linked (CustomerLink without TargetId), at the user's
-- distributors (@DistributorId '0': all of them): a customer whose link at another distributor ended
-- (CustomerLog, ToDate between the dates) and who has the same licence number or name is suggested with
-- that log's company customer (TargetId). Match %: licence and name 100, licence 70, name 50.
-- First result: one row a suggestion; second: one row a customer log that has suggestions.
CREATE PROCEDURE prRetailerLinkingSuggestion
    @UserId varchar(15),
    @DistributorId varchar(15),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    DECLARE @From datetime, @To datetime
    SET @From = CONVERT(datetime, @FromDate)
    SET @To = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT g.DistributorId AS [Customer Log_DistributorID], g.Code AS [Customer Log_CustomerCode],
           c.Party AS [Selsalix_Party Name], g.Name AS [Customer Log_Party Name], g.Address AS [Customer Log_Address],
           g.LicenceType AS [Customer Log_Licence Type], g.LicenceNumber AS [Customer Log_Licence No],
           CONVERT(varchar(11), g.FromDate, 106) AS [Customer Log_From Date], CONVERT(varchar(11), g.ToDate, 106) AS [Customer Log_To Date],
           g.TargetId AS [Customer Log_TargetId], d.Distributor AS [Customer Link_Distributor], l.DistributorId AS [Customer Link_DistributorID],
           l.Code AS [Customer Link_CustomerCode], l.Name AS [Customer Link_Party Name], l.Address AS [Customer Link_Address], '' AS [Customer Link_Insert Date],
           l.Id AS [Customer Link_SrNo],
           CASE WHEN ISNULL(l.LicenceNo, '') <> '' AND l.LicenceNo = g.LicenceNumber
                THEN CASE WHEN l.Name = g.Name THEN 100 ELSE 70 END ELSE 50 END AS [Match %]
    INTO #Suggestions
    FROM CustomerLink l
    INNER JOIN CustomerLog g ON g.DistributorId <> l.DistributorId
        AND ((ISNULL(l.LicenceNo, '') <> '' AND l.LicenceNo = g.LicenceNumber) OR l.Name = g.Name)
    INNER JOIN PCustomer c ON c.CustomerId = g.TargetId
    LEFT JOIN PDistributor d ON d.DistributorId = l.DistributorId
    WHERE ISNULL(l.TargetId, '') = ''
      AND l.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@UserId))
      AND (@DistributorId = '0' OR l.DistributorId = @DistributorId)
      AND g.ToDate >= @From AND g.ToDate < @To

    SELECT * FROM #Suggestions ORDER BY [Customer Log_DistributorID], [Customer Log_CustomerCode], [Match %] DESC

    SELECT DISTINCT s.[Customer Log_CustomerCode] AS [Customer Log_Code], s.[Customer Log_Party Name],
           s.[Customer Log_Address], s.[Customer Log_Licence No], s.[Selsalix_Party Name] AS [Customer Log_Linked To],
           s.[Customer Log_DistributorID], s.[Customer Log_CustomerCode]
    FROM #Suggestions s
    ORDER BY s.[Customer Log_Party Name]
END
