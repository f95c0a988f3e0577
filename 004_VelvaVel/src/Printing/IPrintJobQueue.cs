/*
 * Operations that LpdServerProtocol delegates to. For a job it calls ReceiveAPrinterJob, then a
 * file or abort call per sub-command with the stream at the file contents, then
 * FinishedReceivingAPrintJob once the stream ends.
 */
using System.IO;

namespace VelvaVel.Printing
{
    public interface IPrintJobQueue
    {
        void PrintAnyWaitingJobs(string queue);
        bool ReceiveAPrinterJob(string queue);
        string SendQueueStateShort(string queue, string[] jobIdsAndUsersFilter);
        string SendQueueStateLong(string queue, string[] jobIdsAndUsersFilter);
        void RemoveJobs(string queue, string agent, string[] list);
        void AbortJob();

        bool ReceiveControlFile(int fileSize, string fileName, Stream clientInStream);

        bool ReceiveDataFile(int fileSize, string fileName, Stream clientInStream);

        void FinishedReceivingAPrintJob();
    }
}
