-- The alert types (GroupId AlertType) that 301's UserAlertDetails shows a box for: Alias names the column of PUSER,
-- PDistributor and PCustomer that the value is also written to (a 10-digit number; TELEGRAM takes TOKENID|CHATID).
INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, IsDefault) VALUES ('000000000000801', 'AlertType', 'SMS', 'SMS', 0)
INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, IsDefault) VALUES ('000000000000802', 'AlertType', 'Telegram', 'TELEGRAM', 0)
-- The asset type (GroupId AssetType) that 170's Asset Reports chooses when it lists its asset types (by its name, WallBay).
INSERT INTO SubGroupMaster (Id, GroupId, Name, Alias, IsDefault) VALUES ('000000000000901', 'AssetType', 'WallBay', 'WallBay', 0)
