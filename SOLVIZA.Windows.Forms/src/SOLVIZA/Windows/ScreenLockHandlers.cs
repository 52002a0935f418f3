namespace SOLVIZA.Windows
{
    public delegate void OnScreenLockChangedEventHandler(bool locked);
    /// <summary>Tells the user that the screen is locked, when a locked control is touched.</summary>
    public delegate void OnScreentLockPromptHandler();
}
