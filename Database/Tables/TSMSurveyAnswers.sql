-- A survey's (TSMSurveyId) answer to a question (QuestionId) about an item (ItemId); its positional insert fixes the order.
CREATE TABLE TSMSurveyAnswers (
    TSMSurveyId int NOT NULL,
    QuestionId int NULL,
    ItemId varchar(15) NULL,
    AnswerValue int NULL,
    CreatedDate datetime NULL
)
