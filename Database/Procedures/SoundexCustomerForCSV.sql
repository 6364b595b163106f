-- The names of the customers under the area @AreaId whose name sounds like @Customer (the same SOUNDEX): 286's
-- CustomerMasterCSV lists them as the possible names of a new outlet of that city.
CREATE PROCEDURE SoundexCustomerForCSV
    @Customer varchar(200),
    @AreaId varchar(15)
AS
BEGIN
    SELECT Party FROM PCustomer
    WHERE SOUNDEX(REPLACE(Party, ' ', '')) = SOUNDEX(@Customer)
      AND AreaId IN (SELECT AreaId FROM AreaParentList WHERE AreaParentId LIKE '%' + @AreaId + '%')
    ORDER BY Party
END
