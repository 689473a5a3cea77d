using System.Collections.Specialized;
using System.Drawing;

namespace TagBar
{
    /// <summary>
    /// How one category looks and which tag buttons it holds. ItemsDict is keyed by the
    /// SimpleTagItem itself and keeps the buttons in their order.
    /// </summary>
    public class CategoryParameters
    {
        public CategoryParameters()
        {
            this.BackgroundColor = SystemColors.Menu;
            this.ItemsDict = new OrderedDictionary();
        }

        public Color BackgroundColor { get; set; }

        public bool ShowSeparators { get; set; }

        public OrderedDictionary ItemsDict { get; private set; }
    }

    /// <summary>
    /// The categories by name, in the user's order.
    /// </summary>
    public class CategoryManager : OrderedDictionary
    {
        public CategoryParameters this[string categoryName]
        {
            get { return (CategoryParameters)base[categoryName]; }
            set { base[categoryName] = value; }
        }
    }
}
