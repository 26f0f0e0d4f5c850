/*
 * Exercises the filing program's form, version, scoping, currency and complex-type lookups against
 * the data files shipped beside the test assembly, then opens the main window and checks its
 * lists. Settings live in the static CommonData, so every test starts from the values the
 * constructor sets, and tests that need another department, base folder or service mode change
 * them inline. CheckVersion answers in three shapes (a list of FormVersiondetails, a useService
 * value, or null), and the tests cast or compare according to the case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iFile.FilingInfoStartUp;
using iFile.FilingInfoStartUp.Classes;
using iFile.FilingInformation_Common;
using iFile.Package;
using iFileCoreBase.Manage;
using Xunit;

namespace iFile.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// The folder the test run reads its data from; LocalVersionFile is the VersionDetails.xml
        /// there, which the service test also reads through a file URI.
        /// </summary>
        private static readonly string ProgramDir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string LocalVersionFile = Path.Combine(ProgramDir, "VersionDetails.xml");

        /// <summary>
        /// xUnit builds a new instance of the class for every test, so this resets local-file mode,
        /// the base folder and an empty department before each test, and tests that change them
        /// need no cleanup.
        /// </summary>
        public ProgramTests()
        {
            CommonData.UseWebservice = "false";
            CommonData.Base_Dir = ProgramDir;
            CommonData.DepartmentId = string.Empty;
        }

        /// <summary>
        /// A fresh folder named by a new GUID under the temp path, so no VersionDetails.xml or
        /// ExceptionLog.txt from another run can be found there.
        /// </summary>
        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        private static string[] Values(IEnumerable<LoadChildElements> list)
        {
            return list.Select(e => e.Value).ToArray();
        }

        [Fact]
        public void CheckVersionListsTheNewestVersionOfEachFormOfTheDepartment()
        {
            // With no form id and no end date, one entry per form comes back at its newest
            // version: BSR1 at 2.0 although it also has 1.0.
            List<FormVersiondetails> forms = (List<FormVersiondetails>)new BOMWebService().CheckVersion();
            Assert.Equal(new[] { "BSR1 2.0", "CAR2 1.0", "ASR3 1.0" }, forms.Select(f => f.formCode + " " + f.Version_Name));
            // With an end date, a form with no version yet is left out of the list.
            forms = (List<FormVersiondetails>)new BOMWebService { ReportingEndDate = new DateTime(2020, 6, 30) }.CheckVersion();
            // At 30 June 2020 BSR1 is listed at its older 1.0 and CAR2 drops out.
            Assert.Equal(new[] { "BSR1 1.0", "ASR3 1.0" }, forms.Select(f => f.formCode + " " + f.Version_Name));

            // A department narrows the list to its own forms; under INSURANCE only ASR3 is
            // expected.
            CommonData.DepartmentId = "INSURANCE";
            forms = (List<FormVersiondetails>)new BOMWebService().CheckVersion();
            Assert.Equal("ASR3", forms.Single().formCode);
        }

        [Fact]
        public void CheckVersionFindsTheVersionValidAtTheEndDate()
        {
            // With a form id the answer is a useService value rather than a list, and on success
            // the chosen form and version are written into CommonData.FormName and
            // CommonData.FormVersion.
            BOMWebService service = new BOMWebService { formId = "BSR1", ReportingEndDate = new DateTime(2021, 6, 30) };
            Assert.Equal(BOMWebService.useService.ValidVersion, service.CheckVersion());
            Assert.Equal("BSR1 1.0", CommonData.FormName + " " + CommonData.FormVersion);

            // An end date before BSR1's first version gives NoVersion.
            service.ReportingEndDate = new DateTime(2019, 12, 31);
            Assert.Equal(BOMWebService.useService.NoVersion, service.CheckVersion());
        }

        [Fact]
        public void CheckVersionLogsAndAnswersNullWithoutTheLocalFile()
        {
            // An empty base folder has no VersionDetails.xml: the result is null and
            // ExceptionLog.txt in that folder names the file.
            CommonData.Base_Dir = NewFolder();
            Assert.Null(new BOMWebService().CheckVersion());
            Assert.Contains("VersionDetails.xml", File.ReadAllText(Path.Combine(CommonData.Base_Dir, "ExceptionLog.txt")));
        }

        [Fact]
        public void CheckVersionReadsTheFileThatTheServiceGives()
        {
            // In service mode the version file is fetched from ServiceUrl; a file URI to the local
            // copy lets the fetch read it and yields its three forms.
            CommonData.UseWebservice = "True";
            CommonData.Base_Dir = NewFolder();
            GetDetailsFromService.ServiceUrl = new Uri(LocalVersionFile).AbsoluteUri;
            Assert.Equal(3, ((List<FormVersiondetails>)new BOMWebService().CheckVersion()).Count);

            CommonData.Base_Dir = NewFolder();
            // A URI to a file that does not exist gives FileNotFound and still writes
            // ExceptionLog.txt in the base folder.
            GetDetailsFromService.ServiceUrl = new Uri(Path.Combine(CommonData.Base_Dir, "missing.xml")).AbsoluteUri;
            Assert.Equal(BOMWebService.useService.FileNotFound, new BOMWebService().CheckVersion());
            Assert.True(File.Exists(Path.Combine(CommonData.Base_Dir, "ExceptionLog.txt")));
        }

        [Fact]
        public void GetformdetailsGivesAllVersionsOrTheLatestForTheEndDate()
        {
            // With "true" every version of BSR1 comes back in order; with "false" only the latest
            // one valid at the end date, here 2.0 at 31 March 2023.
            BOMWebService service = new BOMWebService { formId = "BSR1", ReportingEndDate = new DateTime(2023, 3, 31) };
            List<FormVersiondetails> all = (List<FormVersiondetails>)service.getformdetails("true");
            Assert.Equal(new[] { "1.0", "2.0" }, all.Select(v => v.Version_Name));
            List<FormVersiondetails> latest = (List<FormVersiondetails>)service.getformdetails("false");
            Assert.Equal("2.0", latest.Single().Version_Name);
            // No end date: the newest version.
            latest = (List<FormVersiondetails>)new BOMWebService { formId = "BSR1" }.getformdetails("false");
            Assert.Equal("2.0", latest.Single().Version_Name);
        }

        [Fact]
        public void GetFormDetailsSortsTrimmedCodesAndNames()
        {
            // " C" and " Alpha" carry leading spaces that are trimmed before sorting; "code" sorts
            // by formCode and "form" by formName.
            List<FormVersiondetails> forms = new List<FormVersiondetails>
            {
                new FormVersiondetails { formCode = "B", formName = " Alpha" },
                new FormVersiondetails { formCode = " C", formName = "Beta" },
                new FormVersiondetails { formCode = "A", formName = "Gamma" }
            };
            Assert.Equal(new[] { "A", "B", "C" }, Values(LoadChildElements.getFormDetails(forms, "code")));
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, Values(LoadChildElements.getFormDetails(forms, "form")));
        }

        [Fact]
        public void ChildDetailsAreFilteredByTypeOfSubmission()
        {
            // With a submission type only the children for that type come back (one for Revised);
            // null returns all three of Q1.
            Assert.Equal(new[] { "Deposit corrections" }, Values(LoadChildElements.GetChildDetails("Q1", "Revised")));
            Assert.Equal(3, LoadChildElements.GetChildDetails("Q1", null).Count);
            // TypeofSubmission with an empty type lists the submission types themselves.
            Assert.Equal(new[] { "Original", "Revised" }, Values(LoadChildElements.GetChildDetails("TypeofSubmission", string.Empty)));
            // GetChildDetailsFromInternal takes the LoadScoping.xml path explicitly instead of
            // finding it itself.
            string file = Path.Combine(CommonVar.folderPath, "LoadScoping.xml");
            Assert.Equal(new[] { "Loans by sector" }, Values(LoadChildElements.GetChildDetailsFromInternal("Q2", "Original", file)));
        }

        [Fact]
        public void CurrencyOfAKnownAndAnUnknownForm()
        {
            LoadChildElements loader = new LoadChildElements();
            // " bsr1" matches BSR1 despite the space and the case; an unknown code yields one
            // entry with an empty Value, not an empty list.
            Assert.Equal(new[] { "EUR Euro", "USD US dollar" }, loader.getCurrency(" bsr1").Select(c => c.Value + " " + c.Description));
            Assert.Equal(string.Empty, loader.getCurrency("XYZ").Single().Value);
        }

        [Fact]
        public void FrequencyDepartmentsAndScopingQuestions()
        {
            LoadChildElements loader = new LoadChildElements();
            Assert.Equal("Quarterly", loader.getFrequencyDetails("bsr1").Single().Frequency);
            Assert.Equal(new[] { "BANKING", "INSURANCE" }, Values(loader.GetDepartmentList()));
            // Each key holds an answer option as Value and each ScopingQst its question ID; Q3 has
            // a single entry with an empty Value.
            Dictionary<LoadChildElements, LoadChildElements.ScopingQst> questions = loader.getScopingQuestion("BSR1");
            Assert.Equal(new[] { "Q1 Yes", "Q1 No", "Q2 Yes", "Q2 No", "Q3 " }, questions.Select(q => q.Value.ID + " " + q.Key.Value));
        }

        [Fact]
        public void ComplexTypeValuesOfAnEnumerationAndOfAnOType()
        {
            // getComplexTypeValues reads the static TaxonomyManaging._DTS, so the sample taxonomy
            // is loaded first. An enumeration type gives its enumerations; OReferenceItemType
            // gives its restriction's length, then its pattern.
            new TaxonomyLoading(Path.GetTempPath(), null, null).LoadEntireTaxonomy(TaxonomyTests.EntryPath, true, true);
            Assert.Equal(new[] { "EUR", "GBP", "USD" }, Values(LoadChildElements.getComplexTypeValues("ReportingCurrency", "CurrencyItemType")));
            Assert.Equal(new[] { "8", "[A-Z]{2}[0-9]{6}" }, Values(LoadChildElements.getComplexTypeValues("Reference", "OReferenceItemType")));
        }

        [Fact]
        public void MainWindowListsTheForms()
        {
            // Show raises the form's Load event; after it the combo box holds the form codes and
            // the list box the form names, each sorted.
            using (FilingInformation window = new FilingInformation())
            {
                window.Show();
                Assert.Equal("Filing Information", window.Text);
                Assert.Equal(new object[] { "ASR3", "BSR1", "CAR2" }, ((ComboBox)window.Controls["cmbForm"]).Items.Cast<object>());
                Assert.Equal(new object[] { "Annual Solvency Return", "Balance Sheet Return", "Capital Adequacy Return" },
                    ((ListBox)window.Controls["lstForms"]).Items.Cast<object>());
            }
        }
    }
}
