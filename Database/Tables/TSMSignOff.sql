CREATE TABLE TSMSignOff (
    TSMId varchar(50) NOT NULL,
    ModuleId varchar(15) NOT NULL
)
