namespace DalbeNo
{
    /// <summary>
    /// Event handler for the wizard's page events, raised without arguments
    /// </summary>
    public delegate void EventHandler();
}
