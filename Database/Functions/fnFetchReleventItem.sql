-- The items that a survey (TSMSurvey's ID) asks about: the active items marked for the TSMs' outlet survey
-- (TSMRelevance). 170's TSM Survey Entry (its Skip and Continue) and 265's TsmSurveyEdit list the brands of those
-- items that the survey has not answered yet.
CREATE FUNCTION fnFetchReleventItem (@TSMSurveyId int)
RETURNS TABLE
AS
RETURN
    SELECT i.ItemId
    FROM PItem i
    WHERE i.TSMRelevance = 1 AND ISNULL(i.IsActive, 1) = 1
      AND EXISTS (SELECT 1 FROM TSMSurvey s WHERE s.ID = @TSMSurveyId)
