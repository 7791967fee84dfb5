/*
 * Holds one parameter row for printing and draws it as a bordered row of columns on the current
 * page. A row is either a parameter with icons, name, value, unit and comment, or a separator that
 * carries only a name. Column widths come from SetWidthArray and measured text widths from
 * SetTextWidth, and Write compares the two per cell to choose full or trimmed text. Parent,
 * Sublevel and HasSiblings drive the tree lines drawn before the name.
 */
using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.PrUtils
{
    public class CPrParameter
    {
        /// <summary>
        /// Column indexes into the width arrays.
        /// </summary>
        public const int NAME_ICON = 0;
        public const int NAME_TEXT = 1;
        public const int SOURCE_ICON = 3;
        public const int VALUE_ICON = 3;
        public const int VALUE_TEXT = 4;
        public const int VALUE_DIM = 5;
        public const int STATUS = 6;
        /// <summary>
        /// Column widths used for drawing, copied in by SetWidthArray; when unset, Write falls back
        /// to 50 per column.
        /// </summary>
        double[] usableWidthArray;
        /// <summary>
        /// Measured text widths per column, compared in Write with the room available in that
        /// column.
        /// </summary>
        double[] m_textWidthArray = new double[7];
        string m_strName = "";
        string m_strValue = "";
        string m_strUnit = "";
        string m_strComment = "";
        bool m_IsSeparator = false;
        Image m_FirstImg = null;
        Image m_SrcImg = null;
        Image m_DataImg = null;
        int m_ID = 0;
        int m_subLevel = 0;
        int m_ParentID;
        CPrParameter m_Parent;
        bool m_HasSiblings = false;


        public CPrParameter()
        {
        }


        public CPrParameter(int id)
        {
            m_ID = id;
        }
        /// <summary>
        /// The text-only constructor marks a separator and stores the text as Name.
        /// </summary>
        public CPrParameter(string strText)
        {
            m_IsSeparator = true;
            m_strName = strText;
        }

        public int Sublevel
        {
            get { return m_subLevel; }
            set { m_subLevel = value; }
        }

        public bool IsSeparator
        {
            get { return m_IsSeparator; }
            set { m_IsSeparator = value; }
        }

        public Image FirstImage
        {
            get { return m_FirstImg; }
            set { m_FirstImg = value; }
        }
        public Image SourceImage
        {
            get { return m_SrcImg; }
            set { m_SrcImg = value; }
        }
        public Image DataImage
        {
            get { return m_DataImg; }
            set { m_DataImg = value; }
        }

        public String Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }
        public String Value
        {
            get { return m_strValue; }
            set { m_strValue = value; }
        }
        public String Unit
        {
            get { return m_strUnit; }
            set { m_strUnit = value; }
        }
        public String Comment
        {
            get { return m_strComment; }
            set { m_strComment = value; }
        }
        public CPrParameter Parent
        {
            get { return m_Parent; }
            set { m_Parent = value; }
        }
        public bool HasSiblings
        {
            get { return m_HasSiblings; }
            set { m_HasSiblings = value; }
        }
        /// <summary>
        /// Out-of-range indexes read as 0, and writes to them are ignored.
        /// </summary>
        public double GetTextWidth(int a_index)
        {
            if (a_index >= 0 && a_index < m_textWidthArray.Length)
                return m_textWidthArray[a_index];
            else
                return 0;
        }
        public void SetTextWidth(int a_index, double a_fValue)
        {
            if (a_index >= 0 && a_index < m_textWidthArray.Length)
                m_textWidthArray[a_index] = a_fValue;
        }

        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        public int ParentID
        {
            get { return m_ParentID; }
            set { m_ParentID = value; }
        }

        /// <summary>
        /// Draws a border rectangle of the item's height across the usable width, then each column
        /// from left to right. Each column advances currPosX by its width, so every cell starts at
        /// the sum of the widths before it.
        /// </summary>
        public void Write(CPrItem item, CPrFixedDocument myDoc)
        {
            CPrFixedPage page = myDoc.CurrentPage;
            page.currPosY -= 1.0;
            Rectangle r = new Rectangle();
            r.Stroke = Brushes.Black;
            r.StrokeThickness= 1;
            page.CR(); 
            r.Width = page.usableWidth;
            r.Height = item.Height; 
            page.ShowUIElement(r, r.Width, r.Height);
            double posx = 0;
            if (usableWidthArray == null) 
            {
                usableWidthArray = new double[] { 50, 50, 50, 50, 50, 50, 50 };
            }

            // A non-null comment, even an empty one, adds a vertical divider after column 5, e.g.
            // at 300 when every column is 50 wide; without a comment the loop only sums widths.
            int cellCount1 = Comment == null ? 5 : 6; // Zelle 0..4 normal, 5 optional (Kommentar)
            for (int i = 0; i < cellCount1; i++)
            {
                posx += usableWidthArray[i];
                if (i == 5)
                    page.WriteLineV(posx, page.currPosY + 1, r.Height - 2, 1);
            }
            page.CR(); 

            if (FirstImage != null)       // Spalte 0: Icon
                page.AddImage(FirstImage, 2, 2);
            page.currPosX += usableWidthArray[0];

            double subPos;
            CPrParameter par1 = this;
            // Draws tree lines from this row up through its parents, one 12-wide slot per level.
            // The innermost slot gets a branch that continues down when this row has siblings and
            // ends otherwise. Outer slots get a straight line only where that ancestor has
            // siblings.
            for (int lev = Sublevel; lev > 0; lev--) // von unten nach oben die notwendigen Leitungen zeichnen
            {
                if (par1 == null)
                    break;
                subPos = 12 * (lev - 1);
                if (lev == Sublevel)
                {
                    if (par1.HasSiblings)
                        ShowTreeImage(page, 3, subPos);
                    else
                        ShowTreeImage(page, 1, subPos);
                }
                else
                {
                    if(par1.HasSiblings) 
                        ShowTreeImage(page, 2, subPos);
                }
                par1 = par1.Parent;
            }
            // The name is indented past the tree slots, e.g. a column width of 150 at Sublevel 2
            // leaves 150 - 4 - 24 = 122 before trimming.
            subPos = Sublevel * 12;
            double cellwidth = usableWidthArray[1] - 4 - subPos;
            if (m_textWidthArray[1] <= cellwidth)
                page.WriteTextRaw(Name, 2 + subPos, 0); // Spalte 1: Text
            else
                page.WriteTextRawTrim(Name, 2 + (int)subPos, 0, cellwidth);
            page.currPosX += usableWidthArray[1];

            if (SourceImage != null)       // Spalte 2: Quelle
                page.AddImage(SourceImage, 2, 2);
            page.currPosX += usableWidthArray[2];

            if (DataImage != null)       // Spalte 3: Data-Icon 
                page.AddImage(DataImage, 2, 2);
            page.currPosX += usableWidthArray[3];

            String val = Value;
            // The value is skipped when it is empty or when the column has no room beyond its
            // 2-unit margin.
            if(val!="" && usableWidthArray[4] > 2)
            { 
                // Spalte 4: Value
                cellwidth = usableWidthArray[4] - 4;
                if (m_textWidthArray[4] <= cellwidth)
                    page.WriteValueRaw(val, usableWidthArray[4] - 4, -2, 0);
                else
                    page.WriteValueRawTrim(val, cellwidth, 2, 0);
            }
            page.currPosX += usableWidthArray[4];

            // The unit cell also subtracts the tree indent from its width.
            cellwidth = usableWidthArray[5] - 4 - subPos;
            if (m_textWidthArray[5] <= cellwidth)
                page.WriteTextRaw(Unit, 2, 0);
            else
                page.WriteTextRawTrim(Unit, 2, 0, cellwidth);
            page.currPosX += usableWidthArray[5];

            if (Comment != null && Comment!="")
            {
                cellwidth = usableWidthArray[6] - 4 - subPos;
                if (m_textWidthArray[6] <= cellwidth)
                    page.WriteTextRaw(Comment, 2, 0);
                else
                    page.WriteTextRawTrim(Comment, 2, 0, cellwidth);
            }
        }

        /// <summary>
        /// Draws one tree connector 6 to the right of the slot: 1 is an end corner, 2 a straight
        /// vertical, and 3 a vertical with a branch; other numbers draw nothing.
        /// </summary>
        public void ShowTreeImage(CPrFixedPage page, int num, double xOffs)
        {
            double sx = page.currPosX + xOffs + 6;
            double sy = page.currPosY + 7;

            switch (num)
            {
                case 1:
                    page.WriteLineV(sx, sy - 6, 7, 1);
                    page.WriteLineH(sx, sy, 6, 1);
                    break;
                case 2:
                    page.WriteLineV(sx, sy - 6, 14, 1);
                    break;
                case 3:
                    page.WriteLineV(sx, sy - 7, 14, 1);
                    page.WriteLineH(sx, sy, 6, 1);
                    break;
            }
        }

        /// <summary>
        /// Keeps its own copy, so later changes to the caller's array do not affect this row; the
        /// cast throws unless a double array is passed.
        /// </summary>
        public void SetWidthArray(Array wArray)
        {
            usableWidthArray = (double[])wArray.Clone();
        }
    }
}
