/*
 * Declares an empty repository class; it has no members.
 */
using JALTELIO.Helper;
using JALTELIO.Models;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;

namespace JALTELIO.Repository
{
    public class IPAddressRepository
    {
    }
}
