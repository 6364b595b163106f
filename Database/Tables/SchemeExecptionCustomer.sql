-- The customers (or customer groups: ControlId names the group, ControlValue its id) left out of a scheme
-- (SchemeId), or of every scheme (SchemeId ''). Written by SchemeExceptionCustomer.
CREATE TABLE SchemeExecptionCustomer (
    SchemeId varchar(15) NOT NULL,
    ControlId varchar(50) NOT NULL,
    ControlValue varchar(15) NOT NULL
)
