CREATE TABLE CustomerDetails (
    CustomerId varchar(15) NULL,
    GroupId varchar(50) NULL,
    SubGroupId varchar(15) NULL
)
