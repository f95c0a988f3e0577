/*
 * Serves one LPD client connection: each HandlePrimaryCommand call reads a command byte and its
 * line from the shared NetworkStream, maps the queue name through PrinterNameMap and hands the
 * work to IPrintJobQueue. Receiving a job is the only multi-step command: after a Success ack,
 * sub-commands for control files, data files and abort are read until the client closes the
 * stream, and only then is FinishedReceivingAPrintJob called. Each file is taken between one-byte
 * acks, with the announced size and the stream passed to the queue. Exceptions are logged and
 * swallowed per command, and no error reply is sent for them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Serilog;
using VelvaVel.Printing;

namespace VelvaVel
{
    namespace LPD
    {
        public class LpdServerProtocol
        {
            /// <summary>
            /// Command byte values sent by LPD clients; any other byte reaches the default branch
            /// and is logged as unsupported.
            /// </summary>
            private enum PrimaryCommand
            {
                PrintAnyWaitingJobs = 0x01,
                ReceiveAPrintJob = 0x02,
                SendQueueStateShort = 0x03,
                SendQueueStateLong = 0x04,
                RemoveJobs = 0x05
            }

            /// <summary>
            /// Only read after a ReceiveAPrintJob command has been acknowledged with Success.
            /// </summary>
            private enum SecondaryCommand
            {
                AbortJob = 0x01,
                ReceiveControlFile = 0x02,
                ReceiveDataFile = 0x03
            }

            /// <summary>
            /// Sent as a single byte; this class itself sends only Success and Fail.
            /// </summary>
            private enum LpdAck
            {
                Success = 0x00,
                StopQ = 0x01,
                Retry = 0x02,
                Fail = 0x03
            }

            private readonly IPrintJobQueue _printJobQueue;
            /// <summary>
            /// Commands, file contents and replies all share this stream, so each handler has to
            /// consume exactly its own bytes before the next command byte is read.
            /// </summary>
            private readonly NetworkStream _clientNwStream;

            private readonly char LpdLf = '\n';

            /// <summary>
            /// Split without removing empty entries, so two spaces produce an empty field, e.g. "lp
            /// 5" gives ["lp", "", "5"].
            /// </summary>
            private readonly char[] ArrWhitespace = { '\t', ' ' };

            public LpdServerProtocol(NetworkStream clientNwStream, IPrintJobQueue printJobQueue)
            {
                _clientNwStream = clientNwStream;
                _printJobQueue = printJobQueue;
            }

            public IPrintJobQueue GetQueue()
            {
                return _printJobQueue;
            }

            /// <summary>
            /// ASCII encoding turns any character above 127 into '?'.
            /// </summary>
            private void SendData(string message)
            {
                // Translate the passed message into ASCII and store it as a Byte array.
                var data = Encoding.ASCII.GetBytes(message);

                // Send the message to the connected client.
                _clientNwStream.Write(data);
                _clientNwStream.Flush();
            }

            public void HandlePrimaryCommand()
            {
                Log.Verbose("Handling new incoming command...");
                int cmd = _clientNwStream.ReadByte();
                // A closed connection ends the call silently, with nothing sent.
                if (cmd == -1)
                {
                    // EOF
                    return;
                }

                Log.Debug("Handling command {commandID}", cmd);
                try
                {
                    switch ((PrimaryCommand) cmd)
                    {
                        case PrimaryCommand.PrintAnyWaitingJobs:
                            HandlePrintAnyWaitingJobsCommand();
                            break;

                        case PrimaryCommand.ReceiveAPrintJob:
                            // Sub-commands are read only when the queue accepted the job, and
                            // FinishedReceivingAPrintJob runs only after that loop ends at end of
                            // stream.
                            if (HandleReceiveAPrinterJobCommand())
                            {
                                HandleSecondaryCommand();
                                _printJobQueue.FinishedReceivingAPrintJob();
                            }

                            break;

                        case PrimaryCommand.SendQueueStateShort:
                            HandleSendQueueStateShortCommand();
                            break;

                        case PrimaryCommand.SendQueueStateLong:
                            HandleSendQueueStateLongCommand();
                            break;

                        case PrimaryCommand.RemoveJobs:
                            HandleRemoveJobsCommand();
                            break;

                        default:
                            Log.Error("Invalid command {commandID}!", cmd);
                            throw new IOException("unsupported cmd: " + cmd);
                    }
                }
                catch (Exception e)
                {
                    // Logs and swallows every failure, including the unsupported-command throw
                    // above, so no exception leaves this method.
                    Log.Error("Exception while handling primary command {commandID}: {exception}", cmd, e);
                }
            }

            private void HandleSecondaryCommand()
            {
                while (true)
                {
                    Log.Verbose("Handling sub-command...");
                    // The loop's only exit is end of stream; a failing sub-command is logged and
                    // the next byte is read.
                    int cmd = _clientNwStream.ReadByte();
                    if (cmd == -1)
                    {
                        // EOF
                        break;
                    }

                    Log.Debug("Handling sub-command {subCommandID}", cmd);
                    try
                    {
                        switch ((SecondaryCommand) cmd)
                        {
                            case SecondaryCommand.AbortJob:
                                HandleAbortJobCommand();
                                break;

                            case SecondaryCommand.ReceiveControlFile:
                                HandleReceiveControlFile();
                                break;

                            case SecondaryCommand.ReceiveDataFile:
                                HandleReceiveDataFile();
                                break;

                            default:
                                Log.Error("Invalid sub-command {subCommandID}!", cmd);
                                throw new IOException("unsupported subCmd: " + cmd);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("Exception while handling secondary command {commandID}: {exception}", cmd, e);
                    }
                }
            }

            private void HandlePrintAnyWaitingJobsCommand()
            {
                // Unlike the queue-state commands, the mapped name is used even when it is empty.
                string queueName = PrinterNameMap.FromAsciiName(ReadLine());
                Log.Debug("Handling '" + nameof(PrimaryCommand.PrintAnyWaitingJobs) + "' command on queue {queueName}.", queueName);
                _printJobQueue.PrintAnyWaitingJobs(queueName);
            }

            private bool HandleReceiveAPrinterJobCommand()
            {
                var asciiQueueName = ReadLine();
                var queueName = PrinterNameMap.FromAsciiName(asciiQueueName);

                Log.Debug("Handling '" + nameof(IPrintJobQueue.ReceiveAPrinterJob) + "' command on queue {queueName}.", queueName);

                LpdAck ackCode = _printJobQueue.ReceiveAPrinterJob(queueName)
                    ? LpdAck.Success
                    : LpdAck.Fail;
                Log.Debug("Sending ack {ackCode} for '" + nameof(IPrintJobQueue.ReceiveAPrinterJob) + "' command on queue {queueName}.", ackCode, queueName);
                SendAck(ackCode);

                // Tells HandlePrimaryCommand whether to go on to the sub-command loop.
                return ackCode == LpdAck.Success;
            }

            private void HandleSendQueueStateShortCommand()
            {
                var queueNameAndOptions = ReadLine();
                // E.g. "lp 12 alice" gives queue "lp" and filter ["12", "alice"]; an empty line
                // gives queue "" and an empty filter.
                var args = queueNameAndOptions.Split(ArrWhitespace);
                string asciiQueueName = args[0];
                string[] idAndUserFilter = args.Skip(1).ToArray();

                // An unknown printer maps to "", so the requested name is kept for the reply.
                string queueName = PrinterNameMap.FromAsciiName(asciiQueueName) is { Length: > 0 } mapped ? mapped : asciiQueueName;

                Log.Debug("Handling '" + nameof(PrimaryCommand.SendQueueStateShort) + "' command on queue '{queueName}'.", queueName);

                // The queue's reply text is sent as is, with no ack.
                string state = _printJobQueue.SendQueueStateShort(queueName, idAndUserFilter);
                SendData(state);
                Log.Debug("Finished '" + nameof(PrimaryCommand.SendQueueStateShort) + "' on queue '{queueName}'.", queueName);
            }

            private void HandleSendQueueStateLongCommand()
            {
                var queueNameAndOptions = ReadLine();
                var args = queueNameAndOptions.Split(ArrWhitespace);
                string asciiQueueName = args[0];
                string[] idAndUserFilter = args.Skip(1).ToArray();

                var queueName = PrinterNameMap.FromAsciiName(asciiQueueName) is { Length: > 0 } mapped ? mapped : asciiQueueName;

                Log.Debug("Handling '" + nameof(PrimaryCommand.SendQueueStateLong) + "' command on queue '{queueName}'.", queueName);

                string state = _printJobQueue.SendQueueStateLong(queueName, idAndUserFilter);
                SendData(state);
                Log.Debug("Finished '" + nameof(PrimaryCommand.SendQueueStateLong) + "' on queue '{queueName}'.", queueName);
            }

            private void HandleRemoveJobsCommand()
            {
                string queueNameAndOptions = ReadLine();

                var args = queueNameAndOptions.Split(ArrWhitespace);
                string queueName = PrinterNameMap.FromAsciiName(args[0]);
                // E.g. "lp root 5 6" gives queue lp, agent root and list [5, 6]; a line with no
                // agent throws IndexOutOfRangeException, which HandlePrimaryCommand logs.
                string agent = args[1];
                string[] list = args.Skip(2).ToArray();

                Log.Debug("Handling '" + nameof(PrimaryCommand.RemoveJobs) + "' command on queue {queueName}.", queueName);
                _printJobQueue.RemoveJobs(queueName, agent, list);
            }

            private void HandleAbortJobCommand()
            {
                Log.Debug("Handling '" + nameof(SecondaryCommand.AbortJob) + "' sub-command");
                // The rest of the abort line is read and dropped so the next byte read is a
                // sub-command.
                ReadLine();
                _printJobQueue.AbortJob();
            }

            private void HandleReceiveControlFile()
            {
                string fileAttributes = ReadLine();
                var args = fileAttributes.Split(ArrWhitespace);
                // E.g. "1234 cfA001host" gives size 1234 and name cfA001host; a non-numeric or
                // out-of-range size, or a missing name, throws before any ack and
                // HandleSecondaryCommand logs it.
                int fileSize = int.Parse(args[0]);
                string fileName = args[1];

                // Checked before the Success ack, so a negative size or a path-like name is
                // refused before the client sends any content.
                if (fileSize < 0 || !IsPlainFileName(fileName))
                {
                    Log.Error("Rejecting control file '{fileName}' with size {fileSize}.", fileName, fileSize);
                    SendAck(LpdAck.Fail);
                    return;
                }

                // First ack: the client may now send the file contents.
                SendAck(LpdAck.Success);

                Log.Debug("Handling '" + nameof(SecondaryCommand.ReceiveControlFile) + "' sub-command");
                // The queue reads the contents from the stream; the second ack reports whether
                // that succeeded.
                bool success = _printJobQueue.ReceiveControlFile(fileSize, fileName, _clientNwStream);
                SendAck(success
                    ? LpdAck.Success
                    : LpdAck.Fail
                );
            }

            private void HandleReceiveDataFile()
            {
                string fileAttributes = ReadLine();
                var args = fileAttributes.Split(ArrWhitespace);
                // Same line format and checks as the control file.
                int fileSize = int.Parse(args[0]);
                string fileName = args[1];

                if (fileSize < 0 || !IsPlainFileName(fileName))
                {
                    Log.Error("Rejecting data file '{fileName}' with size {fileSize}.", fileName, fileSize);
                    SendAck(LpdAck.Fail);
                    return;
                }

                SendAck(LpdAck.Success);

                Log.Debug("Handling '" + nameof(SecondaryCommand.ReceiveDataFile) + "' sub-command");
                bool success = _printJobQueue.ReceiveDataFile(fileSize, fileName, _clientNwStream);
                SendAck(success
                    ? LpdAck.Success
                    : LpdAck.Fail
                );
            }

            /// <summary>
            /// The explicit '/', '\' and ':' checks keep the rule the same on every OS, since
            /// GetInvalidFileNameChars differs by platform; e.g. "dfA001host" passes and "..\x"
            /// fails.
            /// </summary>
            private static bool IsPlainFileName(string fileName)
            {
                return !string.IsNullOrEmpty(fileName)
                       && fileName != "."
                       && fileName != ".."
                       && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                       && fileName.IndexOfAny(new[] { '/', '\\', ':' }) < 0;
            }

            private void SendAck(LpdAck ackCode)
            {
                // Flushed at once so the client sees each ack before the server blocks on its next
                // read.
                Log.Debug("Sending ack {ackCode}.", (byte)ackCode);
                _clientNwStream.Write(
                    new [] { (byte)ackCode }
                );
                _clientNwStream.Flush();
            }

            private LpdAck ReceiveAck(bool checkForSuccess = true)
            {
                // End of stream throws IOException instead of returning a value.
                int ackCode = _clientNwStream.ReadByte();
                if (ackCode == -1)
                {
                    Log.Error("Failed to receive ack.");
                    throw new IOException("EOF while waiting for ack.");
                }

                var ack = (LpdAck) ackCode;
                // With checkForSuccess false, any byte is returned cast to LpdAck, including
                // values with no name.
                if (checkForSuccess && ack != LpdAck.Success)
                {
                    Log.Error("Invalid ack {ackCode} received.", ackCode);
                    throw new IOException($"Received invalid ack: {ackCode}");
                }

                Log.Debug("Received ack {ackCode}.", ackCode);

                return ack;
            }

            /// <summary>
            /// Reads byte by byte so nothing after the LF is consumed, leaving following file
            /// contents in the stream. The LF is dropped, and the bytes are decoded as ISO-8859-1. End
            /// of stream returns what was read so far, or an empty string if nothing was read.
            /// </summary>
            private string ReadLine()
            {
                var ms = new MemoryStream();

                while (true)
                {
                    int bInt = _clientNwStream.ReadByte();
                    if (bInt == -1)
                    {
                        break;
                    }

                    var b = (byte)bInt;
                    // Only LF ends a line, so a CR before it stays in the result.
                    if (b == LpdLf)
                    {
                        break;
                    }

                    ms.WriteByte(b);
                }

                // LPD lines are single-byte text; names beyond ASCII arrive as ISO-8859-1.
                var str = Encoding.Latin1.GetString(ms.ToArray());
                return str;
            }
        }
    }
}
