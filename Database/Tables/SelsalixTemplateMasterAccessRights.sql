-- The master templates (SelsalixTemplateMaster) that a user may use, as ControlAccessRights' template tab gives them;
-- who gave each (InsertedBy) and who last saved it again (EditedBy).
CREATE TABLE SelsalixTemplateMasterAccessRights (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SelsalixTemplateMasterId int NULL,
    UserId varchar(15) NULL,
    InsertedBy varchar(15) NULL,
    InsertedDate datetime NULL,
    EditedBy varchar(15) NULL,
    EditedDate datetime NULL
)
