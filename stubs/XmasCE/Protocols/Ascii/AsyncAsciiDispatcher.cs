// Stand-in for the outside framework's XmasCE.Protocols.Ascii.AsyncAsciiDispatcher: writes a text
// command and returns the next line that comes back (an AsciiResponse with no data on timeout).
// Lines that start with '*' are data the device sends on its own (burst); they are kept apart,
// and ReadLastBurstData gives the latest. AsciiDispatcher is the same for a module without burst.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using XmasCE.Comm.Core;
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.Ascii
{
    public class AsyncAsciiDispatcher : IDispatcher
    {
        private readonly StringBuilder received = new StringBuilder();
        private readonly List<string> bursts = new List<string>();
        private string lastBurst;

        public AsyncAsciiDispatcher(IComm client)
        {
            Client = client;
            DefaultPolicy = new AsciiPolicy();
        }

        public IComm Client { get; private set; }
        public IPolicy DefaultPolicy { get; set; }

        public IResponse Execute(ICommand command)
        {
            return Execute(Client, command, DefaultPolicy);
        }

        public IResponse Execute(ICommand command, IPolicy policy)
        {
            return Execute(Client, command, policy);
        }

        public virtual IResponse Execute(IComm client, ICommand command, IPolicy policy)
        {
            AsciiCommand request = command as AsciiCommand;
            if (client == null || request == null)
                return new AsciiResponse(null);
            lock (client.Locker)
            {
                try
                {
                    if (!client.IsOpen)
                        client.Connect();
                    TakeAvailable(client);
                    lock (received)
                        received.Length = 0;
                    client.Write(request.GetBytes());
                    int start = Environment.TickCount;
                    int timeout = policy == null ? 500 : policy.Timeout;
                    while (Environment.TickCount - start <= timeout)
                    {
                        string line = NextLine();
                        if (line != null)
                            return new AsciiResponse(line);
                        if (TakeAvailable(client) == 0)
                            Thread.Sleep(5);
                    }
                }
                catch (Exception)
                {
                }
            }
            return new AsciiResponse(null);
        }

        /// <summary>Drops what has been received and not yet taken.</summary>
        public void ClearReceived()
        {
            lock (received)
            {
                received.Length = 0;
                bursts.Clear();
                lastBurst = null;
            }
        }

        /// <summary>The latest line the device sent on its own, null where none came; clear drops it once read.</summary>
        public string ReadLastBurstData(bool clear)
        {
            if (Client != null)
            {
                lock (Client.Locker)
                {
                    TakeAvailable(Client);
                    while (NextLine() != null) { }
                }
            }
            string line = lastBurst;
            if (clear)
                lastBurst = null;
            return line;
        }

        /// <summary>Every line the device sent on its own since the last call, oldest first.</summary>
        public List<string> ReadBurstDataList()
        {
            ReadLastBurstData(false);
            lock (received)
            {
                List<string> lines = new List<string>(bursts);
                bursts.Clear();
                return lines;
            }
        }

        private int TakeAvailable(IComm client)
        {
            int available = client.IsOpen ? client.Available : 0;
            if (available <= 0)
                return 0;
            byte[] buffer = new byte[available];
            int n = client.Read(buffer, 0, available);
            lock (received)
                received.Append(Encoding.ASCII.GetString(buffer, 0, n));
            return n;
        }

        /// <summary>Takes the next non-empty answer line out of what was received; burst lines are kept as lastBurst.</summary>
        private string NextLine()
        {
            lock (received)
            {
                while (true)
                {
                    string text = received.ToString();
                    int end = text.IndexOfAny(new char[] { '\r', '\n' });
                    if (end < 0)
                        return null;
                    received.Remove(0, end + 1);
                    string line = text.Substring(0, end);
                    if (line.Length == 0)
                        continue;
                    if (line.StartsWith("*"))
                    {
                        lastBurst = line;
                        bursts.Add(line);
                    }
                    else
                        return line;
                }
            }
        }
    }
}
