/*
 * Shows one window that leads the user from department to form to the version valid on a reporting
 * end date. On load it fills the department and submission-type choices and lists the forms
 * through a version check that runs behind a waiting dialog. Choosing a department stores it in
 * CommonData.DepartmentId and lists the forms again. Choosing a form code fills frequency,
 * currencies and scoping questions, then the versions; the end date and the all-versions box
 * reload only the versions. The versions and questions fields stay parallel to lstVersions and
 * lstQuestions, so a selected index finds the matching object for the taxonomy viewer and the
 * child-element lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iFile.FilingInfoStartUp;
using iFile.FilingInformation_Common;
using iFile.TaxonomyViewer;
using ZenvaNia.Classes;

namespace iFile.Package
{
    /// <summary>
    /// The main window: the forms of the chosen department and, for the chosen form, its
    /// frequency, currencies, versions, scoping questions and sheets, the version that is valid
    /// for the reporting end date, and its taxonomy.
    /// </summary>
    public class FilingInformation : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblDepartment;
        private System.Windows.Forms.ComboBox cmbDepartment;
        private System.Windows.Forms.Label lblForm;
        private System.Windows.Forms.ComboBox cmbForm;
        private System.Windows.Forms.Label lblForms;
        private System.Windows.Forms.ListBox lstForms;
        private System.Windows.Forms.Label lblEndDate;
        private System.Windows.Forms.DateTimePicker dtpEndDate;
        private System.Windows.Forms.CheckBox chkAllVersions;
        private System.Windows.Forms.Label lblVersions;
        private System.Windows.Forms.ListBox lstVersions;
        private System.Windows.Forms.Button btnCheck;
        private System.Windows.Forms.Button btnView;
        private System.Windows.Forms.Label lblFrequencyCaption;
        private System.Windows.Forms.Label lblFrequency;
        private System.Windows.Forms.Label lblCurrency;
        private System.Windows.Forms.ListBox lstCurrency;
        private System.Windows.Forms.Label lblTypeOfSubmission;
        private System.Windows.Forms.ComboBox cmbTypeOfSubmission;
        private System.Windows.Forms.Label lblQuestions;
        private System.Windows.Forms.ListBox lstQuestions;
        private System.Windows.Forms.Label lblChildElements;
        private System.Windows.Forms.ListBox lstChildElements;
        /// <summary>The versions and questions behind the lines of lstVersions and lstQuestions.</summary>
        private List<FormVersiondetails> versions = new List<FormVersiondetails>();
        private List<LoadChildElements.ScopingQst> questions = new List<LoadChildElements.ScopingQst>();

        public FilingInformation()
        {
            InitializeComponent();
        }

        private void FilingInformation_Load(object sender, EventArgs e)
        {
            // The empty first item lets the user choose no department; choosing it stores an empty
            // DepartmentId.
            cmbDepartment.Items.Add(string.Empty);
            foreach (LoadChildElements department in new LoadChildElements().GetDepartmentList())
                cmbDepartment.Items.Add(department.Value);
            foreach (LoadChildElements type in LoadChildElements.GetChildDetails("TypeofSubmission", null))
                cmbTypeOfSubmission.Items.Add(type.Value);
            ListForms();
        }

        private void cmbDepartment_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The shared setting is written before ListForms, so the check that follows runs with
            // the new department.
            CommonData.DepartmentId = cmbDepartment.SelectedItem.ToString();
            ListForms();
        }

        /// <summary>
        /// Lists the form codes to choose from and the form names, each in its own order.
        /// </summary>
        private void ListForms()
        {
            // The type of the result decides what happens next: a version list means success, and
            // anything else, null included, is a status to show.
            object result = new VerChkLoading(new BOMWebService().CheckVersion).StartBckTask("Checking Version. Please Wait...");
            cmbForm.Items.Clear();
            lstForms.Items.Clear();
            // Both lists were cleared first, so a failed check leaves them empty rather than
            // showing the previous department's forms.
            if (result is List<FormVersiondetails>)
            {
                foreach (LoadChildElements form in LoadChildElements.getFormDetails(result, "code"))
                    cmbForm.Items.Add(form.Value);
                // The combo box and the list are filled in separate passes, so their indices need
                // not match; only cmbForm drives the other lookups.
                foreach (LoadChildElements form in LoadChildElements.getFormDetails(result, "form"))
                    lstForms.Items.Add(form.Value);
            }
            else
            {
                ShowStatus(result);
            }
        }

        private static void ShowStatus(object status)
        {
            // Null gets a fixed text pointing at the file AppLog writes to; any other status is
            // shown as its ToString.
            MessageBox.Show(status == null ? "The version details could not be read. See ExceptionLog.txt." : status.ToString());
        }

        private void cmbForm_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Convert.ToString turns a null selection into an empty string instead of throwing.
            string form = Convert.ToString(cmbForm.SelectedItem);
            LoadChildElements loader = new LoadChildElements();
            lblFrequency.Text = string.Join(", ", loader.getFrequencyDetails(form).Select(f => f.Frequency));
            lstCurrency.Items.Clear();
            foreach (LoadChildElements currency in loader.getCurrency(form))
                lstCurrency.Items.Add(currency.Value + " " + currency.Description);

            questions.Clear();
            lstQuestions.Items.Clear();
            // Pairs are grouped by question ID so each question takes one line: two pairs with ID
            // Q1 and keys A and B become "question  A / B". The first pair's question goes into
            // questions, which keeps line i matched to questions[i].
            foreach (IGrouping<string, KeyValuePair<LoadChildElements, LoadChildElements.ScopingQst>> question in loader.getScopingQuestion(form).GroupBy(q => q.Value.ID))
            {
                questions.Add(question.First().Value);
                lstQuestions.Items.Add(question.First().Value.Question + "  " + string.Join(" / ", question.Select(o => o.Key.Value)));
            }
            // Called directly so that a new form refreshes its versions even though neither the
            // date nor the check box changed.
            ShowVersions(sender, e);
        }

        private BOMWebService ServiceForChosenForm()
        {
            BOMWebService service = new BOMWebService();
            service.formId = Convert.ToString(cmbForm.SelectedItem);
            // Only the date part is passed, so the time of day the picker holds plays no part.
            service.ReportingEndDate = dtpEndDate.Value.Date;
            return service;
        }

        /// <summary>
        /// All versions of the form, or the latest for the reporting end date.
        /// </summary>
        private void ShowVersions(object sender, EventArgs e)
        {
            // Replacing the field together with the list keeps versions[i] matched to line i for
            // btnView_Click.
            versions = (List<FormVersiondetails>)ServiceForChosenForm().getformdetails(chkAllVersions.Checked ? "true" : "false");
            lstVersions.Items.Clear();
            foreach (FormVersiondetails version in versions)
                lstVersions.Items.Add(version.Version_Name + "  " + version.ValidFrom.ToShortDateString() + "  " + version.Version_Desc);
            // Preselecting the first version lets View Taxonomy work without a click; with no
            // versions, the cleared list has no selection and the view button does nothing.
            if (versions.Count > 0)
                lstVersions.SelectedIndex = 0;
        }

        /// <summary>
        /// The child elements of the chosen question's sheet, for the chosen type of submission.
        /// </summary>
        private void ShowChildElements(object sender, EventArgs e)
        {
            // The list is cleared first, so a type chosen before any question leaves it empty.
            lstChildElements.Items.Clear();
            if (lstQuestions.SelectedIndex < 0)
                return;
            // The question's ID and the chosen submission type together select the sheets; no
            // chosen type passes an empty string.
            foreach (LoadChildElements child in LoadChildElements.GetChildDetails(questions[lstQuestions.SelectedIndex].ID, Convert.ToString(cmbTypeOfSubmission.SelectedItem)))
                lstChildElements.Items.Add(child.Value);
        }

        private void btnCheck_Click(object sender, EventArgs e)
        {
            object result = new VerChkLoading(ServiceForChosenForm().CheckVersion).StartBckTask("Checking Version. Please Wait...");
            // Only the exact valid-version status counts as success; any other result, null
            // included, goes to ShowStatus.
            if (Convert.ToString(result) == BOMWebService.useService.ValidVersion)
                MessageBox.Show("Valid version: " + CommonData.FormName + " " + CommonData.FormVersion);
            else
                ShowStatus(result);
        }

        private void btnView_Click(object sender, EventArgs e)
        {
            // The selected index picks the matching entry of versions; the viewer downloads into
            // the Taxonomy folder under Base_Dir and opens without blocking this window.
            if (lstVersions.SelectedIndex >= 0)
                new TaxonomyViewerForm(versions[lstVersions.SelectedIndex].EntryPointName, Path.Combine(CommonData.Base_Dir, "Taxonomy")).Show();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #region Designer Generated Code
        /// <summary>
        /// Besides the layout, this wires the handlers: the end date and the all-versions box go to
        /// ShowVersions, and both the question list and the submission type go to
        /// ShowChildElements.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblDepartment = new System.Windows.Forms.Label();
            this.cmbDepartment = new System.Windows.Forms.ComboBox();
            this.lblForm = new System.Windows.Forms.Label();
            this.cmbForm = new System.Windows.Forms.ComboBox();
            this.lblForms = new System.Windows.Forms.Label();
            this.lstForms = new System.Windows.Forms.ListBox();
            this.lblEndDate = new System.Windows.Forms.Label();
            this.dtpEndDate = new System.Windows.Forms.DateTimePicker();
            this.chkAllVersions = new System.Windows.Forms.CheckBox();
            this.lblVersions = new System.Windows.Forms.Label();
            this.lstVersions = new System.Windows.Forms.ListBox();
            this.btnCheck = new System.Windows.Forms.Button();
            this.btnView = new System.Windows.Forms.Button();
            this.lblFrequencyCaption = new System.Windows.Forms.Label();
            this.lblFrequency = new System.Windows.Forms.Label();
            this.lblCurrency = new System.Windows.Forms.Label();
            this.lstCurrency = new System.Windows.Forms.ListBox();
            this.lblTypeOfSubmission = new System.Windows.Forms.Label();
            this.cmbTypeOfSubmission = new System.Windows.Forms.ComboBox();
            this.lblQuestions = new System.Windows.Forms.Label();
            this.lstQuestions = new System.Windows.Forms.ListBox();
            this.lblChildElements = new System.Windows.Forms.Label();
            this.lstChildElements = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // lblDepartment
            // 
            this.lblDepartment.AutoSize = true;
            this.lblDepartment.Location = new System.Drawing.Point(12, 15);
            this.lblDepartment.Name = "lblDepartment";
            this.lblDepartment.Text = "Department";
            // 
            // cmbDepartment
            // 
            this.cmbDepartment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDepartment.Location = new System.Drawing.Point(120, 12);
            this.cmbDepartment.Name = "cmbDepartment";
            this.cmbDepartment.Size = new System.Drawing.Size(190, 21);
            this.cmbDepartment.TabIndex = 0;
            this.cmbDepartment.SelectedIndexChanged += new System.EventHandler(this.cmbDepartment_SelectedIndexChanged);
            // 
            // lblForm
            // 
            this.lblForm.AutoSize = true;
            this.lblForm.Location = new System.Drawing.Point(12, 42);
            this.lblForm.Name = "lblForm";
            this.lblForm.Text = "Form";
            // 
            // cmbForm
            // 
            this.cmbForm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbForm.Location = new System.Drawing.Point(120, 39);
            this.cmbForm.Name = "cmbForm";
            this.cmbForm.Size = new System.Drawing.Size(190, 21);
            this.cmbForm.TabIndex = 1;
            this.cmbForm.SelectedIndexChanged += new System.EventHandler(this.cmbForm_SelectedIndexChanged);
            // 
            // lblForms
            // 
            this.lblForms.AutoSize = true;
            this.lblForms.Location = new System.Drawing.Point(12, 66);
            this.lblForms.Name = "lblForms";
            this.lblForms.Text = "Forms";
            // 
            // lstForms
            // 
            this.lstForms.Location = new System.Drawing.Point(120, 66);
            this.lstForms.Name = "lstForms";
            this.lstForms.Size = new System.Drawing.Size(190, 69);
            this.lstForms.TabIndex = 2;
            // 
            // lblEndDate
            // 
            this.lblEndDate.AutoSize = true;
            this.lblEndDate.Location = new System.Drawing.Point(12, 147);
            this.lblEndDate.Name = "lblEndDate";
            this.lblEndDate.Text = "Reporting end date";
            // 
            // dtpEndDate
            // 
            this.dtpEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpEndDate.Location = new System.Drawing.Point(120, 144);
            this.dtpEndDate.Name = "dtpEndDate";
            this.dtpEndDate.Size = new System.Drawing.Size(190, 20);
            this.dtpEndDate.TabIndex = 3;
            this.dtpEndDate.ValueChanged += new System.EventHandler(this.ShowVersions);
            // 
            // chkAllVersions
            // 
            this.chkAllVersions.AutoSize = true;
            this.chkAllVersions.Location = new System.Drawing.Point(120, 170);
            this.chkAllVersions.Name = "chkAllVersions";
            this.chkAllVersions.TabIndex = 4;
            this.chkAllVersions.Text = "All versions";
            this.chkAllVersions.CheckedChanged += new System.EventHandler(this.ShowVersions);
            // 
            // lblVersions
            // 
            this.lblVersions.AutoSize = true;
            this.lblVersions.Location = new System.Drawing.Point(12, 196);
            this.lblVersions.Name = "lblVersions";
            this.lblVersions.Text = "Versions";
            // 
            // lstVersions
            // 
            this.lstVersions.Location = new System.Drawing.Point(120, 196);
            this.lstVersions.Name = "lstVersions";
            this.lstVersions.Size = new System.Drawing.Size(190, 69);
            this.lstVersions.TabIndex = 5;
            // 
            // btnCheck
            // 
            this.btnCheck.Location = new System.Drawing.Point(120, 274);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new System.Drawing.Size(92, 23);
            this.btnCheck.TabIndex = 6;
            this.btnCheck.Text = "Check Version";
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // btnView
            // 
            this.btnView.Location = new System.Drawing.Point(218, 274);
            this.btnView.Name = "btnView";
            this.btnView.Size = new System.Drawing.Size(92, 23);
            this.btnView.TabIndex = 7;
            this.btnView.Text = "View Taxonomy";
            this.btnView.Click += new System.EventHandler(this.btnView_Click);
            // 
            // lblFrequencyCaption
            // 
            this.lblFrequencyCaption.AutoSize = true;
            this.lblFrequencyCaption.Location = new System.Drawing.Point(330, 15);
            this.lblFrequencyCaption.Name = "lblFrequencyCaption";
            this.lblFrequencyCaption.Text = "Frequency";
            // 
            // lblFrequency
            // 
            this.lblFrequency.AutoSize = true;
            this.lblFrequency.Location = new System.Drawing.Point(440, 15);
            this.lblFrequency.Name = "lblFrequency";
            // 
            // lblCurrency
            // 
            this.lblCurrency.AutoSize = true;
            this.lblCurrency.Location = new System.Drawing.Point(330, 42);
            this.lblCurrency.Name = "lblCurrency";
            this.lblCurrency.Text = "Currencies";
            // 
            // lstCurrency
            // 
            this.lstCurrency.Location = new System.Drawing.Point(440, 39);
            this.lstCurrency.Name = "lstCurrency";
            this.lstCurrency.Size = new System.Drawing.Size(188, 56);
            this.lstCurrency.TabIndex = 8;
            // 
            // lblTypeOfSubmission
            // 
            this.lblTypeOfSubmission.AutoSize = true;
            this.lblTypeOfSubmission.Location = new System.Drawing.Point(330, 107);
            this.lblTypeOfSubmission.Name = "lblTypeOfSubmission";
            this.lblTypeOfSubmission.Text = "Type of submission";
            // 
            // cmbTypeOfSubmission
            // 
            this.cmbTypeOfSubmission.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTypeOfSubmission.Location = new System.Drawing.Point(440, 104);
            this.cmbTypeOfSubmission.Name = "cmbTypeOfSubmission";
            this.cmbTypeOfSubmission.Size = new System.Drawing.Size(188, 21);
            this.cmbTypeOfSubmission.TabIndex = 9;
            this.cmbTypeOfSubmission.SelectedIndexChanged += new System.EventHandler(this.ShowChildElements);
            // 
            // lblQuestions
            // 
            this.lblQuestions.AutoSize = true;
            this.lblQuestions.Location = new System.Drawing.Point(12, 310);
            this.lblQuestions.Name = "lblQuestions";
            this.lblQuestions.Text = "Scoping questions";
            // 
            // lstQuestions
            // 
            this.lstQuestions.Location = new System.Drawing.Point(12, 326);
            this.lstQuestions.Name = "lstQuestions";
            this.lstQuestions.Size = new System.Drawing.Size(616, 82);
            this.lstQuestions.TabIndex = 10;
            this.lstQuestions.SelectedIndexChanged += new System.EventHandler(this.ShowChildElements);
            // 
            // lblChildElements
            // 
            this.lblChildElements.AutoSize = true;
            this.lblChildElements.Location = new System.Drawing.Point(12, 415);
            this.lblChildElements.Name = "lblChildElements";
            this.lblChildElements.Text = "Sheets of the question";
            // 
            // lstChildElements
            // 
            this.lstChildElements.Location = new System.Drawing.Point(12, 431);
            this.lstChildElements.Name = "lstChildElements";
            this.lstChildElements.Size = new System.Drawing.Size(616, 82);
            this.lstChildElements.TabIndex = 11;
            // 
            // FilingInformation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 525);
            this.Controls.Add(this.lblDepartment);
            this.Controls.Add(this.cmbDepartment);
            this.Controls.Add(this.lblForm);
            this.Controls.Add(this.cmbForm);
            this.Controls.Add(this.lblForms);
            this.Controls.Add(this.lstForms);
            this.Controls.Add(this.lblEndDate);
            this.Controls.Add(this.dtpEndDate);
            this.Controls.Add(this.chkAllVersions);
            this.Controls.Add(this.lblVersions);
            this.Controls.Add(this.lstVersions);
            this.Controls.Add(this.btnCheck);
            this.Controls.Add(this.btnView);
            this.Controls.Add(this.lblFrequencyCaption);
            this.Controls.Add(this.lblFrequency);
            this.Controls.Add(this.lblCurrency);
            this.Controls.Add(this.lstCurrency);
            this.Controls.Add(this.lblTypeOfSubmission);
            this.Controls.Add(this.cmbTypeOfSubmission);
            this.Controls.Add(this.lblQuestions);
            this.Controls.Add(this.lstQuestions);
            this.Controls.Add(this.lblChildElements);
            this.Controls.Add(this.lstChildElements);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FilingInformation";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Filing Information";
            this.Load += new System.EventHandler(this.FilingInformation_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
