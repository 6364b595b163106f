-- A distillery: its user (UserMaster) holds its name.
CREATE TABLE DistilleryMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    UserId varchar(15) NULL
)
