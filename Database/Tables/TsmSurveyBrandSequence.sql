-- The brands that the TSMs' outlet survey asks about, in the order it asks (SeqNo): 113's Dashboard Summary lists them.
CREATE TABLE TsmSurveyBrandSequence (
    BrandId varchar(15) NOT NULL,
    SeqNo int NULL
)
