-- Outlet survey report: the complete surveys of one evaluation (@Report, the report's place in the OutletSurveyReports
-- setting, is its EvaluationMasterID; not a number: every evaluation) made between @FromDate and @ToDate, by the users
-- given (@User, their ids quoted and separated by commas; empty: all), in the state (@State), districts and cities
-- given (@District, @City, names quoted and separated by commas; empty: all). A survey's city is its answer that names
-- a city of OutletSurveyAreaLevel, which gives its district and state. One row a survey: SRNo, Date, Surveyor, State,
-- District, City, then each question of the evaluation (EvaluationQuestionMaster, by id) under its heading, with the
-- survey's answer to it. @UserId (the login's) is taken and not used.
CREATE PROCEDURE prOutletSurveyReport
    @UserId varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @State varchar(100),
    @District varchar(4000),
    @City varchar(4000),
    @User varchar(4000),
    @Report varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Evaluation int = CASE WHEN ISNUMERIC(@Report) = 1 THEN CAST(@Report AS int) END
    SELECT m.ID, m.CreatedDate, u.Id AS SurveyorId, u.Name AS Surveyor,
           (SELECT TOP 1 d.Answers FROM EvaluationQuestionAnswersDetails d
            WHERE d.EvaluationQuestionAnswersMasterID = m.ID AND d.Answers IN (SELECT CityName FROM OutletSurveyAreaLevel)) AS CityName,
           CAST(NULL AS varchar(100)) AS DistrictName, CAST(NULL AS varchar(100)) AS StateName
    INTO #Surveys
    FROM EvaluationQuestionAnswersMaster m
    LEFT JOIN UserMaster u ON u.Id = RIGHT(REPLICATE('0', 15) + CAST(m.EvaluatorID AS varchar(15)), 15)
    WHERE m.EvaluationComplete = 1
      AND (@Evaluation IS NULL OR m.EvaluationMasterID = @Evaluation)
      AND (ISNULL(@FromDate, '') = '' OR m.CreatedDate >= CONVERT(datetime, @FromDate))
      AND (ISNULL(@ToDate, '') = '' OR m.CreatedDate < DATEADD(day, 1, CONVERT(datetime, @ToDate)))

    UPDATE #Surveys SET
        DistrictName = (SELECT TOP 1 a.DistrictName FROM OutletSurveyAreaLevel a WHERE a.CityName = #Surveys.CityName),
        StateName = (SELECT TOP 1 a.StateName FROM OutletSurveyAreaLevel a WHERE a.CityName = #Surveys.CityName)

    DELETE FROM #Surveys
    WHERE (ISNULL(@User, '') <> '' AND CHARINDEX('''' + ISNULL(SurveyorId, '') + '''', @User) = 0)
       OR (ISNULL(@State, '') <> '' AND ISNULL(StateName, '') <> @State)
       OR (ISNULL(@District, '') <> '' AND CHARINDEX('''' + ISNULL(DistrictName, '') + '''', @District) = 0)
       OR (ISNULL(@City, '') <> '' AND CHARINDEX('''' + ISNULL(CityName, '') + '''', @City) = 0)

    DECLARE @Columns nvarchar(max) = '', @Id int, @Heading varchar(500)
    DECLARE @Questions TABLE (Seq int IDENTITY(1,1), Id int, Heading varchar(500))
    INSERT INTO @Questions (Id, Heading)
    SELECT Id, QuestionHeading FROM EvaluationQuestionMaster WHERE @Evaluation IS NULL OR EvaluationMasterID = @Evaluation ORDER BY Id
    DECLARE @Seq int = 1, @Count int = (SELECT COUNT(*) FROM @Questions)
    WHILE @Seq <= @Count
    BEGIN
        SELECT @Id = Id, @Heading = Heading FROM @Questions WHERE Seq = @Seq
        SET @Columns = @Columns + ', (SELECT TOP 1 d.Answers FROM EvaluationQuestionAnswersDetails d WHERE d.EvaluationQuestionAnswersMasterID = s.ID AND d.QuestionID = '''
            + CAST(@Id AS varchar(10)) + ''') AS [' + REPLACE(ISNULL(@Heading, CAST(@Id AS varchar(10))), ']', ']]') + ']'
        SET @Seq = @Seq + 1
    END
    DECLARE @Sql nvarchar(max) = 'SELECT ROW_NUMBER() OVER (ORDER BY s.CreatedDate, s.ID) AS SRNo, REPLACE(CONVERT(varchar(11), s.CreatedDate, 106), '' '', ''-'') AS [Date], '
        + 's.Surveyor, s.StateName AS State, s.DistrictName AS District, s.CityName AS City' + @Columns + ' FROM #Surveys s ORDER BY s.CreatedDate, s.ID'
    EXEC sp_executesql @Sql
END
