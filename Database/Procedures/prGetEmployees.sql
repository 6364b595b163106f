-- The employees by name, one page of @PageSize rows (all of them without a page); @TotalRecords is their count.
CREATE PROCEDURE prGetEmployees
    @PageNumber int = NULL,
    @PageSize int = NULL,
    @TotalRecords int = NULL OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SELECT @TotalRecords = COUNT(*) FROM Employee
    SELECT Id, Name, City, Address
    FROM (SELECT Id, Name, City, Address, ROW_NUMBER() OVER (ORDER BY Name, Id) AS RowNo FROM Employee) e
    WHERE @PageNumber IS NULL OR @PageSize IS NULL
       OR e.RowNo BETWEEN (@PageNumber - 1) * @PageSize + 1 AND @PageNumber * @PageSize
    ORDER BY e.RowNo
END
