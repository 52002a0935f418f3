namespace SOLVIZA.Windows
{
    /// <summary>Where a command came from; handed as sender to the function key handlers.</summary>
    public static class TriggerSource
    {
        public enum CommandTriggerSource
        {
            Keypad,
        }
    }
}
