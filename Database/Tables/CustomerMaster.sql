CREATE TABLE CustomerMaster (
    Id varchar(15) NOT NULL PRIMARY KEY,
    UserId varchar(15) NULL,
    -- The customer's group firm (GroupFirmMaster), cleared when 127's AddGroupFirmMaster deletes the firm.
    GroupFirmId varchar(15) NULL
)
