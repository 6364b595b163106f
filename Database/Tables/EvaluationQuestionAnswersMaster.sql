-- A survey (evaluation) filled in: who filled it in (EvaluatorID, the user's id as a number) and for whom, when, where
-- (latitude, longitude), which evaluation it answers and whether it is complete.
CREATE TABLE EvaluationQuestionAnswersMaster (
    ID int NOT NULL PRIMARY KEY,
    EvaluatorID int NULL,
    UserId varchar(15) NULL,
    CreatedDate datetime NULL,
    ModifiedDate datetime NULL,
    EvaluationComplete bit NULL,
    Latitude varchar(50) NULL,
    Longitude varchar(50) NULL,
    EvaluationMasterID int NULL
)
