/*
 * Stands in for the process starter without launching anything. Each handle offers fixed in-memory
 * streams, waits two seconds and then feeds a fixed return code to the caller's check function.
 * Application and Parameters are only stored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using JalveTec.Backend.Exceptions;
using JalveTec.Backend.Interfaces;

namespace JalveTec.Backend.Mock
{
    [ExcludeFromCodeCoverage]
    public class MockAsyncProcessCreator : IAsyncProcessCreator
    {
        public string Application { get; set; }
        public string Parameters { get; set; }

        public IAsyncProcessHandle StartProcessAsync(IAsyncProcessOptions options, Func<int, bool> checkReturnCodeFunc)
        {
            return new MockAsyncProcessHandle(checkReturnCodeFunc);
        }

        public class MockAsyncProcessHandle : IAsyncProcessHandle
        {
            private readonly Func<int, bool> checkReturnCodeFunc;

            public MockAsyncProcessHandle(Func<int, bool> checkReturnCodeFunc)
            {
                this.checkReturnCodeFunc = checkReturnCodeFunc;
            }

            /// <summary>
            /// Output holds a fixed byte sequence, and Error and Input are backed by empty memory
            /// streams.
            /// </summary>
            public StreamReader Output { get; } = new StreamReader(new MemoryStream(new byte[] { 0x0d, 0x0E, 0x04, 0x0d }));
            public StreamReader Error { get; } = new StreamReader(new MemoryStream());
            public StreamWriter Input { get; } = new StreamWriter(new MemoryStream());

            public void Dispose() { }


            public async Task ExecutionAsync()
            {
                await Task.Delay(2000);
                // With PrinterBackend's Get and Set checks, 0xec (236) is not in the accepted
                // list, so AsyncProcessException is thrown. Its Delete and Create checks accept
                // the code.
                var returncode = 0xec;
                if (!this.checkReturnCodeFunc(returncode))
                {
                    throw new AsyncProcessException
                    {
                        ExitCode = (uint)returncode
                    };
                }
            }
        }
    }
}
