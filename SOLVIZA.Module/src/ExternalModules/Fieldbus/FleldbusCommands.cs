/*
 * Checks whether the fieldbus module answers on the dispatcher passed in at construction. A fixed
 * eight-byte request is sent, and the reply is judged only by its length.
 */
using XmasCE.Protocols.Universal;
using XmasCE.Comm.Dispatcher;
using XmasCE.Application.Core;
using XmasCE.IO.Log;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module.ExternalModules.Fieldbus
{
    public class FleldbusCommands
    {
        public XmasCE.Comm.Dispatcher.IDispatcher Dispatcher { get; private set; }

        public FleldbusCommands(IDispatcher dispatcher)
        {
            Dispatcher = dispatcher;
        }

        /// <summary>
        /// 测试现场总线模块的在线情况
        /// </summary>
        /// <returns></returns>
        public bool FieldbusModuleOnlineTest()
        {
            byte[] requestStr = { 0x5, 0x4, 0x08, 0x00, 0x02, 0x00, 0x00, 0x10, };
            // The policy is built with 500. A null reply, a reply that is not an
            // iUniversalResponse, or one with an empty DataStr all count as offline.
            iUniversalResponse response = Dispatcher.Execute(new XmasCE.Protocols.Universal.iUniversalCommand(requestStr),
                   new iUniversalPolicy(500)) as iUniversalResponse;

            if (response != null && !string.IsNullOrEmpty(response.DataStr))
            {
                // Only a payload of exactly 12 bytes counts as online. Any other length returns
                // false.
                if (response.DataBytes.Length == 12)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
    }
}
