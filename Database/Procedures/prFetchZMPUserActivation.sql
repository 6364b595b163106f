-- The users below @LoginId (OrganizationTree) and their activation in the salesmen's mobile app, written from its
-- callers (092's SelsalixMiniPlusUserActivationMaster, 251's and 285's BranchWiseExecutive).
-- @Mode 0: the users of the status @SelectionType (1 all, 2 active, 3 inactive, 4 blank: IsActive not set), only
-- those of the comma separated ids @SelectedUser when it is not empty: ID, Name, Selected (active; the callers
-- write it by position, so it stays the third column), UserParentId (1: a user others report to), Login.
-- @Mode 1: the comma separated ids of the lists are activated (@ActiveParent, @ActiveSalesman) or deactivated
-- (@InActiveParent, @InActiveSalesman); answers the users changed, as the app's user service takes them (UserID,
-- Name, UserParentId, LoginID, Password, AreaID, IsActive), and 'TRUE' when there were any ('FALSE' otherwise).
CREATE PROCEDURE prFetchZMPUserActivation
    @LoginId varchar(15),
    @SelectionType int,
    @SelectedUser varchar(max),
    @Mode int,
    @ActiveParent varchar(max) = '',
    @InActiveParent varchar(max) = '',
    @ActiveSalesman varchar(max) = '',
    @InActiveSalesman varchar(max) = ''
AS
BEGIN
    SET NOCOUNT ON
    IF @Mode = 0
    BEGIN
        SELECT u.Id AS ID, u.Name, CAST(ISNULL(u.IsActive, 0) AS bit) AS Selected,
            CASE WHEN EXISTS (SELECT 1 FROM OrganizationTree o WHERE o.ParentId = u.Id) THEN 1 ELSE 0 END AS UserParentId,
            u.Login
        FROM UserMaster u
        WHERE u.Id IN (SELECT UserCode FROM fnGetUserChildren(@LoginId) WHERE UserCode <> @LoginId)
          AND (@SelectedUser = '' OR CHARINDEX(',' + u.Id + ',', ',' + @SelectedUser + ',') > 0)
          AND (@SelectionType = 1 OR (@SelectionType = 2 AND u.IsActive = 1)
               OR (@SelectionType = 3 AND u.IsActive = 0) OR (@SelectionType = 4 AND u.IsActive IS NULL))
        ORDER BY u.Name
    END
    ELSE
    BEGIN
        DECLARE @Active varchar(max), @InActive varchar(max), @Parent varchar(max)
        SET @Active = ',' + ISNULL(@ActiveParent, '') + ',' + ISNULL(@ActiveSalesman, '') + ','
        SET @InActive = ',' + ISNULL(@InActiveParent, '') + ',' + ISNULL(@InActiveSalesman, '') + ','
        SET @Parent = ',' + ISNULL(@ActiveParent, '') + ',' + ISNULL(@InActiveParent, '') + ','

        CREATE TABLE #Changed (Id varchar(15), IsActive bit)
        INSERT INTO #Changed (Id, IsActive)
        SELECT UserCode, CASE WHEN CHARINDEX(',' + UserCode + ',', @Active) > 0 THEN 1 ELSE 0 END
        FROM fnGetUserChildren(@LoginId)
        WHERE UserCode <> @LoginId
          AND (CHARINDEX(',' + UserCode + ',', @Active) > 0 OR CHARINDEX(',' + UserCode + ',', @InActive) > 0)

        UPDATE UserMaster SET IsActive = (SELECT c.IsActive FROM #Changed c WHERE c.Id = UserMaster.Id), LASTEDITDATE = GETDATE()
        WHERE Id IN (SELECT Id FROM #Changed)

        SELECT u.Id AS UserID, u.Name, CASE WHEN CHARINDEX(',' + u.Id + ',', @Parent) > 0 THEN 1 ELSE 0 END AS UserParentId,
            u.Login AS LoginID, u.Password, u.AreaId AS AreaID, c.IsActive
        FROM UserMaster u INNER JOIN #Changed c ON c.Id = u.Id
        ORDER BY u.Name
        SELECT CASE WHEN EXISTS (SELECT 1 FROM #Changed) THEN 'TRUE' ELSE 'FALSE' END AS Updated
        DROP TABLE #Changed
    END
END
