-- 170's TSM Survey Entry, once a brand's answers are written: the survey's (@TSMSurveyId) answers about the items of
-- the brand @BrandId to questions that are no longer active (TSMQuestion.IsActive 0) are cleared.
CREATE PROCEDURE prUpdateInactiveTSMQuestion
    @TSMSurveyId int,
    @BrandId varchar(15)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE TSMSurveyAnswers SET AnswerValue = NULL
    WHERE TSMSurveyId = @TSMSurveyId
      AND ItemId IN (SELECT ItemId FROM PItem WHERE BrandId = @BrandId)
      AND QuestionId IN (SELECT Id FROM TSMQuestion WHERE ISNULL(IsActive, 0) = 0)
END
