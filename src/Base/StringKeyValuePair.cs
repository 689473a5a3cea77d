namespace TagBar.Base
{
    /// <summary>
    /// A settable pair of strings, such as a user name and that user's session key.
    /// </summary>
    public class StringKeyValuePair
    {
        public StringKeyValuePair(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
