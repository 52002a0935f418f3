using System;
using System.IO;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Runtime.InteropServices;
using SOLVIZA.Core.Platform.TdxAllLibraries;
using gDrv = SOLVIZA.Core.Platform.TdxAllLibraries.gpio;
using gmoDrv = SOLVIZA.Core.Platform.TdxAllLibraries.MapMem;
using XmasCE.IO.Log;
using XmasCE.OS;

namespace SOLVIZA.Fieldbus.HART.DataLink.Driver
{
    public class AD5700 : IDisposable
    {
        [DllImport("Coredll.dll", EntryPoint = "CreateEvent", CharSet = CharSet.Auto)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("Coredll.dll", EntryPoint = "WaitForSingleObject", CharSet = CharSet.Auto)]
        public static extern int WaitForSingleObject(IntPtr hHandle, Int32 dwMilliseconds);

        [DllImport("Coredll.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("Coredll.dll", EntryPoint = "ResetEvent", CharSet = CharSet.Auto)]
        public static extern bool ResetEvent(IntPtr hObject);

        // Hart'인지? (장치가 데이터를 송신하느라 PIN이 High인 상태를 리턴)
        public bool HartReceiving { get { return gpio.Gpio_GetLevel(hGPIO, AD5700_OCD_INT) == gpio.tIoLevel.HIGH; } }

        // private constructor
        private AD5700() { }

        /// <summary>
        /// AD5700 driver class constructor
        /// </summary>
        /// <param name="comName">port name to use communication with slave devices (ex, COM1, COM2)</param>
        public AD5700(string comName) { 
            // A null or empty name falls back to COM2.
            if (string.IsNullOrEmpty(comName)) comName = "COM2";
            COMPortName = comName;

            // Created stopped; it is armed only after a burst frame.
            burstIntervelTimer =  new Timer(new TimerCallback(OnBurstIntervalTimeout),
                                            null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Dispose(false) releases nothing. The hardware is released only through Dispose or
        /// Deinitialize.
        /// </summary>
        ~AD5700()
        {
            Dispose(false);
        }

        //const
        private string comPortName;
        private const ushort BUFSIZE = 1024;
        private const int HARTRECV_LFRAME_HEADER_SIZE = 8;
        private const int HARTRECV_SFRAME_HEADER_SIZE = 4;

        const int GPIO_EDGE_RISING = 1;  //라이징 에지 인터럽트 발생
        const int GPIO_EDGE_FALLING = 2;  //폴링 에지 인터럽트 발생
        const int GPIO_EDGE_ANY_EDGE = 3;  //라이징 및 폴링 에지 인터럽트 발생
        const int GPIO_EDGE_NONE = 4;  //인터럽트 디스에이블

        //waitForSingleObject's retrun values(for system interrupt)
        const int WAIT_OBJECT_0 = 0;
        const int WAIT_TIMEOUT = 0x00000102;    //258

        //version
        const string version = "V01.00";
        
        private IntPtr hSPI = IntPtr.Zero;
        private IntPtr hIntr = IntPtr.Zero;
        private IntPtr hGPIO = IntPtr.Zero;						// GPIO 핸들
        private gDrv.uIo AD5700_RST = new gDrv.uIo();			// AD5700 reset 핀
        private gDrv.uIo AD5700_OCD_INT = new gDrv.uIo();
        private gDrv.uIo AD5700_DUPLEX = new gDrv.uIo();		// 정상모드/Set Up(Poling) 모드 설정
        private uint irqNum = 0;
        private bool systemInterruptGenerated = false;
        private uint sysIrq = 0;
        private IntPtr hEvent = IntPtr.Zero;
        private Thread OCD_thread = null;
        private Timer burstIntervelTimer = null;
        private SerialPort Hart = new SerialPort();

        const string SysIRQInitTraceFilepath = "AD5700.irq";

        public string GetVersion()
        {
            return version;
        }

        private bool isInitialized = false;
        private UARTBUF UartBuf = new UARTBUF();		// UART 버퍼
        private HARTRECV_PKG HartPkg = new HARTRECV_PKG();		// 최종 Master수신 HART프레임
        private HARTRECV_PKG HartPkgBurst = new HARTRECV_PKG();
        private readonly object burstLock = new object();
        private bool burstFrameParsed = false;
        private bool HartSendAvailable = true;
        public ushort Cmd = 0;

        private class UARTBUF
        {
            public ushort point;
            public byte[] buf = new byte[BUFSIZE];
        }

        private class HARTRECV_PKG
        {
            public bool OK;	    //수신완료
            public byte delimiter;
            public byte cmd;	//커맨드
            public byte length;//데이터 길이
            public byte[] allbytes = new byte[255];	//총데이터
        }

        ///////////////////////////////////////////////////////////
        public string COMPortName { get { return comPortName; } private set { comPortName = value; } }
        public bool HARTFunctionOpened
        {
            get { return gDrv.Gpio_GetLevel(hGPIO, AD5700_RST) == gpio.tIoLevel.HIGH; }
        }

        private static readonly byte[] PollingBytes = { 255, 255, 255, 255, 255, 255, 0x02, 0x80, 0x00, 0x00, 0x82 };

        private int FailInitialize(int code, bool releaseIrq)
        {
            if (hEvent != IntPtr.Zero)
            {
                CloseHandle(hEvent);
                hEvent = IntPtr.Zero;
            }
            if (releaseIrq)
            {
                Int.Int_ReleaseSysIntr(hIntr, sysIrq);
                if (System.IO.File.Exists(SysIRQInitTraceFilepath)) System.IO.File.Delete(SysIRQInitTraceFilepath);
            }
            if (hIntr != IntPtr.Zero) Int.Int_Deinit(hIntr);
            hIntr = IntPtr.Zero;
            gDrv.Gpio_Close(hGPIO);
            gDrv.Gpio_Deinit(hGPIO);
            if (Hart.IsOpen) Hart.Close();
            return code;
        }

		/// <summary>
		/// Driver 초기화
		/// </summary>
		/// <returns></returns>
		public int Initialize()
		{
			if (isInitialized) return 0;

			bool retFlage = false;

			AD5700_RST.type =gDrv.tIoType.AGPIO;
			AD5700_RST.number = 104;                // ball number

			AD5700_OCD_INT.type = gDrv.tIoType.AGPIO;
			AD5700_OCD_INT.number = 94;             // ball number

			AD5700_DUPLEX.type = gDrv.tIoType.AGPIO;
			AD5700_DUPLEX.number = 34;              // ball number					

			//GPIO핸들 얻기
            hGPIO = gDrv.Gpio_Init(null);
            if (hGPIO == IntPtr.Zero || Native.IsInvalidHandle(hGPIO))
            {
                return -1;
            }

			if (!gDrv.Gpio_Open(hGPIO))
			{
				gDrv.Gpio_Deinit(hGPIO);
				return -2;
			}
			
			//INT-OCD
			gDrv.Gpio_ConfigureAsGpio(hGPIO, AD5700_OCD_INT);
            gDrv.Gpio_SetDir(hGPIO, AD5700_OCD_INT, gpio.tIoDirection.INPUT);	
            gDrv.Gpio_SetConfigString(hGPIO, AD5700_OCD_INT, null, "pull=up100k", TdxCommon.ParamStorageType.ptLocal);

            //RST			
            gDrv.Gpio_ConfigureAsGpio(hGPIO, AD5700_RST);
            gDrv.Gpio_SetDir(hGPIO, AD5700_RST, gpio.tIoDirection.OUTPUT);
			gDrv.Gpio_SetConfigString(hGPIO, AD5700_RST, null, "pull=up100k", TdxCommon.ParamStorageType.ptLocal);
            // Reset pulse: RST low for 2 ms, then high. HARTFunctionOpened reads back this same
            // pin.
            gDrv.Gpio_SetLevel(hGPIO, AD5700_RST, gpio.tIoLevel.LOW);
            Thread.Sleep(2);
            gDrv.Gpio_SetLevel(hGPIO, AD5700_RST, gpio.tIoLevel.HIGH);			

			//DUPLEX
			gDrv.Gpio_ConfigureAsGpio(hGPIO, AD5700_DUPLEX);
            gDrv.Gpio_SetDir(hGPIO, AD5700_DUPLEX, gpio.tIoDirection.OUTPUT);
			gDrv.Gpio_SetConfigString(hGPIO, AD5700_DUPLEX, null, "pull=up100k", TdxCommon.ParamStorageType.ptLocal);	
            // DUPLEX starts low. SelfCheck drives it high only for its own exchange.
            gDrv.Gpio_SetLevel(hGPIO, AD5700_DUPLEX, gpio.tIoLevel.LOW);
			
			// Buffer 초기화
			UartBuf.point = 0;
			HartPkg.OK = false;
            HartPkgBurst.OK = false;

            // The interrupt, the event and the receive thread are set up only when the port was
            // not already open.
            if (!Hart.IsOpen)
            {
                // A port COMn is the device that SOLVIZA_COMn names, where set (the modem's line here).
                Hart.PortName = Environment.GetEnvironmentVariable("SOLVIZA_" + COMPortName.TrimEnd(':')) ?? COMPortName;
                Hart.BaudRate = 1200;
                Hart.DataBits = 8;
                Hart.StopBits = StopBits.One;
                // 1200 baud, 8 data bits, odd parity, one stop bit.
                Hart.Parity = Parity.Odd;
                // Mono's SerialPort has no threshold (it throws NotImplementedException); 1 is the default.
                try { Hart.ReceivedBytesThreshold = 1; } catch (NotImplementedException) { }
                Hart.Open();


                //로컬 메모리 맵 초기화
                IntPtr hMapMem = IntPtr.Zero;
                hMapMem = gmoDrv.Map_Init();

                // 메모리 맵핑 핸들 얻기
                IntPtr hMappedMem = IntPtr.Zero;
                hMappedMem = gmoDrv.Map_MapMemory(0x30890090, 4);
                uint RegValue = gmoDrv.Map_MemoryRead(hMappedMem, 32);
                // Keeps bits 4 to 15 of the read value and sets the low four bits to 1. Example:
                // 0x1234 becomes 0x1231.
                RegValue = (RegValue & 0xFFF0) | (0x1);
                gmoDrv.Map_MemoryRead(hMappedMem, 32);
                gmoDrv.Map_MemoryWrite(hMappedMem, RegValue, 32);

                gmoDrv.Map_UnMapMemory(hMappedMem);
                gmoDrv.Map_Deinit(hMapMem);	// 로컬 메모리 맵 핸들 해제

                hIntr = Int.Int_Init();

                // The interrupt fires on the falling edge of the OCD pin. The IRQ number is read
                // back after the trigger is set.
                gDrv.Gpio_SetConfigString(hGPIO, AD5700_OCD_INT, null, "irqtrig=falling", TdxCommon.ParamStorageType.ptLocal);
                gDrv.Gpio_GetConfigInt(hGPIO, AD5700_OCD_INT, "irq", ref irqNum);

                hEvent = CreateEvent(IntPtr.Zero, false, false, null);
                if (hEvent == IntPtr.Zero)
                {
                    return FailInitialize(-3, false);
                }

                // The file holds the system interrupt number left by an earlier Initialize that
                // was not followed by Deinitialize. That number is released before a new one is
                // requested. 0x1B is used when the file is empty or cannot be parsed.
                if (System.IO.File.Exists(SysIRQInitTraceFilepath))
                {
                    sysIrq = 0x1B;

                    FileStream InputStream = null;
                    StreamReader InputStreamReader = null;
                    try
                    {
                        InputStream = new FileStream(SysIRQInitTraceFilepath, FileMode.Open);
                        InputStreamReader = new StreamReader(InputStream, System.Text.Encoding.ASCII);
                        string SysIrqNumber = InputStreamReader.ReadLine();
                        if (!string.IsNullOrEmpty(SysIrqNumber)) sysIrq = uint.Parse(SysIrqNumber.Trim());
                    }
                    catch (System.Exception)
                    {
                    }
                    finally
                    {
                        if (InputStreamReader != null)
                        {
                            InputStreamReader.Close();
                            InputStreamReader = null;
                        }
                        if (InputStream != null)
                        {
                            InputStream.Close();
                            InputStream = null;
                        }
                    }

                    //기존 시스템 인터럽트를 다시 사용할 경우 먼저 Release해줌.
                    Int.Int_ReleaseSysIntr(hIntr, sysIrq);
                }

                sysIrq = Int.Int_RequestSysInterrupt(hIntr, irqNum);

                if (sysIrq == 0)
                {
                    return FailInitialize(-4, false);
                }
                else
                {
                    // The number is written every time, replacing any old content.
                    FileStream OutputStream = new FileStream(SysIRQInitTraceFilepath, FileMode.Create);
                    StreamWriter OutputStreamWriter = new StreamWriter(OutputStream, System.Text.Encoding.ASCII);
                    OutputStreamWriter.WriteLine(sysIrq.ToString());
                    OutputStreamWriter.Close();
                    OutputStream.Close();
                }

                retFlage = Int.Int_InterruptInitialize(hIntr, sysIrq, hEvent, IntPtr.Zero, 0x00);

                if (!retFlage)
                {
                    return FailInitialize(-5, true);
                }
                // The flag tells the receive loop and Deinitialize that the interrupt is set up.
                // InterruptDone then lets the first interrupt through.
                systemInterruptGenerated = true;
                Int.Int_InterruptDone(hIntr, sysIrq);

                OCD_thread = new Thread(analysing);
                OCD_thread.Priority = ThreadPriority.Highest;
                OCD_thread.Start();
            }

			isInitialized = true;
			return 0;
		}

		/// <summary>
		/// Driver 해제
		/// </summary>
		public void Deinitialize()
		{
			// Does nothing unless Initialize completed.
			if (!isInitialized) return;

            // The thread is stopped first, so it is no longer waiting on hEvent when that handle
            // is closed. Join waits at most 200 ms.
            if (OCD_thread != null)
            {
                try
                {
                    OCD_thread.Abort();
                    OCD_thread.Join(200);
                }
                catch
                {
                }
                finally
                {
                    OCD_thread = null;
                }
            }

			if (systemInterruptGenerated)
            {
                if (sysIrq != 0 && hIntr != IntPtr.Zero)
                {
                    // GPIO 인터럽트를 비활성화한다.
                    Int.Int_InterruptDisable(hIntr, sysIrq);
                }
            }
            
            if (hEvent != IntPtr.Zero)
            {
                // 인터럽트 이벤트 핸들을 반환한다.
                CloseHandle(hEvent);
                hEvent = IntPtr.Zero;
            }

			if (systemInterruptGenerated)
			{
				// Releasing the interrupt and deleting the trace file together means the next
				// Initialize requests a number without releasing one first.
				Int.Int_ReleaseSysIntr(hIntr, sysIrq);
				Int.Int_Deinit(hIntr);

                systemInterruptGenerated = false;

				if (System.IO.File.Exists(SysIRQInitTraceFilepath)) System.IO.File.Delete(SysIRQInitTraceFilepath);
			}
            
            // AD5700 GPIO 드라이버를 반환한다.
			gDrv.Gpio_Close(hGPIO);
			gDrv.Gpio_Deinit(hGPIO);

            // Hart 포트 연결종료
            if (Hart.IsOpen)
            {
                Hart.Close();
            }
            isInitialized = false;
        }

        private static byte[] s_paddingBytes = new byte[1];

        /// <summary>
        /// 바이트 배열을 SerialPort에 쓴다.(HART 프레임 전송)
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        public bool Write(byte[] buf)
        {
            // A null buffer yields false. Otherwise the whole array is sent, and the timeout is
            // chosen inside.
            return buf != null ? Write(buf, 0, buf.Length, 5000) : false;
        }
        /// <summary>
        /// The millSeconds argument is replaced: 460 when Cmd is 0, otherwise 1500. The limits
        /// count passes of a Sleep(1) loop, so the real wait can be longer.
        /// </summary>
        public bool Write(byte[] buf, int offset, int length, int millSeconds)
        {
            // Rejects a range that runs past the end of buf.
            if (buf == null || (offset + length) > buf.Length) return false;

            if (Cmd == 0)
                millSeconds = 460; 
            else
                millSeconds = 1500;           

            if (Hart.IsOpen)
            {
                // The whole buffer is copied, and offset and length then apply to the copy.
                byte[] writeBytes = new byte[buf.Length];
                Array.Copy(buf, writeBytes, buf.Length);

                int i = 0;
                // If the carrier pin stays high past the limit, the write gives up and returns
                // false.
                while (HartReceiving)       //Slave가 HART 프레임을 보내는 동안
                {
                    Thread.Sleep(1);
                    if (i++ > millSeconds)
                    {
                        i = 0;
                        LogHelper.WriteDebug(GetType(), "HART Write Timeout ...1");
                        return false;
                    }
                }

                i = 0;
                // On timeout this wait forces the send flag true and the frame is sent anyway.
                while (!HartSendAvailable)
                {
                    Thread.Sleep(1);
                    if (i++ > millSeconds)
                    {
                        LogHelper.WriteDebug(GetType(), "HART Write Timeout ...2");
                        HartSendAvailable = true;
                        break;
                    }
                }

                Hart.Write(writeBytes, offset, length);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Hartbuffer를 모두 비운다.
        /// </summary>
        public void DiscardInBuffer()
        {
            // Clears the port input and the pending reply. A pending burst frame is kept.
            Hart.DiscardInBuffer();
            HartPkg.OK = false;				//다 읽었으니.. 플래그 제거
            HartPkg.length = 0;
            HartPkg.cmd = 0;
            Array.Clear(HartPkg.allbytes, 0, HartPkg.allbytes.Length);
            HartPkg.delimiter = 0;
        }

        public void DiscardOutBuffer()
        {
            Hart.DiscardOutBuffer();
        }

		/// <summary>
		/// HartPkg에 수신 완료된 HART 프레임을 읽는다.
		/// </summary>
        /// <param name="dataBytes"></param>
		/// <returns></returns>
		public int Read(out byte[] dataBytes)
		{
            dataBytes = null;

			if (HartPkg.OK) // 프레임 수신 완료
			{
				int nLength = HartPkg.length;
				dataBytes = new byte[nLength];
                Buffer.BlockCopy(HartPkg.allbytes, 0, dataBytes, 0, nLength);
				HartPkg.OK = false;	// 하나 읽었으니 이제 수신 완료했다는 플래그를 제거

				return nLength;
			}
			else
				return 0;
		}

        /// <summary>
        /// Same as Read, but for the burst slot.
        /// </summary>
        public int ReadBurst(out byte[] dataBytes)
        {
            dataBytes = null;

            lock (burstLock)
            {
                if (HartPkgBurst.OK) // 프레임 수신 완료
                {
                    int nLength = HartPkgBurst.length;
                    dataBytes = new byte[nLength];
                    Buffer.BlockCopy(HartPkgBurst.allbytes, 0, dataBytes, 0, nLength);
                    HartPkgBurst.OK = false;	// 하나 읽었으니 이제 수신 완료했다는 플래그를 제거

                    return nLength;
                }
                else
                    return 0;
            }
        }

        public void ClearBurst()
        {
            HartPkgBurst.OK = false;
        }

        /// <summary>
        /// Start Up (1, not used)
        /// </summary>
        /// <returns></returns>
        public bool SelfCheck()
		{
			// Returns whether a reply frame arrived within a fixed 2 s wait. DUPLEX is set back
			// low before returning.
			gDrv.Gpio_SetLevel(hGPIO, AD5700_DUPLEX, gpio.tIoLevel.HIGH);	// Poll Mode

			// 전송
            Write(PollingBytes);

			// 수신
			System.Threading.Thread.Sleep(2000);	// 2sec timeout

            gDrv.Gpio_SetLevel(hGPIO, AD5700_DUPLEX, gpio.tIoLevel.LOW);	// Requency Shift Mode
            
            bool retFlag = HartPkg.OK;
			HartPkg.OK = false;
			return retFlag;
		}

        /// <param name="enable">HART 모뎀 활성화 여부</param>
        public void EnableHARTFunction(bool enable)
		{
			if (enable)
			{
				gDrv.Gpio_SetLevel(hGPIO, AD5700_RST, gpio.tIoLevel.HIGH);
			}
			else
			{
				gDrv.Gpio_SetLevel(hGPIO, AD5700_RST, gpio.tIoLevel.LOW);
			}
		}
        
		/// <summary>
		/// 하나의 preamble을 찾는다. buf에서 Offset에서 3바이트를 검사한다. 0xFF 이면 return 그렇지 않으면 return 0xFFFF : 애러
		/// </summary>
		/// <param name="buf">bytes to check</param>
		/// <param name="offset">offset of bytes</param>
		/// <param name="size">size of bytes</param>
		/// <returns>return 0xFFFF if there's no preamble</returns>
		private uint findPreamble(byte[] buf, uint offset, uint size)
		{
			if (size < 3 || size > buf.Length) return 0xFFFF;

			// Stops at size-2 so that i+2 stays in range. Sizes below 3 are rejected first, so the
			// unsigned subtraction cannot wrap.
			for (uint i = offset; i < size - 2; i++)
			{
				if (buf[i] == 0xFF && buf[i + 1] == 0xFF && buf[i + 2] == 0xFF)
				{
					return i;
				}
			}
			return 0xFFFF;
		}

		/// <summary>
		/// find a delimiter
		/// </summary>
		/// <param name="buf">bytes to check</param>
		/// <param name="offset">offset of bytes</param>
		/// <param name="size">siez of bytes</param>
		/// <returns>return an address of delimiter, 0xFFFF in case th delimiter does'nt exist</returns>
		/// <seealso cref="findDelimiter"/>
		private uint findDelimiter(byte[] buf, uint offset, uint size)
		{
			if (size < 3 || size > buf.Length) return 0xFFFF;

			for (uint i = offset; i < size - 2; i++)
			{
				// Returns the first non-0xFF byte after two 0xFF, which is where the preamble
				// ends. Example: FF FF FF 82 from offset 0 gives 3.
				if (buf[i] == 0xFF && buf[i + 1] == 0xFF && buf[i + 2] != 0xFF)
				{
					return i + 2;
				}
			}
			return 0xFFFF;
		}
        
		/// <summary>
		/// 버퍼에서 HART 프레임을 HartPkg에 복사하고 수신완료 플레그를 1로 세트한다.
		/// </summary>
		/// <param name="buf">arra of byte to discriminate a frame</param>
		/// <param name="offset">offset of bytes</param>
		/// <param name="size">sieze of buf</param>
		/// <returns>return a size of frame. 0입력버퍼에 정상 프레임이 없음</returns>
		private uint analyzeHARTpkg(byte[] buf, uint offset, uint size)
		{
			// fund a preamble
			uint pre_addr = findPreamble(buf, offset, size);
			// Both searches start at offset. Size is an end index into buf, not a count from
			// offset.
			uint del_addr = findDelimiter(buf, offset, size);

			if (pre_addr == 0xFFFF || del_addr == 0xFFFF)	// Preamble이 없거나 Delimiter가 없음
                return 0;

            uint end_addr;

            if ((buf[del_addr] & 0x80) == 0x80)    //장비가 보낸 Long frame 이면
            {
                // The header must be fully present, because the byte count is read from its last
                // byte.
                if (del_addr + HARTRECV_LFRAME_HEADER_SIZE > size)
                {
                    return 0;
                }

                // Long-frame end: delimiter, five address bytes, command at +6, byte count at +7,
                // then the data and one checksum byte. Example: preamble at 0, delimiter at 5,
                // count 3 gives end 5+8+3+1 = 17, one past the checksum.
                end_addr = del_addr + HARTRECV_LFRAME_HEADER_SIZE +
                            buf[del_addr + 7] + 1;

                // The length is measured from the preamble start, so it includes the preamble.
                // Capping it at 255 keeps the byte cast below exact and the copy within allbytes.
                if (((end_addr - pre_addr) > 255) ||    //패킷 Size가 255보다 크거나
                    ((end_addr - pre_addr) > size) ||   //size보다 크면
                    (end_addr > size) || (pre_addr > end_addr))
                {
                    return 0;
                }

                // A burst frame has bit 0x01 in the delimiter and bit 0x40 in the first address
                // byte. An address byte of 0xFF also has bit 0x40, so it is excluded explicitly.
                if ((buf[del_addr] & 0x01) == 0x01 &&
                    (buf[del_addr + 1] & 0x40) == 0x40 && //Burst Mode일 경우
                    buf[del_addr + 1] != 0xFF)
                {
                    lock (burstLock)
                    {
                        HartPkgBurst.delimiter = buf[del_addr];
                        HartPkgBurst.cmd = buf[del_addr + 6];
                        HartPkgBurst.length = (byte)(end_addr - pre_addr);
                        Buffer.BlockCopy(buf, (int)pre_addr, HartPkgBurst.allbytes, 0, HartPkgBurst.length);
                        HartPkgBurst.OK = true;
                    }
                    burstFrameParsed = true;
                }
                else  //일반 패킷
                {
                    // A reply not yet taken by Read is kept, and a newer reply is dropped until
                    // the flag is cleared. Burst frames always overwrite the previous one.
                    if (!HartPkg.OK)
                    {
                        //패킷을 HartPkg에 담고 readyFlag를 셋
                        HartPkg.delimiter = buf[del_addr];
                        HartPkg.cmd = buf[del_addr + 6];
                        HartPkg.length = (byte)(end_addr - pre_addr);
                        Buffer.BlockCopy(buf, (int)pre_addr, HartPkg.allbytes, 0, HartPkg.length);
                        HartPkg.OK = true;
                    }
                }
            }
            else  //장비가 보낸 Short Frame 이면
            {
                if (del_addr + HARTRECV_SFRAME_HEADER_SIZE > size)
                {
                    return 0;
                }

                // Short-frame end: delimiter, one address byte, command at +2, byte count at +3,
                // then the data and the checksum. Example: delimiter at 5, count 0 gives end
                // 5+4+0+1 = 10.
                end_addr = del_addr + HARTRECV_SFRAME_HEADER_SIZE +
                            buf[del_addr + 3] + 1;

                if (((end_addr - pre_addr) > 255) ||    //패킷 Size가 255보다 크거나
                    ((end_addr - pre_addr) > size) ||   //size보다 크면
                    (end_addr > size) || (pre_addr > end_addr))
                {
                    return 0;
                }

                if ((buf[del_addr] & 0x01) == 0x01 &&
                (buf[del_addr + 1] & 0x40) == 0x40 && //Burst Mode일 경우
				buf[del_addr+1] != 0xFF)
                {
                    //Slave로 부터 Burst data를 받으면 HartPkgBurst에 담는다.
                    lock (burstLock)
                    {
                        HartPkgBurst.delimiter = buf[del_addr];
                        HartPkgBurst.cmd = buf[del_addr + 2];
                        HartPkgBurst.length = (byte)(end_addr - pre_addr);
                        Buffer.BlockCopy(buf, (int)pre_addr, HartPkgBurst.allbytes, 0, HartPkgBurst.length);
                        HartPkgBurst.OK = true;
                    }
                    burstFrameParsed = true;
                }
                else //일반 패킷
                {
                    if (!HartPkg.OK)
                    {
                        // 패킷을 HartPkg에 담고 readyFlag를 셋
                        HartPkg.delimiter = buf[del_addr];
                        HartPkg.cmd = buf[del_addr + 2];
                        HartPkg.length = (byte)(end_addr - pre_addr);
                        Buffer.BlockCopy(buf, (int)pre_addr, HartPkg.allbytes, 0, HartPkg.length);
                        HartPkg.OK = true;
                    }
                }
            }
			// Returns one past the checksum, so the caller can pass it as the offset for the next
			// frame. 0 means no complete frame was found.
			return end_addr;
		}

		/// <summary>
		/// AD5700 is an interrupt generator,
		/// When AD5700 generates INT-OCD, it means that there's a data ready.
		/// this function waits and receives serial data and cast HART frame
		/// </summary>
		private void analysing()
		{
			// Receive loop on its own thread, woken by the interrupt event. It runs until
			// Deinitialize aborts the thread.
			int nRetWaitForSingleObject = 0;

			while (true)
			{
                // The 100 s timeout only returns to the loop; nothing is done on WAIT_TIMEOUT.
                nRetWaitForSingleObject = WaitForSingleObject(hEvent, 100000);
                if (nRetWaitForSingleObject == WAIT_OBJECT_0 && systemInterruptGenerated)
                {
                    //Slave송신 중에는 Host측에서 데이터를 송신하지 않는다.
                    HartSendAvailable = false;

                    //intr 처리하지 않을 경우 이 함수를 호출해준다.
                    Int.Int_InterruptDone(hIntr, sysIrq);

                    // 1byte = start bit(1)+data bits(8)+parity bits+stop bits(1) (1/1200)*12 = 10msec 
                    // Preampble(24)+Delimiter(8)+addresss(1~5)+command(1)+Byte count(1)+data(1~25)+chechsum(1) = 12~53 bytes
                    // 이 기다리는 타임이 결정적임...
                    // SIMUL 에서는 충분..

                    Thread.Sleep(12);        //읽어들이기 전에 잠시 10msec이상 기다려준다.

                    //Read
                    burstFrameParsed = false;
                    int nReadByteCount = Hart.BytesToRead;
                    // Four bytes is the minimum that holds three preamble bytes and a delimiter.
                    // Fewer bytes stay in the port buffer and are counted again on the next
                    // interrupt.
                    if (nReadByteCount > 3)
                    {
                        if (nReadByteCount < BUFSIZE)   //입력버퍼 사이즈에 적은 데이터
                        {
                            Hart.Read(UartBuf.buf, 0, nReadByteCount);

                            uint endAddr = analyzeHARTpkg(UartBuf.buf, 0, (uint)nReadByteCount);
                            // At most two frames are parsed per interrupt. The second search
                            // starts where the first frame ended and runs only if more than three
                            // bytes follow it.
                            if (((UInt32)nReadByteCount) > (endAddr + 3))
                            {
                                endAddr = analyzeHARTpkg(UartBuf.buf, endAddr, (UInt32)nReadByteCount);
                            }
                        }
                        else        //입력버퍼 사이즈에 큰 데이터(통신속도 갑자기 느려졌을 경우, 노이즈, 외부입력시스템오류, ...)
                        {
                            // A count of BUFSIZE or more is read as one full buffer and parsed
                            // once. The rest of the port input is then discarded.
                            Hart.Read(UartBuf.buf, 0, BUFSIZE);
                            analyzeHARTpkg(UartBuf.buf, 0, BUFSIZE);
                            Hart.DiscardInBuffer();
                        }

                        UartBuf.point = 0;
                    }

                    //Master 프레임 송신(TX) 허용
                    Thread.Sleep(10);
                    // Sending is re-enabled 10 ms after the read, leaving a gap before the host
                    // transmits.
                    HartSendAvailable = true;

                    // Burst Data이면 40msec 후 송신을 막는다.
                    if (burstFrameParsed)
                    {
                        // After a burst frame, the timer blocks sending again 40 ms later. Only
                        // the next interrupt or the wait timeout in Write releases it.
                        burstIntervelTimer.Change(40, Timeout.Infinite);
                    }
                }
            }
		}

        /// <summary>
        /// Runs on a timer thread 40 ms after a burst frame and blocks host sending.
        /// </summary>
        private void OnBurstIntervalTimeout(object state)
        {
            HartSendAvailable = false;
        }

        #region "IDisposable Support"
        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose calls Deinitialize, and a second call returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                // Dispose 가 호출되면 관리되는 리소스와 관리되지 않는 리소스를 다 정리한다.
                Deinitialize();
            }

            disposed = true;
        }
        #endregion
    }
}
