namespace ExternalAccountancy.Utils
{
    /// <summary>
    /// One saved state of a screen's control (UserSettings.ControlStates), by its name.
    /// </summary>
    public class ControlState
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
