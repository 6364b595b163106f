-- A forgotten password: a right answer to the user's security question (compared without regard to case) sets
-- the temporary password (its MD5) for PASSWORDTEMPEXPIRYDAY days and hands back the mail that tells it; wrong
-- answers count, and lock the user at SEQURITYQUESTIONATTEMPTSALLOWED. Always back to LOGIN.
CREATE PROCEDURE pr_ForgotPassword
    @userId nvarchar(50),
    @QuestionID nvarchar(10),
    @SecurityAnswer nvarchar(500),
    @IpAddress nvarchar(50),
    @newPassword nvarchar(50),
    @MD5NewPassword nvarchar(50),
    @Msg nvarchar(200) OUTPUT,
    @PageName nvarchar(200) OUTPUT,
    @EmailID nvarchar(200) OUTPUT,
    @MailMsg nvarchar(2000) OUTPUT
AS
BEGIN
    DECLARE @Id varchar(15), @Answer varchar(500), @Attempts int, @Allowed int, @Days int
    SELECT @Id = p.USERID, @Answer = a.ANSWER, @Attempts = ISNULL(a.ATTEMPTS, 0)
    FROM PAASSWORDPOLICY p, PPasswordSecurityAnswer a
    WHERE a.USERID = p.USERID AND p.LOGINID = @userId AND a.QUESTIONID = @QuestionID AND ISNULL(p.ISLOCKED, 0) = 0
    SET @PageName = 'LOGIN'
    IF @Id IS NULL
    BEGIN
        SET @Msg = 'Security question is not set, or the user is locked.'
        RETURN
    END
    IF UPPER(LTRIM(RTRIM(@Answer))) <> UPPER(LTRIM(RTRIM(@SecurityAnswer)))
    BEGIN
        SELECT @Allowed = CONVERT(int, Value) FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'SEQURITYQUESTIONATTEMPTSALLOWED'
        SET @Attempts = @Attempts + 1
        UPDATE PPasswordSecurityAnswer SET ATTEMPTS = @Attempts WHERE USERID = @Id
        IF ISNULL(@Allowed, 0) > 0 AND @Attempts >= @Allowed
            UPDATE PAASSWORDPOLICY SET ISLOCKED = 1 WHERE USERID = @Id
        SET @Msg = 'Security answer is wrong.'
        RETURN
    END
    SELECT @Days = CONVERT(int, Value) FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'PASSWORDTEMPEXPIRYDAY'
    UPDATE PPasswordSecurityAnswer SET ATTEMPTS = 0 WHERE USERID = @Id
    UPDATE PAASSWORDPOLICY SET CURRENTPASSWORD = @MD5NewPassword, ISTEMPPASSWORD = 1, FALSELOGINCOUNT = 0, IPADDRESS = @IpAddress,
        EXPIRYDATE = DATEADD(DAY, ISNULL(@Days, 1), GETDATE())
    WHERE USERID = @Id
    SELECT @EmailID = EmailId, @MailMsg = 'Dear ' + ISNULL(Name, Login) + ', your temporary password is ' + @newPassword
        + '. Please change it when you log in.'
    FROM USERMASTER WHERE Id = @Id
    SET @Msg = 'Please check email for new password.'
END
