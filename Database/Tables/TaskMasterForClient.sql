-- The task engine's tasks (207's HelpDesk): each client's tasks, their activity type (DesktopEXE runs a program on the
-- client's machine; others take values), the statement that the values are appended to, and the user types
-- (UserMaster.Type, comma separated) that may run them (empty: every user).
CREATE TABLE TaskMasterForClient (
    TaskMasterId int NOT NULL,
    ClientId varchar(15) NULL,
    ClientAlias varchar(50) NULL,
    TaskName varchar(200) NULL,
    ActivityType varchar(50) NULL,
    TaskForExecution varchar(1000) NULL,
    UserTypes varchar(100) NULL
)
