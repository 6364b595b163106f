-- Numbers ManualSalesEntry's entries that an insert gives no Id (the default of its Id).
CREATE SEQUENCE ManualSalesEntryId AS int START WITH 1 INCREMENT BY 1
