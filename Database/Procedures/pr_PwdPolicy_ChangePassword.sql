-- Change of a password under the policy: the current password's MD5 must match and the new one differ; the new
-- one is kept for PASSWORDEXPIRYDAYS (none when 0). Then SECURITYQUESTION when the user has none and one is
-- required, else CHANGEPASSWORD; the user's mail address and a mail about the change are handed back.
CREATE PROCEDURE pr_PwdPolicy_ChangePassword
    @userId nvarchar(50),
    @oldPassword nvarchar(50),
    @newPassword nvarchar(50),
    @MD5OldPassord nvarchar(50),
    @MD5NewPassword nvarchar(50),
    @Msg nvarchar(200) OUTPUT,
    @PageName nvarchar(200) OUTPUT,
    @EmailID nvarchar(200) OUTPUT,
    @MailMsg nvarchar(2000) OUTPUT
AS
BEGIN
    DECLARE @Id varchar(15), @Current varchar(50), @Days int
    SELECT @Id = USERID, @Current = CURRENTPASSWORD FROM PAASSWORDPOLICY WHERE LOGINID = @userId
    SET @PageName = 'CHANGEPASSWORD'
    IF @Id IS NULL
    BEGIN
        SET @Msg = 'User not found.'
        SET @PageName = 'LOGIN'
        RETURN
    END
    IF @Current IS NULL OR @Current <> @MD5OldPassord
    BEGIN
        SET @Msg = 'Current password is incorrect.'
        RETURN
    END
    IF @MD5NewPassword = @Current
    BEGIN
        SET @Msg = 'New password must differ from the current password.'
        RETURN
    END
    SELECT @Days = CONVERT(int, Value) FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'PASSWORDEXPIRYDAYS'
    UPDATE PAASSWORDPOLICY SET CURRENTPASSWORD = @MD5NewPassword, ISTEMPPASSWORD = 0, FALSELOGINCOUNT = 0,
        EXPIRYDATE = CASE WHEN ISNULL(@Days, 0) > 0 THEN DATEADD(DAY, @Days, GETDATE()) ELSE NULL END
    WHERE USERID = @Id
    SELECT @EmailID = EmailId, @MailMsg = 'Dear ' + ISNULL(Name, Login) + ', your password was changed on '
        + CONVERT(varchar(20), GETDATE(), 120) + '.'
    FROM USERMASTER WHERE Id = @Id
    SET @Msg = 'Password changed successfully.'
    IF NOT EXISTS (SELECT 1 FROM PPasswordSecurityAnswer WHERE USERID = @Id)
        AND EXISTS (SELECT 1 FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'SEQURITYQUESTIONMANDATORY' AND Value = 'TRUE')
        SET @PageName = 'SECURITYQUESTION'
END
