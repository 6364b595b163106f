-- A signed-in user (by login) gives a new answer to the security question.
CREATE PROCEDURE pr_EditSecurityQuestionAnswer
    @userId nvarchar(50),
    @questionId int,
    @answer nvarchar(500),
    @Msg nvarchar(200) OUTPUT,
    @PageName nvarchar(200) OUTPUT
AS
BEGIN
    DECLARE @Id varchar(15)
    SELECT @Id = USERID FROM PAASSWORDPOLICY WHERE LOGINID = @userId
    UPDATE PPasswordSecurityAnswer SET QUESTIONID = @questionId, ANSWER = @answer, ATTEMPTS = 0 WHERE USERID = @Id
    IF @@ROWCOUNT = 0
    BEGIN
        SET @Msg = 'Security question is not set.'
        SET @PageName = 'LOGIN'
        RETURN
    END
    SET @Msg = 'Security answer updated successfully.'
    SET @PageName = 'EDITSECURITYANSWER'
END
