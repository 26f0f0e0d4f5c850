/*
 * Shows a small modal wait dialog with a marquee bar while a caller-supplied function runs on a
 * background worker, then returns that function's result. StartBckTask sets the message, starts
 * bgw and blocks in ShowDialog. bgw_DoWork stores the return value in ResultObj, and
 * bgw_RunWorkerCompleted closes the form, which releases ShowDialog so that ResultObj can be
 * returned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZenvaNia.Classes
{
    public class VerChkLoading : System.Windows.Forms.Form
    {
        public delegate object RunFunction();
        private RunFunction thisFunction;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Starts as a fresh object, so a null thisFunction gives the caller a non-null placeholder
        /// instead of null.
        /// </summary>
        private object ResultObj = new object();
		private string resEncStr = "";
        private string InsData ="";
        private string Ext ="";
        private int c=0;
        private bool ToAdd = true ;
        private System.ComponentModel.BackgroundWorker bgw = new System.ComponentModel.BackgroundWorker();
        private System.ComponentModel.BackgroundWorker bgw2 = new System.ComponentModel.BackgroundWorker();
        #region WinForm Generated Code

        public VerChkLoading(RunFunction passedFunc)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.thisFunction = passedFunc;
            // The completed handler is what closes the dialog, so StartBckTask depends on it being
            // attached here.
            bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private System.ComponentModel.IContainer components = null;
		#endregion

        #region "Handle External Function To Execute"
        private void bgw2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                if (e.Result.ToString().Contains("Error"))
                {
                    MessageBox.Show(e.Result.ToString());
                }
                ResultObj = e.Result;
            }
            this.Close();
        }
        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (thisFunction != null)
                    ResultObj = thisFunction();
            }
            catch (Exception ex)
            {
                // On failure the text goes to e.Result, not ResultObj, so the completed handler
                // both shows it and puts it in ResultObj, and the caller gets a string beginning
                // with "Error: ".
                e.Result = "Error: " + ex.Message;
            }
        }

        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                // On success e.Result stays null because bgw_DoWork never sets it, so ResultObj
                // keeps the function's return value.
                if (e.Result.ToString().Contains("Error"))
                {
                    MessageBox.Show(e.Result.ToString());
                }
                ResultObj = e.Result;
            }
            this.Close();
        }

        public object StartBckTask(string msg)
        {
            this.label1.Text = msg;
            // The worker is started before ShowDialog, which blocks this call until the completed
            // handler closes the form.
            bgw.RunWorkerAsync(); 
            
            this.ShowDialog();
            
            return ResultObj;

        }
        #endregion

        #region Designer Generated Code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VerChkLoading));
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 54);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(337, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(214, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "Checking Version. Please Wait...";
            // 
            // VerChkLoading
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(366, 86);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "VerChkLoading";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


    }
}
