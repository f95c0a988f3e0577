/*
 * Exception queue: enqueue an exception, check HasExceptions, then call ConsumeAll.
 */
using System;

namespace JalveTec.Services.Interfaces
{
    public interface IExceptionQueueService
    {
        bool HasExceptions { get; }

        void ConsumeAll();

        void EnqueueException(Exception exception);
    }
}
