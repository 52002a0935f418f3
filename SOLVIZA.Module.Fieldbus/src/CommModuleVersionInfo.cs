#region Using Directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace SOLVIZA.Module.Fieldbus
{
	/// <summary>
	/// Kapselt die Versionsinformationen des Kommunikationsmoduls zusammen
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet= CharSet.Unicode)]
	public class CommModuleVersionInfo
	{
		/// <summary>
		/// DeviceId des Kommunikationsmoduls. Es wird nur derjenige Teil betrachtet,
		/// in dem die Device-Id codiert ist.
		/// </summary>
		public UInt16 m_unDeviceId;

		/// <summary>
		/// Hardware-Index des Kommunikationsmoduls
		/// </summary>
		public UInt16 m_unHardwareRevision;

		/// <summary>
		/// Seriennummer des Kommunikationsmoduls
		/// </summary>
		public UInt32 m_unSerialDeviceNumber;

		/// <summary>
		/// Index des Bootblock-Codes
		/// </summary>
		public UInt32 m_unBootblockVersion;

		/// <summary>
		/// Versionsbeschreibung des Bootblock-Codes
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=64)]
		public byte[] m_szBootblockVersionString;

		/// <summary>
		/// Index des Programmcodes.
		/// </summary>
		private UInt32 m_unFirmwareVersion;

		/// <summary>
		/// Liefert den Index des Programmcodes.
		/// </summary>
		public UInt32 FirmwareVersion
		{
			get { return m_unFirmwareVersion; }
		}

		/// <summary>
		/// Versionsbeschreibung des Programmcodes
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=64)]
		public byte[] m_szFirmwareVersionString;

		/// <summary>
		/// Konstruktor
		/// </summary>
		public CommModuleVersionInfo()
		{
		}
	}
}
