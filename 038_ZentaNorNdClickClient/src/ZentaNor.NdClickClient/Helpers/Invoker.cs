using System.Threading;
using System.Windows.Forms;

namespace ZentaNor.NdClickClient.Helpers
{
    /// <summary>
    /// Shows a CommonDialog on its own STA thread, owned by a hidden, minimized form.
    /// </summary>
    public class Invoker
    {
        #region Private fields

        private CommonDialog invokeDialog;

        private Thread invokeThread;

        private DialogResult invokeResult;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of <see cref="Invoker"/> class.
        /// </summary>
        /// <param name="dialog">The dialog for wrapping.</param>
        public Invoker(CommonDialog dialog)
        {
            // The thread is created once per instance, so Invoke can run only once. A second call
            // fails because a started thread cannot be started again.
            invokeDialog = dialog;

            invokeThread = new Thread(new ThreadStart(InvokeMethod));
            invokeThread.SetApartmentState(ApartmentState.STA);

            invokeResult = DialogResult.None;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Opens the common dialog box.
        /// </summary>
        /// <returns>A value equal to <see cref="DialogResult.OK"/> if the user clicks OK in the dialog box; 
        /// otherwise, a corresponding value even process are cancelled and there no result.</returns>
        public DialogResult Invoke()
        {
            invokeThread.Start();
            invokeThread.Join();
            return invokeResult;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Method for invoke.
        /// </summary>
        private void InvokeMethod()
        {
            Form form = new Form() { ShowInTaskbar = false, WindowState = FormWindowState.Minimized };
            form.Show();
            // Switching TopMost on and then off brings the owner form to the front without leaving
            // it always on top.
            form.TopMost = true;
            form.TopMost = false;
            invokeResult = invokeDialog.ShowDialog(form);
        }
        #endregion
    }
}
