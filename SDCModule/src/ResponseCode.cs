namespace SDCModule
{
    /// <summary>
    /// One bit of the device's extended status (HART command 48) with its label from the DD.
    /// </summary>
    public class ResponseCode
    {
        public string BitLabel { get; set; }

        public bool BitValue { get; set; }
    }
}
