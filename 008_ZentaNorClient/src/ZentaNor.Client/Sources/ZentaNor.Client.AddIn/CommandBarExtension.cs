/*
 * Executes a built-in Office control by its id only when interaction is allowed and the control is
 * currently enabled.
 */
using Microsoft.Office.Core;

namespace ZentaNor.Client.AddIn
{
    public static class CommandBarExtension
    {
        public static void RunCommand(this CommandBars cmdBars, string id, bool canInteract)
        {
            if (canInteract && cmdBars.GetEnabledMso(id))
                cmdBars.ExecuteMso(id);
        }
    }
}
