using System.Windows.Controls;

namespace FileToMySQL
{
    public class CheckMarkButton : Button
    {
    }
}
