// Stand-in for the outside framework's XmasCE.Protocols.SCPI.ScpiListener: parses the command
// lines that clients write in, dispatches each command to the handler registered for its header,
// sends the answers back to the client, and keeps the error queue and the IEEE 488.2 status
// registers.
using System;
using System.Collections.Generic;
using System.Text;
using XmasCE.Comm.Core;

namespace XmasCE.Protocols.SCPI
{
    public class ScpiListener
    {
        private static readonly ScpiListener _Entity = new ScpiListener();
        public static ScpiListener Entity
        {
            get { return _Entity; }
        }

        private readonly object _SyncObj = new object();
        private readonly List<SCommand> _Commands = new List<SCommand>();
        private readonly List<UnitInfo> _Units = new List<UnitInfo>();
        private readonly Queue<string> _ErrorQueue = new Queue<string>();
        private readonly StringBuilder _OutBuffer = new StringBuilder();

        public int MaxCountOfErrorQueue { get; set; } = 20;
        public StandardEventStatusRegister StandardEventStatus { get; set; }
        public StandardEventStatusEnableRegister StandardEventStatusEnable { get; set; }
        public StatusByteEnableRegister StatusByteEnable { get; set; }
        public QuestionableDataStatusEnableRegister QuestionableDataStatusEnable { get; set; }
        public OperationStatusEnableRegister OperationStatusEnable { get; set; }

        public Action<Type, string> LogInfo { get; set; }
        public Action<Type, string> LogError { get; set; }
        /// <summary>Sees each command line first; a line it takes (returns true) goes no further.</summary>
        public Func<string, IClient, bool> ProcessCommandHandle { get; set; }
        /// <summary>Run when the listener queues an error of its own.</summary>
        public Action BeepAction { get; set; }

        /// <summary>
        /// The IEEE 488.2 status byte: bit 2 error queue not empty, bit 4 message available, bit 5
        /// an enabled standard event, bit 6 a service request.
        /// </summary>
        public byte StatusByte
        {
            get
            {
                int stb = 0;
                if (_ErrorQueue.Count > 0) stb |= 0x04;
                if (_OutBuffer.Length > 0) stb |= 0x10;
                if (((byte)StandardEventStatus & (byte)StandardEventStatusEnable) != 0) stb |= 0x20;
                if ((stb & (byte)StatusByteEnable & ~0x40) != 0) stb |= 0x40;
                return (byte)stb;
            }
        }

        public static int DecimalRound(float value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public void AddCommands(SCommand[] commands)
        {
            lock (_SyncObj)
                _Commands.AddRange(commands);
        }

        public void AddUnits(UnitInfo[] units)
        {
            lock (_SyncObj)
                _Units.AddRange(units);
        }

        public void WriteToOutBuffer(string text)
        {
            _OutBuffer.Append(text);
        }

        /// <summary>Writes the bytes as hexadecimal text (two digits a byte).</summary>
        public void WriteToOutBuffer(byte[] data)
        {
            _OutBuffer.Append(BitConverter.ToString(data).Replace("-", string.Empty));
        }

        public string ReadStringFromOutBuffer()
        {
            string text = _OutBuffer.ToString();
            _OutBuffer.Length = 0;
            return text;
        }

        /// <summary>Queues the message and sets the event status bit of its class.</summary>
        public void AddItemToErrorQueue(string message, ErrorType type)
        {
            lock (_ErrorQueue)
            {
                if (_ErrorQueue.Count >= MaxCountOfErrorQueue)
                    return;
                _ErrorQueue.Enqueue(_ErrorQueue.Count == MaxCountOfErrorQueue - 1
                    ? string.Format("{0},\"Queue overflow\"", (int)DeviceSpecificError.QueueOverflow) : message);
            }
            switch (type)
            {
                case ErrorType.CommandError: StandardEventStatus |= StandardEventStatusRegister.CommandError; break;
                case ErrorType.ExecutionError: StandardEventStatus |= StandardEventStatusRegister.ExecutionError; break;
                case ErrorType.DeviceSpecificError: StandardEventStatus |= StandardEventStatusRegister.DeviceDependentError; break;
                case ErrorType.QueryError: StandardEventStatus |= StandardEventStatusRegister.QueryError; break;
            }
        }

        /// <summary>The oldest queued error, or 0,"No error".</summary>
        public string GetItemFromErrorQueue()
        {
            lock (_ErrorQueue)
                return _ErrorQueue.Count > 0 ? _ErrorQueue.Dequeue() : "0,\"No error\"";
        }

        /// <summary>*CLS: empties the error queue and clears the event status.</summary>
        public void ClearStatus()
        {
            lock (_ErrorQueue)
                _ErrorQueue.Clear();
            StandardEventStatus = StandardEventStatusRegister.None;
        }

        /// <summary>
        /// Runs the command lines in buffer (ended by CR, LF or NUL; commands in a line split by
        /// ';') and sends the line's answers to client, joined by ';'.
        /// </summary>
        public void WriteToCommandBuffer(byte[] buffer, IClient client)
        {
            string text = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
            foreach (string line in text.Split(new char[] { '\r', '\n', '\0' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.Trim().Length == 0)
                    continue;
                lock (_SyncObj)
                {
                    LogInfo?.Invoke(typeof(ScpiListener), "SCPI: " + line);
                    if (ProcessCommandHandle != null && ProcessCommandHandle(line.Trim(), client))
                        continue;
                    List<string> answers = new List<string>();
                    foreach (string command in SplitCommands(line))
                    {
                        _OutBuffer.Length = 0;
                        Execute(command);
                        if (_OutBuffer.Length > 0)
                            answers.Add(ReadStringFromOutBuffer());
                    }
                    if (answers.Count > 0 && client != null)
                        client.Send(string.Join(";", answers.ToArray()));
                }
            }
        }

        private static List<string> SplitCommands(string line)
        {
            List<string> commands = new List<string>();
            bool quoted = false;
            int start = 0;
            for (int i = 0; i <= line.Length; i++)
            {
                if (i < line.Length && line[i] == '"')
                    quoted = !quoted;
                if (i == line.Length || (line[i] == ';' && !quoted))
                {
                    string command = line.Substring(start, i - start).Trim();
                    if (command.Length > 0)
                        commands.Add(command);
                    start = i + 1;
                }
            }
            return commands;
        }

        private void Execute(string command)
        {
            int space = command.IndexOfAny(new char[] { ' ', '\t' });
            CommandInfo info = new CommandInfo
            {
                HeaderPart = space < 0 ? command : command.Substring(0, space),
                ParamPart = space < 0 ? string.Empty : command.Substring(space + 1).Trim()
            };
            bool query = info.HeaderPart.EndsWith("?");
            string header = info.HeaderPart.TrimEnd('?');
            Enum error = CommandError.UndefineHeader;
            foreach (SCommand scommand in _Commands)
            {
                int[] suffixes;
                if (!scommand.MatchHeader(header, query, out suffixes))
                    continue;
                ParamInfo[] paramInfo;
                Enum paramError = scommand.MatchParams(info.ParamPart, _Units, out paramInfo);
                if (paramError != null)
                {
                    if (CommandError.UndefineHeader.Equals(error))
                        error = paramError;
                    continue;
                }
                info.NumericSuffix = suffixes;
                info.ParamInfo = paramInfo;
                try
                {
                    scommand.Handler(info);
                }
                catch (Exception ex)
                {
                    LogError?.Invoke(typeof(ScpiListener), command + ": " + ex.Message + ex.StackTrace);
                    AddError(ExecutionError.ExecutionError, command);
                }
                return;
            }
            AddError(error, command);
        }

        private void AddError(Enum error, string command)
        {
            BeepAction?.Invoke();
            string message = string.Format("{0},\"{1};{2}\"", Convert.ToInt32(error), error.ToString().Replace("_", " "), command);
            LogError?.Invoke(typeof(ScpiListener), message);
            AddItemToErrorQueue(message, error is CommandError ? ErrorType.CommandError : ErrorType.ExecutionError);
        }
    }
}
