/*
 * Compares the machine's network adapter addresses against a configured list of address-to-client
 * pairs, and holds fixed license records for each client. GetClients splits ClientMacIdList and,
 * for each of the first Count entries, looks for the address part in the comma-joined list from
 * GetMacId. It returns the client name of every entry that matches. Each nested client class reads
 * its own FromDate and ToDate strings to report whether today is inside its license window and how
 * many days are left. The classes are exposed through the interfaces at the end.
 */
using System;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace MyClassLibrary
{
    /// <summary>
    /// ClassInterfaceType.None stops COM from generating a class interface, so COM callers reach
    /// these members only through the interface the class implements.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class Clients : IMyInterfaceMain
    {
        /// <summary>
        /// Comma-separated addresses, written as uppercase hex with no separators, which is the
        /// form GetMacId produces.
        /// </summary>
        public string MacId { get; set; } = "02005E00A1B2,02005E00A1B2,02005E00A1B2";
        /// <summary>
        /// GetClients reads exactly this many entries from ClientMacIdList, so it must not exceed
        /// the number of comma-separated entries there, or indexing the split array throws.
        /// </summary>
        public int Count { get; set; } = 3;
        public string ProductName { get; set; } = "Dalvara.0.5";
        public string ProductVersion { get; set; } = "1.0.5";
        public string ProductKey { get; set; } = "PRODUCT_KEY_PLACEHOLDER";
        public string ClientGroup { get; set; } = "Individual";
        /// <summary>
        /// Each entry is an address, a colon, then a client name; GetClients splits entries at the
        /// first colon.
        /// </summary>
        public string ClientMacIdList { get; set; } = "02005E00A1B2:ALPHACO,02005E00A1B2:BETACARE,02005E00A1B2:GAMMACO";
        /// <summary>
        /// Builds the address list by appending every non-loopback adapter's
        /// PhysicalAddress.ToString() followed by a comma, so the result always ends in a comma
        /// when anything matched. It returns an empty string when there are no such adapters.
        /// </summary>
        public string GetMacId()
        {
            string id = "";
            foreach (NetworkInterface ifa in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ifa.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    // An adapter with no physical address adds an empty item, which leaves two
                    // commas in a row.
                    id = id + ifa.GetPhysicalAddress().ToString() + ",";
                }
            }
            return id;
        }
        /// <summary>
        /// Returns the matched client names, each followed by a comma, or an empty string when none
        /// match.
        /// </summary>
        public string GetClients()
        {
            string ids = "";
            string[] macid = ClientMacIdList.Split(',');
            // With Count 3 this visits indexes 0, 1 and 2.
            for (int i = 0; i <= Count - 1; i++)
            {
                // The match is a substring test on the whole joined list, not a comparison of
                // whole addresses. An entry with no colon makes IndexOf return -1, and
                // Substring(0, -1) throws. GetMacId is called again on each pass.
                if (GetMacId().Contains(macid[i].Substring(0, macid[i].IndexOf(':'))))
                {
                    // For an entry "K:N" this appends "N,", the text after the first colon.
                    ids = ids + macid[i].Substring(macid[i].IndexOf(':') + 1) + ",";
                }
            }
            return ids;
        }
        /// <summary>
        /// License record for one client. The date strings are parsed with the invariant culture,
        /// so they are read as month/day/year.
        /// </summary>
        [ClassInterface(ClassInterfaceType.None)]
        public class Client1 : IMyInterface
        {
            public string ClientName { get; set; } = "ALPHACO";
            public string LicenseType { get; set; } = "FULL";
            public string FromDate { get; set; } = "3/1/2018 12:00:00 AM";
            public string ToDate { get; set; } = "2/28/2019 12:00:00 AM";
            /// <summary>
            /// Returns false only when FromDate &lt;= today &lt;= ToDate, with both ends inclusive.
            /// It returns true both before the window opens and after it closes. A string that
            /// cannot be parsed makes DateTime.Parse throw.
            /// </summary>
            public bool Expired()
            {
                DateTime fromdate = DateTime.Parse(FromDate, CultureInfo.InvariantCulture);
                DateTime todate = DateTime.Parse(ToDate, CultureInfo.InvariantCulture);
                DateTime d = DateTime.Today;
                // The parsed dates carry a midnight time, so comparing them with today's date at
                // midnight makes both ends of the window count as inside it.
                if (d.Date >= fromdate)
                {
                    if (DateTime.Today.Date <= todate)
                    {
                        return false;
                    }
                }
                return true;
            }
            /// <summary>
            /// Counts whole days from today's date to ToDate. It gives 0 on the last day and a
            /// negative number once ToDate has passed; if ToDate is three days ahead, the result is
            /// 3.
            /// </summary>
            public int NoOfDaysToExpire()
            {
                DateTime todate = DateTime.Parse(ToDate, CultureInfo.InvariantCulture);
                TimeSpan t = todate.Subtract(DateTime.Now.Date);
                int noofdays = t.Days;
                return noofdays;
            }

            public string ClientAddress { get; set; } = "ALPHACO";
            public string ClientContactPerson { get; set; } = "ALPHACO";
            public string ClientContactDetails { get; set; } = "";
            public string ClientEMailId { get; set; } = "";
            public int Count { get; set; } = 1;
            public string MacId { get; set; } = "02005E00A1B2";
            /// <summary>
            /// Node data nested under this client, holding an address and a count with the same
            /// defaults as the client's own.
            /// </summary>
            [ClassInterface(ClassInterfaceType.None)]
            public class Nodes : IMyInterfaceNode
            {
                public int Count { get; set; } = 1;
                public string MacId { get; set; } = "02005E00A1B2";
                [ClassInterface(ClassInterfaceType.None)]
                public class Node1 : IMyInterfaceNode
                {
                    public string MacId { get; set; } = "02005E00A1B2";
                    public int Count { get; set; } = 1;
                }
            }
        }
        /// <summary>
        /// Same structure and date logic as Client1, with different name and contact values.
        /// </summary>
        [ClassInterface(ClassInterfaceType.None)]
        public class Client2 : IMyInterface
        {
            public string ClientName { get; set; } = "BETACARE";
            public string LicenseType { get; set; } = "FULL";
            public string FromDate { get; set; } = "3/1/2018 12:00:00 AM";
            public string ToDate { get; set; } = "2/28/2019 12:00:00 AM";
            public bool Expired()
            {
                DateTime fromdate = DateTime.Parse(FromDate, CultureInfo.InvariantCulture);
                DateTime todate = DateTime.Parse(ToDate, CultureInfo.InvariantCulture);
                DateTime d = DateTime.Today;
                if (d.Date >= fromdate)
                {
                    if (DateTime.Today.Date <= todate)
                    {
                        return false;
                    }
                }
                return true;
            }
            public int NoOfDaysToExpire()
            {
                DateTime todate = DateTime.Parse(ToDate, CultureInfo.InvariantCulture);
                TimeSpan t = todate.Subtract(DateTime.Now.Date);
                int noofdays = t.Days;
                return noofdays;
            }

            public string ClientAddress { get; set; } = "BETACARE";
            public string ClientContactPerson { get; set; } = "BETAGROUP";
            public string ClientContactDetails { get; set; } = "";
            public string ClientEMailId { get; set; } = "";
            public int Count { get; set; } = 1;
            public string MacId { get; set; } = "02005E00A1B2";
            [ClassInterface(ClassInterfaceType.None)]
            public class Nodes : IMyInterfaceNode
            {
                public int Count { get; set; } = 1;
                public string MacId { get; set; } = "02005E00A1B2";
                [ClassInterface(ClassInterfaceType.None)]
                public class Node1 : IMyInterfaceNode
                {
                    public string MacId { get; set; } = "02005E00A1B2";
                    public int Count { get; set; } = 1;
                }
            }
        }
        /// <summary>
        /// Same structure and date logic as Client1, with its own name and an earlier ToDate, so
        /// Expired turns true sooner.
        /// </summary>
        [ClassInterface(ClassInterfaceType.None)]
        public class Client3 : IMyInterface
        {
            public string ClientName { get; set; } = "GAMMACO";
            public string LicenseType { get; set; } = "FULL";
            public string FromDate { get; set; } = "3/1/2018 12:00:00 AM";
            public string ToDate { get; set; } = "3/13/2018 12:00:00 AM";
            public bool Expired()
            {
                DateTime fromdate = DateTime.Parse(FromDate, CultureInfo.InvariantCulture);
                DateTime todate = DateTime.Parse(ToDate, CultureInfo.InvariantCulture);
                DateTime d = DateTime.Today;
                if (d.Date >= fromdate)
                {
                    if (DateTime.Today.Date <= todate)
                    {
                        return false;
                    }
                }
                return true;
            }
            public int NoOfDaysToExpire()
            {
                DateTime todate = DateTime.Parse(ToDate, CultureInfo.InvariantCulture);
                TimeSpan t = todate.Subtract(DateTime.Now.Date);
                int noofdays = t.Days;
                return noofdays;
            }

            public string ClientAddress { get; set; } = "GAMMACO";
            public string ClientContactPerson { get; set; } = "GAMMACO";
            public string ClientContactDetails { get; set; } = "";
            public string ClientEMailId { get; set; } = "";
            public int Count { get; set; } = 1;
            public string MacId { get; set; } = "02005E00A1B2";
            [ClassInterface(ClassInterfaceType.None)]
            public class Nodes : IMyInterfaceNode
            {
                public int Count { get; set; } = 1;
                public string MacId { get; set; } = "02005E00A1B2";
                [ClassInterface(ClassInterfaceType.None)]
                public class Node1 : IMyInterfaceNode
                {
                    public string MacId { get; set; } = "02005E00A1B2";
                    public int Count { get; set; } = 1;
                }
            }
        }
    }
    /// <summary>
    /// Contract the client classes expose to COM callers: their license window, their address and
    /// count, and the two date checks.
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
    /// <summary>
    /// Contract for the top-level Clients object, covering the product fields, the address list and
    /// the two lookup methods.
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
    /// <summary>
    /// Minimal contract shared by the node classes: an address and a count.
    /// </summary>
    public interface IMyInterfaceNode
    {
        int Count { get; set; }
        string MacId { get; set; }

    }
}
