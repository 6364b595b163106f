-- The brands a customer (PCustomer) deals in: one row a customer and brand (SUBGROUPMASTER, GroupId 'BRAND').
-- CustomerBrandLink.aspx writes it positionally: customer, then brand.
CREATE TABLE CUSTOMERBRANDLINK (
    CustomerId varchar(15) NOT NULL,
    BrandId varchar(15) NOT NULL
)
