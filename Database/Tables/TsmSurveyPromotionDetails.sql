-- The promotions (Promotion's Id) that a survey's brand promotion row (TsmSurveyPromotion's Id) found.
CREATE TABLE TsmSurveyPromotionDetails (
    PromotionId int NOT NULL,
    PromotionMasterId int NULL
)
