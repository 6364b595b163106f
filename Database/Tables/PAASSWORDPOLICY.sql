-- The password policy's users: the MD5 of the current password, when it expires, whether it is a temporary
-- one (given by an administrator or by a forgotten-password answer), and the wrong log ins that lock it.
CREATE TABLE PAASSWORDPOLICY (
    USERID varchar(15) NOT NULL PRIMARY KEY,
    LOGINID varchar(50) NULL,
    CURRENTPASSWORD varchar(50) NULL,
    EXPIRYDATE datetime NULL,
    ISTEMPPASSWORD bit NULL,
    FALSELOGINCOUNT int NULL,
    ISLOCKED bit NULL,
    LASTLOGINDATE datetime NULL,
    IPADDRESS varchar(50) NULL
)
