namespace JALTELIO.Helper.Enum
{
    /// <summary>The screens' names as the audit log records them.</summary>
    public enum PageName
    {
        Purchases
    }
}
