// Stand-in for the outside framework's XmasCE.Protocols.Ascii.AsciiCommand: one text command,
// sent as its text and a line end ("\r\n"), or with the device address in front ("<address>:")
// where the command is addressed.
using System.Text;
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.Ascii
{
    public class AsciiCommand : ICommand
    {
        public AsciiCommand(int address, string text, bool isAddressed)
        {
            Address = address;
            Text = text ?? string.Empty;
            IsAddressed = isAddressed;
        }

        public int Address { get; private set; }
        public string Text { get; private set; }
        public bool IsAddressed { get; private set; }

        public byte[] GetBytes()
        {
            string line = IsAddressed ? Address + ":" + Text : Text;
            if (!line.EndsWith("\r") && !line.EndsWith("\n"))
                line += "\r\n";
            return Encoding.ASCII.GetBytes(line);
        }
    }
}
