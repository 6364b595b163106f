CREATE TABLE AuditTrail (
    SessionId varchar(100) NULL,
    UserId varchar(15) NULL,
    LoginDateTime datetime NULL,
    IPAddress varchar(50) NULL
)
