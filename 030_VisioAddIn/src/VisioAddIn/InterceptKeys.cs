/*
 * Runs an Office built-in command by its id in the Visio host, but only when the host's command
 * bars report that command as currently enabled.
 */
using ZentaNor.Client.AddIn;

namespace ZentaNor.Client.VisioAddIn
{
    public class VisioInterceptKeys : InterceptKeys
    {

        protected override void RunCommand(string id)
        {
            if (Globals.ThisAddIn.Application.CommandBars.GetEnabledMso(id))
            {
                Globals.ThisAddIn.Application.CommandBars.ExecuteMso(id);
            }
        }
    }
}
