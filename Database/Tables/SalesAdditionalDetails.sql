-- The hospital, surgeon and sales representative (and a remark) recorded for a distributor's sales voucher.
CREATE TABLE SalesAdditionalDetails (
    DistributorId varchar(15) NULL,
    VoucherNumber varchar(50) NULL,
    HospitalId varchar(15) NULL,
    SurgeonId varchar(15) NULL,
    SalesRepId varchar(15) NULL,
    Remark varchar(500) NULL,
    -- The date of the surgery the voucher's items were sold for (100's SalesAdditionalDetails).
    DateOfSurgery datetime NULL
)
