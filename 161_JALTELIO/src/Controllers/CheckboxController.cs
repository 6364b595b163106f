/*
 * Serves the cascading filter checkboxes as JSON lists and filter views. The JSON actions return
 * franchises, regions, dealers, majors, minors, states, districts and cities from repositories.
 * Four of them (GetRegion, GetDealer, GetMajor, GetMinor) also copy their list into session, so
 * that the matching GetRetailing* action can return it later without another repository call. The
 * filter views read MenuType from session and compare it with FirstMenuType. When the two match
 * and a model is cached under the Filters key, they reuse that model; otherwise they rebuild it
 * franchise first, then each dependent list from the ids already loaded.
 */
using JALTELIO.Helper;
using JALTELIO.Models;
using JALTELIO.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace JALTELIO.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user except the two marked AllowAnonymous, GetStates and
    /// Filters.
    /// </summary>
    [Authorize]
    public class CheckboxController : Controller
    {
        /// <summary>
        /// Renders its view without reading the posted form.
        /// </summary>
        public ActionResult Index(FormCollection form)
        {
            return View();
        }

        public ActionResult Common(FormCollection form)
        {
            // The franchise value is split on commas only when the posted field is non-empty; in
            // both cases the same view is returned.
            if (!string.IsNullOrEmpty(form["franchise"]))
            {
                string[] IdsArray = Request["franchise"].Split(',');

                foreach (var testlist in IdsArray)
                {
                }
            }
            return View();
        }

        [AllowAnonymous]
        public JsonResult GetStates(string Ids)
        {
            TestRepository test = new TestRepository();
            List<CheckBoxModel> stateList = test.GetState(Ids);
            return Json(stateList, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetDistricts(string Ids)
        {
            // Passes the raw Ids string to TestRepository unchanged, as GetStates and GetCity do.
            TestRepository test = new TestRepository();
            List<CheckBoxModel> districtList = test.GetDistrict(Ids);
            return Json(districtList, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCity(string Ids)
        {
            TestRepository test = new TestRepository();
            List<CheckBoxModel> cityList = test.GetCity(Ids);
            return Json(cityList, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetFranchise(string Ids)
        {
            // MenuType must already be in session before this call, because it is passed to the
            // repository to narrow the franchise list.
            string Menutype = Session["MenuType"].ToString();
            CheckboxRepository test = new CheckboxRepository();
            List<CheckBoxModel> cityList = test.GetFranchise(Ids, Menutype);
            return Json(cityList, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetRegion(string Ids)
        {
            // Stores the region list under RetailingRegionData so that GetRetailingRegion can
            // return it later in the same session.
            CheckboxRepository test = new CheckboxRepository();
            List<CheckBoxModel> districtList = test.GetRegions(Ids);
            Session["RetailingRegionData"] = districtList;
            return Json(districtList, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetRetailingRegion(string Ids)
        {
            // Ignores Ids and returns the list that GetRegion last stored in this session, or null
            // if GetRegion has not run yet.
            List<CheckBoxModel> districtList = (List<CheckBoxModel>)Session["RetailingRegionData"];
            return Json(districtList, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetDealer(string fids, string rids)
        {
            // Dealers are narrowed by both the franchise ids (fids) and the region ids (rids), as
            // well as by the session MenuType.
            string Menutype = Session["MenuType"].ToString();
            CheckboxRepository test = new CheckboxRepository();
            List<CheckBoxModel> cityList = test.GetDealers(fids, rids, Menutype);
            // Cached for GetRetailingDealer, which returns this list and ignores its own fids and
            // rids.
            Session["RetailingDealerData"] = cityList;

            return Json(cityList, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetRetailingDealer(string fids, string rids)
        {
            List<CheckBoxModel> dealerList = (List<CheckBoxModel>)Session["RetailingDealerData"];
            return Json(dealerList, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetMajor(string Ids)
        {
            CheckboxRepository test = new CheckboxRepository();
            List<CheckBoxModel> cityList = test.GetMajor(Ids);
            // Cached under RetailingMajorData for GetRetailingMajor.
            Session["RetailingMajorData"] = cityList;
            return Json(cityList, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetRetailingMajor(string Ids)
        {
            // Returns null if GetMajor has not run in this session.
            List<CheckBoxModel> majorList = (List<CheckBoxModel>)Session["RetailingMajorData"];
            return Json(majorList, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetMinor(string Ids)
        {
            CheckboxRepository test = new CheckboxRepository();
            List<CheckBoxModel> cityList = test.GetMinor(Ids);
            // Cached under RetailingMinorData for GetRetailingMinor.
            Session["RetailingMinorData"] = cityList;

            return Json(cityList, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetRetailingMinor(string Ids)
        {
            // Ignores Ids and returns whatever list GetMinor last stored, or null if none.
            List<CheckBoxModel> minorList = (List<CheckBoxModel>)Session["RetailingMinorData"];
            return Json(minorList, JsonRequestBehavior.AllowGet);
        }

        [AllowAnonymous]
        [HttpGet]
        public ActionResult Filters()
        {
            // A model already in Session["AllCheckModel"] is shown as it is. Otherwise a fresh
            // model is filled with the franchises for the current MenuType and with regions
            // fetched with null ids. Nothing in this controller writes the AllCheckModel key.
            AllCheckModel test = new AllCheckModel();
            try
            {
                if (Session["AllCheckModel"] != null)
                {
                    test = (AllCheckModel)Session["AllCheckModel"];
                    return View(test);
                }
                else
                {
                    string Menutype = Session["MenuType"].ToString();
                    CheckboxRepository repository = new CheckboxRepository();
                    test.FranchiseList = repository.GetFranchise(null, Menutype);
                    test.RegionList = repository.GetRegions(null);
                }
                return View(test);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        public ActionResult FiltersDemo(FormCollection form)
        {
            AllCheckModel test = new AllCheckModel();
            CheckboxRepository repository = new CheckboxRepository();

            // When SelectedValues exists in session, the repository builds the model from session
            // and the rest of the method is skipped.
            if (Session["SelectedValues"] != null)
            {
                test = repository.getCheckSessionModel();
                return View(test);
            }
            else
            {
                string Menutype = Session["MenuType"].ToString();
                string FirstMenutype = "";
                string new_MenuType = "";
                // FirstMenuType stays "" until one of the filter actions records it. For example,
                // on the first visit with MenuType "X", "" differs from "X", so the else branch
                // rebuilds the model and records "X".
                if (Session["FirstMenuType"] != null)
                {
                    FirstMenutype = Session["FirstMenuType"].ToString();
                }
                if (Session["MenuType"] != null)
                {
                    new_MenuType = Session["MenuType"].ToString();
                }

                // The cached Filters model is reused only while the menu type is unchanged; the
                // same keys are shared with FiltersAll, AllFilters and ThreeFilters.
                if (FirstMenutype == new_MenuType)
                {
                    if (Session["Filters"] != null)
                    {
                        Session["FirstMenuType"] = Menutype;
                        test = (AllCheckModel)Session["Filters"];
                    }
                    else
                    {
                        string new_Franchise = string.Empty;
                        string new_Region = string.Empty;
                        string new_Major = string.Empty;

                        test.FranchiseList = repository.GetFranchise(null, Menutype);
                        // Each dependent list loads only if the list it depends on is non-null and
                        // non-empty. With no franchises, neither regions nor dealers are fetched.
                        if (test.FranchiseList != null && test.FranchiseList.Count > 0)
                        {
                            repository.getAllId(test, out new_Franchise, out new_Region, out new_Major);
                            test.RegionList = repository.GetRegions(new_Franchise);
                        }
                        if (test.RegionList != null && test.RegionList.Count > 0)
                        {
                            // getAllId is called a second time because the model now carries
                            // RegionList, so the ids passed to GetDealers are computed from the
                            // model as it stands after regions were loaded.
                            repository.getAllId(test, out new_Franchise, out new_Region, out new_Major);
                            test.DealerList = repository.GetDealers(new_Franchise, new_Region, Menutype);
                        }
                        // Cached so that the next request under the same menu type skips all three
                        // repository calls.
                        Session["Filters"] = test;
                    }
                }

                else
                {
                    // Recording the new menu type makes the next request with this MenuType take
                    // the cached path.
                    Session["FirstMenuType"] = Menutype;
                    string new_MFranchise = string.Empty;
                    string new_MRegion = string.Empty;
                    string new_MMajor = string.Empty;

                    test.FranchiseList = repository.GetFranchise(null, Menutype);
                    if (test.FranchiseList != null && test.FranchiseList.Count > 0)
                    {
                        // The franchise ids drawn from the new franchise list decide which regions
                        // are fetched.
                        repository.getAllId(test, out new_MFranchise, out new_MRegion, out new_MMajor);
                        test.RegionList = repository.GetRegions(new_MFranchise);
                    }
                    if (test.RegionList != null && test.RegionList.Count > 0)
                    {
                        repository.getAllId(test, out new_MFranchise, out new_MRegion, out new_MMajor);
                        test.DealerList = repository.GetDealers(new_MFranchise, new_MRegion, Menutype);
                    }
                    Session["Filters"] = test;
                }

                return View(test);

            }
        }

        /// <summary>
        /// Returns an empty model unless SelectedValuesMajorMinor is in session, in which case the
        /// repository builds the model from session.
        /// </summary>
        public ActionResult FiltersMajorMinor(FormCollection form)
        {
            AllCheckModelMajorMinor test = new AllCheckModelMajorMinor();
            CheckboxRepository repository = new CheckboxRepository();
            if (Session["SelectedValuesMajorMinor"] != null)
            {
                test = repository.getCheckSessionModelMajorMinor();
                return View(test);
            }
            else
            {
                return View(test);
            }
        }

        public ActionResult FiltersAll(FormCollection form)
        {
            // Same menu-type caching as FiltersDemo, but it uses AllCheckModelDisplay and adds
            // majors and minors to franchises, regions and dealers.
            AllCheckModelDisplay test = new AllCheckModelDisplay();
            CheckboxRepository repository = new CheckboxRepository();

            if (Session["SelectedAllValues"] != null)
            {
                test = repository.getAllCheckSessionModel();
                return View(test);
            }
            else
            {
                string Menutype = Session["MenuType"].ToString();

                string FirstMenutype = "";
                string new_MenuType = "";
                if (Session["FirstMenuType"] != null)
                {
                    FirstMenutype = Session["FirstMenuType"].ToString();
                }
                if (Session["MenuType"] != null)
                {
                    new_MenuType = Session["MenuType"].ToString();
                }

                if (FirstMenutype == new_MenuType)
                {
                    if (Session["Filters"] != null)
                    {
                        Session["FirstMenuType"] = Menutype;
                        // The cast expects the object cached under Filters to be an
                        // AllCheckModelDisplay, and that same key is also written by FiltersDemo
                        // and ThreeFilters with an AllCheckModel.
                        test = (AllCheckModelDisplay)Session["Filters"];
                    }
                    else
                    {
                        string new_Franchise = string.Empty;
                        string new_Region = string.Empty;
                        string new_Major = string.Empty;
                        string new_Minor = string.Empty;
                        string new_Dealer = string.Empty;

                        test.FranchiseList = repository.GetFranchise(null, Menutype);
                        if (test.FranchiseList != null && test.FranchiseList.Count > 0)
                        {
                            // One id extraction serves two loads: the franchise ids feed both the
                            // region list and the major list.
                            repository.getAllCheckedId(test, out new_Franchise, out new_Region, out new_Major, out new_Minor, out new_Dealer);
                            test.RegionList = repository.GetRegions(new_Franchise);
                            test.MajorList = repository.GetMajor(new_Franchise);
                        }
                        if (test.RegionList != null && test.RegionList.Count > 0)
                        {
                            // Ids are extracted again so that dealers are fetched with the region
                            // ids from the list just loaded.
                            repository.getAllCheckedId(test, out new_Franchise, out new_Region, out new_Major, out new_Minor, out new_Dealer);
                            test.DealerList = repository.GetDealers(new_Franchise, new_Region, Menutype);
                        }
                        if (test.MajorList != null && test.MajorList.Count > 0)
                        {
                            // Minors load only when majors were found. GetMinor receives the minor
                            // id string returned by getAllCheckedId.
                            repository.getAllCheckedId(test, out new_Franchise, out new_Region, out new_Major, out new_Minor, out new_Dealer);
                            test.MinorList = repository.GetMinor(new_Minor);
                        }
                        // Stored so that later visits under the same menu type reuse this model.
                        Session["Filters"] = test;
                    }
                }

                else
                {
                    Session["FirstMenuType"] = Menutype;
                    string new_MFranchise = string.Empty;
                    string new_MRegion = string.Empty;
                    string new_MMajor = string.Empty;
                    string new_MMinor = string.Empty;
                    string new_MDealer = string.Empty;

                    test.FranchiseList = repository.GetFranchise(null, Menutype);
                    if (test.FranchiseList != null && test.FranchiseList.Count > 0)
                    {
                        // Same order as the cached-miss path above: franchises, then regions and
                        // majors, then dealers, then minors, each guarded by a non-empty check.
                        repository.getAllCheckedId(test, out new_MFranchise, out new_MRegion, out new_MMajor, out new_MMinor, out new_MDealer);
                        test.RegionList = repository.GetRegions(new_MFranchise);
                        test.MajorList = repository.GetMajor(new_MFranchise);
                    }
                    if (test.RegionList != null && test.RegionList.Count > 0)
                    {
                        repository.getAllCheckedId(test, out new_MFranchise, out new_MRegion, out new_MMajor, out new_MMinor, out new_MDealer);
                        test.DealerList = repository.GetDealers(new_MFranchise, new_MRegion, Menutype);
                    }
                    if (test.MajorList != null && test.MajorList.Count > 0)
                    {
                        repository.getAllCheckedId(test, out new_MFranchise, out new_MRegion, out new_MMajor, out new_MMinor, out new_MDealer);
                        test.MinorList = repository.GetMinor(new_MMinor);
                    }
                    Session["Filters"] = test;
                }

                return View(test);

            }
        }

        public ActionResult AllFilters(FormCollection form)
        {
            AllCheckModelDisplay test = new AllCheckModelDisplay();
            CheckboxRepository repository = new CheckboxRepository();
            // The session model here comes from getCheckAllSessionModel, whereas FiltersAll uses
            // getAllCheckSessionModel for the same SelectedAllValues key.
            if (Session["SelectedAllValues"] != null)
            {
                test = repository.getCheckAllSessionModel();
                return View(test);
            }
            else
            {
                string Menutype = Session["MenuType"].ToString();

                string FirstMenutype = "";
                string new_MenuType = "";
                if (Session["FirstMenuType"] != null)
                {
                    FirstMenutype = Session["FirstMenuType"].ToString();
                }
                if (Session["MenuType"] != null)
                {
                    new_MenuType = Session["MenuType"].ToString();
                }

                if (FirstMenutype == new_MenuType)
                {
                    if (Session["Filters"] != null)
                    {
                        Session["FirstMenuType"] = Menutype;
                        test = (AllCheckModelDisplay)Session["Filters"];
                    }
                    else
                    {
                        // Only the franchise list is filled; regions, dealers, majors and minors
                        // are left for the page to request through the JSON actions.
                        test.FranchiseList = repository.GetFranchise(null, Menutype);
                        Session["Filters"] = test;
                    }
                }

                else
                {
                    Session["FirstMenuType"] = Menutype;
                    test.FranchiseList = repository.GetFranchise(null, Menutype);
                    Session["Filters"] = test;
                }

                return View(test);

            }
        }

        public ActionResult ThreeFilters(FormCollection form)
        {
            AllCheckModel test = new AllCheckModel();
            CheckboxRepository repository = new CheckboxRepository();

            // An early return replaces the else block used by the other filter actions; the
            // session model comes from getNewCheckSessionModel.
            if (Session["SelectedValues"] != null)
            {
                test = repository.getNewCheckSessionModel();
                return View(test);
            }


            string Menutype = "", FirstMenutype = "", new_MenuType = "";
            Menutype = Session["MenuType"].ToString();

            if (Session["FirstMenuType"] != null)
            {
                FirstMenutype = Session["FirstMenuType"].ToString();
            }
            if (Session["MenuType"] != null)
            {
                new_MenuType = Session["MenuType"].ToString();
            }
            // The id variables are declared before the branch but are filled only on the
            // cache-miss path.
            string new_Franchise = string.Empty, new_Region = string.Empty, new_Major = string.Empty;
            if (FirstMenutype == new_MenuType)
            {
                if (Session["Filters"] != null)
                {
                    Session["FirstMenuType"] = Menutype;
                    test = (AllCheckModel)Session["Filters"];
                }
                else
                {
                    // Builds franchises, regions and dealers in the same guarded order as
                    // FiltersDemo, then caches the model under Filters.
                    test.FranchiseList = repository.GetFranchise(null, Menutype);
                    if (test.FranchiseList != null && test.FranchiseList.Count > 0)
                    {
                        repository.getAllId(test, out new_Franchise, out new_Region, out new_Major);
                        test.RegionList = repository.GetRegions(new_Franchise);
                    }
                    if (test.RegionList != null && test.RegionList.Count > 0)
                    {
                        repository.getAllId(test, out new_Franchise, out new_Region, out new_Major);
                        test.DealerList = repository.GetDealers(new_Franchise, new_Region, Menutype);
                    }
                    Session["Filters"] = test;
                }
            }
            else
            {
                Session["FirstMenuType"] = Menutype;
                // A different menu type always rebuilds the model and overwrites Filters, so the
                // cache holds only one menu type at a time.
                string new_MFranchise = string.Empty, new_MRegion = string.Empty, new_MMajor = string.Empty;
                test.FranchiseList = repository.GetFranchise(null, Menutype);
                if (test.FranchiseList != null && test.FranchiseList.Count > 0)
                {
                    repository.getAllId(test, out new_MFranchise, out new_MRegion, out new_MMajor);
                    test.RegionList = repository.GetRegions(new_MFranchise);
                }
                if (test.RegionList != null && test.RegionList.Count > 0)
                {
                    repository.getAllId(test, out new_MFranchise, out new_MRegion, out new_MMajor);
                    test.DealerList = repository.GetDealers(new_MFranchise, new_MRegion, Menutype);
                }
                Session["Filters"] = test;
            }
            return View(test);
        }

        public JsonResult getAutoCompleteDealers(string Prefix, string fids = null, string rids = null)
        {
            string Menutype = Session["MenuType"].ToString();

            if (!string.IsNullOrEmpty(fids))
            {
                // Turns a comma-separated list into a quoted list, doubling each embedded quote
                // first. For example, a'b,c becomes 'a''b','c'. Null or empty values are passed on
                // unchanged.
                fids = "'" + fids.Replace("'", "''").Replace(",", "','") + "'";
            }

            if (!string.IsNullOrEmpty(rids))
            {
                rids = "'" + rids.Replace("'", "''").Replace(",", "','") + "'";
            }

            DealerRepository dealers = new DealerRepository();
            // Prefix is passed on as typed; the session MenuType narrows the dealer suggestions.
            List<Dictionary<string, object>> Details = dealers.getDealerFilters(Prefix, Menutype, fids, rids);
            return Json(Details, JsonRequestBehavior.AllowGet);
        }

        public JsonResult getAutoCompleteAccountCode(string Prefix)
        {
            // Looks up account codes by prefix alone, with no session state involved.
            TransactionBankRepository dealers = new TransactionBankRepository();
            List<Dictionary<string, object>> Details = dealers.getAccountCode(Prefix);
            return Json(Details, JsonRequestBehavior.AllowGet);
        }

        public JsonResult getDealerDetails(string code)
        {
            // Starts as an empty list, so an exception raised inside getDealerDetails still
            // returns an empty JSON array.
            List<Dictionary<string, object>> Details = new List<Dictionary<string, object>>();
            try
            {
                DealerRepository dealers = new DealerRepository();
                Details = dealers.getDealerDetails(code);

                foreach (var data in Details)
                {
                    // Any key containing dealerId with a non-null value is matched. With several
                    // rows, each match overwrites the session value, so the last one is kept.
                    foreach (var kvp in data.Where(m => m.Key.Contains("dealerId") && m.Value != null))
                    {
                        var res = kvp.Value.ToString();
                        Session["DealerInfoDealerId"] = res;
                    }
                    // The dealer name is handled the same way as the id and stored under
                    // DealerInfoDealerName.
                    foreach (var kvp in data.Where(m => m.Key.Contains("dealerName") && m.Value != null))
                    {
                        var res = kvp.Value.ToString();
                        Session["DealerInfoDealerName"] = res;
                    }
                }
            }
            catch(Exception ex)
            {
                // Only the message is logged. Because Details was assigned before the loops, a
                // failure inside them still returns the full result.
                GenClass.WriteToLog("Checkbox controller(): getDealerDetails - Get " + ex.Message);
            }
            return Json(Details, JsonRequestBehavior.AllowGet);
        }

        public JsonResult getAutoCompleteItems(string Prefix, string franchiseIds, string majorIds,string minorIds)
        {

            if (!string.IsNullOrEmpty(franchiseIds))
            {
                // Each of the three id lists is quoted in the same way as in
                // getAutoCompleteDealers before being passed to getItemFilters.
                franchiseIds = "'" + franchiseIds.Replace("'", "''").Replace(",", "','") + "'";
            }

            if (!string.IsNullOrEmpty(majorIds))
            {
                majorIds = "'" + majorIds.Replace("'", "''").Replace(",", "','") + "'";
            }

            if (!string.IsNullOrEmpty(minorIds))
            {
                minorIds = "'" + minorIds.Replace("'", "''").Replace(",", "','") + "'";
            }

            DealerRepository dealers = new DealerRepository();
            List<Dictionary<string, object>> Details = dealers.getItemFilters(Prefix, franchiseIds, majorIds,minorIds);
            return Json(Details, JsonRequestBehavior.AllowGet);
        }
    }
}
