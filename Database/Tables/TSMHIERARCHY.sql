-- The TSMs (territory sales managers) of the hierarchy: UserMaster ids (PartyMasterExcelSheet lists those under the logged-in user).
CREATE TABLE TSMHIERARCHY (
    TSMId varchar(15) NOT NULL
)
