/*
 * Registers the IEEE 488.2 common commands on the shared ScpiListener.Entity, so
 * InitialSystemCommands must run before the listener can dispatch them. Every handler reads or
 * writes that listener's status registers and returns true. Queries reply through the listener's
 * output buffer, mostly as decimal text. The *ESE and *SRE setters both convert their first
 * parameter through ParseRegister.
 */
using System.Globalization;
using XmasCE.Protocols.SCPI;
using SOLVIZA.Core.Settings;

namespace SOLVIZA.Communication.SCPI
{
    /// <summary>
    /// The IEEE 488.2 common commands, served by the listener's status registers, beside the
    /// application's commands (SOLVIZA.SCPI.SCPICommand; it answers SYSTem:ERRor? itself).
    /// </summary>
    public class SCPICommand
    {
        public static void InitialSystemCommands()
        {
            // Only the *ESE and *SRE patterns declare a parameter, and their handlers read it as
            // ParamInfo[0].
            ScpiListener.Entity.AddCommands(new[]
            {
                new SCommand("*IDN?", QueryIdentification),
                new SCommand("*CLS", ClearStatus),
                new SCommand("*ESE <Numeric>", SetEventStatusEnable),
                new SCommand("*ESE?", QueryEventStatusEnable),
                new SCommand("*ESR?", QueryEventStatus),
                new SCommand("*SRE <Numeric>", SetServiceRequestEnable),
                new SCommand("*SRE?", QueryServiceRequestEnable),
                new SCommand("*STB?", QueryStatusByte),
                new SCommand("*OPC", SetOperationComplete),
                new SCommand("*OPC?", QueryOperationComplete)
            });
        }

        private static bool QueryIdentification(CommandInfo commandInfo)
        {
            // The reply is four comma-separated fields in this order: name, model, serial number
            // and application version.
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2},{3}",
                SOLVIZAHost.Name, SOLVIZAHost.Model, SOLVIZAHost.SerialNumber, SOLVIZAHost.AppVersion));
            return true;
        }

        private static bool ClearStatus(CommandInfo commandInfo)
        {
            ScpiListener.Entity.ClearStatus();
            return true;
        }

        private static bool SetEventStatusEnable(CommandInfo commandInfo)
        {
            // The parsed byte is cast straight to the register enum, so bits with no named flag
            // are stored as sent.
            ScpiListener.Entity.StandardEventStatusEnable = (StandardEventStatusEnableRegister)ParseRegister(commandInfo);
            return true;
        }

        private static bool QueryEventStatusEnable(CommandInfo commandInfo)
        {
            // The register is cast to a byte and sent as decimal text, so an enable mask of 32
            // replies "32".
            ScpiListener.Entity.WriteToOutBuffer(((byte)ScpiListener.Entity.StandardEventStatusEnable).ToString());
            return true;
        }

        /// <summary>Reading the event status register clears it.</summary>
        private static bool QueryEventStatus(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(((byte)ScpiListener.Entity.StandardEventStatus).ToString());
            // The register is cleared only after its value has been written, so each event is
            // reported by one query.
            ScpiListener.Entity.StandardEventStatus = StandardEventStatusRegister.None;
            return true;
        }

        private static bool SetServiceRequestEnable(CommandInfo commandInfo)
        {
            ScpiListener.Entity.StatusByteEnable = (StatusByteEnableRegister)ParseRegister(commandInfo);
            return true;
        }

        private static bool QueryServiceRequestEnable(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(((byte)ScpiListener.Entity.StatusByteEnable).ToString());
            return true;
        }

        private static bool QueryStatusByte(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(ScpiListener.Entity.StatusByte.ToString());
            return true;
        }

        /// <summary>Commands run one after another, so every operation is complete here.</summary>
        private static bool SetOperationComplete(CommandInfo commandInfo)
        {
            ScpiListener.Entity.StandardEventStatus |= StandardEventStatusRegister.OperationComplete;
            return true;
        }

        private static bool QueryOperationComplete(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer("1");
            return true;
        }

        private static byte ParseRegister(CommandInfo commandInfo)
        {
            // Parsing with the invariant culture makes "32.0" read the same on any system locale
            // before rounding. A missing or non-numeric parameter throws here, inside the calling
            // handler.
            return (byte)ScpiListener.DecimalRound(float.Parse(commandInfo.ParamInfo[0].Value, CultureInfo.InvariantCulture));
        }
    }
}
