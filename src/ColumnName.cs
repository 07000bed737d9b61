namespace FileToMySQL
{
    /// <summary>
    /// A column name read from a file header and the suffix number it was given: 0 for the first
    /// column of that name, one more for each repeat.
    /// </summary>
    public class ColumnName
    {
        public string NameCol;
        public int IdxCol;

        public ColumnName(string nameCol, int idxCol)
        {
            NameCol = nameCol;
            IdxCol = idxCol;
        }
    }
}
