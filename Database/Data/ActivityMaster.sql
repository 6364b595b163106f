-- The activities that AssetActivityProvider records when it gives users access and takes it away.
INSERT INTO ActivityMaster (Id, Name) VALUES (1, 'Accessprovided')
INSERT INTO ActivityMaster (Id, Name) VALUES (2, 'AccessRemoved')
