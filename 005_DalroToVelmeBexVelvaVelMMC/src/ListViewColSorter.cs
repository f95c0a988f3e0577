using System.Collections;
using System.Windows.Forms;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    /// <summary>
    /// This class is an implementation of the 'IComparer' interface.
    /// </summary>
    public class ListViewColSorter : IComparer
    {
        /// <summary>
        /// Specifies the column to be sorted
        /// </summary>
        private int columnToSort;
        /// <summary>
        /// Specifies the order in which to sort (i.e. 'Ascending').
        /// </summary>
        private SortOrder orderOfSort;
        /// <summary>
        /// Case insensitive comparer object
        /// </summary>
        private CaseInsensitiveComparer objectCompare;

        /// <summary>
        /// Index into ListViewItem.SubItems. Every item being sorted must have at least
        /// ColumnToSort + 1 subitems, or Compare throws.
        /// </summary>
        public int ColumnToSort
        {
            get { return columnToSort; }
            set { columnToSort = value; }
        }

        public SortOrder SortOrder
        {
            get { return orderOfSort; }
            set { orderOfSort = value; }
        }

        private CaseInsensitiveComparer ObjectCompare
        {
            get { return objectCompare; }
            set { objectCompare = value; }
        }

        /// <summary>
        /// Class constructor.  Initializes various elements
        /// </summary>
        public ListViewColSorter()
        {
            // Initialize the column to '0'
            columnToSort = 0;

            // Initialize the sort order to 'none'
            orderOfSort = SortOrder.None;

            // Initialize the CaseInsensitiveComparer object
            objectCompare = new CaseInsensitiveComparer();
        }

        /// <summary>
        /// This method is inherited from the IComparer interface.  It compares the two objects passed using a case insensitive comparison.
        /// </summary>
        /// <param name="x">First object to be compared</param>
        /// <param name="y">Second object to be compared</param>
        /// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
        public virtual int Compare(object x, object y)
        {
            // Assumes both arguments are ListViewItems, because the cast throws for anything else.
            ListViewItem listviewX, listviewY;

            // Cast the objects to be compared to ListViewItem objects
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;

            // Compare the two items
            int compareResult = objectCompare.Compare(
                listviewX.SubItems[columnToSort].Text,
                listviewY.SubItems[columnToSort].Text);

            // Calculate correct return value based on object comparison
            if (orderOfSort == SortOrder.Ascending)
            {
                return compareResult;
            }
            else if (orderOfSort == SortOrder.Descending)
            {
                return (-compareResult);
            }
            else
            {
                // With SortOrder.None every pair compares equal, so sorting leaves the order as
                // the sort algorithm happens to produce it.
                return 0;
            }
        }
    }

    // some columns in the listview contain ip adresses of the servers
    public sealed class IPsListViewColSorter : ListViewColSorter
    {
        public IPsListViewColSorter() : base()
        {

        }

        /// <summary>
        /// Same as the base comparison, but the subitem text is compared as an IP address, using
        /// IpAddressComparer, instead of as case-insensitive text.
        /// </summary>
        public sealed override int Compare(object x, object y)
        {
            ListViewItem listviewX, listviewY;

            // Cast the objects to be compared to ListViewItem objects
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;


		    // Compare the two items
            int compareResult = new IpAddressComparer().Compare(listviewX.SubItems[ColumnToSort].Text, listviewY.SubItems[ColumnToSort].Text);

            // Calculate correct return value based on object comparison
            if (SortOrder == SortOrder.Ascending)
            {
                return (compareResult);
            }
            else if (SortOrder == SortOrder.Descending)
            {
                return (-compareResult);
            }

            // SortOrder.None treats all rows as equal, the same as the base class.
            return 0;
        }
    }
}
