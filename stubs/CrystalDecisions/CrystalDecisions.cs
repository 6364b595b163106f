// Stand-in for Crystal Reports (CrystalDecisions.*), a report renderer that can't be had here. Parts 042
// and 326 name these namespaces in using directives and call nothing in them, so each namespace holds
// one internal type that only makes it exist.
namespace CrystalDecisions.CrystalReports.Engine { class Named { } }
namespace CrystalDecisions.Shared { class Named { } }
namespace CrystalDecisions.Web { class Named { } }
namespace CrystalDecisions.Windows.Forms { class Named { } }
namespace CrystalDecisions.Reporting { class Named { } }
