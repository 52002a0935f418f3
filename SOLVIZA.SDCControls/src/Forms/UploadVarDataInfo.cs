/*
 * Holds one variable's upload data: symbol ID, label, type, size, value, unit and a mark flag. The
 * longer constructors also take read and write commands and a relations unit ID. The type comes in
 * either as a variableType or as a string parsed case-insensitively into one, and Clone gives a
 * shallow copy.
 */
using System;

using SDCModule;

namespace SOLVIZA.SDCControls.Forms
{
    public class UploadVarDataInfo
    {

        public uint SymbolID;
        public string Label = string.Empty;
        /// <summary>
        /// Stays 0 when a string type fails to parse.
        /// </summary>
        public variableType Type = 0;
        /// <summary>
        /// Left null by the shortest enum constructor; the others set it from the enum name or from
        /// the given text.
        /// </summary>
        public string StrType;
        public byte Size;
        public string Value = string.Empty;
        public string Unit = string.Empty;
        public bool IsMark = false;
        public string ReadCmd = string.Empty;
        public string WriteCmd = string.Empty;
        public uint RelationsUnitID;


        public UploadVarDataInfo(uint symbolID, string label, variableType type, byte size, string value, string unit, bool isMark)
        {
            this.SymbolID = symbolID;
            this.Label = label;
            this.Type = type;
            this.Size = size;
            this.Value = value;
            this.Unit = unit;
            this.IsMark = isMark;
        }

        public UploadVarDataInfo(uint symbolID, string label, variableType type, byte size, string value, string unit, bool isMark, string readCmd, string writeCmd, uint relationsUnitID)
        {
            this.SymbolID = symbolID;
            this.Label = label;
            this.Type = type;
            this.StrType = type.ToString();
            this.Size = size;
            this.Value = value;
            this.Unit = unit;
            this.IsMark = isMark;
            this.ReadCmd = readCmd;
            this.WriteCmd = writeCmd;
            this.RelationsUnitID = relationsUnitID;
        }

        public UploadVarDataInfo(uint symbolID, string label, string type, byte size, string value, string unit, bool isMark)
        {
            this.SymbolID = symbolID;
            this.Label = label;
            this.StrType = type;
            this.Size = size;
            this.Value = value;
            this.Unit = unit;
            this.IsMark = isMark;

            try
            {
                // A parse failure is logged and swallowed, leaving Type at 0 while StrType keeps
                // the original text.
                this.Type = (variableType)Enum.Parse(typeof(variableType), this.StrType, true);
            }
            catch (Exception ex)
            {
                XmasCE.IO.Log.LogHelper.WriteDebug(base.GetType(), this.StrType + "variableType Enum.Parse error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same as the string-type constructor above, plus the read and write commands and the
        /// relations unit ID.
        /// </summary>
        public UploadVarDataInfo(uint symbolID, string label, string type, byte size, string value, string unit, bool isMark, string readCmd, string writeCmd, uint relationsUnitID)
        {
            this.SymbolID = symbolID;
            this.Label = label;
            this.StrType = type;
            this.Size = size;
            this.Value = value;
            this.Unit = unit;
            this.IsMark = isMark;
            this.ReadCmd = readCmd;
            this.WriteCmd = writeCmd;
            this.RelationsUnitID = relationsUnitID;

            try
            {
                this.Type = (variableType)Enum.Parse(typeof(variableType), this.StrType, true);
            }
            catch (Exception ex)
            {
                XmasCE.IO.Log.LogHelper.WriteDebug(base.GetType(), this.StrType + "variableType Enum.Parse error: " + ex.Message);
            }
        }

        /// <summary>
        /// MemberwiseClone copies every field value, and the fields are strings or values, so
        /// changing a field on the copy does not affect the original.
        /// </summary>
        public UploadVarDataInfo Clone()
        {
            return (UploadVarDataInfo)this.MemberwiseClone();
        }
    }
}
