using System.Windows.Controls;

namespace FileToMySQL
{
    public class PlayButton : Button
    {
    }
}
