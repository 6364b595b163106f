-- 136's Performance Evaluation Report (EvaluationReport.aspx): the evaluations filled in from @FromDate to @ToDate
-- (101's EvaluationDetails writes them), each with its evaluation, the evaluator (EvaluatorID, the user's id as a
-- number), the executive evaluated, the date, whether it is complete and how many questions were answered.
-- @UserId: the login; @Filter: sent empty by the page.
CREATE PROCEDURE prPerformanceEvaluationReport
    @UserId varchar(15),
    @FromDate varchar(20),
    @ToDate varchar(20),
    @Filter varchar(4000)
AS
BEGIN
    SELECT em.Name AS Evaluation, ev.Name AS Evaluator, ex.Name AS Executive,
        CONVERT(varchar(11), m.CreatedDate, 106) AS [Evaluation Date],
        CASE WHEN m.EvaluationComplete = 1 THEN 'Complete' ELSE 'Incomplete' END AS Status,
        (SELECT COUNT(*) FROM EvaluationQuestionAnswersDetails d WHERE d.EvaluationQuestionAnswersMasterID = m.ID AND ISNULL(d.Answers, '') <> '') AS Answers
    FROM EvaluationQuestionAnswersMaster m
    LEFT JOIN EvaluationMaster em ON em.Id = m.EvaluationMasterID
    LEFT JOIN UserMaster ev ON CAST(ev.Id AS bigint) = m.EvaluatorID
    LEFT JOIN UserMaster ex ON ex.Id = m.UserId
    WHERE m.CreatedDate >= CONVERT(datetime, @FromDate) AND m.CreatedDate < DATEADD(day, 1, CONVERT(datetime, @ToDate))
    ORDER BY m.CreatedDate, ex.Name
END
