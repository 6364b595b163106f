-- A user's security question and answer (one a user), and the wrong answers given since the last right one.
CREATE TABLE PPasswordSecurityAnswer (
    USERID varchar(15) NOT NULL PRIMARY KEY,
    QUESTIONID int NULL,
    ANSWER varchar(500) NULL,
    ATTEMPTS int NULL
)
