/*
 * Passes a byte message to the native user-message command, and the reply lands in a
 * caller-allocated buffer whose filled length is returned by reference.
 */
using System;
using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.Common;

namespace SOLVIZA.BGM111V2.User
{
    public class UserAPI
    {
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_user_message_to_target")]
        public static extern StatusCode UserMessageToTarget(UInt32 dataLength, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] byte[] data, UInt32 maxResponseSize, ref UInt32 responseLength, byte[] responseData);       
    }
}
