/*
 * Code-behind for a canvas legend whose grid holds a 3 by 3 set of text blocks, exposing the grid
 * size and the nine texts as one list in row order.
 */
using System.Windows.Controls;
using System.Collections.Generic;

namespace TroDatabasePrinter
{
    public partial class CPrLegende : Canvas
    {
        public CPrLegende()
        {
            InitializeComponent();
        }

        public int Rows
        {
            get { return MyGrid.RowDefinitions.Count; }
        }

        public int Cols
        {
            get { return MyGrid.ColumnDefinitions.Count; }
        }
        /// <summary>
        /// The getter returns a new list from row 1 to row 3, columns 1 to 3 within each row; the
        /// setter writes in the same order and needs at least nine entries, or the list indexer
        /// throws.
        /// </summary>
        public List<string> Texte
        {
            get 
            { 
                List<string> strings = new List<string>() { txt11.Text, txt12.Text, txt13.Text,
                                                            txt21.Text, txt22.Text, txt23.Text,
                                                            txt31.Text, txt32.Text, txt33.Text };
                return strings;
            }
            set
            {
                txt11.Text = value[0];
                txt12.Text = value[1];
                txt13.Text = value[2];
                txt21.Text = value[3];
                txt22.Text = value[4];
                txt23.Text = value[5];
                txt31.Text = value[6];
                txt32.Text = value[7];
                txt33.Text = value[8];
            }
        }
    }
}
