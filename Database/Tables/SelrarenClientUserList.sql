-- The executives registered with the Selraren mobile app's client (ClientID, settings SelrarenClientID), activated
-- or deactivated, and their device, by 239's BranchWiseExecutive.
CREATE TABLE SelrarenClientUserList (
    UserID int NULL,
    Name varchar(100) NULL,
    LoginID varchar(50) NULL,
    Password varchar(50) NULL,
    DeviceID varchar(100) NULL,
    ClientID varchar(50) NULL,
    AreaID int NULL,
    IsActive bit NULL,
    InsertedDate datetime NULL,
    LastEditDate datetime NULL
)
