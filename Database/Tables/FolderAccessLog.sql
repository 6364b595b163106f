-- What each user uploaded to or deleted from a server folder through 109's FolderExplorer (the file's path).
CREATE TABLE FolderAccessLog (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    UserId varchar(50) NULL,
    IPAddress varchar(50) NULL,
    ActionDateTime datetime NULL,
    ActionType varchar(20) NULL,
    ActionDescription varchar(1000) NULL
)
