/*
 * Resolves job instances either by generic type or by runtime Type.
 */
using System;

namespace ZentaNor.DocumentImport.Interfaces
{
    internal interface IImportJobFactory
    {
        T GetInstance<T>() where T : class, IJob;

        object GetInstance(Type type);
    }
}
