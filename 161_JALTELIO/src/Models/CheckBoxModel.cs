using System.Collections.Generic;

namespace JALTELIO.Models
{
    /// <summary>One entry of a filter list (franchise, region, dealer, product major or minor).</summary>
    public class CheckBoxModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Checked { get; set; }
    }

    /// <summary>The franchise, region and dealer filter lists of a report.</summary>
    public class AllCheckModel
    {
        public List<CheckBoxModel> FranchiseList { get; set; }
        public List<CheckBoxModel> RegionList { get; set; }
        public List<CheckBoxModel> DealerList { get; set; }
    }

    /// <summary>The filter lists of a report that also filters by product major and minor.</summary>
    public class AllCheckModelDisplay
    {
        public List<CheckBoxModel> FranchiseList { get; set; }
        public List<CheckBoxModel> RegionList { get; set; }
        public List<CheckBoxModel> DealerList { get; set; }
        public List<CheckBoxModel> MajorList { get; set; }
        public List<CheckBoxModel> MinorList { get; set; }
    }

    /// <summary>The product major and minor filter lists.</summary>
    public class AllCheckModelMajorMinor
    {
        public List<CheckBoxModel> MajorList { get; set; }
        public List<CheckBoxModel> MinorList { get; set; }
    }

    /// <summary>The dealers a Dealer Info user may pick.</summary>
    public class DealerCheckModel
    {
        public List<CheckBoxModel> DealerList { get; set; }
    }

    /// <summary>A row of the Employee table.</summary>
    public class EmpModel
    {
        public int Empid { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
    }

    /// <summary>An id and name pair of the transaction bank lookups (units of measure …).</summary>
    public class TransactionBankModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
