-- The outlets as the mobile ordering app (Torrarix) knows them: the customer and the area code it has there, and the
-- outlet's details that 316's Outlet Attributes Details keeps (its positional insert fixes the order after the identity
-- Id: the customer, owner, manager, distributor, class, type, contract dates, remark and landmark, four values it sets
-- to 0, NULL, 0, 0, of which the NULL is the Torrarix area code, then PAN, risk category, listed on menu, ownership
-- and sourcing).
CREATE TABLE Outlets (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CustomerId varchar(15) NULL,
    OwnerName varchar(100) NULL,
    OwnerPhoneNo varchar(50) NULL,
    OwnerEmailID varchar(100) NULL,
    OwnerDateOfBirth datetime NULL,
    ManagerName varchar(100) NULL,
    ManagerPhoneNo varchar(50) NULL,
    ManagerEmailId varchar(100) NULL,
    ManagerDateOfBirth datetime NULL,
    DefaultDistributor varchar(15) NULL,
    OutletClassificationId int NULL,
    OutletTypeId int NULL,
    ContractStartDate datetime NULL,
    ContractFinishDate datetime NULL,
    Remark varchar(500) NULL,
    Landmark varchar(200) NULL,
    IsSynced int NULL,
    TorrarixAreaID varchar(50) NULL,
    IsDeleted int NULL,
    IsNew int NULL,
    PAN varchar(20) NULL,
    RiskCategory varchar(20) NULL,
    ListedOnMenu varchar(10) NULL,
    Ownership varchar(20) NULL,
    Sourcing varchar(20) NULL
)
