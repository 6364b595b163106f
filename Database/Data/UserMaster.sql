-- The user to log in with: login admin, password admin (compared as stored).
INSERT INTO UserMaster (Id, Name, Address, Pin, Telephone, Fax, Login, Password, Type, EmailId, BranchId, LoginStatus, AreaId, ERPCode, LoginDateTime, IsActive, LASTEDITDATE)
VALUES ('000000000000001', 'Administrator', '', '', '', '', 'admin', 'admin', 0, '', '', 0, '', '', NULL, 1, GETDATE())
