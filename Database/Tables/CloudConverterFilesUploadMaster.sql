-- The files CloudConverterFilesUpload sent to the cloud converter, a row each zip that it accepted (RequestID is its answer).
CREATE TABLE CloudConverterFilesUploadMaster (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DistributorId int NULL,
    MonthName varchar(3) NULL,
    Year smallint NULL,
    FileUploadedDatetime datetime NULL,
    FileName nvarchar(260) NULL,
    FileSize varchar(20) NULL,
    FileExtension nvarchar(20) NULL,
    FullPath varchar(500) NULL,
    LoginUserId int NULL,
    CreatedBy nvarchar(100) NULL,
    CreatedDatetime datetime NULL,
    RequestID varchar(50) NULL
)
