// Stand-in for the outside framework's XmasCE.Protocols.Cppi.AsyncICppiV2Dispatcher: a Cppi
// dispatcher for a board that also sends telegrams of one code (its live data) on its own. Those
// are kept as they come; ReadLastBurstData gives the latest.
using XmasCE.Comm.Core;

namespace XmasCE.Protocols.Cppi
{
    public class AsyncICppiV2Dispatcher : iCppiV2Dispatcher
    {
        private readonly ushort continuousCode;
        private iCppiV2Telegram lastBurst;

        public AsyncICppiV2Dispatcher(IComm client, ushort continuousCode) : base(client)
        {
            this.continuousCode = continuousCode;
        }

        /// <summary>The latest telegram the board sent on its own, null where none came; clear drops it once read.</summary>
        public iCppiV2Telegram ReadLastBurstData(bool clear = true)
        {
            if (Client != null)
            {
                lock (Client.Locker)
                {
                    TakeAvailable(Client);
                    while (NextTelegram() != null) { }
                }
            }
            iCppiV2Telegram t = lastBurst;
            if (clear)
                lastBurst = null;
            return t;
        }

        protected override iCppiV2Telegram NextTelegram()
        {
            // A telegram of the continuous code is also the answer where that code was asked for.
            iCppiV2Telegram t = base.NextTelegram();
            if (t != null && t.Code == continuousCode)
                lastBurst = t;
            return t;
        }
    }
}
