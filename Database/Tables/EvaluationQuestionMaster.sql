-- The questions of an evaluation (survey), with their headings.
CREATE TABLE EvaluationQuestionMaster (
    Id int NOT NULL PRIMARY KEY,
    QuestionHeading varchar(500) NULL,
    EvaluationMasterID int NULL,
    -- the text shown under the question
    Descreption varchar(1000) NULL
)
