/*
 * Runs commands for intercepted keys through Excel's command bars, telling the runner whether
 * Excel can currently accept interaction.
 */
namespace ZentaNor.Client.ExcelAddIn
{
    using Microsoft.Office.Interop.Excel;
    using System;
    using ZentaNor.Client.AddIn;
    using Application = Microsoft.Office.Interop.Excel.Application;

    public class ExcelInterceptKeys : InterceptKeys
    {
        /// <summary>
        /// Returns false when Interactive is already off; otherwise turns it off and back on as a
        /// probe, and any exception from the setter means Excel cannot interact now.
        /// </summary>
        private bool CanInteract()
        {
            Application current = Globals.ThisAddIn.Application;
            if (!current.Interactive)
                return false;
            try
            {
                current.Interactive = false;
                current.Interactive = true;
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        protected override void RunCommand(string id) => CommandBarExtension.RunCommand(Globals.ThisAddIn.Application.CommandBars, id, CanInteract());
    }
}
