-- The drill-down dashboard's slices (171's DashboardGraphDrillDown): the posted sales (PostedTransaction) of the
-- distributors of the user and the users below it (DistributorDivisionSalesman), in the months named in @Months
-- ('Jan','Feb' …) of @Year, summed by the level @ControlId (a ReportControlMaster ControlName or ControlId; '': the
-- first level of the DrilDownLevels setting, or with [AREALEVEL] there the area level below the user's), within the
-- slice @ControlValue of the level clicked, @PreviousControlId. A level is an area level (AreaLevelSequence: the
-- distributor's AreaLevelMaster column of that name), DISTRIBUTOR, or one of the GraphParameters groups (the key
-- PostedTransaction holds for it, named from PItem or PCustomer). PostedTransaction keeps the quantities in the
-- items' own units: @UOM heads the quantity column. First result: a row a slice (name, sales); second: the same rows
-- under the level's and the unit's names, for the page's table.
CREATE PROCEDURE prGetDashboardGraphDrillDown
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
    DECLARE @Levels varchar(500), @Keys varchar(500), @Key varchar(200), @C varchar(200), @Level varchar(200), @Heading varchar(200)
    DECLARE @Expr nvarchar(1000), @Name nvarchar(1000), @PrevName nvarchar(1000), @Joins nvarchar(max), @Sql nvarchar(max), @i int, @k int, @p int
    IF ISNULL(@ControlId, '') = ''
    BEGIN
        SELECT @Levels = Name FROM Settings WHERE Id = 'DrilDownLevels'
        SET @Levels = ISNULL(@Levels, '')
        IF CHARINDEX('[AREALEVEL]', UPPER(@Levels)) > 0
        BEGIN
            SELECT @ControlId = s.LevelName FROM AreaLevelSequence s
            WHERE s.SeqNo = (SELECT CAST(t.LevelId AS int) + 1 FROM AreaTree t WHERE t.AreaId = (SELECT u.AreaId FROM UserMaster u WHERE u.Id = @UserId))
            IF ISNULL(@ControlId, '') = ''
                SELECT TOP 1 @ControlId = LevelName FROM AreaLevelSequence ORDER BY SeqNo
        END
        ELSE
            SET @ControlId = LTRIM(RTRIM(LEFT(@Levels + ',', CHARINDEX(',', @Levels + ',') - 1)))
    END

    SELECT p.DistributorId, p.Key1, p.Key2, p.Key3, p.SaleQuantity
    INTO #Sales
    FROM PostedTransaction p
    WHERE CAST(p.InvoiceYear AS varchar(10)) = @Year
      AND CHARINDEX('''' + LEFT(DATENAME(month, p.VoucherDate), 3) + '''', @Months) > 0
      AND p.DistributorId IN (SELECT DistributorId FROM DistributorDivisionSalesman WHERE UserId IN (SELECT UserCode FROM fnGetUserChildren(@UserId)))

    -- The column of each level: 1 the level shown, 2 the level clicked.
    SET @Joins = ''
    SET @i = 1
    WHILE @i <= 2
    BEGIN
        SET @Level = LTRIM(RTRIM(ISNULL(CASE WHEN @i = 1 THEN @ControlId ELSE @PreviousControlId END, '')))
        SET @C = NULL
        SELECT TOP 1 @C = ControlId FROM ReportControlMaster WHERE ControlName = @Level OR ControlId = @Level
        SET @C = ISNULL(@C, @Level)
        SET @Expr = NULL
        IF @Level = ''
            SET @Expr = NULL
        ELSE IF EXISTS (SELECT 1 FROM AreaLevelSequence WHERE LevelName = @C)
            SET @Expr = 'a.' + QUOTENAME(@C)
        ELSE IF UPPER(@C) = 'DISTRIBUTOR'
            SET @Expr = 'd.Distributor'
        ELSE
        BEGIN
            SELECT @Keys = ISNULL(Name, '') + ',' FROM Settings WHERE Id = 'GraphParameters'
            SET @k = 1
            WHILE @k <= 3 AND @Expr IS NULL
            BEGIN
                SET @p = CHARINDEX(',', ISNULL(@Keys, ''))
                SET @Key = CASE WHEN @p > 0 THEN LTRIM(RTRIM(LEFT(@Keys, @p - 1))) ELSE '' END
                SET @Keys = CASE WHEN @p > 0 THEN SUBSTRING(@Keys, @p + 1, 500) ELSE '' END
                IF @Key = @C
                BEGIN
                    SET @Joins = @Joins + ' LEFT JOIN (SELECT ' + QUOTENAME(@C + 'Id') + ' AS Id, MAX(' + QUOTENAME(@C) + ') AS Name FROM '
                        + CASE WHEN EXISTS (SELECT 1 FROM GroupApplicability WHERE Applicable = 'CUSTOMER' AND GroupId = @C) THEN 'PCustomer' ELSE 'PItem' END
                        + ' GROUP BY ' + QUOTENAME(@C + 'Id') + ') g' + CAST(@i AS varchar(1)) + ' ON g' + CAST(@i AS varchar(1)) + '.Id = s.Key' + CAST(@k AS varchar(1))
                    SET @Expr = 'g' + CAST(@i AS varchar(1)) + '.Name'
                END
                SET @k = @k + 1
            END
        END
        IF @i = 1
        BEGIN
            SET @Name = ISNULL(@Expr, 'NULL')
            SELECT TOP 1 @Heading = ControlName FROM ReportControlMaster WHERE ControlId = @C
            SET @Heading = ISNULL(@Heading, @C)
        END
        ELSE
            SET @PrevName = @Expr
        SET @i = @i + 1
    END

    CREATE TABLE #Slices (Name varchar(500) NULL, Sales numeric(18, 3) NULL)
    SET @Sql = 'INSERT INTO #Slices (Name, Sales) SELECT ' + @Name + ', SUM(s.SaleQuantity) FROM #Sales s'
        + ' LEFT JOIN PDistributor d ON d.DistributorId = s.DistributorId LEFT JOIN AreaLevelMaster a ON a.AreaId = d.AreaId' + @Joins
        + CASE WHEN @PrevName IS NULL THEN '' ELSE ' WHERE ' + @PrevName + ' = @ControlValue' END
        + ' GROUP BY ' + @Name
    EXEC sp_executesql @Sql, N'@ControlValue varchar(500)', @ControlValue

    SELECT Name, Sales FROM #Slices ORDER BY Name
    SET @Sql = 'SELECT Name AS ' + QUOTENAME(@Heading) + ', Sales AS ' + QUOTENAME(ISNULL(@UOM, '')) + ' FROM #Slices ORDER BY Name'
    EXEC sp_executesql @Sql
END
