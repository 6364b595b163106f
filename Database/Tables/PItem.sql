CREATE TABLE PItem (
    ItemId varchar(15) NOT NULL PRIMARY KEY,
    Item varchar(200) NULL,
    ItemAlias varchar(100) NULL,
    BrandId varchar(15) NULL,
    Brand varchar(100) NULL,
    ERPCode varchar(50) NULL,
    ItemSize varchar(50) NULL,
    DivisionId varchar(15) NULL,
    Division varchar(100) NULL,
    DivisionAlias varchar(100) NULL,
    MajorId varchar(15) NULL,
    Major varchar(100) NULL,
    MinorId varchar(15) NULL,
    Minor varchar(100) NULL,
    IsActive bit NULL,
    ClassificationId varchar(15) NULL
)
