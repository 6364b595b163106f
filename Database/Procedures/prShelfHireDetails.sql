-- Shelf Hire report: the shelves hired from outlets whose hire starts (FromDate) between @FromDate and @ToDate, of
-- the sales reps that @User lists quoted ('SR 1','SR 2'), and of the sales reps relevant (AreaUserRelevance) to
-- a region that @Region lists and a state that @State lists (their ids, quoted); an empty list leaves that open.
-- @LoginId is the user who asks: every user sees the same report.
CREATE PROCEDURE prShelfHireDetails
    @LoginId varchar(30),
    @Region varchar(max),
    @State varchar(max),
    @User varchar(max),
    @FromDate varchar(30),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @From datetime = CONVERT(datetime, @FromDate)
    DECLARE @To datetime = DATEADD(day, 1, CONVERT(datetime, @ToDate))

    SELECT h.SRName AS [SR Name], h.OutletName AS [Outlet Name], h.CustomerId AS [Customer Id], h.OwnerName AS [Owner Name],
           h.Address, h.EMailIdOfOutlet AS [Outlet EMail], CONVERT(varchar(11), h.LetterDated, 106) AS [Letter Dated],
           CONVERT(varchar(11), h.FromDate, 106) AS [From Date], CONVERT(varchar(11), h.ToDate, 106) AS [To Date],
           h.ShelfHireAmt AS [Shelf Hire Amount], h.ModeOfSettlement AS [Mode Of Settlement],
           h.TimeForSettlement AS [Time For Settlement], h.L1Name AS [L1 Name], h.L1EmailID AS [L1 EMail],
           h.L1CCEmailId AS [L1 CC EMail], h.Remark
    FROM ShelfHire h
    WHERE h.FromDate >= @From AND h.FromDate < @To
      AND (ISNULL(@User, '') = '' OR CHARINDEX('''' + h.SRName + '''', @User) > 0)
      AND ((ISNULL(@Region, '') = '' AND ISNULL(@State, '') = '')
        OR EXISTS (SELECT 1 FROM AreaUserRelevance r
                   WHERE r.SalesRepName = h.SRName
                     AND (ISNULL(@Region, '') = '' OR CHARINDEX('''' + r.RegionId + '''', @Region) > 0)
                     AND (ISNULL(@State, '') = '' OR CHARINDEX('''' + r.StateId + '''', @State) > 0)))
    ORDER BY h.SRName, h.FromDate, h.OutletName
END
