-- The areas that the mobile ordering app's order service does not hold yet (no ERPCODE, which TorrarixUtilities
-- sets to the service's area id), one row an area to post: its name and its own id (erpid).
CREATE PROCEDURE prCreateOutletArea
AS
BEGIN
    SELECT Name AS name, Id AS erpid FROM SubGroupMaster
    WHERE GroupId = 'AREA' AND ISNULL(ERPCode, '') = ''
END
