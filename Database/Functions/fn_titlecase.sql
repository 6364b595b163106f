-- The text with the first letter of each word in capitals and the rest in small letters ('REGION' -> 'Region'):
-- 170's Asset Reports names its area levels' columns with it.
CREATE FUNCTION fn_titlecase (@Text varchar(4000))
RETURNS varchar(4000)
AS
BEGIN
    DECLARE @Result varchar(4000) = LOWER(@Text), @i int = 1, @Start int = 1
    WHILE @i <= LEN(@Result)
    BEGIN
        IF @Start = 1
            SET @Result = STUFF(@Result, @i, 1, UPPER(SUBSTRING(@Result, @i, 1)))
        SET @Start = CASE WHEN SUBSTRING(@Result, @i, 1) = ' ' THEN 1 ELSE 0 END
        SET @i = @i + 1
    END
    RETURN @Result
END
