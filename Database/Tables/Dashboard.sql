CREATE TABLE Dashboard (
    UserId varchar(15) NOT NULL,
    FavouriteId numeric(18,0) NULL,
    ReportId varchar(50) NULL,
    SerialNo int NULL,
    Data varchar(500) NULL,
    Value numeric(18,2) NULL,
    Remark varchar(500) NULL
)
