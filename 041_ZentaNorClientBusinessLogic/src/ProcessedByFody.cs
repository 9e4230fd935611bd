/// <summary>
/// Same as a Func with four arguments, but the last one is passed by ref so the callee can write it
/// back.
/// </summary>
internal delegate TResult FuncRef<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, ref T4 arg4);

internal class ProcessedByFody
{
    internal const string FodyVersion = "4.2.1.0";
    internal const string DecoratorAddin = "1.1.0.130";
}
