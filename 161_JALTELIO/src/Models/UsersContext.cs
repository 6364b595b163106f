using System.Data.Entity;

namespace JALTELIO.Models
{
    /// <summary>The SimpleMembership database (the DefaultConnection connection string).</summary>
    public class UsersContext : DbContext
    {
        public UsersContext() : base("DefaultConnection") { }
    }
}
