-- 213's Dashboard Graph Drill Down (wall bays): the wall bays of PostedTransactionWallBay installed (InstallationDate)
-- in the months named in @Months ('Jan','Feb' …) of @Year, by executives of the user and the users below it
-- (fnGetUserChildren), measured as @UOM says ('Installation': how many; 'Asset Value': their AssetValue; 'Pay Out':
-- their MonthlyPayout), summed by the level @ControlId ('': the first level of the DrilDownLevelsWallbay setting), within
-- the slice @ControlValue of the level clicked, @PreviousControlId. A level is one of the wall bay's own columns:
-- REGION, STATE, CITY (its area levels), PARTY or CUSTOMER (the outlet), SALESMAN (the executive), ASSETTYPE.
-- Result: a row a slice (the level's value, the measure), then the same rows under the level's and the measure's names.
CREATE PROCEDURE prGetDashboardGraphDrillDownWallbay
    @UserId varchar(15),
    @ControlId varchar(200),
    @PreviousControlId varchar(200),
    @ControlValue varchar(500),
    @Months varchar(500),
    @Year varchar(10),
    @UOM varchar(100)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Levels varchar(500), @Level varchar(200), @Prev varchar(200), @Sql nvarchar(max), @Measure nvarchar(200)
    IF ISNULL(@ControlId, '') = ''
    BEGIN
        SELECT @Levels = Name FROM Settings WHERE Id = 'DrilDownLevelsWallbay'
        SET @Levels = ISNULL(@Levels, '') + ','
        SET @ControlId = LTRIM(RTRIM(LEFT(@Levels, CHARINDEX(',', @Levels) - 1)))
    END
    SET @Level = CASE UPPER(@ControlId) WHEN 'REGION' THEN 'Region' WHEN 'STATE' THEN 'State' WHEN 'CITY' THEN 'City'
                     WHEN 'PARTY' THEN 'Customer' WHEN 'CUSTOMER' THEN 'Customer' WHEN 'SALESMAN' THEN 'Salesman'
                     WHEN 'ASSETTYPE' THEN 'AssetType' ELSE NULL END
    SET @Prev = CASE UPPER(ISNULL(@PreviousControlId, '')) WHEN 'REGION' THEN 'Region' WHEN 'STATE' THEN 'State' WHEN 'CITY' THEN 'City'
                     WHEN 'PARTY' THEN 'Customer' WHEN 'CUSTOMER' THEN 'Customer' WHEN 'SALESMAN' THEN 'Salesman'
                     WHEN 'ASSETTYPE' THEN 'AssetType' ELSE NULL END
    SET @Measure = CASE @UOM WHEN 'Asset Value' THEN 'SUM(ISNULL(w.AssetValue, 0))' WHEN 'Pay Out' THEN 'SUM(ISNULL(w.MonthlyPayout, 0))'
                        ELSE 'COUNT(*)' END

    CREATE TABLE #Slices (Name varchar(500) NULL, Total numeric(18, 2) NULL)
    IF @Level IS NOT NULL
    BEGIN
        SET @Sql = 'INSERT INTO #Slices (Name, Total) SELECT w.' + QUOTENAME(@Level) + ', ' + @Measure + ' FROM PostedTransactionWallBay w'
            + ' WHERE CAST(YEAR(w.InstallationDate) AS varchar(10)) = @Year'
            + ' AND CHARINDEX(''''''''+ LEFT(DATENAME(month, w.InstallationDate), 3) + '''''''', @Months) > 0'
            + ' AND w.SalesmanId IN (SELECT UserCode FROM fnGetUserChildren(@UserId))'
            + CASE WHEN @Prev IS NULL THEN '' ELSE ' AND w.' + QUOTENAME(@Prev) + ' = @ControlValue' END
            + ' GROUP BY w.' + QUOTENAME(@Level)
        EXEC sp_executesql @Sql, N'@Year varchar(10), @Months varchar(500), @UserId varchar(15), @ControlValue varchar(500)',
            @Year, @Months, @UserId, @ControlValue
    END

    SELECT Name, Total FROM #Slices ORDER BY Name
    SET @Sql = 'SELECT Name AS ' + QUOTENAME(ISNULL(@Level, @ControlId)) + ', Total AS ' + QUOTENAME(ISNULL(@UOM, '')) + ' FROM #Slices ORDER BY Name'
    EXEC sp_executesql @Sql
END
