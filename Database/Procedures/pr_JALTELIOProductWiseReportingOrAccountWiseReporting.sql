-- Retailing by JALTELIO account (@pi_TypeOfReport '1') or by JALTELIO product ('0'): the sales (Sales) of the dealers
-- allocated to the user or the users below it between two dates (either may be empty), products narrowed by major and
-- minor ids (comma-separated, quoted or not; empty = all), customers by account code and segment ('' or '0' = all).
-- The first result is the detail the Excel pivot reads (nine row fields, then the quantities and value); the second,
-- the screen's, one row an account or product with its Total_Value (quantity x price). An account a dealer's
-- customer is not linked to shows as 'AAAA'.
CREATE PROCEDURE pr_JALTELIOProductWiseReportingOrAccountWiseReporting
    @pi_UserCode varchar(15),
    @pi_Majors varchar(max) = '',
    @pi_Minors varchar(max) = '',
    @pi_from_date varchar(30) = '',
    @pi_to_date varchar(30) = '',
    @pi_AccountCode varchar(50) = '',
    @pi_CustomerSegmentId varchar(15) = '',
    @pi_TypeOfReport varchar(1) = '1'
AS
BEGIN
    SET NOCOUNT ON
    SET @pi_Majors = REPLACE(REPLACE(ISNULL(@pi_Majors, ''), '''', ''), ' ', '')
    SET @pi_Minors = REPLACE(REPLACE(ISNULL(@pi_Minors, ''), '''', ''), ' ', '')
    IF ISNULL(@pi_CustomerSegmentId, '') = '0' SET @pi_CustomerSegmentId = ''

    SELECT ISNULL(c.CustomerId, 'AAAA') AS JALTELIO_Account_Code, ISNULL(c.Party, l.Name) AS JALTELIO_Account_Name,
           s.CustomerCode AS Dealer_Account_Code, l.Name AS Dealer_Account_Name,
           i.ERPCode AS JALTELIO_Product_Code, i.Item AS JALTELIO_Product_Name,
           s.ItemCode AS Dealer_Product_Code, s.ItemCode AS Dealer_Product_Name,
           i.Division AS Franchise, g.Name AS Segment, i.ItemSize AS UOM,
           ISNULL(s.SaleQuantity, 0) AS Quantity, ISNULL(s.FreeQuantity, 0) AS Free_Quantity,
           ISNULL(s.SaleQuantity, 0) * ISNULL(s.PriceToStockiest, 0) AS Total_Value
    INTO #Rows
    FROM Sales s
    INNER JOIN PItem i ON i.ItemId = s.ItemId
    LEFT JOIN PCustomer c ON c.CustomerId = s.CustomerId
    LEFT JOIN CustomerSegment g ON g.Id = c.CustomerSegmentId
    LEFT JOIN CustomerLink l ON l.DistributorId = s.DistributorId AND l.Code = s.CustomerCode
    WHERE s.DistributorId IN (SELECT DistributorId FROM fnGetDistributorOfUser(@pi_UserCode))
      AND (ISNULL(@pi_from_date, '') = '' OR s.VoucherDate >= CAST(@pi_from_date AS datetime))
      AND (ISNULL(@pi_to_date, '') = '' OR s.VoucherDate < DATEADD(day, 1, CAST(@pi_to_date AS datetime)))
      AND (@pi_Majors = '' OR ',' + @pi_Majors + ',' LIKE '%,' + i.MajorId + ',%')
      AND (@pi_Minors = '' OR ',' + @pi_Minors + ',' LIKE '%,' + i.MinorId + ',%')
      AND (ISNULL(@pi_AccountCode, '') = '' OR s.CustomerId = @pi_AccountCode)
      AND (ISNULL(@pi_CustomerSegmentId, '') = '' OR c.CustomerSegmentId = @pi_CustomerSegmentId)

    IF @pi_TypeOfReport = '1'
    BEGIN
        SELECT JALTELIO_Account_Code, JALTELIO_Account_Name, Dealer_Account_Code, Dealer_Account_Name, JALTELIO_Product_Code,
               JALTELIO_Product_Name, Franchise, Segment, UOM, Quantity, Free_Quantity, Total_Value
        FROM #Rows ORDER BY JALTELIO_Account_Code, Dealer_Account_Code, JALTELIO_Product_Code
        SELECT JALTELIO_Account_Code, MAX(JALTELIO_Account_Name) AS JALTELIO_Account_Name, MAX(Segment) AS Segment,
               SUM(Quantity) AS Quantity, SUM(Free_Quantity) AS Free_Quantity, SUM(Total_Value) AS Total_Value
        FROM #Rows GROUP BY JALTELIO_Account_Code ORDER BY JALTELIO_Account_Code
    END
    ELSE
    BEGIN
        SELECT JALTELIO_Product_Code, JALTELIO_Product_Name, Dealer_Product_Code, Dealer_Product_Name, JALTELIO_Account_Code,
               JALTELIO_Account_Name, Franchise, Segment, UOM, Quantity, Free_Quantity, Total_Value
        FROM #Rows ORDER BY JALTELIO_Product_Code, Dealer_Product_Code, JALTELIO_Account_Code
        SELECT JALTELIO_Product_Code, MAX(JALTELIO_Product_Name) AS JALTELIO_Product_Name, MAX(Franchise) AS Franchise,
               SUM(Quantity) AS Quantity, SUM(Free_Quantity) AS Free_Quantity, SUM(Total_Value) AS Total_Value
        FROM #Rows GROUP BY JALTELIO_Product_Code ORDER BY JALTELIO_Product_Code
    END

    DROP TABLE #Rows
END
