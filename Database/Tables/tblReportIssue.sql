-- The issues that users raise on 174's ReportIssue: the kind, the details, the file attached (its bytes and content
-- type, when it is one of the kinds the page takes), who raised it (name, mail, phone) and when.
CREATE TABLE tblReportIssue (
    Id int IDENTITY(1,1) NOT NULL,
    IssueType varchar(50) NULL,
    Details varchar(max) NULL,
    Files varbinary(max) NULL,
    ReportedBy varchar(100) NULL,
    Emailid varchar(100) NULL,
    PhoneNumber varchar(50) NULL,
    PostedDate datetime NULL,
    FileType varchar(100) NULL
)
