-- The password policy's settings: the temporary password's length and days, a password's days, wrong log ins
-- and wrong security answers before the user is locked, whether a security question and a password that
-- follows the policy are required at log in, and the folder of its error log (relative to site/portal/).
INSERT INTO PPASSWORDPOLICYSETTINGS (KeyName, Value) VALUES ('AutoPasswordLength_<8_CHAR', '8')
INSERT INTO PPASSWORDPOLICYSETTINGS (KeyName, Value) VALUES ('PASSWORDTEMPEXPIRYDAY', '1')
INSERT INTO PPASSWORDPOLICYSETTINGS (KeyName, Value) VALUES ('PASSWORDEXPIRYDAYS', '90')
INSERT INTO PPASSWORDPOLICYSETTINGS (KeyName, Value) VALUES ('PASSWORDLOGINLOCKEDLIMIT', '3')
INSERT INTO PPASSWORDPOLICYSETTINGS (KeyName, Value) VALUES ('SEQURITYQUESTIONATTEMPTSALLOWED', '3')
INSERT INTO PPASSWORDPOLICYSETTINGS (KeyName, Value) VALUES ('SEQURITYQUESTIONMANDATORY', 'TRUE')
INSERT INTO PPASSWORDPOLICYSETTINGS (KeyName, Value) VALUES ('PASSWORDPOLICYMANDATORY', 'TRUE')
INSERT INTO PPASSWORDPOLICYSETTINGS (KeyName, Value) VALUES ('LogFilePath', 'Log/')
