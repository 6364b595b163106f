-- Secondary sale comparison's analysis (SecondarySaleComparision, its first grid): prPrimaryVsSecondaryCompare's rows
-- for the year to date, from 1 January of @ToDate's year up to @ToDate.
CREATE PROCEDURE prPrimaryVsSecondaryAnalysis
    @LoginId varchar(15),
    @ToDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Days varchar(10)
    SET @Days = CONVERT(varchar(10), DATEPART(dayofyear, CONVERT(datetime, @ToDate)))
    EXEC prPrimaryVsSecondaryCompare @LoginId, @ToDate, @Days
END
