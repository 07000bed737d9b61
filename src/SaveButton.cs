using System.Windows.Controls;

namespace FileToMySQL
{
    public class SaveButton : Button
    {
    }
}
