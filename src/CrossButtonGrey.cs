using System.Windows.Controls;

namespace FileToMySQL
{
    public class CrossButtonGrey : Button
    {
    }
}
