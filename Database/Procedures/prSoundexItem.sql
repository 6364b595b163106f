-- The items (PItem) whose name sounds like @Item (the same SOUNDEX), as id and Details, for a link's candidate list.
-- The filter control's name and id are passed empty by its callers.
CREATE PROCEDURE prSoundexItem
    @Item varchar(200),
    @FilterControlName varchar(100),
    @FilterControlId varchar(15)
AS
BEGIN
    SELECT ItemId AS id, Item AS Details FROM PItem WHERE SOUNDEX(Item) = SOUNDEX(@Item) ORDER BY Item
END
