-- A user (Id @UserID, login @UserName) comes under the password policy with @Password as a temporary password
-- (its MD5 kept, for PASSWORDTEMPEXPIRYDAY days; a user already under it gets the new one and is unlocked), and
-- the mail that tells it.
CREATE PROCEDURE pr_AddNewUser
    @UserID nvarchar(15),
    @UserName nvarchar(50),
    @FullName nvarchar(200),
    @Password nvarchar(50),
    @MD5Password nvarchar(50),
    @Msg nvarchar(200) OUTPUT,
    @MailMsg nvarchar(2000) OUTPUT
AS
BEGIN
    DECLARE @Days int
    SELECT @Days = CONVERT(int, Value) FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'PASSWORDTEMPEXPIRYDAY'
    IF EXISTS (SELECT 1 FROM PAASSWORDPOLICY WHERE USERID = @UserID)
        UPDATE PAASSWORDPOLICY SET LOGINID = @UserName, CURRENTPASSWORD = @MD5Password, ISTEMPPASSWORD = 1, FALSELOGINCOUNT = 0,
            ISLOCKED = 0, EXPIRYDATE = DATEADD(DAY, ISNULL(@Days, 1), GETDATE())
        WHERE USERID = @UserID
    ELSE
        INSERT INTO PAASSWORDPOLICY (USERID, LOGINID, CURRENTPASSWORD, EXPIRYDATE, ISTEMPPASSWORD, FALSELOGINCOUNT, ISLOCKED)
        VALUES (@UserID, @UserName, @MD5Password, DATEADD(DAY, ISNULL(@Days, 1), GETDATE()), 1, 0, 0)
    SET @MailMsg = 'Dear ' + ISNULL(@FullName, @UserName) + ', your login is ' + @UserName + ' and your temporary password is '
        + @Password + '. Please change it when you log in.'
    SET @Msg = 'User added successfully in password policy.'
END
