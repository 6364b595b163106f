/*
 * Plain data holder for one client user: identity, login credentials, device, client, area, and an
 * active flag held as a byte.
 */
namespace PrimarysecondarySyncAPI.DTO_Class
{
    public class ClientUserList
    {
        public int UserID { get; set; }
        public string Name { get; set; }
        public string LoginID { get; set; }
        public string Password { get; set; }
        public string DeviceID { get; set; }
        public string ClientID { get; set; }
        public int AreaID { get; set; }
        public byte IsActive { get; set; }
    }
}
