using System.Windows.Controls;

namespace FileToMySQL
{
    public class CrossButton : Button
    {
    }
}
