/*
 * Wraps one BLE connection handle and attribute as a reply target for commands that came in over
 * the BGM111 module. A string send appends the terminator, encodes the result as UTF-8 and passes
 * it to the byte overload, which forwards non-empty data to the shared BLE service singleton.
 */
using XmasCE.Comm.Core;
using System;
using System.Text;

namespace SOLVIZA.Communication.Comm
{
    public class BGM111Client : IClient
    {

        private byte _connection;
        private ushort _attribute;


        private string _terminator;
        public string Terminator
        {
            get { return _terminator; }
            private set { _terminator = value; }
        }
        public byte Connection
        {
            get
            {
                return this._connection;
            }
            set
            {
                this._connection = value;
            }
        }
        public ushort Attribute
        {
            get
            {
                return this._attribute;
            }
            set
            {
                this._attribute = value;
            }
        }
        public BGM111Client(byte connection, ushort attribute, string terminator)
        {
            this._connection = connection;
            this._attribute = attribute;
            this.Terminator = terminator;
        }

        /// <summary>
        /// 发送BGM111指定特征值的String 数据
        /// </summary>
        /// <param name="message"></param>
        public void Send(string message)
        {
            // A null or empty message sends nothing, not even a bare terminator.
            if (string.IsNullOrEmpty(message))
                return;
            // With the "\r\n" terminator used by the receivers, "OK" becomes the four bytes 4F 4B
            // 0D 0A.
            byte[] data = Encoding.UTF8.GetBytes(message + Terminator);
            Send(data);

        }

        /// <summary>
        /// 发送BGM111指定特征值的 byte[] 数据
        /// </summary>
        /// <param name="bytes"></param>
        public void Send(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return;
            BGM111.BLEService.Instance.SendData(bytes);
        }
    }
}
