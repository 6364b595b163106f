public partial class MainForm
{
    protected skmMenu.Menu Menu1;
}
