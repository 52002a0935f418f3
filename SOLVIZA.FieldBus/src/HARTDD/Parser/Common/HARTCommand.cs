using System;
using System.Collections.Generic;

namespace SOLVIZA.FieldBus.HARTDD.Parser.Common
{
    /// <summary>
    /// One parameter in the data of a command's request or reply.
    /// </summary>
    public class DataItem
    {
        public Param Param { get; private set; }

        public DataItem(Param param)
        {
            Param = param;
        }
    }

    /// <summary>
    /// A command of a device description: its number (above 255 an extended command) and the
    /// parameters of its request data and of its reply data, in order.
    /// </summary>
    public class HARTCommand
    {
        public ushort Number { get; private set; }
        public List<DataItem> Request { get; private set; }
        public List<DataItem> Response { get; private set; }

        public HARTCommand(ushort number, List<DataItem> request, List<DataItem> response)
        {
            Number = number;
            Request = request ?? new List<DataItem>();
            Response = response ?? new List<DataItem>();
        }

        /// <summary>The same command with other request items.</summary>
        public HARTCommand(HARTCommand command, List<DataItem> request)
            : this(command.Number, request, command.Response)
        {
        }

        /// <summary>The request items' values, one after another.</summary>
        public byte[] GetRequestData()
        {
            List<byte> data = new List<byte>();
            foreach (DataItem item in Request)
            {
                byte[] bytes = item.Param.ToBigEndianBytes();
                if (bytes != null) data.AddRange(bytes);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Sets the reply items from the reply data; returns the items whose value changed.
        /// Items past the end of the data stay as they were.
        /// </summary>
        public List<Param> ParseResponse(byte[] data)
        {
            List<Param> changed = new List<Param>();
            int index = 0;
            foreach (DataItem item in Response)
            {
                int result = item.Param.SetValue(data, index);
                if (result == 0) break;
                item.Param.Status = ParamStatus.Good;
                if (result > 0) changed.Add(item.Param);
                index += item.Param.Size;
            }
            return changed;
        }
    }
}
