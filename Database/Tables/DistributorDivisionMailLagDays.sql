CREATE TABLE DistributorDivisionMailLagDays (
    DivisionId varchar(15) NOT NULL,
    DistributorId varchar(15) NOT NULL,
    LagDays varchar(10) NULL,
    InsertDate datetime NULL,
    LoginId varchar(50) NULL
)
