-- The asset activities that the pages look up by name.
INSERT INTO ActivityMaster (Id, Name) VALUES (1, 'Alloted')
INSERT INTO ActivityMaster (Id, Name) VALUES (2, 'Returned')
INSERT INTO ActivityMaster (Id, Name) VALUES (3, 'Assetswap')
INSERT INTO ActivityMaster (Id, Name) VALUES (4, 'Userswapped')
INSERT INTO ActivityMaster (Id, Name) VALUES (5, 'Firstlogin')
INSERT INTO ActivityMaster (Id, Name) VALUES (6, 'Accessprovided')
INSERT INTO ActivityMaster (Id, Name) VALUES (7, 'AccessRemoved')
