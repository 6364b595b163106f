CREATE TABLE SizeSequence (
    SubGroupId varchar(15) NULL,
    Sequence int NULL
)
