using System.Windows.Controls;

namespace FileToMySQL
{
    public class ErrorCrossButton : Button
    {
    }
}
