-- Saves one row of a journey plan import (MJPImportCSV) into the executive's plan for the month: under
-- the month's MJPMaster header (made when there is none), a visit (EntityType @Session, EntityTypeID)
-- on @Date for a date-wise row (@Type 'D'), or on @StartDate and every seventh day after it up to
-- @EndDate for a weekday row (@Type 'M'). A visit already planned is not planned twice.
CREATE PROCEDURE PrImportMJPDetails
    @ExecutiveId varchar(15),
    @LoginId varchar(15),
    @Date varchar(30),
    @Session varchar(5),
    @EntityTypeId varchar(15),
    @StartDate varchar(30),
    @EndDate varchar(30),
    @Type varchar(1),
    @IsValid varchar(5),
    @Status varchar(50)
AS
BEGIN
    DECLARE @Day datetime, @Last datetime, @Month datetime, @MasterId int
    IF @Type = 'M'
    BEGIN
        SET @Day = CONVERT(datetime, @StartDate)
        SET @Last = CONVERT(datetime, @EndDate)
    END
    ELSE
    BEGIN
        SET @Day = CONVERT(datetime, @Date)
        SET @Last = @Day
    END
    SET @Month = DATEADD(MONTH, DATEDIFF(MONTH, 0, @Day), 0)

    SELECT @MasterId = ID FROM MJPMaster WHERE ExecutiveID = @ExecutiveId AND MonthYear = @Month AND IsActive = 1
    IF @MasterId IS NULL
    BEGIN
        INSERT INTO MJPMaster (ExecutiveID, MonthYear, CreatedByID, CreatedDateTime, EditedByID, EditedDateTime, IsActive)
        VALUES (@ExecutiveId, @Month, @LoginId, GETDATE(), NULL, NULL, 1)
        SELECT @MasterId = ID FROM MJPMaster WHERE ExecutiveID = @ExecutiveId AND MonthYear = @Month AND IsActive = 1
    END

    WHILE @Day <= @Last
    BEGIN
        IF NOT EXISTS (SELECT 1 FROM MJPMasterDetails WHERE MJPMasterID = @MasterId AND PlannedDate = @Day AND EntityType = @Session AND EntityTypeID = @EntityTypeId)
            INSERT INTO MJPMasterDetails (MJPMasterID, PlannedDate, EntityType, EntityTypeID, CreatedByID, CreatedDateTime, EditedByID, EditedDateTime)
            VALUES (@MasterId, @Day, @Session, @EntityTypeId, @LoginId, GETDATE(), NULL, NULL)
        SET @Day = DATEADD(day, 7, @Day)
    END
END
