-- A remark on a distributor's customer link (CustomerLink.Id), kept by 079's NewLink.
CREATE TABLE CustomerLinkRemark (
    CustomerLinkId numeric(18,0) NULL,
    Remarks varchar(500) NULL
)
