namespace DataTransfer
{
    /// <summary>
    /// The program only constructs it when the main window starts; it holds no settings yet.
    /// </summary>
    public class PropertiesManager
    {
    }
}
