/*
 * Flags enum with one bit per Office application: Word 1, Excel 2, PowerPoint 4, Visio 8. Values
 * combine, so Word|Excel is 3. MsPowerPoint is an alias for 4.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Enums
{
    [Flags]
    public enum AddInApplicationType
    {
        /// <summary>
        /// For pseudo workspaces
        /// <see cref="Models.WorkspaceInfo.IsPseudoRecentWorkspace"/>
        /// <see cref="Models.WorkspaceInfo.IsPseudoFavoriteWorkspace"/>
        /// </summary>
        None = 0,
        Word = 0b1,
        Excel = 0b010,
        PowerPoint = 0b0100,
        Visio = 0b01000,
        MsPowerPoint = PowerPoint,
    };
}
