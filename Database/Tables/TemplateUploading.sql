CREATE TABLE TemplateUploading (
    TemplateMasterId int NOT NULL,
    UploadDate datetime NOT NULL
)
