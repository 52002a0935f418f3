using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using XmasCE.IO.Log;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>
    /// The IPC link to the fieldbus comm server, the process that owns the fieldbus communication
    /// module. Here the link is a TCP connection to this machine (IpcHost, IpcPort): one request line
    /// "Method\targ..." answered by one line "rc\tvalue...". A negative rc is an IPC failure.
    /// </summary>
    public static class FieldbusIpcComm
    {
        public static string IpcName = "SOLVIZA_FIELDBUS_IPC";

        /// <summary>Where the comm server listens: a host name of this machine and a port.</summary>
        public static string IpcHost = "localhost";
        public static int IpcPort = 47110;

        /// <summary>Longest wait for an answer, in ms (firmware and connect calls take long).</summary>
        public static int IpcTimeout = 10000;

        private static readonly object locker = new object();
        private static TcpClient client;
        private static StreamReader reader;
        private static StreamWriter writer;

        /// <summary>Sets up the client side of the link; it connects to the server on the first call.</summary>
        public static bool IpcCreate(string name, SERVERTYPE serverType)
        {
            IpcName = name;
            IpcClose();
            return true;
        }

        /// <summary>Drops answers still waiting on the link, so none is read as the answer to a new request.</summary>
        public static void IpcClearMsg(SERVERTYPE serverType)
        {
            lock (locker)
            {
                if (client == null || !client.Connected)
                    return;
                reader.DiscardBufferedData();
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[256];
                while (stream.DataAvailable)
                    stream.Read(buffer, 0, buffer.Length);
            }
        }

        public static void IpcClose()
        {
            lock (locker)
            {
                if (client != null)
                    client.Close();
                client = null;
            }
        }

        /// <summary>
        /// Sends one request and returns the server's rc; answer holds the values after rc. The link
        /// is opened on first use and dropped after a failure, so the next call opens it again.
        /// </summary>
        internal static short Call(string method, out string[] answer, params object[] args)
        {
            answer = new string[0];
            StringBuilder line = new StringBuilder(method);
            foreach (object arg in args)
            {
                // An enum travels as its number, bytes as hex digits.
                object value = arg is Enum ? Convert.ToInt32(arg) : arg is byte[] ? BitConverter.ToString((byte[])arg).Replace("-", "") : arg;
                line.Append('\t').Append(Field(Convert.ToString(value, CultureInfo.InvariantCulture)));
            }
            lock (locker)
            {
                try
                {
                    if ((client == null || !client.Connected) && !Open())
                        return (short)HCI_ERR_CODE.HCI_ERR_IPC;
                    writer.WriteLine(line.ToString());
                    writer.Flush();
                    string reply = reader.ReadLine();
                    if (reply == null)
                        throw new IOException("the comm server closed the link");
                    string[] fields = reply.Split('\t');
                    answer = new string[fields.Length - 1];
                    for (int i = 1; i < fields.Length; i++)
                        answer[i - 1] = fields[i];
                    return short.Parse(fields[0], CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    LogHelper.WriteError(typeof(FieldbusIpcComm), method + ": " + e.Message);
                    if (client != null)
                        client.Close();
                    client = null;
                    return (short)HCI_ERR_CODE.HCI_ERR_IPC;
                }
            }
        }

        internal static short Call(string method, params object[] args)
        {
            string[] answer;
            return Call(method, out answer, args);
        }

        /// <summary>0 when the comm module answers.</summary>
        public static int FieldbusModuleOnlineTest()
        {
            return Call("ModuleTest");
        }

        /// <summary>The firmware version text of the module's FF stack.</summary>
        public static int GetFieldbusFFVersionInfo(out string version)
        {
            string[] answer;
            int rc = Call("Version", out answer, FieldbusType.FF);
            version = rc == 0 ? answer[0] : null;
            return rc;
        }

        /// <summary>The firmware version text of the module's PA stack, the module's serial number and hardware version.</summary>
        public static int GetFieldbusPAVersionInfo(ref string version, ref string serialNumber, ref string hardwareVersion)
        {
            string[] answer;
            int rc = Call("Version", out answer, FieldbusType.PA);
            if (rc == 0)
            {
                version = answer[0];
                serialNumber = answer[1];
                hardwareVersion = answer[2];
            }
            return rc;
        }

        /// <summary>The text of a fixed, space-padded buffer (NULs end it).</summary>
        internal static string FromBuffer(byte[] buffer)
        {
            if (buffer == null)
                return string.Empty;
            string text = Encoding.UTF8.GetString(buffer);
            int end = text.IndexOf('\0');
            return (end < 0 ? text : text.Substring(0, end)).Trim();
        }

        /// <summary>A 64-byte buffer holding the text, padded with spaces.</summary>
        internal static byte[] ToBuffer(string text)
        {
            byte[] buffer = new byte[64];
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = 0x20;
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            Array.Copy(bytes, buffer, Math.Min(bytes.Length, buffer.Length));
            return buffer;
        }

        private static bool Open()
        {
            try
            {
                if (client != null)
                    client.Close();
                client = new TcpClient(IpcHost, IpcPort);
                client.ReceiveTimeout = IpcTimeout;
                NetworkStream stream = client.GetStream();
                reader = new StreamReader(stream, Encoding.UTF8);
                writer = new StreamWriter(stream, new UTF8Encoding(false));
                return true;
            }
            catch (Exception e)
            {
                LogHelper.WriteDebug(typeof(FieldbusIpcComm), "IPC link to " + IpcHost + ":" + IpcPort + " failed: " + e.Message);
                client = null;
                return false;
            }
        }

        /// <summary>A field of a request line: tabs and line ends can't travel inside one.</summary>
        private static string Field(string text)
        {
            return (text ?? string.Empty).Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }
    }
}
