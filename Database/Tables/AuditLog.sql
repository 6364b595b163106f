CREATE TABLE AuditLog (
    SessionId varchar(100) NULL,
    UserId varchar(15) NULL,
    LogOfChanges varchar(max) NULL,
    TimeOfChanges datetime NULL
)
