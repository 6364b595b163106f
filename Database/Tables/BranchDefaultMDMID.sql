-- A branch's default MDM id, which 211's CustomerDetails gives a new customer of that branch when ISMDMAPPLICABLE is set.
CREATE TABLE BranchDefaultMDMID (
    BranchId varchar(15) NULL,
    MDMID varchar(50) NULL
)
