-- An evaluation (survey): its name, shown over its questions.
CREATE TABLE EvaluationMaster (
    Id int NOT NULL PRIMARY KEY,
    Name varchar(200) NULL
)
