-- The security question of a user (by login) who has forgotten the password: FORGOTPASSWORD with the question,
-- or LOGIN with why not.
CREATE PROCEDURE pr_GetSecurityQuestionOfUser
    @userId nvarchar(50),
    @Msg nvarchar(200) OUTPUT,
    @PageName nvarchar(200) OUTPUT,
    @questionID int OUTPUT
AS
BEGIN
    DECLARE @Id varchar(15), @Locked bit
    SELECT @Id = USERID, @Locked = ISNULL(ISLOCKED, 0) FROM PAASSWORDPOLICY WHERE LOGINID = @userId
    SELECT @questionID = QUESTIONID FROM PPasswordSecurityAnswer WHERE USERID = @Id
    SET @questionID = ISNULL(@questionID, 0)
    SET @PageName = 'LOGIN'
    IF @Id IS NULL
        SET @Msg = 'User not found.'
    ELSE IF @Locked = 1
        SET @Msg = 'Your account is locked. Please contact the administrator.'
    ELSE IF @questionID = 0
        SET @Msg = 'Security question is not set. Please contact the administrator.'
    ELSE
    BEGIN
        SET @Msg = 'Please answer your security question.'
        SET @PageName = 'FORGOTPASSWORD'
    END
END
