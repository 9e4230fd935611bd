using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;
using ZentaNor.Client.AddIn;

namespace ZentaNor.Tests.OfficeAddIns
{
    // Jobs B6-B10: the add-ins wrap the Office objects of a document (ExcelDocument's workbook) so that a call Office answers
    // with RPC_E_SERVERCALL_RETRYLATER, while it is busy, is made again; any other COM error goes to the caller at once.
    public class ComRetryLaterWrapperTests
    {
        private const int RPC_E_SERVERCALL_RETRYLATER = unchecked((int)0x8001010A);
        private const int E_FAIL = unchecked((int)0x80004005);

        public interface IWorkbook
        {
            string Name { get; }

            void Save();
        }

        private class Workbook : IWorkbook
        {
            public int NameCalls, SaveCalls;
            public int BusyAnswers;
            public int SaveError;

            public string Name
            {
                get
                {
                    NameCalls++;
                    if (NameCalls <= BusyAnswers) throw new COMException("busy", RPC_E_SERVERCALL_RETRYLATER);
                    return "Budget.xlsx";
                }
            }

            public void Save()
            {
                SaveCalls++;
                if (SaveCalls <= BusyAnswers) throw new COMException("busy", RPC_E_SERVERCALL_RETRYLATER);
                if (SaveError != 0) throw new COMException("failed", SaveError);
            }
        }

        public ComRetryLaterWrapperTests() => AddInTestHost.Start();

        [Fact]
        public void A_busy_answer_is_asked_again_and_another_error_is_not()
        {
            var workbook = new Workbook { BusyAnswers = 1 };
            var wrapped = ComRetryLaterWrapper<IWorkbook>.Wrap<IWorkbook>(workbook);

            Assert.Equal("Budget.xlsx", wrapped.Name);
            wrapped.Save();
            Assert.Equal(2, workbook.NameCalls);
            Assert.Equal(2, workbook.SaveCalls);

            var failing = new Workbook { SaveError = E_FAIL };
            var error = Record.Exception(() => ComRetryLaterWrapper<IWorkbook>.Wrap<IWorkbook>(failing).Save());
            Assert.Equal(E_FAIL, ((COMException)(error is TargetInvocationException ? error.InnerException : error)).ErrorCode);
            Assert.Equal(1, failing.SaveCalls);
        }
    }
}
