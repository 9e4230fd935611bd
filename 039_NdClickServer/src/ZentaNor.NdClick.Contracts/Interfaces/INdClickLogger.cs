/*
 * Logging contract with information and debug messages and three error overloads that take an
 * exception, a message, or both.
 */
using System;

namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface INdClickLogger
    {
        void Information(string message);

        void Debug(string message);

        void Error(Exception ex);

        void Error(Exception ex, string message);

        void Error(string message);
    }
}
