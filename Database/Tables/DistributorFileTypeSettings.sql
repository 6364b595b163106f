-- Each distributor's import settings: whether its files are imported as differentials, and from which date.
CREATE TABLE DistributorFileTypeSettings (
    DistributorId varchar(15) NOT NULL,
    IsDifferentialImport bit NULL,
    DiffCutOffDate datetime NULL
)
