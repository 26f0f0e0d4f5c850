using System;
using System.Threading;
using System.Windows.Forms;
using ZenvaNia.Classes;

namespace iFile.TaxonomyViewer
{
    /// <summary>
    /// VerChkLoading's "please wait" dialog for work that returns nothing. SetLabel and
    /// CloseBackgroundForm act on the dialog that is showing now, from any thread.
    /// </summary>
    public class BackgroundForm : VerChkLoading
    {
        private static BackgroundForm current;
        private string message;
        private SynchronizationContext context;

        public BackgroundForm(Action work, string message)
            : base(delegate { work(); return null; })
        {
            this.message = message;
        }

        public void RunBackgroundForm()
        {
            context = new WindowsFormsSynchronizationContext();
            current = this;
            StartBckTask(message);
        }

        public static void SetLabel(string text)
        {
            BackgroundForm form = current;
            if (form != null)
                form.context.Post(delegate { form.Controls["label1"].Text = text; }, null);
        }

        public static void CloseBackgroundForm()
        {
            BackgroundForm form = current;
            if (form != null)
                form.context.Post(delegate { form.Close(); }, null);
        }
    }
}
