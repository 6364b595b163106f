// The shipped region, state, area and district levels (Database/Data/AreaLevelSequence.sql) put back at SeqNo 2 to 5,
// where the settings and pages look them up: some tests add levels at those numbers (Part003, Part007) and others
// move them (AreaLevelDetails, AreaLevelListing). Tests whose pages read a level by its SeqNo call this first.
static class AreaLevels
{
    public static void Restore()
    {
        Db.Named("UPDATE AreaLevelSequence SET SeqNo = SeqNo + 1000000 WHERE SeqNo IN (2, 3, 4, 5) AND LevelId NOT IN ('0000000002', '0000000003', '0000000004', '0000000005')", []);
        Db.Named("UPDATE AreaLevelSequence SET SeqNo = CAST(LevelId AS int) WHERE LevelId IN ('0000000002', '0000000003', '0000000004', '0000000005')", []);
    }
}
