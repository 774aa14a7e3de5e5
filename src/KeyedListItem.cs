using System.Windows.Forms;




/// <summary>
/// Элемент списка.
/// Дополнительное поле: 
/// key
/// </summary>
internal sealed class KeyedListItem : ListViewItem
{
    public string key;
    public KeyedListItem()
    {}
    public KeyedListItem(string key, string text) : base(text)
    {
        this.key = key;
    }
    /// <summary>
    /// This leaves key null, as the parameterless constructor also does.
    /// </summary>
    public KeyedListItem(string text) : base(text)
    {}

}
