/*
 * Attention dialog service: one overload takes each field separately, with the title defaulting to
 * "Error" and the rest to null, zero or false, and the other takes a DetailException.
 */
using System;
using System.Windows;
using JalveTec.Infrastructure.ExceptionManagement;

namespace JalveTec.Services.Interfaces
{
    public interface IAttentionDlgService
    {
        void ShowAttentionDialog(string message, string title = "Error", string advice = null, string application = null, string parameters = null, uint errorCode = 0, bool canRetry = false, bool isCritical = false, Exception exception = null, Window window = null);
        void ShowAttentionDialog(DetailException exception);
    }
}
