-- A survey's (TsmSurveyId) monthly sell volume of a competition category (SubGroupId) at the outlet, and whether a
-- promotion runs on it; its positional insert (170's TSM Survey Entry) fixes the order after the identity.
CREATE TABLE Competition (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TsmSurveyId int NULL,
    SubGroupId varchar(15) NULL,
    MonthlySellVolume decimal(18, 2) NULL,
    PromotionsExists bit NULL
)
