namespace SOLVIZA.BGM111V2.DataTransport
{
    /// <summary>
    /// The physical UART that NcpHostCommon hands the native library's serial reads and writes to.
    /// </summary>
    public interface ISerialPortCommunication
    {
        void Write(uint length, byte[] data);

        /// <summary>Fills data with up to length bytes; a negative result means no data.</summary>
        int Read(uint length, ref byte[] data);

        /// <summary>The number of bytes waiting to be read.</summary>
        int Peek();
    }
}
