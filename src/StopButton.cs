using System.Windows.Controls;

namespace FileToMySQL
{
    public class StopButton : Button
    {
    }
}
