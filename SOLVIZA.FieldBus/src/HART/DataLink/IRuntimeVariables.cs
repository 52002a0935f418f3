namespace SOLVIZA.FieldBus.HART.DataLink
{
    /// <summary>
    /// Retry counts of a data link.
    /// </summary>
    public interface IRuntimeVariables
    {
        int Retries { get; set; }
        int ResponseRetries { get; set; }
    }
}
