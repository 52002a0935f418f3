/*
 * Sends universal-protocol commands over an IComm link and collects the reply by polling. The
 * shorter Execute overloads forward to the three-argument one, using the stored client and either
 * the given policy or DefaultPolicy, which is a new iUniversalPolicy unless replaced. Each
 * exchange holds client.Locker, so one caller's discard, write and read steps never interleave
 * with another's on the same client.
 */
using System;
using System.Text;
using System.Threading;
using XmasCE.Comm.Core;
using XmasCE.Comm.Dispatcher;
using XmasCE.Protocols.Universal;
using SOLVIZA.Module.Fieldbus;
using XmasCE.IO.Log;
using SOLVIZA.Module.Base;

namespace SOLVIZA.Module
{
    public class FieldbusDispatcher : IDispatcher
    {
        public IComm Client { get { return _Client; } }
        public IPolicy DefaultPolicy
        {
            get
            {
                return _defaultPolicy;
            }
            set
            {
                _defaultPolicy = value;
            }
        }

        private IComm _Client = null;
        private IPolicy _defaultPolicy = new iUniversalPolicy();

        private byte[] data = new byte[200];
        public FieldbusDispatcher(IComm client)
        {
            _Client = client;
        }

        public IResponse Execute(ICommand command)
        {
            return Execute(_Client, command, DefaultPolicy);
        }

        public IResponse Execute(ICommand command, IPolicy policy)
        {
            return Execute(_Client, command, policy);
        }
        public virtual IResponse Execute(IComm client, ICommand command, IPolicy policy)
        {
            if (client == null)
                return iUniversalResponse.Empty;

            lock (client.Locker)
            {
                iUniversalCommand univCmd = command as iUniversalCommand;
                iUniversalPolicy univPolicy = policy as iUniversalPolicy;
                // && binds tighter than ||, so a closed client is still used when
                // FieldbusService.CommModuleInitFlag is set. A command or policy that is not the
                // universal type returns Empty.
                if (client == null || !client.IsOpen && !FieldbusService.CommModuleInitFlag || univCmd == null || univPolicy == null)
                    return iUniversalResponse.Empty;

                byte[] data = new byte[1];
                try
                {
                    client.DiscardInputBuffer();
                    client.Write(univCmd.GetBytes(univPolicy.TextStyle));

                    // The loop polls every 50 ms and, once at least 6 bytes are waiting, reads all
                    // of them. The timeout counts from the start or from the latest read, so data
                    // that keeps arriving extends the wait.
                    int readStartTick = Environment.TickCount;
                    while (true)
                    {
                        Thread.Sleep(50);
                        if (client.Available >= 6)
                        {
                            data = new byte[client.Available];
                            int length = client.Read(data);
                            readStartTick = Environment.TickCount;
                            if (length >= 6)
                                break;
                        }
                        int timeout = Environment.TickCount - readStartTick;
                        if (timeout > univPolicy.Timeout)
                        {
                            break;
                        }
                    }
                }
                catch { }
                // Exceptions are swallowed and the buffer is parsed anyway; if nothing was read,
                // it is still the one-byte array created above.
                return iUniversalResponse.Parse(data, univCmd, univPolicy.TextStyle);
            }
        }
    }
}
