/*
 * Supplies fixed runtime settings through IRuntimeVariables: Retries always reads as 1 and
 * ResponseRetries as 10, and both setters discard any assigned value.
 */
using SOLVIZA.Core.Platform.TdxAllLibraries;

namespace SOLVIZA.FieldBus.HART.DataLink
{
    public class ADDriverPDUDataLinkParam : IRuntimeVariables
    {
        int IRuntimeVariables.Retries
        {
            get
            {
                return 1;
            }
            set
            { }
        }
        int IRuntimeVariables.ResponseRetries
        {
            get
            {
                return _ResponseRetries;
            }
            set
            { }
        }
        int _ResponseRetries = 10;
    }
}
