-- New outlets that salesmen record on their routes (bitId: the route), until linked to a customer (targetId).
CREATE TABLE SelrarenNewParty (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    partyid varchar(50) NULL,
    outletName varchar(200) NULL,
    contactNumber varchar(50) NULL,
    ownersName varchar(200) NULL,
    outletAddress varchar(500) NULL,
    remark varchar(500) NULL,
    userid bigint NULL,
    addedon datetime NULL,
    targetId varchar(15) NULL,
    bitId int NULL,
    image varchar(max) NULL,
    -- 154's ImageGallary: where the outlet was recorded (its picture is image).
    latitude varchar(50) NULL,
    Longitude varchar(50) NULL
)
