/*
 * Installs a keyboard hook on the calling thread and turns certain Ctrl, Shift and Alt key
 * combinations into file open, save and save-as command ids. It passes each id to the abstract
 * RunCommand and swallows the keystroke it handled. SetHook installs the hook and picks the open
 * command id for the Office version. ReleaseHook removes the hook. Every other key, and every key
 * repeat or release, goes on to the next hook unchanged.
 */
using System;
using ZentaNor.Client.AddIn.Infrastructure;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Keys = System.Windows.Forms.Keys;

namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// https://stackoverflow.com/questions/30157872/register-global-hotkey-to-windows-10
    /// https://www.codeproject.com/Articles/14485/Low-level-Windows-API-hooks-from-C-to-stop-unwante
    /// </summary>
    public abstract class InterceptKeys
    {
        private const int WH_KEYBOARD = 2;
        private const int HC_ACTION = 0;
        /// <summary>
        /// Bit 30 of lParam is the previous key state; it is set for auto-repeats and key releases.
        /// </summary>
        private const long PREVIOUS_STATE_BIT = 1L << 30;
        /// <summary>
        /// Bit 29 of lParam is the context code, which is set while Alt is held.
        /// </summary>
        private const long ALT_KEY_BIT = 1 << 29;
        /// <summary>
        /// A nonzero return from the hook stops the keystroke from reaching the window.
        /// </summary>
        private const int DO_NOT_PROCESS_HOOKS = 1;
        private const string OPEN_COMMAND_USING_BACKSTAGE = "FileOpenUsingBackstage";
        private const string OPEN_COMMAND = "FileOpen";
        private const string SAVE_COMMAND = "FileSave";
        private const string SAVEAS_COMMAND = "FileSaveAs";

        private IntPtr hookID = IntPtr.Zero;
        /// <summary>
        /// The delegate is kept in a field so the garbage collector cannot reclaim it while native
        /// code still holds a pointer to it.
        /// </summary>
        private LowLevelKeyboardProc proc;

        /// <summary>
        /// Only SetHook assigns this, and only for Office 2010, 2013 and 2016.
        /// </summary>
        private string openCommand = string.Empty;

        public InterceptKeys() 
            => proc = HookCallback;

        protected abstract void RunCommand(string id);

        /// <summary>
        /// GetKeyState sets the high-order bit of its 16-bit result while the key is down.
        /// </summary>
        private bool IsKeyDown(Keys keys)
            => (NativeMethods.GetKeyState((int)keys) & 0x8000) == 0x8000;

        /// <summary>
        /// Ctrl+O alone runs the version-dependent open command, while Ctrl+F12 and Ctrl+Alt+F2 run
        /// plain FileOpen. It returns true when the key was consumed.
        /// </summary>
        private bool HandleFileOpen(Keys keyData, bool isControlDown, bool isAltDown, bool isShiftDown)
        {
            var result = isControlDown && !isShiftDown && !isAltDown && keyData == Keys.O;

            if (result)
            {
                RunCommand(openCommand);
                return result;
            }

            result = 
                (isControlDown && !isShiftDown && !isAltDown && keyData == Keys.F12)
                || (isControlDown && !isShiftDown && isAltDown && keyData == Keys.F2);

            if (result) RunCommand(OPEN_COMMAND);

            return result;
        }

        /// <summary>
        /// Ctrl+S, Shift+F12 and Shift+Alt+F2 all map to FileSave.
        /// </summary>
        private bool HandleFileSave(Keys keyData, bool isControlDown, bool isAltDown, bool isShiftDown)
        {
            var result = 
                (isControlDown && !isShiftDown && !isAltDown && keyData == Keys.S) 
                || (!isControlDown && isShiftDown && !isAltDown && keyData == Keys.F12)
                || (!isControlDown && isShiftDown && isAltDown && keyData == Keys.F2);

            if (result) RunCommand(SAVE_COMMAND);
            
            return result;
        }

        /// <summary>
        /// Only a bare F12, with no modifier held, maps to FileSaveAs.
        /// </summary>
        private bool HandleFileSaveAs(Keys keyData, bool isControlDown, bool isAltDown, bool isShiftDown)
        {
            var result = !isControlDown && !isShiftDown && !isAltDown && keyData == Keys.F12;

            if (result) RunCommand(SAVEAS_COMMAND);

            return result;
        }
        
        /// <summary>
        /// Hook callback for each keystroke. For example, with Ctrl held and S newly pressed, bit
        /// 30 is clear and keyData is Keys.S, so HandleFileOpen returns false and HandleFileSave
        /// returns true. The callback then returns 1 and Office never sees the keystroke.
        /// </summary>
        private int HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Codes other than HC_ACTION must be passed on without being processed.
            if (nCode != HC_ACTION)
            {
                return (int)NativeMethods.CallNextHookEx(hookID, nCode, wParam, lParam);
            }
            try
            {
                // Skipping keystrokes whose previous-state bit is set means a command fires once
                // per press, not on every repeat or on release.
                if (((long)lParam & PREVIOUS_STATE_BIT) != 0)
                {
                    return (int)NativeMethods.CallNextHookEx(hookID, nCode, wParam, lParam);
                }
                
                // wParam carries the virtual-key code, which maps directly onto the Keys values.
                var keyData = (Keys)(int)wParam;
                var isAltDown = ((long)lParam & ALT_KEY_BIT) != 0;
                var isControlDown = IsKeyDown(Keys.ControlKey);
                var isShiftDown = IsKeyDown(Keys.ShiftKey);
                
                // Short-circuiting means at most one handler runs a command for each keystroke.
                if (HandleFileOpen(keyData, isControlDown, isAltDown, isShiftDown) 
                    || HandleFileSave(keyData, isControlDown, isAltDown, isShiftDown)
                    || HandleFileSaveAs(keyData, isControlDown, isAltDown, isShiftDown))
                {
                    return DO_NOT_PROCESS_HOOKS;
                }
                
                return (int)NativeMethods.CallNextHookEx(hookID, nCode, wParam, lParam);
            }
            catch (Exception exception)
            {
                // Failures are logged and the key is still passed on, so an error here does not
                // block typing.
                ExceptionPolicy.HandleException(exception, "LogException");

                return (int)NativeMethods.CallNextHookEx(hookID, nCode, wParam, lParam);
            }
        }

        public void SetHook(OfficeVersions officeApplicationVersion)
		{
		    var currentThreadId = NativeMethods.GetCurrentThreadId();
		    // A zero module handle combined with the current thread id scopes the hook to this
		    // thread only.
		    hookID = NativeMethods.SetWindowsHookEx(WH_KEYBOARD, proc, IntPtr.Zero, currentThreadId);
		    switch (officeApplicationVersion)
		    {
		        // Office 2010 opens files with FileOpen, while 2013 and 2016 use the backstage
		        // variant. The return and the break have the same effect here.
		        case OfficeVersions.Office2010:
		            openCommand = OPEN_COMMAND;
		            return;
		        case OfficeVersions.Office2013:
		        case OfficeVersions.Office2016:
		            openCommand = OPEN_COMMAND_USING_BACKSTAGE;
		            break;
		    }
		}

        public void ReleaseHook()
        {
            // The guard makes repeated calls, or a call before SetHook, a no-op.
            if (hookID == IntPtr.Zero) return;
            
            NativeMethods.UnhookWindowsHookEx(hookID);
            hookID = IntPtr.Zero;
        }
    }
}
