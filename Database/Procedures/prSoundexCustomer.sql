-- The customers (PCustomer) whose name sounds like @Customer (the same SOUNDEX), as id and Details, for a link's candidate list.
-- The filter control's name and id are passed empty by 282's MDMLink.
CREATE PROCEDURE prSoundexCustomer
    @Customer varchar(200),
    @FilterControlName varchar(100),
    @FilterControlId varchar(15)
AS
BEGIN
    SELECT CustomerId AS id, Party AS Details FROM PCustomer WHERE SOUNDEX(Party) = SOUNDEX(@Customer) ORDER BY Party
END
