-- AddNewTile's save (052_pridaTia): adds (@IsUpdate 0) or updates (@IsUpdate 1, the entry @Id) a menu entry under the
-- entry whose MenuId is @ParentMenuID. A new entry takes the next Id and MenuId '<parent's MenuId less .00>.<Id>.00',
-- and access rights for the administrators (UserMaster Type 0), or for every user with @IsOperationsRights;
-- @isfavMenu is its IsFavoriteMenu. An entry moved to another parent takes a new MenuId the same way.
CREATE PROCEDURE pr_AddNewMenu_Update
    @Pagename varchar(200),
    @PageAlias varchar(200),
    @ParentMenuID varchar(20),
    @isfavMenu bit,
    @menuDesc varchar(500),
    @menuImage varchar(200),
    @IsUpdate bit,
    @Id varchar(20),
    @TileColor varchar(50),
    @Url varchar(500),
    @IsOperationsRights bit,
    @OldMenuId varchar(20)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @ParentId int, @NewId int, @Prefix varchar(20)
    SELECT TOP 1 @ParentId = CAST(Id AS int) FROM CONTROLMASTER WHERE MenuId = @ParentMenuID
    SET @Prefix = CASE WHEN RIGHT(@ParentMenuID, 3) = '.00' THEN LEFT(@ParentMenuID, LEN(@ParentMenuID) - 3) ELSE @ParentMenuID END
    IF @IsUpdate = 0
    BEGIN
        SELECT @NewId = ISNULL(MAX(CAST(Id AS int)), 0) + 1 FROM CONTROLMASTER
        INSERT INTO CONTROLMASTER (Id, Name, Selected, Url, MenuId, Tile_Color, Main_Menu_Id, Alias, MenuDescription, MenuImage)
        VALUES (@NewId, @Pagename, 0, @Url, @Prefix + '.' + RIGHT('0000' + CAST(@NewId AS varchar(10)), CASE WHEN @NewId > 9999 THEN LEN(CAST(@NewId AS varchar(10))) ELSE 4 END) + '.00',
                @TileColor, @ParentId, @PageAlias, @menuDesc, @menuImage)
        INSERT INTO CONTROLACCESSRIGHTS (ControlId, UserId, IsFavoriteMenu)
        SELECT @NewId, Id, @isfavMenu FROM UserMaster WHERE Type = 0 OR @IsOperationsRights = 1
    END
    ELSE
    BEGIN
        UPDATE CONTROLMASTER SET Name = @Pagename, Alias = @PageAlias, MenuDescription = @menuDesc, MenuImage = @menuImage,
            Tile_Color = @TileColor, Url = @Url,
            MenuId = CASE WHEN Main_Menu_Id = @ParentId THEN MenuId ELSE @Prefix + '.' + RIGHT('0000' + CAST(CAST(Id AS int) AS varchar(10)), CASE WHEN Id > 9999 THEN LEN(CAST(CAST(Id AS int) AS varchar(10))) ELSE 4 END) + '.00' END,
            Main_Menu_Id = @ParentId
        WHERE Id = @Id
        UPDATE CONTROLACCESSRIGHTS SET IsFavoriteMenu = @isfavMenu WHERE ControlId = @Id
    END
END
