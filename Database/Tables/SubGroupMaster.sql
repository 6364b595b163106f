CREATE TABLE SubGroupMaster (
    Id varchar(15) NOT NULL,
    GroupId varchar(50) NOT NULL,
    Name varchar(200) NULL,
    Alias varchar(200) NULL,
    IsDefault bit NULL,
    ERPCode varchar(50) NULL,
    LASTEDITDATE datetime NULL,
    InsertedDate datetime NULL
)
