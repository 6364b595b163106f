-- The user to log in with: login admin, password admin (kept as its MD5 text, as the log in compares it).
INSERT INTO UserMaster (Id, Name, Address, Pin, Telephone, Fax, Login, Password, Type, EmailId, BranchId, LoginStatus, AreaId, ERPCode, LoginDateTime, IsActive, LASTEDITDATE)
VALUES ('000000000000001', 'Administrator', '', '', '', '', 'admin', '21232f297a57a5a743894a0e4a801fc3', 0, '', '', 0, '', '', NULL, 1, GETDATE())
