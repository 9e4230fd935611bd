/*
 * Read-only view of installed PDF tooling: Acrobat and Reader paths, executables and versions, the
 * Adobe protected-mode state, and Nuance and Kofax installation flags with their process names.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IPdfApplicationsInfoReader
    {
        string AcrobatPath { get; }
        string AcrobatExecutablePath { get; }
        string ReaderPath { get; }
        string ReaderExecutablePath { get; }
        string ReaderVersion { get; }
        string AcrobatVersion { get; }        
        bool IsAnyAdobeProductInProtectedMode { get; }
        bool IsNuanceInstalled { get; }
        string NuanceProcessName { get; }
        bool IsKofaxInstalled { get; }
        string KofaxProcessName { get; }
        
    }
}
