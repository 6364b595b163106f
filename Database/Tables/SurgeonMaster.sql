-- The surgeons (name, ERP code, contact, e-mail) and the area each works in; SurgeonDetails.aspx adds them without an Id.
CREATE TABLE SurgeonMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SurgeonName varchar(100) NULL,
    ERPCode varchar(50) NULL,
    ContactNo varchar(50) NULL,
    EmailId varchar(100) NULL,
    AreaId varchar(15) NULL
)
