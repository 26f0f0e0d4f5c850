/*
 * Reads an XML file of form version details, nested as DomainDetails, formDetails and
 * taxonomyDetails, into FormVersiondetails records and picks which taxonomy version applies.
 * Domains are filtered by the comma-separated ids in CommonData.DepartmentId, matched against
 * domainCode, and forms by the instance field formId. ReportingEndDate, unless DateTime.MinValue,
 * excludes versions whose validFromDate falls after it. CheckVersion either stores the chosen form
 * code and version in CommonData and returns a status string, or returns the newest entry for each
 * form code; getformdetails returns every version or the newest-dated ones. Callers set formId and
 * ReportingEndDate before calling either method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Xml.Linq;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using iFile.FilingInfoStartUp.Properties;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using iFile.FilingInformation_Common;
using iFileCoreBase;
using iFile.FilingInfoStartUp.Classes;


namespace iFile.FilingInfoStartUp
{
    #region "class_FormVersiondetails"
    /// <summary>
    /// One record per taxonomyDetails element, filled from its child elements and attributes.
    /// </summary>
    class FormVersiondetails
    {
        private string _EntryPointName;
        public string EntryPointName
        {
            get { return _EntryPointName; }
            set { _EntryPointName = value; }
        }
        
        /// <summary>
        /// Parsed from validFromDate with Convert.ToDateTime and compared against ReportingEndDate
        /// when a version is chosen.
        /// </summary>
        private DateTime _ValidFrom;
        public DateTime ValidFrom
        {
            get { return _ValidFrom; }
            set { _ValidFrom = value; }
        }

        
        /// <summary>
        /// Read from the taxonomyDetails element's own formCode attribute, not from its parent
        /// formDetails; grouping below compares it upper-cased and trimmed.
        /// </summary>
        private string _formCode;
      
        public string formCode
        {
            get { return _formCode; }
            set { _formCode = value; }
        }
    
        private string _formName;
        public string formName
        {
            get { return _formName; }
            set { _formName = value; }
        }
    
        private string _Version_Desc;
        public string Version_Desc
        {
            get { return _Version_Desc; }
            set { _Version_Desc = value; }
        }
     
        /// <summary>
        /// Holds the versionNum text, which CheckVersion copies into CommonData.FormVersion.
        /// </summary>
        private string _Version_Name;
        public string Version_Name
        {
            get { return _Version_Name; }
            set { _Version_Name = value; }
        }
      
    }
    #endregion

    class BOMWebService
    {
        /// <summary>
        /// String constants that CheckVersion returns as status results, and that it compares the
        /// lower-cased CommonData.UseWebservice setting against.
        /// </summary>
        public struct useService
        {
            public const string True = "true";
            public const string False = "false";
            public const string NoVersion = "NO Valid Version";
            public const string ValidVersion = "validVersion";
            public const string FileNotFound = "File Not Exist";
        }
        /// <summary>
        /// Empty means every form is considered; otherwise it must equal a formDetails formCode
        /// attribute exactly, with case counting.
        /// </summary>
        public string formId = String.Empty;
        /// <summary>
        /// DateTime.MinValue means no cut-off, so every version is eligible.
        /// </summary>
        public DateTime ReportingEndDate = DateTime.MinValue;
        public string DomainName = string.Empty;
        /// <summary>
        /// Returns a status string when formId is set, a List of FormVersiondetails when it is
        /// empty, and null after any exception, so callers must check the runtime type.
        /// </summary>
        public object CheckVersion()
        {
            try
            {
                // Shared by every domain and form in the loop below, so entries keep accumulating
                // and list indexes refer to positions in this combined list.
                List<FormVersiondetails> lst = new List<FormVersiondetails>();
                XDocument xDoc = null;
                // Only the exact lower-case text "false" loads the file directly; any other
                // setting takes the service path.
                if (CommonData.UseWebservice.ToLower() == BOMWebService.useService.False)
                {
                    xDoc = XDocument.Load(System.IO.Path.Combine(CommonData.Base_Dir, CommonData.Versiondetails));
                }
                else
                {
                    GetDetailsFromService objStartProcess = new GetDetailsFromService();
                    // On this path the file's existence is checked after the service call and
                    // FileNotFound is returned; on the direct path a missing file makes
                    // XDocument.Load throw, which the catch turns into null.
                    objStartProcess.getdomainDetails();
                    if (!File.Exists(System.IO.Path.Combine(CommonData.Base_Dir, CommonData.Versiondetails)))
                    {
                        return BOMWebService.useService.FileNotFound;
                    }
                    xDoc = XDocument.Load(System.IO.Path.Combine(CommonData.Base_Dir, CommonData.Versiondetails));
                }

                // An empty DepartmentId splits into a single empty string, which the check on the
                // first id treats as no department filter.
                List<string> lstdepids = new List<string>();
                lstdepids.AddRange(CommonData.DepartmentId.Split(','));


                // lstDuplicates gets one chosen entry per matching formDetails, so the same form
                // code can appear once per domain; lstCopy holds the result with one entry per
                // form code.
                List<FormVersiondetails> lstDuplicates = new List<FormVersiondetails>();
                List<FormVersiondetails> lstCopy = new List<FormVersiondetails>();

                foreach (XElement xEledomain in xDoc.Descendants("DomainDetails"))
                {
                    // String.Split returns at least one element, so this holds whenever
                    // DepartmentId is not null.
                    if (lstdepids.Count > 0)
                    {
                        if (lstdepids[0] != string.Empty)
                        {
                            // A domain element without a domainCode attribute makes .Value throw
                            // NullReferenceException, which ends the whole call in the catch.
                            if (lstdepids.Contains(xEledomain.Attribute("domainCode").Value.Trim()))
                            {
                                foreach (XElement xEleform in xEledomain.Descendants("formDetails"))
                                {
                                    if (formId != string.Empty)
                                    {
                                        if (xEleform.Attribute("formCode").Value == formId)
                                        {
                                            foreach (var xEletax in xEleform.Descendants("taxonomyDetails"))
                                            {
                                                lst.Add(new FormVersiondetails()
                                                {
                                                    EntryPointName = xEletax.Element("entryPointName").Value.ToNullString(),
                                                    ValidFrom = Convert.ToDateTime(xEletax.Element("validFromDate").Value.ToNullString()),
                                                    Version_Desc = xEletax.Element("versionDesc").Value.ToNullString(),
                                                    Version_Name = xEletax.Element("versionNum").Value.ToNullString(),
                                                    formCode = xEletax.Attribute("formCode").Value.ToNullString(),
                                                    formName = xEletax.Attribute("formName").Value.ToNullString()
                                                });
                                            }

                                            // The result has the form date + "_" + index, with the
                                            // index pointing into the combined lst rather than
                                            // only this form's entries.
                                            string versions = getlatestversion(lst);

                                            if (versions == string.Empty)
                                            {
                                                // No version yet: later domains may still hold
                                                // one. With none, lstCopy stays empty and
                                                // NoVersion is returned below.
                                                continue;
                                            }
                                            // The text after the underscore is the list index; for
                                            // "01/01/2021 00:00:00_3" the entry lst[3] is taken.
                                            lstDuplicates.Add(lst[Convert.ToInt16((Regex.Split(versions, "_")[1]))]);
                                        }
                                    }
                                    else
                                    {
                                        // Without a formId every taxonomy entry is collected here,
                                        // and the newest one per form code is picked after the
                                        // loop.
                                        foreach (var xEletax in xEleform.Descendants("taxonomyDetails"))
                                        {
                                            lst.Add(new FormVersiondetails()
                                            {
                                                EntryPointName = xEletax.Element("entryPointName").Value.ToNullString(),
                                                ValidFrom = Convert.ToDateTime(xEletax.Element("validFromDate").Value),
                                                Version_Desc = xEletax.Element("versionDesc").Value.ToNullString(),
                                                Version_Name = xEletax.Element("versionNum").Value.ToNullString(),
                                                formCode = xEletax.Attribute("formCode").Value.ToNullString(),
                                                formName = xEletax.Attribute("formName").Value.ToNullString()
                                            });
                                        }
                                    }
                                }



                            }
                        }
                        else
                        {
                            // Reached when the first department id is empty: every domain is read,
                            // with no domainCode filter.
                            foreach (XElement xEleform in xEledomain.Descendants("formDetails"))
                            {
                                if (formId != string.Empty)
                                {
                                    if (xEleform.Attribute("formCode").Value == formId)
                                    {
                                        foreach (var xEletax in xEleform.Descendants("taxonomyDetails"))
                                        {
                                            lst.Add(new FormVersiondetails()
                                            {
                                                EntryPointName = xEletax.Element("entryPointName").Value.ToNullString(),
                                                ValidFrom = Convert.ToDateTime(xEletax.Element("validFromDate").Value),
                                                Version_Desc = xEletax.Element("versionDesc").Value.ToNullString(),
                                                Version_Name = xEletax.Element("versionNum").Value.ToNullString(),
                                                formCode = xEletax.Attribute("formCode").Value.ToNullString(),
                                                formName = xEletax.Attribute("formName").Value.ToNullString()
                                            });
                                        }

                                        string versions = getlatestversion(lst);

                                        if (versions == string.Empty)
                                        {
                                            continue;
                                        }
                                        // Same index decoding as in the department-filtered branch
                                        // above.
                                        lstDuplicates.Add(lst[Convert.ToInt16((Regex.Split(versions, "_")[1]))]);
                                    }
                                }
                                else
                                {
                                    foreach (var xEletax in xEleform.Descendants("taxonomyDetails"))
                                    {
                                        lst.Add(new FormVersiondetails()
                                        {
                                            EntryPointName = xEletax.Element("entryPointName").Value.ToNullString(),
                                            ValidFrom = Convert.ToDateTime(xEletax.Element("validFromDate").Value),
                                            Version_Desc = xEletax.Element("versionDesc").Value.ToNullString(),
                                            Version_Name = xEletax.Element("versionNum").Value.ToNullString(),
                                            formCode = xEletax.Attribute("formCode").Value.ToNullString(),
                                            formName = xEletax.Attribute("formName").Value.ToNullString()
                                        });
                                    }
                                }
                            }
                        }
                    }
                }

                // Regroups entries by form code across all domains, so the version chosen is the
                // newest over every collected entry of that code, not just the one found per
                // domain.
                if (formId != string.Empty)
                {

                    foreach (var fmdetails in lstDuplicates)
                    {
                        // Skips form codes already resolved, so repeated codes from several
                        // domains yield a single result.
                        int count1 = lstCopy.Where(f => fmdetails.formCode.ToUpper().Trim() == f.formCode.ToUpper().Trim()).Count();
                        if (count1 == 0)
                        {
                            List<FormVersiondetails> lstSorted = lst.Where(f => fmdetails.formCode.ToUpper().Trim() == f.formCode.ToUpper().Trim()).ToList();
                            string version = getlatestversion(lstSorted);
                            // The version cannot be empty here: the entry from lstDuplicates
                            // passed the same date cut-off and is itself in lstSorted.
                            lstCopy.Add(lstSorted[Convert.ToInt16(version.Split('_')[1])]);
                        }
                    }
                    if (lstCopy.Count > 0)
                    {
                        // Only the first resolved form is stored in the shared CommonData fields
                        // that the rest of the program reads.
                        CommonData.FormName = lstCopy[0].formCode.ToUpper();
                        CommonData.FormVersion = lstCopy[0].Version_Name;
                        return BOMWebService.useService.ValidVersion;
                    }
                    else
                    {
                        return BOMWebService.useService.NoVersion;
                    }
                }
                else
                {
                    // The first entry of each form code triggers the choice for that code; later
                    // entries with the same code are skipped by the count check.
                    foreach (var fmdetails in lst)
                    {
                        int count1 = lstCopy.Where(f => fmdetails.formCode.ToUpper().Trim() == f.formCode.ToUpper().Trim()).Count();
                        if (count1 == 0)
                        {
                            List<FormVersiondetails> lstSorted = lst.Where(f => fmdetails.formCode.ToUpper().Trim() == f.formCode.ToUpper().Trim()).ToList();
                            string version = getlatestversion(lstSorted);
                            // A form with no version on or before the end date is left out.
                            if (version != string.Empty)
                            {
                                lstCopy.Add(lstSorted[Convert.ToInt16(version.Split('_')[1])]);
                            }
                        }
                    }
                    // May be empty when no domain matched or no version falls on or before the end
                    // date.
                    return lstCopy;
                }
            }
            #region "Handling_Exceptions"
            catch (Exception ex)
            {

                // Missing elements or attributes and unparsable dates all land here; the exception
                // is logged and null returned in place of a status.
                iFile.FilingInfoStartUp.Classes.AppLog.AddtoExceptionLog(ex);
                return null;
            }
            #endregion
        }

        /// <summary>
        /// Uses the same department and formId filtering as CheckVersion, but has no exception
        /// handling, so a missing file or malformed entry throws to the caller. With formId empty
        /// nothing is collected and an empty list is returned.
        /// </summary>
        public object getformdetails(string Mode)
        {
            XDocument xDoc = XDocument.Load(System.IO.Path.Combine(CommonData.Base_Dir, CommonData.Versiondetails));
            List<FormVersiondetails> lstFinal = new List<FormVersiondetails>();
            List<FormVersiondetails> lst = new List<FormVersiondetails>();
            List<string> lstdepids = new List<string>();
            lstdepids.AddRange(CommonData.DepartmentId.Split(','));

            foreach (XElement xEledomain in xDoc.Descendants("DomainDetails"))
            {
                if (lstdepids.Count > 0)
                {
                    if (lstdepids[0] != string.Empty)
                    {
                        if (lstdepids.Contains(xEledomain.Attribute("domainCode").Value.Trim()))
                        {

                            foreach (XElement xEleform in xEledomain.Descendants("formDetails"))
                            {
                                if (formId != string.Empty)
                                {
                                    if (formId == xEleform.Attribute("formCode").Value)
                                    {
                                        foreach (var xEletax in xEleform.Descendants("taxonomyDetails"))
                                        {
                                            lst.Add(new FormVersiondetails()
                                            {
                                                EntryPointName = xEletax.Element("entryPointName").Value.ToNullString(),
                                                ValidFrom = Convert.ToDateTime(xEletax.Element("validFromDate").Value),
                                                Version_Desc = xEletax.Element("versionDesc").Value.ToNullString(),
                                                Version_Name = xEletax.Element("versionNum").Value.ToNullString(),
                                                formCode = xEletax.Attribute("formCode").Value.ToNullString(),
                                                formName = xEletax.Attribute("formName").Value.ToNullString()
                                            });
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        foreach (XElement xEleform in xEledomain.Descendants("formDetails"))
                        {
                            if (formId != string.Empty)
                            {
                                if (formId == xEleform.Attribute("formCode").Value)
                                {
                                    foreach (var xEletax in xEleform.Descendants("taxonomyDetails"))
                                    {
                                        lst.Add(new FormVersiondetails()
                                        {
                                            EntryPointName = xEletax.Element("entryPointName").Value.ToNullString(),
                                            ValidFrom = Convert.ToDateTime(xEletax.Element("validFromDate").Value),
                                            Version_Desc = xEletax.Element("versionDesc").Value.ToNullString(),
                                            Version_Name = xEletax.Element("versionNum").Value.ToNullString(),
                                            formCode = xEletax.Attribute("formCode").Value.ToNullString(),
                                            formName = xEletax.Attribute("formName").Value.ToNullString()
                                        });
                                    }
                                }
                            }
                        }
                    }
                }

            }

            // Mode "true" returns every version of the form. Any other value returns only the
            // versions sharing the newest date on or before ReportingEndDate, or the newest date
            // overall when no end date is set.
            if (Mode == "true")
            {
                lstFinal.AddRange(lst);
            }
            else
            {
                // The end-date filter is applied only when ReportingEndDate has been set.
                lstFinal.AddRange(getLatestFormdetails(lst, ReportingEndDate != DateTime.MinValue ? "true" : "false"));
            }

            return lstFinal;
        }

        /// <summary>
        /// Finds the newest ValidFrom, limited to dates on or before ReportingEndDate when one is
        /// set, and returns it as date + "_" + index of the matching entry. For dates [2020-01-01,
        /// 2021-06-01, 2021-06-01] with no end date, the max is 2021-06-01 and the result ends in
        /// "_2". An empty string means no eligible date.
        /// </summary>
        public string getlatestversion(List<FormVersiondetails> lst)
        {
            string str = string.Empty;
            int count = 0;
            List<DateTime> lstDates = new List<DateTime>();
            if (ReportingEndDate != DateTime.MinValue)
            {
                foreach (var fmdetails in lst)
                {
                    if (fmdetails.ValidFrom <= ReportingEndDate)
                    {
                        lstDates.Add(fmdetails.ValidFrom);
                    }
                }
                // With no date on or before the end date, str stays empty and callers treat that
                // as no version.
                if (lstDates.Count > 0)
                {
                    DateTime max = lstDates.Max();
                    foreach (var fmdetails in lst)
                    {
                        count = count + 1;
                        if (fmdetails.ValidFrom == max)
                        {
                            // Each match overwrites str, so on tied dates the last matching entry
                            // in the list is the one chosen.
                            str = max.ToString() + "_" + (count - 1).ToString();
                        }
                    }
                }
            }
            else
            {
                foreach (var fmdetails in lst)
                {
                    lstDates.Add(fmdetails.ValidFrom);
                }
                // With no end date and an empty list, Max throws InvalidOperationException; inside
                // CheckVersion that is caught and null returned.
                DateTime max = lstDates.Max();
                foreach (var fmdetails in lst)
                {
                    count = count + 1;
                    if (fmdetails.ValidFrom == max)
                    {
                        str = max.ToString() + "_" + (count - 1).ToString();
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Unlike getlatestversion, keeps every entry tied on the newest date instead of one index.
        /// Mode "true" first drops dates after ReportingEndDate; any other mode uses all dates.
        /// </summary>
        public List<FormVersiondetails> getLatestFormdetails(List<FormVersiondetails> lst, string mode)
        {
            List<FormVersiondetails> LatestList = new List<FormVersiondetails>();
            List<DateTime> lstDates = new List<DateTime>();
            foreach (var per in lst)
            {
                if (mode == "true")
                {
                    if (per.ValidFrom <= ReportingEndDate)
                    {
                        lstDates.Add(per.ValidFrom);
                    }
                }
                else
                {
                    lstDates.Add(per.ValidFrom);
                }
            }
            // If no date qualifies, an empty list is returned rather than throwing.
            if (lstDates.Count > 0)
            {
                DateTime max = lstDates.Max();
                foreach (var per in lst)
                {
                    if (per.ValidFrom == max)
                    {
                        LatestList.Add(per);
                    }
                }
            }
            return LatestList;
        }
    }
}
