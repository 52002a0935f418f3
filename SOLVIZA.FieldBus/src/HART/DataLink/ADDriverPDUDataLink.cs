/*
 * Carries HART frames over an AD5700 driver opened on a named COM port and turns the raw reply
 * into a HartError through the base class's OnDataReceived methods. SendFrame, SendFrameForSDC and
 * ForwardHARTCmd follow one exchange pattern under a single lock. Each clears the input, sets the
 * driver's command byte and writes, then polls every 20 ms until a read returns data or the
 * timeout passes. This class owns the driver instance and releases it in Dispose; after that, the
 * transmit calls report DatalinkNotReadyError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLVIZA.Fieldbus.HART.DataLink.Driver;
using System.Threading;
using XmasCE.IO.Log;

namespace SOLVIZA.FieldBus.HART.DataLink
{
    public class ADDriverPDUDataLink : HartDataLink
    {
        /// <summary>
        /// Minimum receive timeout in milliseconds for command 9 in SendFrameForSDC; a shorter
        /// SendTimeout is raised to this value.
        /// </summary>
        const int SdcRecvTimeoutMax = 1500;

        private AD5700 _ADDriverInstance = null;
        public AD5700 ADDriverInstance { get { return _ADDriverInstance; } }

        private ADDriverPDUDataLinkParam _DLinkParam = new ADDriverPDUDataLinkParam();
        private ADDriverPDUDataLinkParam DLinkParam
        {
            get { return _DLinkParam; }
            set { _DLinkParam = value; }
        }
        /// <summary>
        /// Gives the base class this data link's parameter object as its runtime variables.
        /// </summary>
        internal override IRuntimeVariables RuntimeVariables
        {
            get { return _DLinkParam; }
        }

        /// <summary>
        /// Base receive timeout in milliseconds. SendFrame and SendFrameForSDC adjust it per
        /// command; ForwardHARTCmd uses it unchanged.
        /// </summary>
        private int _SendTimeout = 1000;
        public int SendTimeout
        {
            get { return _SendTimeout; }
            internal set { _SendTimeout = value; }
        }

        /// <summary>
        /// Serializes the transmit methods, so one write-and-read exchange on the shared driver
        /// finishes before the next starts. GetBurstFrame and ClearBurstFrame do not take this
        /// lock.
        /// </summary>
        private object syncObje = new object();

        public ADDriverPDUDataLink(Hart hart, string comName)
            : base(hart)
        {
            _ADDriverInstance = new AD5700(comName);
        }

        public ADDriverPDUDataLink(string comName)
            : base()
        {
            _ADDriverInstance = new AD5700(comName);
        }

        ~ADDriverPDUDataLink()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes the driver once and sets it to null, so a second call skips it and later
        /// transmit calls return DatalinkNotReadyError.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_ADDriverInstance != null)
            {
                _ADDriverInstance.Dispose();
                _ADDriverInstance = null;
            }
            base.Dispose(disposing);
        }

        public override bool Initialize()
        {
            // Returns true only when the driver's Initialize returns 0.
            return (_ADDriverInstance.Initialize() == 0);
        }

        public override HartError SendFrame(HartFrame frame)
        {
            lock (syncObje)
            {
                // A null frame returns NoError without touching the driver.
                if (frame == null) return HartError.NoError;
                if (_ADDriverInstance == null) return HartError.DatalinkNotReadyError;

                List<byte> responseBytes = new List<byte>();

                // Drops input already waiting, so bytes from earlier traffic are not taken as the
                // reply to this frame.
                _ADDriverInstance.DiscardInBuffer();
                byte[] frameBuf = frame.ToBuffer();
                _ADDriverInstance.Cmd = frame.Command;

                _ADDriverInstance.Write(frameBuf, 0, frameBuf.Length, 5000);

                byte[] bu;
                // The result of this first burst read is thrown away; only burst reads inside the
                // polling loop are counted.
                _ADDriverInstance.ReadBurst(out bu);

                int start = Environment.TickCount;
                bool hartReceiving = false;
                int burst = 0;
                Thread.Sleep(50);

                // Command 9 waits at least 1000 ms and command 0 at most 450 ms. For example,
                // SendTimeout 300 becomes 1000 for command 9, SendTimeout 1000 becomes 450 for
                // command 0, and other commands keep SendTimeout.
                int DriSendTimeout = SendTimeout;
                if (frame.Command == 9 && DriSendTimeout < 1000) {
                    DriSendTimeout = 1000;
                } else if (frame.Command == 0 && DriSendTimeout > 450) {
                    DriSendTimeout = 450;
                }

                // Polls every 20 ms. The loop ends on the first Read that returns data, so the
                // reply is whatever that single Read delivers.
                while (true)
                {
                    Thread.Sleep(20);

                    if (_ADDriverInstance.ReadBurst(out bu) > 0
                        )
                        burst++;

                    hartReceiving = _ADDriverInstance.HartReceiving;
                    byte[] buffer;
                    int iResult = _ADDriverInstance.Read(out buffer);
                    if (iResult > 0)
                    {
                        responseBytes.AddRange(buffer);
                        break;
                    }
                    else
                    {
                        // While the modem reports an incoming HART message and fewer than two
                        // burst frames have been seen, the start time keeps resetting. The timeout
                        // therefore counts only from when reception stops or the second burst
                        // arrives.
                        if (hartReceiving && burst < 2)
                            start = Environment.TickCount;
                        int diff = Environment.TickCount - start;
                        if (diff < 0)
                        {
                            if ((diff + int.MaxValue - int.MinValue) > DriSendTimeout &&
                                (!hartReceiving || burst >= 2)) break;
                        }
                        else
                        {
                            // Gives up only after DriSendTimeout ms have passed and the modem is
                            // idle or two bursts have been seen.
                            if (diff > DriSendTimeout &&
                                (!hartReceiving || burst >= 2)) break;
                        }
                    }
                }

                // A reply longer than MIN_FRAME_LEN bytes goes to the base parser. An empty reply
                // is reported as no response, and a shorter one as a parse error.
                if (responseBytes.Count > HartFrame.MIN_FRAME_LEN)
                {
                    byte[] responseBuf = responseBytes.ToArray();
                    return OnDataReceived(responseBuf, 0, responseBuf.Length, frame);
                }

                if (responseBytes.Count == 0)
                    return HartError.NoResponseError(frame.Command);

                return HartError.FrameParseError(frame.Command);
            }
        }

        public override HartError SendFrameForSDC(HartFrame frame, out byte[] receivedData, out byte receivedDataCount, out byte[] commStatus)
        {
            // The out parameters are cleared first, so every return path, including the early
            // ones, leaves them assigned.
            receivedData = null;
            receivedDataCount = 0;
            commStatus = null;

            lock (syncObje)
            {
                if (frame == null) return HartError.NoError;
                if (_ADDriverInstance == null) return HartError.DatalinkNotReadyError;

                List<byte> responseBytes = new List<byte>();

                _ADDriverInstance.DiscardInBuffer();
                byte[] frameBuf = frame.ToBuffer();
                _ADDriverInstance.Cmd = frame.Command;

                _ADDriverInstance.Write(frameBuf, 0, frameBuf.Length, 5000);

                byte[] bu;
                _ADDriverInstance.ReadBurst(out bu);

                int start = Environment.TickCount;
                bool hartReceiving = false;
                int burst = 0;
                Thread.Sleep(50);

                int DriSendTimeout = SendTimeout;

                // For command 9 the timeout is raised to at least SdcRecvTimeoutMax; in every
                // other case 200 ms is added. For example, SendTimeout 1000 gives 1500 for command
                // 9 and 1200 for other commands, and command 9 with SendTimeout 2000 gives 2200.
                if (frame.Command == 9 && DriSendTimeout < SdcRecvTimeoutMax) {
                    DriSendTimeout = SdcRecvTimeoutMax;
                } else {
                    DriSendTimeout += 200;
                }

                // MTCH 로 SendTimeout가 낮게 설정된 경우에 대한 보완 대책
                while (true)
                {
                    Thread.Sleep(20);

                    if (_ADDriverInstance.ReadBurst(out bu) > 0
                        )
                        burst++;

                    hartReceiving = _ADDriverInstance.HartReceiving;
                    byte[] buffer;
                    int iResult = _ADDriverInstance.Read(out buffer);
                    if (iResult > 0)
                    {
                        responseBytes.AddRange(buffer);
                        break;
                    }
                    else
                    {
                        if (hartReceiving && burst < 2)
                            start = Environment.TickCount;
                        int diff = Environment.TickCount - start;
                        if (diff < 0)
                        {
                            if ((diff + int.MaxValue - int.MinValue) > DriSendTimeout &&
                                (!hartReceiving || burst >= 2)) break;
                        }
                        else
                        {
                            if (diff > DriSendTimeout &&
                                (!hartReceiving || burst >= 2))
                            {
                                LogHelper.WriteDebug(this.GetType(), "SDC Frame Recv Timeout: " + responseBytes.Count.ToString());
                                break;
                            }
                        }
                    }
                }

                if (responseBytes.Count > HartFrame.MIN_FRAME_LEN)
                {
                    byte[] responseBuf = responseBytes.ToArray();
                    // Replies to command 9 longer than 100 bytes are logged before parsing.
                    if (frame.Command == 9 && responseBuf.Length > 100) {
                        LogHelper.WriteDebug(this.GetType(), "SDC Recv data len: " + responseBuf.Length.ToString());
                    }
                    // Passes the out parameters straight through, so on this path their values
                    // come from OnDataReceivedForSDC.
                    return OnDataReceivedForSDC(responseBuf, 0, responseBuf.Length, frame, out receivedData, out receivedDataCount, out commStatus);
                }

                if (responseBytes.Count == 0)
                    return HartError.NoResponseError(frame.Command);

                return HartError.FrameParseError(frame.Command);
            }
        }

        /// <summary>
        /// Makes one attempt: the loop body runs once with i at 0. It parses one pending burst
        /// frame against frame, or else sleeps 400 ms and reports NoBurstFrameError. It takes no
        /// lock and uses the driver without a null check.
        /// </summary>
        public override HartError GetBurstFrame(HartFrame frame)
        {
            byte[] bu;
            int i = 0;
            while (i++ < 1)
            {
                if (_ADDriverInstance.ReadBurst(out bu) > 0)
                    return OnDataReceived(bu, 0, bu.Length, frame);
                Thread.Sleep(400);
            }
            return HartError.NoBurstFrameError();
        }

        public override void ClearBurstFrame()
        {
            _ADDriverInstance.ClearBurst();
        }

        #region FWWired Driver Test
        /// <summary>
        /// Temporary code for HCF FWWired Test
        /// 2012.11.22
        /// </summary>
        public HartError ForwardHARTCmd(byte[] hartData, out byte[] hartResponse)
        {
            lock (syncObje)
            {
                hartResponse = null;

                // Null or empty input is rejected with FrameLengthError(255) before the driver is
                // used.
                if (hartData == null || hartData.Length <= 0) return HartError.FrameLengthError(255);
                if (_ADDriverInstance == null) return HartError.DatalinkNotReadyError;

                List<byte> responseBytes = new List<byte>();

                _ADDriverInstance.DiscardInBuffer();
                // The driver's command byte is fixed at 0x01 here rather than taken from a frame.
                _ADDriverInstance.Cmd = (byte)0x01;

                _ADDriverInstance.Write(hartData, 0, hartData.Length, 5000);

                byte[] bu;
                _ADDriverInstance.ReadBurst(out bu);

                int start = Environment.TickCount;
                bool hartReceiving = false;
                int burst = 0;
                Thread.Sleep(50);                
                // Same polling rule as SendFrame, but SendTimeout is used unchanged for every
                // command.
                while (true)
                {
                    Thread.Sleep(20);

                    if (_ADDriverInstance.ReadBurst(out bu) > 0)
                        burst++;

                    hartReceiving = _ADDriverInstance.HartReceiving;
                    byte[] buffer;
                    int iResult = _ADDriverInstance.Read(out buffer);
                    if (iResult > 0)
                    {
                        responseBytes.AddRange(buffer);
                        break;
                    }
                    else
                    {
                        if (hartReceiving && burst < 2)
                            start = Environment.TickCount;
                        int diff = Environment.TickCount - start;
                        if (diff < 0)
                        {
                            if ((diff + int.MaxValue - int.MinValue) > SendTimeout &&
                                (!hartReceiving || burst >= 2)) break;
                        }
                        else
                        {
                            if (diff > SendTimeout &&
                                (!hartReceiving || burst >= 2)) break;
                        }
                    }
                }

                // On success the raw reply is copied into hartResponse and null is returned, so a
                // null result means success.
                if (responseBytes.Count > HartFrame.MIN_FRAME_LEN)
                {
                    byte[] responseBuf = responseBytes.ToArray();
                    hartResponse = new byte[responseBuf.Length];
                    Array.Copy(responseBuf, 0, hartResponse, 0, responseBuf.Length);
                    return null;
                }

                // Any reply of MIN_FRAME_LEN bytes or fewer, including no reply, is published
                // through Hart.ErrorPublished as NoResponseError(255) and also returned.
                HartError hartError = HartError.NoResponseError(255);
                HartErrorReceivedEventArgs ex = new HartErrorReceivedEventArgs(hartError);
                Hart.ErrorPublished(ex);

                return hartError;
            }
        }
        #endregion
    }
}
