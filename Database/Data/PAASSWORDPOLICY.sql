-- The administrator under the password policy (when settings' ApplyPasswordPolicy is true): password admin (its MD5).
INSERT INTO PAASSWORDPOLICY (USERID, LOGINID, CURRENTPASSWORD, EXPIRYDATE, ISTEMPPASSWORD, FALSELOGINCOUNT, ISLOCKED) VALUES ('000000000000001', 'admin', '21232f297a57a5a743894a0e4a801fc3', NULL, 0, 0, 0)
