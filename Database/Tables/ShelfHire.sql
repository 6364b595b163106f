-- The shelves hired from outlets: the outlet (CustomerId, PCustomer's), its owner and mail, the sales rep (SRName) who
-- made the deal, the letter's date, the hire's dates and amount, how and when it is settled, and who is mailed (L1).
CREATE TABLE ShelfHire (
    Id int NOT NULL PRIMARY KEY,
    OutletName varchar(200) NULL,
    CustomerId varchar(15) NULL,
    OwnerName varchar(200) NULL,
    Address varchar(500) NULL,
    EMailIdOfOutlet varchar(200) NULL,
    SRName varchar(100) NULL,
    LetterDated datetime NULL,
    FromDate datetime NULL,
    ToDate datetime NULL,
    ShelfHireAmt numeric(18,2) NULL,
    ModeOfSettlement varchar(100) NULL,
    TimeForSettlement varchar(100) NULL,
    L1EmailID varchar(200) NULL,
    L1Name varchar(100) NULL,
    L1CCEmailId varchar(500) NULL,
    Remark varchar(500) NULL,
    LASTEDITDATE datetime NULL,
    LastEditedById varchar(15) NULL,
    NotificationSendFlag bit NULL,
    NotificationSendDate datetime NULL
)
