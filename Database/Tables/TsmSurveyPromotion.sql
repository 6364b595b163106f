-- Whether a survey (TSMSurveyID) found a brand's promotion running at the outlet (PromotionExist), with a remark.
CREATE TABLE TsmSurveyPromotion (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TSMSurveyID int NULL,
    BrandID varchar(15) NULL,
    Remarks varchar(500) NULL,
    PromotionExist bit NULL
)
