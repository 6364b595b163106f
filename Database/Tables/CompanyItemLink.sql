-- Item codes of the company's purchases and the item each is linked to (TargetId).
CREATE TABLE CompanyItemLink (
    Code varchar(50) NULL,
    Name varchar(200) NULL,
    TargetId varchar(15) NULL,
    InsertedDate datetime NULL
)
