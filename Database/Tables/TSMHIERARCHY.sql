-- The TSMs (territory sales managers) of the hierarchy: UserMaster ids (PartyMasterExcelSheet lists those under the logged-in user).
CREATE TABLE TSMHIERARCHY (
    TSMId varchar(15) NOT NULL,
    -- the outlets of the TSM's universe, which 316's TSM Universe Target imports and its TSM Summary reports against
    Universe int NULL
)
