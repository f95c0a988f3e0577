/*
 * Pairs a context key with a deferred operation returning printers, which the manager queues and
 * compares.
 */
using JalveTec.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace JalveTec.Manager;

readonly struct ManagerAction(string context, Func<Task<ICollection<PrinterModel>>> actionFunc)
{
    public string Context { get; } = context;

    public Func<Task<ICollection<PrinterModel>>> ActionFunc { get; } = actionFunc;
}
