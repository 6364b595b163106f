-- The SalesAdditionalDetails rows as they were before SalesAdditionalDetailsUpdatePopup replaced them, with who did it and when.
CREATE TABLE SalesAdditionalDetailsLog (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    HospitalId varchar(15) NULL,
    SurgeonId varchar(15) NULL,
    SalesRepId varchar(15) NULL,
    Remark varchar(500) NULL,
    -- SalesAdditionalDetails' columns come first, in its order (the log is written as select *, user, date).
    DateOfSurgery datetime NULL,
    LogUserId varchar(15) NULL,
    LogDate datetime NULL
)
