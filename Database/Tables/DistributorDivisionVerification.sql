CREATE TABLE DistributorDivisionVerification (
    DistributorId varchar(15) NOT NULL,
    DivisionId varchar(15) NOT NULL,
    IsValidated bit NULL,
    ValidatedFromDate datetime NULL
)
