-- The modules that the audit log report (286's SelsalixAuditLogReport) filters on: a name, and the page (the audit
-- log's ControlName) whose entries it holds.
CREATE TABLE AuditLogReportControl (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ModuleName varchar(100) NULL,
    ControlName varchar(200) NULL
)
