-- A survey's answers, one a question (QuestionID: the question's id, or the id and a suffix after '_').
CREATE TABLE EvaluationQuestionAnswersDetails (
    -- the answer's own number: EvaluationDetails reads the columns by place (SELECT *: 0 the ID, 3 Answers, 5 the attachments)
    ID int IDENTITY(1,1) NOT NULL,
    EvaluationQuestionAnswersMasterID int NOT NULL,
    QuestionID varchar(20) NULL,
    Answers varchar(4000) NULL,
    EvaluationMasterID int NULL,
    -- the names of the answer's attached pictures, comma-separated (IMPORTPATH's SurveyDocument folder)
    IsAttachmentDetails varchar(4000) NULL
)
