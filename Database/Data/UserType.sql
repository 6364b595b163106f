-- The user types; UserMaster.Type holds the Id (the administrator's is 0).
INSERT INTO UserType (Id, UserName, UserGroup) VALUES (0, 'Administrator', 'Selsalix Users')
INSERT INTO UserType (Id, UserName, UserGroup) VALUES (1, 'Salesman', 'Selsalix Users')
