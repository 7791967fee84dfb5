/*
 * Holds an ordered list of print parameters and lays out a seven-column table for them. Add links
 * each entry to an earlier entry by ID, and AddSeparator appends heading entries with no parent.
 * CalcSize splits the page width into default column widths. It then measures every entry's name,
 * value, unit and comment on the current page, moves width between columns where text does not
 * fit, and hands the resulting widths to each entry. restArray is shared between CalcSize and
 * GetMaxRestIndex, so GetMaxRestIndex only gives meaningful results while CalcSize is running.
 */
using System.Collections.Generic;
using System.Windows;

using IXRIRIO.TV4DatabasePrinter;

namespace IXRIRIO.PrUtils
{
    public class CPrParameterList : List<CPrParameter>
    {
        private double[] defaultArray;
        private double[] usedArray;
        private double[] restArray;

        /// <summary>
        /// Searches backwards, so if IDs repeat, the latest earlier entry becomes the parent. A
        /// parent ID of 0, or one not yet in the list, leaves Parent as it was, so parents must be
        /// added before their children.
        /// </summary>
        public void Add(CPrParameter a_param, int a_parentID)
        {
            int lCount = this.Count;
            a_param.ParentID = a_parentID;

            if (a_parentID != 0)
            {
                for (int lIndex = lCount - 1; lIndex >= 0; lIndex--)
                {
                    if (this[lIndex].ID == a_parentID)
                    {
                        a_param.Parent = this[lIndex];
                        break;
                    }
                }
            }
            base.Add(a_param);
        }

        public void AddSeparator(string a_strText)
        {
            CPrParameter lParam = new CPrParameter(a_strText);
            base.Add(lParam);
        }


        /// <summary>
        /// Returns false when less than 200 remains after the three fixed 14-wide columns, or when
        /// the summed measured widths stay below the page width; otherwise it returns true. Column
        /// 0 is the indent, 1 the name, 4 the value, 5 the unit and 6 the comment.
        /// </summary>
        public bool CalcSize(CPrFixedDocument a_myDoc, double a_pageWidth, bool a_bPrintComments, CPrintDataObject a_PrintData)
        {
            defaultArray = new double[] { 14, 300, 14, 14, 200, 60, 0 };
            usedArray = new double[7];
            restArray = new double[7];

            double allUsed = 0;                     // Summe wird für sanity-check verwendet

            double lWidth = a_pageWidth;
                allUsed=0;
                defaultArray[0] = 14;
                defaultArray[3] = 14;
                defaultArray[3] = 14;

                // For a page width of 742, 700 remains. With comments, the comment column gets
                // 175, value 196 and unit 105, and the name column takes the remaining 224.
                // Without comments, value gets 210, unit 105 and name 385.
                lWidth -= (3 * 14);     //darf weiter unten nicht durch 100 dividiert werden, absoluter Wert
                if (lWidth < 200)
                {
                    return false;
                }
                if (a_bPrintComments)
                {
                    defaultArray[6] = 25 * lWidth / 100;
                    defaultArray[4] = 28 * lWidth / 100;
                    defaultArray[5] = 15 * lWidth / 100;
                }
                else
                {
                    defaultArray[6] = 0;
                    defaultArray[4] = 30 * lWidth / 100;
                    defaultArray[5] = 15 * lWidth / 100;
                }
                lWidth -= defaultArray[6];
                lWidth -= defaultArray[4];
                lWidth -= defaultArray[5];

                defaultArray[1] = lWidth;
                restArray[0] = defaultArray[0];
                restArray[1] = defaultArray[1];
                restArray[3] = defaultArray[3];
                restArray[3] = defaultArray[3];
                restArray[4] = defaultArray[4];
                restArray[5] = defaultArray[5];
                restArray[6] = defaultArray[6];
            
            // Keeps the widest text per column over all entries, starting from the zeroed
            // usedArray. Each measurement adds 4 as padding and names add 12 per sublevel, while
            // SetTextWidth receives the raw width without padding.
            foreach (CPrParameter lParam in this)
            {
                // rest des schon genutzten Platzes       
                usedArray[0] = defaultArray[0];                                  // Einrückung

                string lStr = lParam.Name;
                Size lSize = a_myDoc.CurrentPage.TextSize(lStr);
                lParam.SetTextWidth(1, lSize.Width);
                lSize.Width += 4;
                if (lParam.Sublevel > 0)
                {
                    lSize.Width += lParam.Sublevel * 12;
                }
                if (lSize.Width > usedArray[1])
                {
                    usedArray[1] = lSize.Width;
                }
                usedArray[3] = defaultArray[3];
                usedArray[3] = defaultArray[3];

                string lStr2 = lParam.Value;
                lSize = a_myDoc.CurrentPage.TextSize(lStr2);
                lParam.SetTextWidth(4, lSize.Width);
                lSize.Width += 4;
                if (lSize.Width > usedArray[4])
                {
                    usedArray[4] = lSize.Width;
                }

                string lStr3 = lParam.Unit;
                lSize = a_myDoc.CurrentPage.TextSize(lStr3);
                lParam.SetTextWidth(5, lSize.Width);
                lSize.Width += 4;
                if (lSize.Width > usedArray[5])
                {
                    usedArray[5] = lSize.Width;
                }
                if (a_bPrintComments)
                {
                    string lStr4 = lParam.Comment;
                    lSize = a_myDoc.CurrentPage.TextSize(lStr4);
                    lParam.SetTextWidth(6, lSize.Width);
                    lSize.Width += 4;
                    if (lSize.Width > usedArray[6])
                    {
                        usedArray[6] = lSize.Width;
                    }
                }
                else
                {
                    usedArray[6] = 0;
                }
            }
            allUsed = 0;
            // dreise benötigt      (nur grobe test ob verwendbare Breite schon reicht
            {
                bool lbSqueezeSort = false;
                // After this loop restArray holds the default width minus the widest measured
                // width. usedArray is reset to the defaults, so the squeeze below adjusts default
                // widths rather than measured ones.
                for (int lIndex = 0; lIndex < 7; lIndex++)
                {
                    allUsed += usedArray[lIndex];           // sanity-check

                    restArray[lIndex] -= usedArray[lIndex];
                    if (restArray[lIndex] < 0)              // es ist eine Spalte breiter als verfuegbar ist
                    {
                        lbSqueezeSort = true;
                    }
                    usedArray[lIndex] = defaultArray[lIndex];
                }
                // Breite ist ausreigend, aber vielleiht nicht genug Restr"aume in bestimmten Spalten , dann muessen anddere Spalten geshrinked werden

                if (lbSqueezeSort)
                {
                    // Columns 0 and 3 are skipped. Each overflowing column takes width one unit at
                    // a time from whichever column has the largest positive rest, until its own
                    // rest is no longer negative or no column has spare width. Example: a name
                    // rest of -2.5 takes three single units and ends at 0.5.
                    for (int lIndex = 0; lIndex < 7; lIndex++)
                    {
                        switch (lIndex)
                        {
                            case 0: continue;
                            case 3: continue;
                        }
                        while (restArray[lIndex] < 0)
                        {
                            int lIndexShrink = GetMaxRestIndex();
                            if (lIndexShrink < 0)
                            {
                                break;
                            }
                            // bewege erst mal 1, rest erfolgt automatisch
                            restArray[lIndexShrink] -= 1;
                            usedArray[lIndexShrink] -= 1;
                            restArray[lIndex] += 1;
                            usedArray[lIndex] += 1;
                        }
                    }
                }




                // All entries receive the same array of column widths, so every row uses one
                // common layout.
                foreach (CPrParameter lParam in this)
                {
                    lParam.SetWidthArray(usedArray);
                }
                if (allUsed < a_pageWidth)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns the column with the largest positive rest, the first one on ties, or -1 when no
        /// rest is above 0, which ends the squeeze loop.
        /// </summary>
        private int GetMaxRestIndex()
        {
            double lMax = 0;
            int lIndex = -1;
            for (int index = 0; index < 7; index++)
            {
                if (restArray[index] > lMax)
                {
                    lMax = restArray[index];
                    lIndex = index;
                }
            }
            return lIndex;
        }

    }
}
