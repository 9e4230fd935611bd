namespace Shell32
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    // The shell link interfaces of the Shell32 interop that ShellClasses.cs builds on (embedded interop types).
    [ComImport, TypeIdentifier, Guid("88A05C00-F000-11CE-8350-444553540000")]
    public interface IShellLinkDual
    {
    }

    [ComImport, TypeIdentifier, Guid("317EE249-F12E-11D2-B1E4-00C04F8EEB3E"), CompilerGenerated]
    public interface ShellLinkObject : IShellLinkDual2
    {
    }
}
