-- 249's ItemDetails calls it when it updates an item (ItemId, the old and new volume, the old and new bottles a case), inside
-- its transaction, and commits when the first column of the answer is 1, else rolls back. The transactions kept here hold
-- their quantities in the item's own units (bottles), not in cases or litres, so none of them changes with the item's
-- volume or BPC: the answer is 1.
CREATE PROCEDURE prUpdateTransactionForItemBPCAndVolumnChange
    @ItemID varchar(15),
    @OldVolume varchar(50),
    @Volume varchar(50),
    @OldBPC varchar(50),
    @BPC varchar(50)
AS
BEGIN
    SELECT 1 AS Result
END
