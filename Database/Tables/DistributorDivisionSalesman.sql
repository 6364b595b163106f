CREATE TABLE DistributorDivisionSalesman (
    DistributorId varchar(15) NOT NULL,
    DivisionId varchar(15) NOT NULL,
    UserId varchar(15) NULL,
    AutoDumpMailer bit NULL,
    AutoNewPartyMailer bit NULL
)
