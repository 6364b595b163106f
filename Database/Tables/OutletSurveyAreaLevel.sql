-- The cities that outlet surveys are made in, with their districts and states.
CREATE TABLE OutletSurveyAreaLevel (
    StateName varchar(100) NULL,
    DistrictName varchar(100) NULL,
    CityName varchar(100) NULL
)
