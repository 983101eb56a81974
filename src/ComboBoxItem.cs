namespace HousingUtilitiesApp
{
    /// <summary>
    /// One entry of the ownership combo: the ownership id and the text shown for it.
    /// </summary>
    public class ComboBoxItem
    {
        public int Value { get; set; }
        public string Text { get; set; }

        public ComboBoxItem(int value, string text)
        {
            Value = value;
            Text = text;
        }
    }
}
