-- A distillery: its user (UserMaster) holds its name.
CREATE TABLE DistilleryMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    UserId varchar(15) NULL,
    -- 170's Distillery Master lists and finds them by these.
    ContactPerson varchar(100) NULL,
    Alias varchar(50) NULL
)
