namespace ExternalAccountancy.Utils
{
    /// <summary>
    /// A combo box entry: an ID (and optionally a string key) shown by its text.
    /// </summary>
    public class ObjectItem
    {
        public int ID { get; }
        public string StringId { get; set; }
        public string Text { get; }

        public ObjectItem(int id, string text)
        {
            ID = id;
            Text = text;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
