CREATE TABLE GroupApplicability (
    Applicable varchar(50) NOT NULL,
    GroupId varchar(50) NOT NULL
)
