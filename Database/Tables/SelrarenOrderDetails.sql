-- An order's items: the quantity ordered in large units (cases of PItem.BPC) and small units, its rate, and the
-- quantity (in small units) and rate dispatched.
CREATE TABLE SelrarenOrderDetails (
    OrderId int NOT NULL,
    ItemId varchar(15) NOT NULL,
    LargeUnit int NULL,
    SmallUnit int NULL,
    Rate numeric(18, 2) NULL,
    SmallDispatchQuanity int NULL,
    DispatchRate numeric(18, 2) NULL
)
