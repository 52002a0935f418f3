// Stand-in for the outside framework's XmasCE.Protocols.Cppi.iCppiV2Dispatcher: writes a telegram
// and waits for the answer of the same address and code. Without an answer it returns a telegram
// whose Status is Timeout.
using System;
using System.Threading;
using XmasCE.Comm.Core;
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.Cppi
{
    public class iCppiV2Dispatcher : IDispatcher
    {
        private byte[] received = new byte[4096];
        private int receivedCount;

        public iCppiV2Dispatcher(IComm client)
        {
            Client = client;
            DefaultPolicy = new iCppiV2Policy();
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
            iCppiTelegram request = command as iCppiTelegram;
            iCppiV2Telegram answer = new iCppiV2Telegram(request == null ? (byte)0 : request.Address, request == null ? (ushort)0 : request.Code);
            if (client == null || request == null)
                return answer;
            lock (client.Locker)
            {
                try
                {
                    if (!client.IsOpen)
                        client.Connect();
                    TakeAvailable(client);
                    client.Write(request.GetBytes());
                    int start = Environment.TickCount;
                    int timeout = policy == null ? 500 : policy.Timeout;
                    while (Environment.TickCount - start <= timeout)
                    {
                        iCppiV2Telegram t;
                        while ((t = NextTelegram()) != null)
                        {
                            if (t.Address == request.Address && t.Code == request.Code)
                                return t;
                        }
                        if (TakeAvailable(client) == 0)
                            Thread.Sleep(5);
                    }
                }
                catch (Exception)
                {
                }
            }
            return answer;
        }

        /// <summary>Drops what has been received and not yet taken.</summary>
        public void ClearReceived()
        {
            lock (received)
                receivedCount = 0;
        }

        /// <summary>Moves the bytes waiting on the channel into the receive buffer; returns their count.</summary>
        protected int TakeAvailable(IComm client)
        {
            int available = client.IsOpen ? client.Available : 0;
            if (available <= 0)
                return 0;
            lock (received)
            {
                if (receivedCount + available > received.Length)
                    Array.Resize(ref received, receivedCount + available);
                int n = client.Read(received, receivedCount, available);
                receivedCount += n;
                return n;
            }
        }

        /// <summary>Takes the next whole telegram out of the receive buffer; null where none is whole.</summary>
        protected virtual iCppiV2Telegram NextTelegram()
        {
            lock (received)
            {
                int used;
                iCppiV2Telegram t = iCppiTelegram.Parse(received, 0, receivedCount, out used);
                Array.Copy(received, used, received, 0, receivedCount - used);
                receivedCount -= used;
                return t;
            }
        }
    }
}
