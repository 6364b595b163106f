-- Posts the manual sales entries changed since the last posting (116's OnlineEntry, Process Data): the entries that
-- the page wrote, changed or deleted with TransUpdateFlag 0 (the page keeps SALES in step as it writes) are marked
-- posted; @SuccessFlag is '1' when done.
CREATE PROCEDURE prNEWCHANGE_ManualSalesUpdates
    @SuccessFlag nvarchar(15) OUTPUT
AS
BEGIN
    UPDATE MANUALSALESENTRY SET TransUpdateFlag = 1 WHERE TransUpdateFlag = 0
    SET @SuccessFlag = '1'
END
