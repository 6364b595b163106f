CREATE TABLE BranchDivisionItem (
    BranchId varchar(15) NULL,
    DivisionId varchar(15) NULL,
    ItemId varchar(15) NULL
)
