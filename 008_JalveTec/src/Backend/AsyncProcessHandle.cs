namespace JalveTec.Backend
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Backend.Exceptions;
    using Backend.Interfaces;

    /// <summary>
    /// Encapsulates a Process and allows asynchronous awaiting.
    /// </summary>
    public sealed class AsyncProcessHandle : IAsyncProcessHandle
    {
        private readonly Func<int, bool> checkReturnCodeFunc;
        /// <summary>
        /// One completion source serves every ExecutionAsync call. The Try* setters let only the
        /// first outcome stick, either exit or cancellation, and the lock keeps the exit and cancel
        /// callbacks from completing it at the same time.
        /// </summary>
        private readonly TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        private bool disposed;
        private Process inner;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncProcessHandle" /> class.
        /// </summary>
        /// <param name="inner">The process to wrap.</param>
        /// <param name="checkReturnCodeFunc">The function to determine, if the process was successful.</param>
        public AsyncProcessHandle(Process inner, Func<int, bool> checkReturnCodeFunc)
        {
            this.inner = inner;
            this.checkReturnCodeFunc = checkReturnCodeFunc;

            // Hooked up in the constructor so the outcome is recorded even if nobody is awaiting
            // yet.
            this.SetupCallbacks();
        }

        /// <summary>
        /// Gets the output <see cref="StreamReader"/>.
        /// </summary>
        public StreamReader Output
        {
            get
            {
                return this.inner.StandardOutput;
            }
        }

        /// <summary>
        /// Gets the error <see cref="StreamReader"/>.
        /// </summary>
        public StreamReader Error
        {
            get
            {
                return this.inner.StandardError;
            }
        }

        /// <summary>
        /// Gets the input <see cref="StreamWriter"/>.
        /// </summary>
        public StreamWriter Input
        {
            get
            {
                // Each get returns a new writer over the same stdin stream. The caller must flush
                // it, and disposing it also closes the process input.
                return new StreamWriter(this.inner.StandardInput.BaseStream, new UTF8Encoding(false));
            }
        }

        /// <summary>
        /// Disposes the <see cref="AsyncProcessHandle"/>.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Asynchronously waits for the process to terminate.
        /// </summary>
        /// <returns>A task that completes if the termination handling succeeded. Otherwise, it faults with an <see cref="AsyncProcessException"/>.</returns>
        /// <exception cref="AsyncProcessException">Is thrown, if the termination handling function of the process failed.</exception>
        public Task ExecutionAsync()
        {
            return this.ExecutionAsync(CancellationToken.None);
        }

        /// <summary>
        /// Asynchronously waits for the process to terminate.
        /// </summary>
        /// <param name="ct">The <see cref="CancellationToken" /> to recieve cancellation notifications.</param>
        /// <returns>A task that completes if the termination handling succeeded. Otherwise, it faults with an <see cref="AsyncProcessException"/>.</returns>
        /// <exception cref="AsyncProcessException">Is thrown, if the termination handling function of the process failed.</exception>
        /// <exception cref="TaskCanceledException">Is thrown, if the operation is canceled by the <see cref="CancellationToken"/>.</exception>
        public Task ExecutionAsync(CancellationToken ct)
        {
            // The registration is never removed, and every call shares one task, so cancelling any
            // caller's token cancels the wait for all callers.
            ct.Register(() =>
            {
                lock (this.tcs)
                {
                    this.tcs.TrySetCanceled();
                }
            });

            return this.tcs.Task;
        }

        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // This releases the process handle but does not stop the process.
                this.inner?.Dispose();
            }

            this.inner = null;
            this.disposed = true;
        }

        private void SetupCallbacks()
        {
            // Without this the Exited event is never raised and the task never completes.
            this.inner.EnableRaisingEvents = true;
            this.inner.Exited += (sender, args) =>
            {
                lock (this.tcs)
                {
                    var c = this.inner.ExitCode;

                    if (!this.checkReturnCodeFunc(c))
                    {
                        // The signed exit code is cast to uint, so -1 is reported as 4294967295.
                        this.tcs.TrySetException(new AsyncProcessException
                        {
                            ExitCode = (uint)this.inner.ExitCode
                        });
                    }
                    else
                    {
                        this.tcs.TrySetResult(true);
                    }
                }
            };
        }
    }
}
