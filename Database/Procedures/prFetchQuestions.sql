-- 170's TSM Survey Entry: the survey questions about one brand's items at an outlet, as the page draws them. Columns:
-- RowType, QuestionId, Question, AnswerType (1 choice, 2 number, 4 shown only), Options and OptionValues (the choices'
-- captions and values, comma-separated), SeqNo, then a column an item of the brand @BrandId marked for the survey
-- (PItem.TSMRelevance), named by the item. The first row (RowType ITEMID) holds each item's id in its column; then a
-- row a question (@Flag 1, as the page passes: the active ones, by SeqNo) with the answer that the survey of @UserId
-- at the outlet @CustomerId on @VisitDate already holds for each item.
CREATE PROCEDURE prFetchQuestions
    @UserId varchar(15),
    @BrandId varchar(15),
    @CustomerId varchar(15),
    @Flag int,
    @VisitDate varchar(30)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @SurveyId int, @n int, @ItemId varchar(15), @Name nvarchar(200), @Ids nvarchar(max), @Cols nvarchar(max), @sql nvarchar(max)
    SELECT @SurveyId = MAX(ID) FROM TSMSurvey WHERE TSMID = @UserId AND OutletId = @CustomerId AND VisitDate = CONVERT(datetime, @VisitDate)

    SELECT ItemId, Item, ROW_NUMBER() OVER (ORDER BY ItemId) AS ColNo
    INTO #Items
    FROM PItem
    WHERE BrandId = @BrandId AND TSMRelevance = 1 AND ISNULL(IsActive, 1) = 1

    SELECT Id, Question, AnswerType, Options, OptionValues, SeqNo
    INTO #Questions
    FROM TSMQuestion
    WHERE @Flag <> 1 OR IsActive = 1

    SET @Ids = N''
    SET @Cols = N''
    SELECT @n = MIN(ColNo) FROM #Items
    WHILE @n IS NOT NULL
    BEGIN
        SELECT @ItemId = ItemId, @Name = REPLACE(ISNULL(Item, ItemId), ']', ']]') FROM #Items WHERE ColNo = @n
        SET @Ids = @Ids + N', ''' + REPLACE(@ItemId, '''', '''''') + N''' AS [' + @Name + N']'
        SET @Cols = @Cols + N', (SELECT CONVERT(varchar(15), a.AnswerValue) FROM TSMSurveyAnswers a WHERE a.TSMSurveyId = '
            + CONVERT(nvarchar(10), ISNULL(@SurveyId, 0)) + N' AND a.QuestionId = q.Id AND a.ItemId = ''' + REPLACE(@ItemId, '''', '''''') + N''') AS [' + @Name + N']'
        SELECT @n = MIN(ColNo) FROM #Items WHERE ColNo > @n
    END
    SET @sql = N'SELECT ''ITEMID'' AS RowType, 0 AS QuestionId, '''' AS Question, 0 AS AnswerType, '''' AS Options, '''' AS OptionValues, 0 AS SeqNo' + @Ids
        + N' UNION ALL SELECT ''QUESTION'', q.Id, q.Question, q.AnswerType, q.Options, q.OptionValues, q.SeqNo' + @Cols
        + N' FROM #Questions q ORDER BY SeqNo, QuestionId'
    EXEC sp_executesql @sql

    DROP TABLE #Questions
    DROP TABLE #Items
END
