-- A survey's answers, one a question (QuestionID: the question's id, or the id and a suffix after '_').
CREATE TABLE EvaluationQuestionAnswersDetails (
    EvaluationQuestionAnswersMasterID int NOT NULL,
    QuestionID varchar(20) NULL,
    Answers varchar(4000) NULL,
    EvaluationMasterID int NULL
)
