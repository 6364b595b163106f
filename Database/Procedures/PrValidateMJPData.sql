-- Checks one row of a journey plan import (MJPImportCSV) and answers with IsValid and Message: the
-- executive (a user of type 2), whom the visit is to (@ISession 1 a distributor, 2 a retailer, 3 other
-- work), and the day (@IStDate, a date in the month @IMonth; with @IEnDate, the weekly run's first day
-- on or before its last).
CREATE PROCEDURE PrValidateMJPData
    @IExecutiveId varchar(15),
    @IMonth varchar(10),
    @ISession varchar(5),
    @IEntityTypeId varchar(15),
    @IStDate varchar(30),
    @IEnDate varchar(30),
    @IsValid bit OUTPUT,
    @Message nvarchar(1000) OUTPUT
AS
BEGIN
    SET @IsValid = 0
    SET @Message = ''
    IF NOT EXISTS (SELECT 1 FROM UserMaster WHERE Id = @IExecutiveId AND Type = 2)
        SET @Message = 'Invalid Executive Id'
    ELSE IF (@ISession = '1' AND NOT EXISTS (SELECT 1 FROM PDistributor WHERE DistributorId = @IEntityTypeId))
         OR (@ISession = '2' AND NOT EXISTS (SELECT 1 FROM PCustomer WHERE CustomerId = @IEntityTypeId))
         OR (@ISession = '3' AND NOT EXISTS (SELECT 1 FROM SubGroupMaster WHERE GroupId = 'FIELDACTIVITY' AND Id = @IEntityTypeId))
        SET @Message = 'Invalid EntityTypeId'
    ELSE IF ISDATE(@IStDate) = 0
        SET @Message = 'Invalid Date'
    ELSE IF LEFT(DATENAME(month, CONVERT(datetime, @IStDate)), 3) <> @IMonth
        SET @Message = 'Date is not in ' + @IMonth
    ELSE IF @IEnDate <> '' AND CONVERT(datetime, @IStDate) > CONVERT(datetime, @IEnDate)
        SET @Message = 'No such day left in ' + @IMonth
    ELSE
    BEGIN
        SET @IsValid = 1
        SET @Message = 'Valid'
    END
    SELECT @IsValid AS IsValid, @Message AS Message
END
