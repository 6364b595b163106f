-- A user just made in USERMASTER joins the password policy: its MD5 password is kept as a temporary one (changed
-- at the first log in), with no wrong log ins; the message says so and the mail text gives the user the login and
-- password. An error message when the user is already under the policy.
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
    IF EXISTS (SELECT 1 FROM PAASSWORDPOLICY WHERE USERID = @UserID)
    BEGIN
        SET @Msg = 'ERROR: User already exists in the password policy.'
        RETURN
    END
    INSERT INTO PAASSWORDPOLICY (USERID, LOGINID, CURRENTPASSWORD, EXPIRYDATE, ISTEMPPASSWORD, FALSELOGINCOUNT, ISLOCKED)
    VALUES (@UserID, @UserName, @MD5Password, NULL, 1, 0, 0)
    SET @Msg = 'User added successfully.'
    SET @MailMsg = 'Dear ' + ISNULL(@FullName, @UserName) + ', you are registered. Your login is ' + @UserName
        + ' and your password is ' + @Password + '. Please change it at your first log in.'
END
