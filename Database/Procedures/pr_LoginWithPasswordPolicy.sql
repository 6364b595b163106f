-- Log in under the password policy: checks the MD5 of the password against PAASSWORDPOLICY, counts wrong ones
-- (locking the user at PASSWORDLOGINLOCKEDLIMIT), and names the page to go to: CHANGEPASSWORD for a temporary or
-- expired password or one that does not follow the policy (PASSWORDPOLICYMANDATORY), SECURITYQUESTION when the
-- user has none and one is required (SEQURITYQUESTIONMANDATORY), else HOMEPAGE; LOGIN when refused.
CREATE PROCEDURE pr_LoginWithPasswordPolicy
    @UserId nvarchar(50),
    @Password nvarchar(50),
    @Md5 nvarchar(50),
    @IpAddress nvarchar(50),
    @IsFollowsPasswordPolicy nvarchar(10),
    @IsJALTELIOPortal bit,
    @Msg nvarchar(200) OUTPUT,
    @PageName nvarchar(200) OUTPUT
AS
BEGIN
    DECLARE @Id varchar(15), @Current varchar(50), @Expiry datetime, @Temp bit, @Locked bit, @Count int, @Limit int
    SELECT @Id = USERID, @Current = CURRENTPASSWORD, @Expiry = EXPIRYDATE, @Temp = ISNULL(ISTEMPPASSWORD, 0),
           @Locked = ISNULL(ISLOCKED, 0), @Count = ISNULL(FALSELOGINCOUNT, 0)
    FROM PAASSWORDPOLICY WHERE LOGINID = @UserId
    SET @PageName = 'LOGIN'
    IF @Id IS NULL
    BEGIN
        SET @Msg = 'Please check your credentials.'
        RETURN
    END
    IF @Locked = 1
    BEGIN
        SET @Msg = 'Your account is locked. Please contact the administrator.'
        RETURN
    END
    IF @Current IS NULL OR @Current <> @Md5
    BEGIN
        SELECT @Limit = CONVERT(int, Value) FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'PASSWORDLOGINLOCKEDLIMIT'
        SET @Count = @Count + 1
        UPDATE PAASSWORDPOLICY SET FALSELOGINCOUNT = @Count,
            ISLOCKED = CASE WHEN ISNULL(@Limit, 0) > 0 AND @Count >= @Limit THEN 1 ELSE 0 END
        WHERE USERID = @Id
        SET @Msg = CASE WHEN ISNULL(@Limit, 0) > 0 AND @Count >= @Limit THEN 'Your account is locked. Please contact the administrator.'
                        ELSE 'Please check your credentials.' END
        RETURN
    END
    UPDATE PAASSWORDPOLICY SET FALSELOGINCOUNT = 0, LASTLOGINDATE = GETDATE(), IPADDRESS = @IpAddress WHERE USERID = @Id
    IF @Temp = 1 OR (@Expiry IS NOT NULL AND @Expiry <= GETDATE())
    BEGIN
        SET @Msg = 'Your password has expired. Please change your password.'
        SET @PageName = 'CHANGEPASSWORD'
    END
    ELSE IF @IsFollowsPasswordPolicy <> 'True'
        AND EXISTS (SELECT 1 FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'PASSWORDPOLICYMANDATORY' AND Value = 'TRUE')
    BEGIN
        SET @Msg = 'Your password does not follow the password policy. Please change your password.'
        SET @PageName = 'CHANGEPASSWORD'
    END
    ELSE IF NOT EXISTS (SELECT 1 FROM PPasswordSecurityAnswer WHERE USERID = @Id)
        AND EXISTS (SELECT 1 FROM PPASSWORDPOLICYSETTINGS WHERE KeyName = 'SEQURITYQUESTIONMANDATORY' AND Value = 'TRUE')
    BEGIN
        SET @Msg = 'Please set your security question.'
        SET @PageName = 'SECURITYQUESTION'
    END
    ELSE
    BEGIN
        SET @Msg = 'Logged in successfully.'
        SET @PageName = 'HOMEPAGE'
    END
END
