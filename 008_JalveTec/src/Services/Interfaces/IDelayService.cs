/*
 * Delay takes a TimeSpan, and Trigger is a settable handler carrying a uint.
 */
using System;

namespace JalveTec.Services.Interfaces
{
    public interface IDelayService
    {
        void Delay(TimeSpan bySpan);

        EventHandler<uint> Trigger { get; set; }
    }
}
