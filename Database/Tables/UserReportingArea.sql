-- The area (SubGroupMaster Id) a user reports on.
CREATE TABLE UserReportingArea (
    UserId varchar(15) NOT NULL,
    AreaId varchar(15) NOT NULL
)
