using DecoratorAddin.Decorators;

namespace ZentaNor.Decorators.Contract
{
    /// <summary>
    /// Writes the methods marked with JournalMethod, and their JournalParameter arguments, into the extensibility journal
    /// </summary>
    public interface IExtensibilityJournalDecorator : IMethodEntryDecorator
    {
    }
}
