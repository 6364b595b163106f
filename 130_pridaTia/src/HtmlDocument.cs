/// <summary>
/// An empty holder with two object-typed fields that its constructor never sets.
/// </summary>
internal class HtmlDocument
{
    internal object Controls;
    internal object DocumentNode;

    public HtmlDocument() { }
}
