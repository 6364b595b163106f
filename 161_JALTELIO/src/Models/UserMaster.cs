namespace JALTELIO.Models
{
    /// <summary>The signed-in user's USERMASTER row, kept in the session.</summary>
    public class UserMaster
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Login { get; set; }
        public int Type { get; set; }
        public string EmailId { get; set; }
        public string AreaId { get; set; }
    }
}
