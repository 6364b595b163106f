-- A user's validation of a file that the file inspection (IFI) tool read (199's IFIApprovedDataApplicableForValidation):
-- the file's LogId, Action 1 approved or 2 rejected, the user, the remark and when.
CREATE TABLE IMP_ValidationActionLog (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    LogId int NULL,
    Action smallint NULL,
    UserId int NULL,
    Remark varchar(500) NULL,
    InsertDateTime datetime NULL
)
