namespace LanleDor.UI
{
    /// <summary>
    /// The list view that the console's windows place with the ui: prefix.
    /// </summary>
    public class ListView : System.Windows.Controls.ListView
    {
    }
}
