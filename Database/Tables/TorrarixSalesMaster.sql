-- Sales that came in from the mobile ordering app (Torrarix), by outlet: its outlet id there (OutletID, empty
-- until linked) and the customer (SelsalixOutletID).
CREATE TABLE TorrarixSalesMaster (
    SelsalixOutletID varchar(15) NULL,
    OutletID varchar(50) NULL
)
