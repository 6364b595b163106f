-- The promotions (Promotion's Id) that a survey found running on a competition category (Competition's ID); its
-- positional insert (170's TSM Survey Entry, question 19) fixes the order.
CREATE TABLE CompetitionPromotionsAnswers (
    CompetitionId int NOT NULL,
    QuestionId int NULL,
    PromotionId int NULL,
    CreatedDate datetime NULL
)
