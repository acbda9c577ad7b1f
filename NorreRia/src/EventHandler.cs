namespace LanbeVel
{
    /// <summary>
    /// Event handler for the server's events, raised without arguments
    /// </summary>
    public delegate void EventHandler();
}
