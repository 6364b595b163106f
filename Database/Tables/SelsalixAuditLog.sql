CREATE TABLE SelsalixAuditLog (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserId varchar(15) NULL,
    MasterId varchar(100) NULL,
    ChangeDateTime datetime NULL,
    ControlName varchar(200) NULL,
    ChangeDescription varchar(max) NULL,
    OperationType varchar(50) NULL,
    BeforeValue varchar(max) NULL,
    AfterValue varchar(max) NULL,
    IpAddress varchar(50) NULL,
    SessionId varchar(100) NULL
)
