-- An outlet's (Outlets.Id) answer for a facility (OutletAttributeMaster.ID): 1 yes, 0 no; its positional insert fixes the order.
CREATE TABLE OutletsAttributeDetails (
    OutletId int NOT NULL,
    AttributeId int NOT NULL,
    Value int NULL
)
