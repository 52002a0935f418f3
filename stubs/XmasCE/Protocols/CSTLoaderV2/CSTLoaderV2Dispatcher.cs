// Stand-in for the outside framework's XmasCE.Protocols.CSTLoaderV2.CSTLoaderV2Dispatcher: sends a
// loader command and waits for the answer to it; Cppi telegrams on the same link go through the
// Cppi dispatcher it derives from.
using System;
using System.Threading;
using XmasCE.Comm.Core;
using XmasCE.Comm.Dispatcher;
using XmasCE.Protocols.Cppi;

namespace XmasCE.Protocols.CSTLoaderV2
{
    /// <summary>
    /// Loader commands are written after pending input is dropped, then bytes are gathered and
    /// parsed until an answer with the same command byte arrives or the policy's timeout runs out;
    /// any other command goes to the Cppi base dispatcher.
    /// </summary>
    public class CSTLoaderV2Dispatcher : iCppiV2Dispatcher
    {
        private byte[] received = new byte[4096];
        private int receivedCount;

        public CSTLoaderV2Dispatcher(IComm client) : base(client)
        {
        }

        public override IResponse Execute(IComm client, ICommand command, IPolicy policy)
        {
            CSTLoaderV2Command request = command as CSTLoaderV2Command;
            if (request == null)
                return base.Execute(client, command, policy);
            CSTLoaderV2Policy loaderPolicy = policy as CSTLoaderV2Policy;
            CSTLoaderV2Response answer = new CSTLoaderV2Response(request.Command, false);
            lock (client.Locker)
            {
                try
                {
                    if (!client.IsOpen)
                        client.Connect();
                    receivedCount = 0;
                    if (client.Available > 0)
                        client.Read(new byte[client.Available]);
                    client.Write(request.GetBytes());
                    if (policy.Timeout == 0)
                        answer = new CSTLoaderV2Response(request.Command, true);
                    int start = Environment.TickCount;
                    while (!answer.Received && Environment.TickCount - start <= policy.Timeout)
                    {
                        int available = client.Available;
                        if (available > 0)
                        {
                            if (receivedCount + available > received.Length)
                                Array.Resize(ref received, receivedCount + available);
                            receivedCount += client.Read(received, receivedCount, available);
                            int used;
                            CSTLoaderV2Response r = CSTLoaderV2Response.Parse(received, receivedCount, out used);
                            Array.Copy(received, used, received, 0, receivedCount - used);
                            receivedCount -= used;
                            if (r != null && r.Command == request.Command)
                                answer = r;
                        }
                        else
                            Thread.Sleep(2);
                    }
                }
                catch (Exception)
                {
                }
            }
            // Where no answer is awaited (the loader restarts the module), the module gets the pause.
            if (loaderPolicy != null && policy.Timeout == 0)
                Thread.Sleep(loaderPolicy.Interval);
            return answer;
        }
    }
}
