/*
 * Abstract base for a HART data link: subclasses implement sending and burst handling, while this
 * class keeps a map of polled devices keyed by poll address and turns received byte streams into
 * frames. OnDataReceived parses a reply, checks it against the sent command, registers devices
 * that answer command 0, and hands other frames to the matching device. OnDataReceivedForSDC only
 * parses and returns data, count and status, without touching the device map. Both report errors
 * through the owning Hart object.
 */
using System;
using System.Collections.Generic;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HART.Common;

namespace SOLVIZA.FieldBus.HART.DataLink
{

    public abstract class HartDataLink : IDisposable
    {

        /// <summary>
        /// Use this method when you want to use your own data link layer.
        /// </summary>
        /// <returns></returns>
        public abstract bool Initialize();
        public abstract HartError SendFrame(HartFrame frame);
        public abstract HartError GetBurstFrame(HartFrame frame);
        public abstract void ClearBurstFrame();
        public abstract HartError SendFrameForSDC(HartFrame frame, out byte[] receivedData, out byte receivedDataCount, out byte[] commStatus);


        internal abstract IRuntimeVariables RuntimeVariables { get; }

        #region Fields

        bool _IsCommAbort = false;
        Hart _Hart = null;
        #endregion

        #region Properties
        public bool IsCommAbort
        {
            get
            {
                return _IsCommAbort;
            }
            set
            {
                _IsCommAbort = value;
            }
        }

        internal Hart Hart
        {
            get
            {
                return _Hart;
            }
            set
            {
                _Hart = value;
            }
        }
        #endregion

        /// <summary>
        /// The Hart stored here is called by OnDataReceived and OnDataReceivedForSDC to publish
        /// polled devices and errors.
        /// </summary>
        public HartDataLink(Hart hart)
        {
            _Hart = hart;
        }

        /// <summary>
        /// Leaves Hart null, so the Hart property must be set before any frame is received;
        /// otherwise the publish calls fail.
        /// </summary>
        internal HartDataLink()
        {
        }

        #region Data Member
        bool disposed = false;

        /// <summary>
        /// One device per poll address, which is the low 6 bits of the first address byte. An entry
        /// is replaced when a command 0 reply describes a different device. After Dispose this
        /// field is null.
        /// </summary>
        Dictionary<byte, HartUniversalDevice> _ConnectedDevices = new Dictionary<byte, HartUniversalDevice>(16);
        #endregion 


        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~HartDataLink()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Dispose 가 호출되면 관리되는 리소스와
                // 관리되지 않는 리소스를 다 정리한다.

            }

            // Runs on both the Dispose and finalizer paths, not only when disposing is true.
            _ConnectedDevices.Clear();
            _ConnectedDevices = null;


            // Dispose 가 호출 안되면 관리되지 않는 리소스만 정리한다.


            // Note that this is not thread safe.
            // Another thread could start disposing the object
            // after the managed resources are disposed,
            // but before the disposed flag is set to true.
            // If thread safety is necessary, it must be
            // implemented by the client.
            disposed = true;
        }

        #endregion

        internal Dictionary<byte, HartUniversalDevice> ConnectedDevices
        {
            get { return _ConnectedDevices; }
        }

        /// <summary>
        /// A 1-byte address is matched by poll address, for example 0x82 &amp; 0x3F = 0x02 finds
        /// key 2. A 5-byte address is matched against each device's unique address, with the first
        /// byte masked to its low 6 bits on both sides and the other four bytes compared exactly. A
        /// null address, any other length, or no match returns null.
        /// </summary>
        public HartUniversalDevice GetDevice(byte[] uniqAddress)
        {
            if (uniqAddress != null)
            {
                if (uniqAddress.Length == 1)
                {
                    foreach (byte pollAddress in ConnectedDevices.Keys)
                    {
                        if ((uniqAddress[0] & 0x3F) == pollAddress)
                        {
                            return ConnectedDevices[pollAddress];
                        }
                    }
                }
                else if (uniqAddress.Length == 5)
                {
                    foreach (HartUniversalDevice device in ConnectedDevices.Values)
                    {
                        // Devices without identifier info are skipped, because they have no unique
                        // address to compare.
                        if (device.IdentifierInfo != null &&
                            (device.IdentifierInfo.UniqueAddress[0] & 0x3F) == (uniqAddress[0] & 0x3F) &&
                            device.IdentifierInfo.UniqueAddress[1] == (uniqAddress[1]) &&
                            device.IdentifierInfo.UniqueAddress[2] == (uniqAddress[2]) &&
                            device.IdentifierInfo.UniqueAddress[3] == (uniqAddress[3]) &&
                            device.IdentifierInfo.UniqueAddress[4] == (uniqAddress[4])
                            )
                        {
                            return device;
                        }
                    }
                }
            }
            return null;
        }



        /*
         * 수신된 Byte Stream 을 frame 으로 변환하여 처리하는 함수
         */
        protected virtual HartError OnDataReceived(byte[] frameBuffer, int startIdx, int bufferLength, HartFrame sendFrame)
        {
            HartError result = HartError.NoError;

            // Parse returns null when the bytes do not form a valid reply. The error is tagged
            // with the sent command, not the received one.
            HartFrame receivedFrame = HartFrame.Parse(frameBuffer, startIdx, bufferLength, sendFrame);
            if (receivedFrame == null)
            {
                result = HartError.FrameParseError(sendFrame.Command);
            }
            else
            {
                HartUniversalDevice device;

                // Burst frames are unsolicited, so they skip the check that the command matches
                // the one sent. A burst from an unknown device leaves the result as NoError and is
                // dropped.
                if (receivedFrame.IsBurst)
                {
                    // received frame 이 Burst 일때는 PollAddress 로 device 찾기
                    device = GetDevice(receivedFrame.Address);

                    if (device != null)
                    {
                        // Burst Data 는 항상 Burst Mode 임

                        device.iBurst_Mode_Code = new HValueStatus<byte>(1, HValueStatus.Good);
                        device.iBurst_Command = new HValueStatus<byte>(receivedFrame.Command, HValueStatus.Good);

                        result = device.DispatchCommandData(receivedFrame);
                    }
                }
                else if (receivedFrame.Command != sendFrame.Command)
                {
                    result = HartError.NotRequestCommandError(sendFrame.Command);
                }
                else
                {
                    if (receivedFrame.Command == 0)
                    {
                        #region 전송된 Comamnd 0 Frame 일 경우 처리하기

                        // Only replies with at least 12 data bytes are used to build a device.
                        // Shorter replies give FrameLengthError and leave the map unchanged.
                        if (receivedFrame.ByteCount >= 12) // Command 0의 명시된 ByteCount 는 12 bytes 이다
                        {
                            byte pollAddr = (byte)(receivedFrame.Address[0] & 0x3F);
                            device = new HartCommonDevice(_Hart, new UniqueIdentifier(pollAddr, receivedFrame.Data));
                            // The entry is stored when the poll address is new or the parsed
                            // device is not Equal to the stored one. In both branches the device
                            // is published, so listeners hear about every command 0 reply, not
                            // just changes.
                            if (!ConnectedDevices.ContainsKey(pollAddr) || !device.Equals(ConnectedDevices[pollAddr]))
                            {
                                ConnectedDevices[pollAddr] = device;
                                _Hart.DevicePolledPublished(device);
                            }
                            else
                            {
                                _Hart.DevicePolledPublished(ConnectedDevices[pollAddr]);
                            }
                        }
                        else
                            result = HartError.FrameLengthError(receivedFrame.Command);

                        #endregion
                    }
                    else
                    {
                        // received frame 이 Command 0(프레임 형식)이 아닐때는 Linearization 으로 PollAddress 형식으로 보냄
                        device = GetDevice(receivedFrame.Address);
                        if (device == null) // HART protocol 5에서는 AD5700을 사용할 경우? null device가 될수 있음 (Address[0]이 0이 아닌 프레임을 받으면)
                            result = HartError.UnexpectedDeviceError(receivedFrame.Command);
                        else
                            result = device.DispatchCommandData(receivedFrame);
                    }
                }
            }

            // Errors from parsing, length, command mismatch, unknown device or DispatchCommandData
            // are all published here before being returned.
            if (!result.IsNoError)
            {
                HartErrorReceivedEventArgs args = new HartErrorReceivedEventArgs(result);
                _Hart.ErrorPublished(args);
            }

            return result;
        }


        /*
         * 수신된 Byte Stream 을 frame 으로 변환하여 데이터를 돌려주는 함수
         */
        protected virtual HartError OnDataReceivedForSDC(byte[] frameBuffer, int startIdx, int bufferLength, HartFrame sendFrame, out byte[] receivedData, out byte receivedDataCount, out byte[] commStatus)
        {
            // The outputs are set first, so a parse failure returns null data, a count of 0 and
            // null status.
            HartError result = HartError.NoError;
            receivedDataCount = 0;
            receivedData = null;
            commStatus = null;

            HartFrame receivedFrame = HartFrame.Parse(frameBuffer, startIdx, bufferLength, sendFrame);
            if (receivedFrame == null)
            {
                result = HartError.FrameParseError(sendFrame.Command);
            }
            else
            {
                // No command check and no device lookup happen here; the parsed fields are passed
                // straight back to the caller.
                receivedDataCount = receivedFrame.DataCount;
                receivedData = receivedFrame.Data;
                commStatus = receivedFrame.Status;

            }

            if (!result.IsNoError)
            {
                HartErrorReceivedEventArgs args = new HartErrorReceivedEventArgs(result);
                _Hart.ErrorPublished(args);
            }

            return result;
        }

    }
}
