using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>A request to a calibration method of a device: its address, the method and the bus.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct T_CaliServiceReq
    {
        public byte Address;
        public byte FuncNum;
        public FieldbusType Type;

        public T_CaliServiceReq(byte address, byte funcNum, FieldbusType type)
        {
            Address = address;
            FuncNum = funcNum;
            Type = type;
        }
    }

    /// <summary>The answer of a calibration method: rc 0 on success, else the server's text in detail.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct T_CaliServiceRes
    {
        public short rc;
        public string detail;

        public string GetDetail()
        {
            return detail ?? string.Empty;
        }
    }

    /// <summary>A calibration method that a device offers, as the Service menu lists it.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct T_CalibrationItem
    {
        public byte currAddress;
        public byte FuncNum;
        public MethodType MethodCode;
        public string Name;

        public MethodType GetMethodCode()
        {
            return MethodCode;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The parameters a trim shows: primary variable, lower and upper range value (names, 64 bytes each).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct T_CalDisplayItem
    {
        public byte CurrAddress;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] mPrimaryVarible;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] mLrv;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] mUrv;
    }

    /// <summary>A read or write of one parameter inside a calibration method.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct T_ParamRequest
    {
        public FieldbusType Type;
        public byte Address;
        public byte RequestType;
        public ushort Index;
        public string Name;
        public string Value;
        public string Unit;

        public T_ParamRequest(FieldbusType type, byte address, byte requestType, ushort index)
        {
            Type = type;
            Address = address;
            RequestType = requestType;
            Index = index;
            Name = Value = Unit = string.Empty;
        }

        public void SetParamName(string name) { Name = name; }
        public void SetParamValue(string value) { Value = value; }
        public void SetParamUnit(string unit) { Unit = unit; }
    }

    /// <summary>The answer to a parameter read: name and value in fixed 64-byte buffers.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct T_ParamResponse
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] m_strName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] m_strValueBuffer;

        public string GetName()
        {
            return FieldbusIpcComm.FromBuffer(m_strName);
        }
    }
}
