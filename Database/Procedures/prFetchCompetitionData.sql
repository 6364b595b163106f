-- 170's TSM Survey Entry, its competition grid: a row a competition category (SubGroupMaster's ITEMSUBGROUP rows, by
-- name): Id, Name, Type (ITEMGROUP would mark a heading), Alias, CompetitionId, SECONDARYVOLUME (the monthly sell
-- volume that the survey @TSMSurveyId holds for it) and PROMOTION1 … PROMOTIONn (n: the PROMOTION setting), the
-- promotions that the survey found running on it in turn, the 'None' promotion where there are fewer.
CREATE PROCEDURE prFetchCompetitionData
    @TSMSurveyId int
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @n int, @Count int, @None int, @Cols nvarchar(max), @sql nvarchar(max)
    SELECT @Count = CONVERT(int, Name) FROM Settings WHERE Id = 'PROMOTION' AND ISNULL(Name, '') <> ''
    SELECT @None = MIN(Id) FROM Promotion WHERE Name = 'None'

    SELECT c.ID, c.SubGroupId, c.MonthlySellVolume
    INTO #Competition
    FROM Competition c
    WHERE c.TsmSurveyId = @TSMSurveyId

    SELECT a.CompetitionId, a.PromotionId, ROW_NUMBER() OVER (PARTITION BY a.CompetitionId ORDER BY a.PromotionId) AS Slot
    INTO #Answers
    FROM CompetitionPromotionsAnswers a
    WHERE a.CompetitionId IN (SELECT ID FROM #Competition)

    SET @Cols = N''
    SET @n = 1
    WHILE @n <= ISNULL(@Count, 0)
    BEGIN
        SET @Cols = @Cols + N', ISNULL((SELECT a.PromotionId FROM #Answers a WHERE a.CompetitionId = c.ID AND a.Slot = ' + CONVERT(nvarchar(10), @n)
            + N'), ' + CONVERT(nvarchar(10), ISNULL(@None, 0)) + N') AS PROMOTION' + CONVERT(nvarchar(10), @n)
        SET @n = @n + 1
    END
    SET @sql = N'SELECT s.Id, s.Name, s.GroupId AS Type, s.Alias, c.ID AS CompetitionId, CONVERT(varchar(30), c.MonthlySellVolume) AS SECONDARYVOLUME' + @Cols
        + N' FROM SubGroupMaster s LEFT JOIN #Competition c ON c.SubGroupId = s.Id WHERE s.GroupId = ''ITEMSUBGROUP'' ORDER BY s.Name'
    EXEC sp_executesql @sql

    DROP TABLE #Answers
    DROP TABLE #Competition
END
