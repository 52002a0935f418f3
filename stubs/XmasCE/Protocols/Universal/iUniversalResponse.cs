// Stand-in for the outside framework's XmasCE.Protocols.Universal.iUniversalResponse: the answer
// frame read back, as bytes (DataBytes) and as hexadecimal text (DataStr); Empty where none came.
using System;
using System.Globalization;
using System.Text;
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.Universal
{
    public class iUniversalResponse : IResponse
    {
        public static readonly iUniversalResponse Empty = new iUniversalResponse(new byte[0]);

        public iUniversalResponse(byte[] data)
        {
            DataBytes = data;
            DataStr = BitConverter.ToString(data).Replace("-", "");
        }

        public byte[] DataBytes { get; private set; }
        public string DataStr { get; private set; }

        /// <summary>The answer in data; Empty where it is shorter than a frame (6 bytes) or not hexadecimal text.</summary>
        public static iUniversalResponse Parse(byte[] data, iUniversalCommand command, iUniversalTextStyle style)
        {
            if (data == null)
                return Empty;
            if (style == iUniversalTextStyle.HexText)
            {
                string text = Encoding.ASCII.GetString(data).Trim();
                if (text.Length % 2 != 0)
                    return Empty;
                data = new byte[text.Length / 2];
                for (int i = 0; i < data.Length; i++)
                    if (!byte.TryParse(text.Substring(2 * i, 2), NumberStyles.HexNumber, null, out data[i]))
                        return Empty;
            }
            return data.Length < 6 ? Empty : new iUniversalResponse(data);
        }
    }
}
