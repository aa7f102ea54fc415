namespace talnenia.Controller
{
    /// <summary>
    /// One Name/Value row of a legacy user-data table.
    /// </summary>
    public class NameValueColumns
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
