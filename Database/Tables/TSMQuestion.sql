-- The questions of the TSMs' outlet survey (170's TSM Survey Entry asks each active one, by SeqNo, about every item of a
-- brand): AnswerType 1 a choice among Options (captions) and OptionValues (their values, comma-separated, as the
-- answer is kept), 2 a number typed, 4 shown only.
CREATE TABLE TSMQuestion (
    Id int NOT NULL PRIMARY KEY,
    Question varchar(200) NULL,
    AnswerType int NULL,
    Options varchar(200) NULL,
    OptionValues varchar(200) NULL,
    SeqNo int NULL,
    IsActive bit NULL
)
