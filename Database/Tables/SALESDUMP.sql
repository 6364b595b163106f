-- The sales dump that the sales analyses read; Sales Dump Analysis shows the date it was last refreshed.
CREATE TABLE SALESDUMP (
    LastUpdateDate datetime NULL
)
