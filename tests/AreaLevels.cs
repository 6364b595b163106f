// The shipped region and area levels (Database/Data/AreaLevelSequence.sql) put back at SeqNo 2 and 4, where the
// pages look them up: some tests add levels at those numbers (Part003, Part007) and others move them
// (AreaLevelDetails). Tests whose pages read a level by its SeqNo call this first.
static class AreaLevels
{
    public static void Restore()
    {
        Db.Named("UPDATE AreaLevelSequence SET SeqNo = SeqNo + 1000000 WHERE SeqNo IN (2, 4) AND LevelId NOT IN ('0000000002', '0000000004')", []);
        Db.Named("UPDATE AreaLevelSequence SET SeqNo = CAST(LevelId AS int) WHERE LevelId IN ('0000000002', '0000000004')", []);
    }
}
