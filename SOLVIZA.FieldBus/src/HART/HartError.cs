namespace SOLVIZA.FieldBus.HART
{
    /// <summary>
    /// Errors of a HART exchange: the link's own errors, and the response code that a field
    /// device returns in the first status byte of its reply.
    /// </summary>
    public enum HartErrorCode
    {
        NoError = 0,
        NoResponse = 1000,
        NO_RESPONSE_FRAME = NoResponse,
        CommunicationError,
        CommunicationFail = CommunicationError,
        FrameParseError,
        FrameLengthError,
        NotRequestCommand,
        UnexpectedDevice,
        DatalinkNotReady,
        NoBurstFrame,
        ResponseCode
    }

    /// <summary>
    /// Result of one HART command. NoError is shared; every failure is a new instance that names
    /// the command it belongs to.
    /// </summary>
    public class HartError
    {
        public static readonly HartError NoError = new HartError(HartErrorCode.NoError, 0, 0);

        public HartErrorCode ErrorCode { get; private set; }

        /// <summary>Command number of the request (255 when no frame was parsed).</summary>
        public ushort Command { get; private set; }

        /// <summary>Response code of the field device (first status byte), for ResponseCode errors.</summary>
        public byte ResponseCode { get; private set; }

        public HartError(HartErrorCode code, ushort command, byte responseCode)
        {
            ErrorCode = code;
            Command = command;
            ResponseCode = responseCode;
        }

        public bool IsNoError
        {
            get { return ErrorCode == HartErrorCode.NoError; }
        }

        /// <summary>
        /// Response codes 8 and 14 (and 24 to 27, 30, 31) are warnings of the HART command
        /// specification: the command was carried out.
        /// </summary>
        public bool IsWarning
        {
            get
            {
                return ErrorCode == HartErrorCode.ResponseCode &&
                    (ResponseCode == 8 || ResponseCode == 14 || (ResponseCode >= 24 && ResponseCode <= 27) || ResponseCode == 30 || ResponseCode == 31);
            }
        }

        public string Message
        {
            get { return ErrorCode == HartErrorCode.ResponseCode ? ResponseCode.ToString() : ErrorCode.ToString(); }
        }

        public override string ToString()
        {
            return string.Format("HART command {0}: {1}", Command, ErrorCode == HartErrorCode.ResponseCode ? "response code " + ResponseCode : ErrorCode.ToString());
        }

        public static bool IsNullOrNoError(HartError error)
        {
            return error == null || error.IsNoError;
        }

        public static HartError DatalinkNotReadyError
        {
            get { return new HartError(HartErrorCode.DatalinkNotReady, 255, 0); }
        }

        public static HartError NoResponseError(ushort command) { return new HartError(HartErrorCode.NoResponse, command, 0); }
        public static HartError FrameParseError(ushort command) { return new HartError(HartErrorCode.FrameParseError, command, 0); }
        public static HartError FrameLengthError(ushort command) { return new HartError(HartErrorCode.FrameLengthError, command, 0); }
        public static HartError NotRequestCommandError(ushort command) { return new HartError(HartErrorCode.NotRequestCommand, command, 0); }
        public static HartError UnexpectedDeviceError(ushort command) { return new HartError(HartErrorCode.UnexpectedDevice, command, 0); }
        public static HartError NoBurstFrameError() { return new HartError(HartErrorCode.NoBurstFrame, 255, 0); }
        public static HartError CommunicationError(ushort command, byte status) { return new HartError(HartErrorCode.CommunicationError, command, status); }
        public static HartError ResponseCodeError(ushort command, byte responseCode) { return new HartError(HartErrorCode.ResponseCode, command, responseCode); }
    }

    /// <summary>
    /// Thrown by device properties whose command failed.
    /// </summary>
    public class HartException : System.Exception
    {
        public HartError Error { get; private set; }

        public HartException(HartError error)
            : base(error == null ? "HART error" : error.ToString())
        {
            Error = error;
        }
    }

    public class HartErrorReceivedEventArgs : System.EventArgs
    {
        public HartError Error { get; private set; }

        public HartErrorReceivedEventArgs(HartError error)
        {
            Error = error;
        }
    }
}
