-- A user (by login) picks a security question and gives its answer; then back to LOGIN.
CREATE PROCEDURE pr_SetSecurityQuestionAnswer
    @userId nvarchar(50),
    @questionId nvarchar(10),
    @answer nvarchar(500),
    @Msg nvarchar(200) OUTPUT,
    @PageName nvarchar(200) OUTPUT
AS
BEGIN
    DECLARE @Id varchar(15)
    SELECT @Id = USERID FROM PAASSWORDPOLICY WHERE LOGINID = @userId
    IF @Id IS NULL
    BEGIN
        SET @Msg = 'User not found.'
        SET @PageName = 'LOGIN'
        RETURN
    END
    IF NOT EXISTS (SELECT 1 FROM pPasswordSecurityQuestion WHERE Id = @questionId)
    BEGIN
        SET @Msg = 'Please select a security question.'
        SET @PageName = 'SECURITYQUESTION'
        RETURN
    END
    DELETE FROM PPasswordSecurityAnswer WHERE USERID = @Id
    INSERT INTO PPasswordSecurityAnswer (USERID, QUESTIONID, ANSWER, ATTEMPTS) VALUES (@Id, @questionId, @answer, 0)
    SET @Msg = 'Security answer saved successfully. Please log in.'
    SET @PageName = 'LOGIN'
END
