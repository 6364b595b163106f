-- Each distributor's share of a brand (BRANDRATE) and each of the brand's items' share of it (ITEMRATE), in percent,
-- for a month of a financial year ('2024-2025'; YEAR its first year). The pages insert by position; the last
-- column is 'P'.
CREATE TABLE DISTRIBUTOR_PRODUCT_CONTRIBUTION (
    DISTRIBUTORID varchar(15) NOT NULL,
    ITEMID varchar(15) NOT NULL,
    YEAR int NULL,
    FINANCIALYEAR varchar(9) NULL,
    MONTH int NULL,
    BRANDRATE numeric(18,2) NULL,
    ITEMRATE numeric(18,2) NULL,
    STATUS varchar(1) NULL
)
