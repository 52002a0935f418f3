/*
 * Start-up form modes: None is -1, Waiting is 0 and StandBy is 1.
 */
namespace SOLVIZA.UI
{
    public enum StartupStyle { None = -1, Waiting, StandBy }
}
