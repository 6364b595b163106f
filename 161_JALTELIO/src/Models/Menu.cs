namespace JALTELIO.Models
{
    /// <summary>A menu entry (CONTROLMASTER row) the signed-in user has the right to.</summary>
    public class Menu
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string MenuId { get; set; }
        public string MainMenuId { get; set; }
        public int SubMenu { get; set; }
    }

    public class MenuList
    {
    }
}
