-- A distributor's keys at the cloud converter (the CloudConverterEndPoint setting): CloudConverterFilesUpload offers
-- only the distributors that have a row here and sends the first row's keys with each zip it uploads.
CREATE TABLE CloudConverterAPIInfo (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId varchar(15) NULL,
    ConverterKey varchar(200) NULL,
    KeyCode varchar(200) NULL,
    IntegrationKey varchar(200) NULL
)
