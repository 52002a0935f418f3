using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace SDCModule.SDCDrawClass
{
    /// <summary>
    /// The method call the engine hands to the method callbacks: the method's item and its name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MethodCallData
    {
        public IntPtr Method;
        public IntPtr Name;
    }

    /// <summary>
    /// What one step of a method shows (the callbacks' showData): the UI_DATA_TYPE, the message
    /// and help, the buttons, the edit box or the choices, and the dialog item of a method menu.
    /// Strings are the engine's 8-bit texts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MethodShowData
    {
        public int Type;
        public int Dynamic;
        public int ReadOnly;
        public int Password;
        public int AbortEnabled;
        public int NextEnabled;
        public IntPtr Message;
        public IntPtr Help;
        public int EditType;
        public int MaxChars;
        public int Decimals;
        public IntPtr EditValue;
        public int ComboType;
        public int ComboCount;
        public int ComboSelection;
        public IntPtr ComboLabels;
        public IntPtr ComboValues;
        public IntPtr Dialog;
    }

    /// <summary>
    /// The user's answer to a step (the callbacks' userInputData), which the engine waits for:
    /// the button (written last), the chosen entry and the edited text.
    /// </summary>
    internal static class MethodUserInput
    {
        public const int ButtonOffset = 0;
        public const int SelectionOffset = 4;
        public const int TextOffset = 8;
        public const int TextSize = 64;
        public const int NextButton = 1;
        public const int AbortButton = 2;

        public static void Answer(IntPtr userInputData, int button)
        {
            if (userInputData != IntPtr.Zero)
            {
                Marshal.WriteInt32(userInputData, ButtonOffset, button);
            }
        }

        public static void SetSelection(IntPtr userInputData, int selection)
        {
            Marshal.WriteInt32(userInputData, SelectionOffset, selection);
        }

        public static void SetText(IntPtr userInputData, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            int count = Math.Min(bytes.Length, TextSize - 1);
            Marshal.Copy(bytes, 0, userInputData + TextOffset, count);
            Marshal.WriteByte(userInputData, TextOffset + count, 0);
        }

        public static string GetString(IntPtr text)
        {
            return text == IntPtr.Zero ? string.Empty : Marshal.PtrToStringAnsi(text);
        }
    }

    /// <summary>
    /// A method dialog's data: reads the step the engine shows and hands the user's answer back.
    /// </summary>
    public class SDCMethodDialogData : IDisposable
    {
        protected IntPtr methodCall;
        protected IntPtr showData;
        protected IntPtr userInputData;
        private MethodShowData show;

        public SDCMethodDialogData(IntPtr methodCall)
        {
            this.methodCall = methodCall;
        }

        public bool IsAbortButtonEnable { get; protected set; }

        public bool IsNextButtonEnable { get; protected set; }

        public string GetMethodDialogName()
        {
            if (methodCall == IntPtr.Zero)
            {
                return string.Empty;
            }
            MethodCallData call = (MethodCallData)Marshal.PtrToStructure(methodCall, typeof(MethodCallData));
            return MethodUserInput.GetString(call.Name);
        }

        /// <summary>
        /// Takes the step the engine shows; false without show or answer data.
        /// </summary>
        public bool SetExchangeData(IntPtr showData, IntPtr userInputData)
        {
            if (showData == IntPtr.Zero || userInputData == IntPtr.Zero)
            {
                return false;
            }
            this.showData = showData;
            this.userInputData = userInputData;
            show = (MethodShowData)Marshal.PtrToStructure(showData, typeof(MethodShowData));
            return true;
        }

        public bool IsDynamicDisplay()
        {
            return show.Dynamic != 0;
        }

        public UI_DATA_TYPE GetMethodDialogShowType()
        {
            return (UI_DATA_TYPE)show.Type;
        }

        public string GetMethodDialogTextMessage()
        {
            return MethodUserInput.GetString(show.Message);
        }

        public string GetMethodDialogHelp()
        {
            return MethodUserInput.GetString(show.Help);
        }

        public bool IsReadOnly()
        {
            return show.ReadOnly != 0;
        }

        public bool IsPassword()
        {
            return show.Password != 0;
        }

        public void InitialButtonStatus()
        {
            IsAbortButtonEnable = show.AbortEnabled != 0;
            IsNextButtonEnable = show.NextEnabled != 0;
        }

        public void OnNextButton()
        {
            MethodUserInput.Answer(userInputData, MethodUserInput.NextButton);
        }

        public void OnAbortButton()
        {
            MethodUserInput.Answer(userInputData, MethodUserInput.AbortButton);
        }

        public EDIT_BOX_TYPE GetEditBoxType()
        {
            return (EDIT_BOX_TYPE)show.EditType;
        }

        public string GetEditBoxValue(ref int maxChars, ref int decimalLimit)
        {
            maxChars = show.MaxChars;
            decimalLimit = show.Decimals;
            return MethodUserInput.GetString(show.EditValue);
        }

        /// <summary>
        /// A key is taken when the box keeps within its length and the key fits its type:
        /// a decimal number takes digits, sign, point and exponent, a hexadecimal one hex digits.
        /// Backspace is always taken.
        /// </summary>
        public bool IsEditBoxInputValid(char key, string editBoxText, int selectionStart, int selectionEnd, int textLength)
        {
            if (key == '\b')
            {
                return true;
            }
            int selected = selectionEnd > selectionStart ? selectionEnd - selectionStart + 1 : 0;
            if (show.MaxChars > 0 && textLength - selected >= show.MaxChars)
            {
                return false;
            }
            switch (GetEditBoxType())
            {
                case EDIT_BOX_TYPE.EBT_DEC_IND:
                    return char.IsDigit(key) || key == '.' || key == '-' || key == '+' || key == 'E' || key == 'e';
                case EDIT_BOX_TYPE.EBT_HEX_IND:
                    return Uri.IsHexDigit(key);
                default:
                    return !char.IsControl(key);
            }
        }

        /// <summary>
        /// Checks the entered text against the edit box and hands it to the engine; errorMessage
        /// says why a text is refused.
        /// </summary>
        public bool ValidateAndUpdateEditBoxValue(string value, ref string errorMessage)
        {
            value = value ?? string.Empty;
            bool valid;
            switch (GetEditBoxType())
            {
                case EDIT_BOX_TYPE.EBT_DEC_IND:
                    double number;
                    valid = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                    break;
                case EDIT_BOX_TYPE.EBT_HEX_IND:
                    ulong hex;
                    valid = ulong.TryParse(value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out hex);
                    break;
                default:
                    valid = true;
                    break;
            }
            if (valid && show.MaxChars > 0 && value.Length > show.MaxChars)
            {
                valid = false;
            }
            if (!valid)
            {
                errorMessage = string.Format("\"{0}\" is not a valid value.", value);
                return false;
            }
            MethodUserInput.SetText(userInputData, value);
            return true;
        }

        /// <summary>
        /// An indexed choice is a position in the list, an enumerated one a set of the list's
        /// values (bits).
        /// </summary>
        public bool ValidateAndUpdateComboBoxValue(int selection)
        {
            List<string> labels = null;
            List<int> values = null;
            if (GetComboList(ref labels, ref values) != RETURNCODE.SUCCESS)
            {
                return false;
            }
            bool valid;
            if (GetComboType() == COMBO_BOX_TYPE.CBT_ENUMERATED)
            {
                int all = 0;
                values.ForEach(v => all |= v);
                valid = (selection & ~all) == 0;
            }
            else
            {
                valid = selection >= 0 && selection < labels.Count;
            }
            if (valid)
            {
                MethodUserInput.SetSelection(userInputData, selection);
            }
            return valid;
        }

        public RETURNCODE GetComboList(ref List<string> labels, ref List<int> values)
        {
            if (show.ComboCount <= 0 || show.ComboLabels == IntPtr.Zero || show.ComboValues == IntPtr.Zero)
            {
                return RETURNCODE.FAILURE;
            }
            labels = new List<string>();
            values = new List<int>();
            for (int i = 0; i < show.ComboCount; i++)
            {
                labels.Add(MethodUserInput.GetString(Marshal.ReadIntPtr(show.ComboLabels, i * IntPtr.Size)));
                values.Add(Marshal.ReadInt32(show.ComboValues, i * 4));
            }
            return RETURNCODE.SUCCESS;
        }

        public int GetCurrentComboSelection()
        {
            return show.ComboSelection;
        }

        public COMBO_BOX_TYPE GetComboType()
        {
            return (COMBO_BOX_TYPE)show.ComboType;
        }

        /// <summary>
        /// Drops the engine's data; the engine owns it.
        /// </summary>
        public void Dispose()
        {
            methodCall = showData = userInputData = IntPtr.Zero;
            show = new MethodShowData();
        }
    }

    /// <summary>
    /// A method menu's data: the dialog item the engine shows with its buttons; the clicked
    /// button is the answer.
    /// </summary>
    public class SDCMethodMenuData : SDCDrawDialog
    {
        protected IntPtr methodCall;
        protected IntPtr userInputData;
        private MethodShowData show;

        public SDCMethodMenuData(IntPtr methodCall) : base(IntPtr.Zero)
        {
            this.methodCall = methodCall;
        }

        public bool SetExchangeData(IntPtr showData, IntPtr userInputData)
        {
            if (showData == IntPtr.Zero || userInputData == IntPtr.Zero)
            {
                return false;
            }
            this.userInputData = userInputData;
            show = (MethodShowData)Marshal.PtrToStructure(showData, typeof(MethodShowData));
            return true;
        }

        /// <summary>
        /// The menu is the dialog item of the show data.
        /// </summary>
        public void SetSymbolID()
        {
            SetItem(show.Dialog);
        }

        /// <summary>
        /// The button labels.
        /// </summary>
        public RETURNCODE GetComboList(ref List<string> labels)
        {
            if (show.ComboCount <= 0 || show.ComboLabels == IntPtr.Zero)
            {
                return RETURNCODE.FAILURE;
            }
            labels = new List<string>();
            for (int i = 0; i < show.ComboCount; i++)
            {
                labels.Add(MethodUserInput.GetString(Marshal.ReadIntPtr(show.ComboLabels, i * IntPtr.Size)));
            }
            return RETURNCODE.SUCCESS;
        }

        public void SetClickedButton(int button)
        {
            if (userInputData != IntPtr.Zero)
            {
                MethodUserInput.SetSelection(userInputData, button);
                MethodUserInput.Answer(userInputData, MethodUserInput.NextButton);
            }
        }
    }
}
