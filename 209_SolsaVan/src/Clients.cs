/*
 * Supplies fixed licensing details through COM-visible classes and matches them against the
 * network cards of the current machine. Each property getter returns a constant, so no state is
 * stored or shared between calls. GetClients splits ClientMacIdList into address:name entries and
 * keeps the names whose address appears in the comma-joined list that GetMacId builds. The nested
 * Client1 checks whether today falls within its license date range and counts the days left, while
 * Nodes and Node1 expose only a count and an address.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace SolsaVan
{
    [ClassInterface(ClassInterfaceType.None)]
    public class Clients : IMyInterfaceMain
    {
        public string MacId { get { return "0A1B2C3D4E5F"; } set { MacId = value; } }

        public int Count { get { return 1; } set { Count = value; } }

        public string ProductName { get { return "SelsalixMIS 1.0.6"; } set { ProductName = value; } }

        public string ProductVersion { get { return "1.0.6"; } set { ProductVersion = value; } }

        public string ProductKey { get { return "PRODUCT_KEY_PLACEHOLDER"; } set { ProductKey = value; } }

        public string ClientGroup { get { return "Individual"; } set { ClientGroup = value; } }

        public string ClientMacIdList { get { return "0A1B2C3D4E5F:Example Customer Company"; } set { ClientMacIdList = value; } }

        /// <summary>
        /// Appends the physical address of each non-loopback interface, followed by a comma, so the
        /// result has a trailing comma, or is empty when there are no such interfaces.
        /// </summary>
        public string GetMacId()
        {
            string sMacId = ""; ;
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    sMacId = sMacId + nic.GetPhysicalAddress().ToString() + ",";
                }
            }
            return sMacId;
        }

        public string GetClients()
        {
            string sClients = "";
            // Each entry is expected as address:name. An entry without ':' makes IndexOf return
            // -1, and Substring then throws.
            string[] myClient = ClientMacIdList.Split(',');
            // Only the first Count entries are read. Count returns 1 here, so only the first entry
            // is checked, and a Count larger than the entry total would index past the array.
            for (int i = 0; i < Count; i++)
            {
                // This is a substring test against the joined address list, and GetMacId
                // enumerates the interfaces again on each pass. For example, with the entry
                // 0A1B2C3D4E5F:Example Customer Company, the key is 0A1B2C3D4E5F.
                if (GetMacId().Contains(myClient[i].Substring(0, myClient[i].IndexOf(':'))))
                {
                    // When the key matches, the text after the first ':' is appended with a
                    // trailing comma, such as "Example Customer Company,".
                    sClients = sClients + myClient[i].Substring(myClient[i].IndexOf(':') + 1) + ",";
                }

            }
            return sClients;
        }


        #region Client1
        [ClassInterface(ClassInterfaceType.None)]
        public class Client1 : IMyInterface
        {
            public string ClientName { get { return "Example Customer Company"; } set { ClientName = value; } }

            public string LicenseType { get { return "One Year"; } set { LicenseType = value; } }

            public string FromDate { get { return "02/Dec/2025"; } set { FromDate = value; } }

            public string ToDate { get { return "31/Dec/2026"; } set { ToDate = value; } }

            public bool Expired()
            {


                // DateTime.Parse uses the current culture, so the day/month-name format must be
                // one that culture can parse.
                DateTime fDate = DateTime.Parse(FromDate);
                DateTime tDate = DateTime.Parse(ToDate);
                DateTime td = DateTime.Today;

                // Both bounds are inclusive, so the license is unexpired on FromDate and on
                // ToDate, and expired before FromDate or after ToDate.
                if (td.Date >= fDate && DateTime.Today.Date <= tDate)
                    return false;
                else
                    return true;


            }

            public int NoOfDaysToExpire()
            {

                DateTime tDate = DateTime.Parse(ToDate);
                // Both values are at midnight, so the span is a whole number of days: 0 on ToDate,
                // 10 when ToDate is ten days ahead, and negative once it has passed.
                TimeSpan ts = tDate.Subtract(DateTime.Now.Date);
                int ND = ts.Days;

                return ND;
            }

            public string ClientAddress { get { return "NA"; } set { ClientAddress = value; } }

            public string ClientContactPerson { get { return "NA"; } set { ClientContactPerson = value; } }

            public string ClientContactDetails { get { return "NA"; } set { ClientContactDetails = value; } }

            public string ClientEMailId { get { return "abc@example.com"; } set { ClientEMailId = value; } }

            public int Count { get { return 1; } set { Count = value; } }

            public string MacId { get { return "0A1B2C3D4E5F"; } set { MacId = value; } }

            #region Nodes
            /// <summary>
            /// Nodes mirrors Node1, exposing only a node count and an address through
            /// IMyInterfaceNode.
            /// </summary>
            [ClassInterface(ClassInterfaceType.None)]
            public class Nodes : IMyInterfaceNode
            {
                #region Node1
                [ClassInterface(ClassInterfaceType.None)]
                public class Node1 : IMyInterfaceNode
                {

                    public string MacId { get { return "0A1B2C3D4E5F"; } set { MacId = value; } }

                    public int Count { get { return 1; } set { Count = value; } }

                }
                #endregion

                public int Count { get { return 1; } set { Count = value; } }

                public string MacId { get { return "0A1B2C3D4E5F"; } set { MacId = value; } }
            }
            #endregion
        }
        #endregion
    }

    /// <summary>
    /// Describes a single client license: identity, validity dates, bound address and the expiry
    /// checks.
    /// </summary>
    public interface IMyInterface
    {

        string ClientName { get; set; }

        string LicenseType { get; set; }

        string FromDate { get; set; }

        string ToDate { get; set; }

        string MacId { get; set; }

        int Count { get; set; }

        bool Expired();

        int NoOfDaysToExpire();


    }

    public interface IMyInterfaceNode
    {
        int Count { get; set; }

        string MacId { get; set; }

    }


    /// <summary>
    /// Describes product-level data and the address lookup used to resolve licensed clients.
    /// </summary>
    public interface IMyInterfaceMain
    {
        string ClientGroup { get; set; }

        string MacId { get; set; }

        string ProductName { get; set; }

        string ProductVersion { get; set; }

        string ProductKey { get; set; }

        int Count { get; set; }

        string ClientMacIdList { get; set; }

        string GetMacId();

        string GetClients();
    }
}
