-- How each question of an evaluation is asked: its step (ParentId; the questions of one ParentId are one step of the
-- wizard), its place (Sequence), its control (ControlType: Header1, Header2, DropDownList, Textbox, MultiLine,
-- StarRating, Calender, RadioButton), where its choices come from (DataValue: {[Table.IdColumn],[Table.NameColumn],[where …],[],[choice:choice]}),
-- whether it takes a comment, must be answered, takes pictures.
CREATE TABLE EvaluationQuestionMapping (
    EvaluationMasterID int NULL,
    QuestionId int NOT NULL,
    ParentId int NULL,
    Sequence int NULL,
    ControlType varchar(50) NULL,
    DataValue varchar(4000) NULL,
    IsComments bit NULL,
    Required bit NULL,
    IsAttachment bit NULL,
    -- OutletProfileSurvey: a Textbox's type, e.g. numeric(10,2) (digits, decimals), and the question whose group it belongs to
    DataType varchar(50) NULL,
    GroupQuestionId int NULL
)
