-- An administrator's reset of a login's password (PasswordPolicyRepository.ResetPassowrd, 271's AdminPasswordReset):
-- the temporary password (its MD5) for PASSWORDTEMPEXPIRYDAY days, the user unlocked and the wrong log ins forgotten;
-- a whole module reset also drops the security answer, which the user then sets again. Hands back the mail that
-- tells the password; a login not under the policy gets a message and no mail.
CREATE PROCEDURE pr_AdminResetPassword
    @userId nvarchar(50),
    @IpAddress nvarchar(50),
    @isHoleModuleReset bit,
    @newPassword nvarchar(50),
    @MD5NewPassword nvarchar(50),
    @Msg nvarchar(200) OUTPUT,
    @PageName nvarchar(200) OUTPUT,
    @EmailID nvarchar(200) OUTPUT,
    @MailMsg nvarchar(2000) OUTPUT
AS
BEGIN
    DECLARE @Id varchar(15), @Days int
    SELECT @Id = USERID FROM PAASSWORDPOLICY WHERE LOGINID = @userId
    SET @PageName = 'LOGIN'
    IF @Id IS NULL
    BEGIN
        SET @Msg = 'User is not under the password policy.'
        RETURN
    END
    SELECT @Days = CONVERT(int, Value) FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'PASSWORDTEMPEXPIRYDAY'
    UPDATE PAASSWORDPOLICY SET CURRENTPASSWORD = @MD5NewPassword, ISTEMPPASSWORD = 1, FALSELOGINCOUNT = 0, ISLOCKED = 0,
        IPADDRESS = @IpAddress, EXPIRYDATE = DATEADD(DAY, ISNULL(@Days, 1), GETDATE())
    WHERE USERID = @Id
    IF @isHoleModuleReset = 1
        DELETE FROM PPasswordSecurityAnswer WHERE USERID = @Id
    SELECT @EmailID = EmailId, @MailMsg = 'Dear ' + ISNULL(Name, Login) + ', your password has been reset. Your temporary password is '
        + @newPassword + '. Please change it when you log in.'
    FROM USERMASTER WHERE Id = @Id
    SET @Msg = 'Please check email for new password.'
END
