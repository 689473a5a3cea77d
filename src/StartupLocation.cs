namespace TagBar.GUI
{
    /// <summary>
    /// Where the bar is placed at start.
    /// </summary>
    public enum StartupLocation
    {
        TopLeft,
        TopCenter,
        TopRight,
        Remember
    }
}
