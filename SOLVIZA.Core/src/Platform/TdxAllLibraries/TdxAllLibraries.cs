/*
 * Declares P/Invoke entry points into one native DLL for analog-to-digital and CAN ports, plus
 * shared types for their parameters. Each ADC class exposes the same set (Init, Deinit, Open,
 * Close, Read, integer config get/set and GetVersion) under its own name prefix. Each CAN class
 * adds Write and string config, and all but one add WriteMultiple. Init takes a port name and
 * returns an IntPtr, the type that every other call except GetVersion takes as hPort. Buffers and
 * messages cross as raw pointers, so allocation and struct conversion stay with the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace SOLVIZA.Core.Platform.TdxAllLibraries {

    /// <summary>
    /// Holds the types shared by the classes below: the storage choice passed to the SetConfig
    /// calls and the version structure filled by GetVersion.
    /// </summary>
    public class TdxCommon {

        /// <summary>
        /// Crosses to native code as its underlying int, so the numeric values must match the
        /// native side: StoreToRegistry is 0 and StoreVolatile is 1.
        /// </summary>
        public enum ParamStorageType {
            StoreToRegistry  ,
            /// <summary>
            /// The alias below takes this member's value, so both pass 1 and compare equal.
            /// </summary>
            StoreVolatile,
            // The HART driver names the volatile storage ptLocal.
            ptLocal = StoreVolatile
        };

        /// <summary>
        /// Filled in place by the GetVersion calls through a ref parameter. A C# struct without a
        /// StructLayout attribute gets sequential layout, so Major, Minor and Build sit at offsets
        /// 0, 4 and 8 and must keep the native field order.
        /// </summary>
        public  struct tVersion
        {
          public   uint Major;
          public   uint Minor;
          public   uint Build;
        }

    }

    /// <summary>
    /// ADC functions with the plain prefix. No EntryPoint is given, so each method name is the
    /// exported symbol that is looked up, and renaming a method here makes its first call fail with
    /// EntryPointNotFoundException.
    /// </summary>
    public class adc {
        /// <summary>
        /// The runtime loads the DLL on the first call, not when the class is first touched, so a
        /// missing file shows up as DllNotFoundException at that first call.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Adc_Init         (string portName                                                   		);
        /// <summary>
        /// The bool results use the runtime's default bool marshalling, a 4-byte Win32 BOOL in
        /// which any non-zero value reads as true.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Adc_Deinit       (IntPtr    hPort                                                   		);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Adc_Open         (IntPtr    hPort                                                   		);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Adc_Close        (IntPtr    hPort                                                   		);
        /// <summary>
        /// Read gets only the address in microVolts along with maxBytes. The runtime does not
        /// allocate, pin or copy that memory, so the caller must supply and keep alive a block at
        /// least maxBytes long for the whole call.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Adc_Read         (IntPtr    hPort ,IntPtr  microVolts ,uint maxBytes                	);
        /// <summary>
        /// Value is passed by reference so the native side can write into the caller's variable; C#
        /// requires a ref argument to be assigned before the call.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Adc_GetConfigInt (IntPtr    hPort ,string  paramName ,ref uint Value                    );
        /// <summary>
        /// The storage argument is sent as the enum's int value: 0 for StoreToRegistry, 1 for
        /// StoreVolatile or ptLocal.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Adc_SetConfigInt (IntPtr    hPort ,string  paramName ,uint  pValue ,TdxCommon.ParamStorageType storageType);
        /// <summary>
        /// GetVersion takes no port handle; it fills the caller's tVersion in place.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern void   Adc_GetVersion   (ref TdxCommon.tVersion ver 				                                 );
        }

    /// <summary>
    /// Same signatures as adc; only the method names differ, and so do the native symbols bound to
    /// them.
    /// </summary>
    public class adc_imx6 {
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Imx6Adc_Init         (string portName                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx6Adc_Deinit       (IntPtr    hPort                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx6Adc_Open         (IntPtr    hPort                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx6Adc_Close        (IntPtr    hPort                                                     );
        /// <summary>
        /// As in adc, the sample buffer is a raw pointer whose memory and size the caller manages.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx6Adc_Read         (IntPtr    hPort ,IntPtr microVolts ,uint maxBytes                  );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx6Adc_GetConfigInt (IntPtr    hPort ,string  paramName ,ref uint  pValue               );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx6Adc_SetConfigInt (IntPtr    hPort ,string  paramName ,uint  value, TdxCommon.ParamStorageType storageType);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern void   Imx6Adc_GetVersion   (ref TdxCommon.tVersion ver                                               );
        }

    /// <summary>
    /// Same signatures as adc, exported under a different prefix.
    /// </summary>
    public class adc_imx7 {
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Imx7Adc_Init         (string portName                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx7Adc_Deinit       (IntPtr    hPort                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx7Adc_Open         (IntPtr    hPort                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx7Adc_Close        (IntPtr    hPort                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx7Adc_Read         (IntPtr    hPort ,IntPtr microVolts ,uint maxBytes                  );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx7Adc_GetConfigInt (IntPtr    hPort ,string  paramName ,ref uint  pValue               );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx7Adc_SetConfigInt (IntPtr    hPort ,string  paramName ,uint  value, TdxCommon.ParamStorageType storageType);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern void   Imx7Adc_GetVersion   (ref TdxCommon.tVersion ver                                               );
        }

    /// <summary>
    /// Same signatures as adc, exported under a different prefix.
    /// </summary>
    public class adc_teg {
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr TegAdc_Init         (string portName                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   TegAdc_Deinit       (IntPtr    hPort                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   TegAdc_Open         (IntPtr    hPort                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   TegAdc_Close        (IntPtr    hPort                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   TegAdc_Read         (IntPtr    hPort ,IntPtr microVolts ,uint maxBytes                   );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   TegAdc_GetConfigInt (IntPtr    hPort ,string  paramName ,ref uint  pValue                );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   TegAdc_SetConfigInt (IntPtr    hPort ,string  paramName ,uint  value ,TdxCommon.ParamStorageType storageType);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern void   TegAdc_GetVersion   (ref TdxCommon.tVersion ver                                                );
        }

    /// <summary>
    /// Same signatures as adc, exported under a different prefix.
    /// </summary>
    public class adc_vyb {
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr VybAdc_Init         (string portName                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   VybAdc_Deinit       (IntPtr    hPort                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   VybAdc_Open         (IntPtr    hPort                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   VybAdc_Close        (IntPtr    hPort                                                     );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   VybAdc_Read         (IntPtr    hPort ,IntPtr microVolts ,uint maxBytes                   );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   VybAdc_GetConfigInt (IntPtr    hPort ,string paramName  ,ref uint pValue                 );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   VybAdc_SetConfigInt (IntPtr    hPort ,string  paramName ,uint value ,TdxCommon.ParamStorageType storageType);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern void   VybAdc_GetVersion   (ref TdxCommon.tVersion ver                                                );
        }

    /// <summary>
    /// Plain-prefix CAN functions, plus the message and flag types declared with them.
    /// </summary>
    public class can {
						/// <summary>
						/// 0xffffffff is the all-ones uint, equal to uint.MaxValue; because it is
						/// private, only code inside this class can name it.
						/// </summary>
						private const uint CAN_RW_FAILURE  = 0xffffffff;
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Can_Init         (string portName                                                                  );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Can_Deinit       (IntPtr    hPort                                                                  );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Can_Open         (IntPtr    hPort                                                                  );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Can_Close        (IntPtr    hPort                                                                  );
        /// <summary>
        /// Read and Write take the message as a raw IntPtr rather than as tCanMsg, so the runtime
        /// converts nothing. The caller places the message in unmanaged memory, for example with
        /// Marshal.StructureToPtr, and reads results back with Marshal.PtrToStructure.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Can_Read         (IntPtr    hPort ,IntPtr msg                                                      );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Can_Write        (IntPtr    hPort ,IntPtr msg 					                                  );
        /// <summary>
        /// numMsgs is a count sent alongside the single msg pointer; nothing on this side checks
        /// the memory behind msg against it.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Can_WriteMultiple(IntPtr    hPort ,IntPtr msg     ,uint numMsgs                                    );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Can_GetConfigInt (IntPtr    hPort ,string  paramName ,ref uint pValue              			        );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Can_SetConfigInt (IntPtr    hPort ,string  paramName ,uint value       ,TdxCommon.ParamStorageType storageType);
        /// <summary>
        /// The StringBuilder is marshalled as a writable buffer sized by its Capacity. Give it a
        /// capacity no smaller than maxBytes, for example new StringBuilder(64) with maxBytes 64,
        /// so the native side is never told of more room than exists.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Can_GetConfigString (IntPtr hPort ,string  paramName ,System.Text.StringBuilder pValue ,uint maxBytes            );
        /// <summary>
        /// pValue goes in as an input-only string, so nothing the native side does to its copy
        /// comes back to the caller.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Can_SetConfigString (IntPtr hPort ,string  paramName ,string pValue ,TdxCommon.ParamStorageType storageType );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern void   Can_GetVersion   (ref TdxCommon.tVersion ver                                                         );

        /// <summary>
        /// The values are 0, 1 and 2 in declaration order: Active, Passive, Off.
        /// </summary>
        public enum tCanBusStatus {Active, Passive, Off};
        /// <summary>
        /// Bit masks for tCanMsg.canMsgFlags. The class is private, so code outside can has to use
        /// the literal values 1 and 2.
        /// </summary>
        private static class CanMsgFlags {
          public const uint CanMsgFlags_IDE = 1 << 0; // (0) = Std (1) = Ext
          /// <summary>
          /// The bits combine with OR: a remote frame with an extended (29-bit) identifier has
          /// flags 1 | 2 = 3, and a standard data frame has 0.
          /// </summary>
          public const uint CanMsgFlags_RTR = 1 << 1; // (0) = Data (1) = RTR
        }

        /// <summary>
        /// CharSet.Ansi governs how the char elements of data are marshalled. With sequential
        /// layout, id, canMsgFlags and dataLen sit at offsets 0, 4 and 8, and data follows at 12.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct tCanMsg {
          public   uint id;
          public   uint canMsgFlags;
          /// <summary>
          /// A classic CAN frame carries 0 to 8 data bytes, which matches the 8 slots of data
          /// below.
          /// </summary>
          public   uint dataLen;
          /// <summary>
          /// ByValArray with SizeConst 8 embeds exactly 8 elements in the struct, so allocate data
          /// as new char[8] before marshalling.
          /// </summary>
          [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
          public     char[] data;
        }
    }

    /// <summary>
    /// Same CAN signatures as can, including WriteMultiple, exported under a different prefix.
    /// </summary>
    public class can_imx6 {
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Imx6Can_Init         (string portName                                                                    );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx6Can_Deinit       (IntPtr    hPort                                                                    );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx6Can_Open         (IntPtr    hPort                                                                    );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx6Can_Close        (IntPtr    hPort                                                                    );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx6Can_Read         (IntPtr    hPort ,IntPtr msg                                                        );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx6Can_Write        (IntPtr    hPort ,IntPtr msg					                                        );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx6Can_WriteMultiple(IntPtr    hPort ,IntPtr msg     ,uint numMsgs                                      );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx6Can_GetConfigInt (IntPtr    hPort, string paramName ,ref uint pValue              			          );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx6Can_SetConfigInt (IntPtr    hPort, string  paramName ,uint value       ,TdxCommon.ParamStorageType storageType);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx6Can_GetConfigString (IntPtr hPort, string  paramName ,System.Text.StringBuilder pValue ,uint maxBytes            );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx6Can_SetConfigString (IntPtr hPort, string  paramName ,string pValue ,TdxCommon.ParamStorageType storageType );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern void   Imx6Can_GetVersion   (ref TdxCommon.tVersion ver                                                             );
        }

    /// <summary>
    /// Same CAN signatures as can, including WriteMultiple, exported under a different prefix.
    /// </summary>
    public class can_imx7 {
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Imx7Can_Init         (string portName                                                                    );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx7Can_Deinit       (IntPtr    hPort                                                                    );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx7Can_Open         (IntPtr    hPort                                                                    );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx7Can_Close        (IntPtr    hPort                                                                    );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx7Can_Read         (IntPtr    hPort ,IntPtr msg                                                        );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx7Can_Write        (IntPtr    hPort ,IntPtr msg					                                        );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx7Can_WriteMultiple(IntPtr    hPort ,IntPtr msg     ,uint numMsgs                                      );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx7Can_GetConfigInt (IntPtr    hPort, string paramName ,ref uint pValue              			          );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx7Can_SetConfigInt (IntPtr    hPort, string  paramName ,uint value       ,TdxCommon.ParamStorageType storageType);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   Imx7Can_GetConfigString (IntPtr hPort, string  paramName ,System.Text.StringBuilder pValue ,uint maxBytes            );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   Imx7Can_SetConfigString (IntPtr hPort, string  paramName ,string pValue ,TdxCommon.ParamStorageType storageType );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern void   Imx7Can_GetVersion   (ref TdxCommon.tVersion ver                                                             );
        }

    /// <summary>
    /// Same CAN set as the other classes except that there is no WriteMultiple entry.
    /// </summary>
    public class can_teg {
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr TegCan_Init         (string portName                                                                );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   TegCan_Deinit       (IntPtr    hPort                                                                );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   TegCan_Open         (IntPtr    hPort                                                                );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   TegCan_Close        (IntPtr    hPort                                                                );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   TegCan_Read         (IntPtr    hPort ,IntPtr msg                                                    );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   TegCan_Write        (IntPtr    hPort ,IntPtr msg					                                    );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   TegCan_GetConfigInt (IntPtr    hPort, string paramName ,ref uint pValue              			);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   TegCan_SetConfigInt (IntPtr    hPort, string  paramName ,uint value       ,TdxCommon.ParamStorageType storageType);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint   TegCan_GetConfigString (IntPtr hPort, string  paramName, System.Text.StringBuilder pValue ,uint maxBytes      );
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool   TegCan_SetConfigString (IntPtr hPort, string  paramName ,string pValue ,TdxCommon.ParamStorageType storageType );
        /// <summary>
        /// As in every class here, GetVersion takes no port handle.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern void   TegCan_GetVersion   (ref TdxCommon.tVersion ver                                                        );
        }
}
