-- The categories of change that 136's Differential Report lists (prDifferentialReport): the links that the program
-- records as changed, each in a category of its own.
CREATE TABLE DifferentialCategory (
    ChangeCategory varchar(50) NOT NULL PRIMARY KEY
)
