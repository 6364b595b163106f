INSERT INTO DepreciationType (Id, DepreciationType) VALUES ('000000000000001', 'Straight Line')
INSERT INTO DepreciationType (Id, DepreciationType) VALUES ('000000000000002', 'Written Down Value')
