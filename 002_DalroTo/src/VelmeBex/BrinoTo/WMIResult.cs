/*
 * Carries the outcome of a WMI call as three parts: a code, where 0 means success, a short error
 * label, and a cause text.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
    using System.Runtime.InteropServices;

    public class WMIResult
    {
        public int errorCode;
        public string errorString;
        public string causeString;

        public WMIResult(int code, string err, string cause)
        {
            this.errorCode = code;
            this.errorString = err;
            this.causeString = cause;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSuccess()
        {
            // Success needs both code 0 and an empty cause.
            return ((this.errorCode == 0) && string.IsNullOrEmpty(this.causeString));
        }

        public override string ToString()
        {
            // The cause comes before the label: code -1, label "Error DeleteInstance" and cause
            // "Access denied" give "Error -1: Access denied (Error DeleteInstance)".
            return string.Format("Error {0}: {1} ({2})", this.errorCode, this.causeString, this.errorString);
        }

        public static WMIResult Succeeded()
        {
            return new WMIResult(0, null, null);
        }
    }
}
