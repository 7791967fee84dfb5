/*
 * Builds a flat list of print items and renders it onto a fixed document's pages. The item types
 * are directory headings, images, parameter rows, separators, line breaks and page breaks. Callers
 * add items with AddItem, which sets the gap after the previous item, and then call
 * PreparePrinting. PreparePrinting measures items page by page through checkPage and chkItemSize,
 * pulls page ends back so headings and separators stay with what follows, and inserts NEW_PAGE
 * items into the list itself. PrintAllItems then walks the finished list once, drawing each item
 * and advancing by the Height plus vSpaceAfter that layout stored in it. Escalation levels stored
 * on the items carry retry state between repeated page fits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;

using IXRIRIO.TV4DatabasePrinter;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.PrUtils
{
    /// <summary>
    /// One printable entry. Its type selects how the list measures and draws Obj, and its Width,
    /// Height and vSpaceAfter are filled in during layout and read again when printing.
    /// </summary>
    public class CPrItem
    {
        PrItemTypes m_Type;
        object m_Obj;
        int m_Level;
        /// <summary>
        /// Measured size, written by chkItemSize during PreparePrinting; for images, zero means the
        /// size has not been measured yet.
        /// </summary>
        double m_width = 0;
        double m_height = 0;
        protected double m_vSpace_before = 0;
        protected double m_vSpace_after = 0;
        private Size m_minSize = new Size(Double.NaN, Double.NaN);
        private Size m_maxSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
        /// <summary>
        /// Counts how often checkPage found this item overflowing a page; it is reset to 0 whenever
        /// the item fits, and PreparePrinting reads it to decide how to end the page.
        /// </summary>
        private int m_nEscalationLevel = 0;


        public CPrItem(PrItemTypes a_type, object a_myObj, int a_nlevel)
        {
            m_Type = a_type;
            m_Obj = a_myObj;
            m_Level = a_nlevel;
        }


        public PrItemTypes Type
        {
            get { return m_Type; }
        }

        public object Obj
        {
            get { return m_Obj; }
        }

        public int Level
        {
            get { return m_Level; }
        }
        
        public double vSpaceAfter
        {
            get { return m_vSpace_after; }
            set { m_vSpace_after = value; }
        }

        /// <summary>
        /// Only meaningful for string payloads: other objects read as an empty string, and the
        /// setter is ignored unless Obj already holds a string, so an image item cannot be turned
        /// into text.
        /// </summary>
        public String Text
        {
            get 
            {
                if (m_Obj is String)
                    return (String)m_Obj;
                return "";
            }
            set 
            {
                if (m_Obj is String)
                    m_Obj = value;
            }
        }

        public double Width
        {
            get { return m_width; }
            set { m_width = value; }
        }
        public double Height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public Size MinSize
        {
            get { return m_minSize; }
            set { m_minSize = value; }
        }

        public Size MaxSize
        {
            get { return m_maxSize; }
            set { m_maxSize = value; }
        }

        public int EscalationLevel
        {
            get { return m_nEscalationLevel; }
            set { m_nEscalationLevel = value; }
        }

        /// <summary>
        /// Uses the stored size only when both dimensions are non-zero; otherwise the current page
        /// measures Obj, which must then be a FrameworkElement or the cast throws.
        /// </summary>
        public Size ChkImageSize(CPrFixedDocument a_myDoc)
        {
            Size outval = new Size(0,0);
            if(Width != 0 && Height != 0)
            {
                outval.Width = Width;
                outval.Height = Height;
                return outval;
            }
            outval = a_myDoc.CurrentPage.CheckUIElement((FrameworkElement)Obj);
            return outval;
        }

        /// <summary>
        /// Resolves the size the same way as ChkImageSize and draws nothing when the resulting
        /// height is 0; Rectangle payloads go to their own ShowUIElementWithRect overload.
        /// </summary>
        public void PrintImage(CPrFixedDocument a_myDoc)
        {
            Size sz = new Size(0, 0);
            if (Width != 0 && Height != 0)
            {
                sz.Width = Width;
                sz.Height = Height;
            }
            else
                sz = a_myDoc.CurrentPage.CheckUIElement((FrameworkElement)Obj);

            if (sz.Height == 0) 
                return;

            if (Obj is Rectangle)
                a_myDoc.CurrentPage.ShowUIElementWithRect((Rectangle)Obj, sz.Width, sz.Height);
            else
                a_myDoc.CurrentPage.ShowUIElementWithRect((FrameworkElement)Obj, sz.Width, sz.Height);
        }
    }

    /// <summary>
    /// The list order is the print order, and PreparePrinting inserts NEW_LINE and NEW_PAGE entries
    /// into it in place.
    /// </summary>
    public class CPrItemList : List<CPrItem>
    {
        public CPrItemList()
        {
        }

        /// <summary>
        /// Each append sets the spacing after the item before it, so the gap depends on the pair. A
        /// DIRECTORY gets 12 before it unless it follows a page break; otherwise the previous type
        /// decides. For example, an IMAGE followed by a PARAMETER gets 16, but an IMAGE followed by
        /// a DIRECTORY gets 12 because the heading rule returns first. Types not listed keep their
        /// current spacing.
        /// </summary>
        public void AddItem(CPrItem a_item)
        {
            Add(a_item);

            if (Count <= 1)
                return;
            CPrItem last = this[Count - 2];
            if(a_item.Type == PrItemTypes.DIRECTORY && last.Type != PrItemTypes.NEW_PAGE)
            {
                last.vSpaceAfter = 12;
                return;
            }

            switch (last.Type)
            {
                case PrItemTypes.DIRECTORY:
                    last.vSpaceAfter = 8; 
                    break;
                case PrItemTypes.IMAGE:
                    last.vSpaceAfter = 16;
                    break;
                case PrItemTypes.SEPARATOR_ENDE:
                    last.vSpaceAfter = 0;
                    break;
                case PrItemTypes.NEW_PAGE:
                    last.vSpaceAfter = 0;
                    break;
            }
        }
        /// <summary>
        /// Splits the list into pages and returns the page count, or 0 when the user stopped or the
        /// page is too small. Each pass measures from iStart with checkPage and moves the page end
        /// back over trailing headings and separators. It then sizes the page's parameter rows,
        /// registers its headings with the document and inserts a NEW_PAGE at the end. The list
        /// grows while this runs, so indices shift after every insert.
        /// </summary>
        public int PreparePrinting(CPrintDataObject a_PrintData)
        {
            CPrFixedDocument m_myDoc = a_PrintData.myDoc;
            // checkPage measures on CurrentPage, so at least one page must exist before the loop.
            if (m_myDoc.PageList.Count == 0)
                m_myDoc.GetNewPage(CPrFixedDocument.ListTyp.PAGELIST, true);
            double progval = 0;

            CPrParameterList prParList = new CPrParameterList();
            int pages = 0; // Anzahl Seiten
            int iStart = 0, iEnd = 0;

            // Upper bound for the list length: inserted NEW_LINE and NEW_PAGE entries make Count
            // grow, and exceeding twice the print data's item count ends the loop.
            int n1 = 2 * a_PrintData.ItemListe.Count;
            int nrueck = 0;

            while (iEnd < Count)
            {
                // --------------- new page ---------------
                iStart = iEnd;
                pages += 1;
                bool bStop = false;
                iEnd = checkPage(iStart, m_myDoc);
                if (iEnd >= Count)  // main termination condition
                {
                    bStop = true;
                }
                else
                {
                    // Escalation of the overflowing item, read from the print data's item list at
                    // the same index. It is 1 after a first overflow and rises when checkPage
                    // raises it again.
                    nrueck = a_PrintData.ItemListe[iEnd].EscalationLevel;
                    if (nrueck > 3) // something abnormal happened - three-times fails make us to stop!
                    {
                        bStop = true;
                        break;
                    }

                    if (Count > n1)   // safety, the list must not grow endlessly
                    {
                        bStop = true;
                        break;
                    }
                }
                // 
                if (!a_PrintData.PrintDirectly)
                {
                    // --------------- Progressbar -----------------
                    progval = 100 * iEnd / Count;
                    // The percentage is computed in integer arithmetic before it becomes a double,
                    // e.g. iEnd 37 of Count 120 gives 30.
                    a_PrintData.ProgressValue = progval;
                    if (a_PrintData.Stop)
                        return 0;
                }

                // --------------- Escalation Level ---------------
                switch (nrueck)
                {
                    // Level 3 means the item still did not fit after retries; the user is told to
                    // adjust margins and layout stops with 0.
                    case 3:
                        {
                            string s = a_PrintData.Translate("TV4Print.SmallPageAdjustMargins");
                            a_PrintData.MsgBox.Show(s, "", ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning);
                            return 0;
                        }
                    default:
                        break;
                }

                // --- Test auf Aufteilung
                CPrItem lastItem = null;
                bool bAccept = false;
                // At level 2 or at the end of the list, the page end stays exactly where checkPage
                // put it and the backtracking below is skipped.
                if (bStop || nrueck == 2)
                    bAccept = true; // (in case no better termination criterium could be found: e.g.allowing to changing the main margins) accept current line, if no other criterium could be found

                // Moves iEnd back so a page does not end on a heading or separator. A DIRECTORY
                // goes to the next page and ends the check; a SEPARATOR_TEXT goes and the check
                // repeats. A PARAMETER moves back three places, together with the SEPARATOR_TEXT
                // two positions before it and the item between. A NEW_LINE right after a DIRECTORY
                // moves with it. Anything else, or an emptied page, ends the loop.
                while (!bAccept && iEnd - iStart > 0)
                {
                    lastItem = this[iEnd - 1];
                    switch (lastItem.Type)
                    {
                        case PrItemTypes.DIRECTORY:
                            iEnd -= 1;
                            bAccept = true;
                            break;
                        case PrItemTypes.SEPARATOR_TEXT:
                            iEnd -= 1;
                            break;
                        case PrItemTypes.PARAMETER:
                            {
                                if (iEnd - iStart > 2)
                                {
                                    CPrItem it = this[iEnd - 3];
                                    if (it.Type == PrItemTypes.SEPARATOR_TEXT)
                                        iEnd -= 3;
                                    else
                                        bAccept = true;
                                }
                                else
                                    bAccept = true;
                                break;
                            }
                        case PrItemTypes.NEW_LINE:
                            if (iEnd - iStart > 1)
                            {
                                lastItem = this[iEnd - 2];
                                if (lastItem.Type == PrItemTypes.DIRECTORY)
                                    iEnd -= 2;
                                else
                                    bAccept = true;
                            }
                            else
                                bAccept = true;
                            break;
                        default:
                            bAccept = true;
                            break;
                    }
                }

                // Row sizes for all parameters on this page are computed together in one CalcSize
                // call with the usable width and the comment flag.
                prParList.Clear();
                for (int i = iStart; i < iEnd; i++)
                {
                    CPrItem curItem = this[i];
                    if (curItem.Type == PrItemTypes.PARAMETER)
                        prParList.Add((CPrParameter)curItem.Obj);
                }
                if (prParList.Count > 0)
                {
                    bool chkKo = a_PrintData.ChkKommentare;
                    prParList.CalcSize(m_myDoc, a_PrintData.UsableWidth, chkKo, a_PrintData);
                }

                // Registers each heading on this page with its page number; the returned string
                // replaces the heading text, which works because DIRECTORY items hold strings.
                for (int i = iStart; i < iEnd; i++)
                {
                    CPrItem curItem = this[i];
                    if (curItem.Type == PrItemTypes.DIRECTORY)
                    {
                        string totStr = m_myDoc.AddDirectory(curItem.Text, curItem.Level, pages);
                        curItem.Text = totStr;
                    }
                }

                bool breakHere = false;
                if (iEnd < Count)
                {
                    // If the page range came out empty, the item before iEnd is the NEW_PAGE
                    // inserted on the previous pass. Another break there would never advance, so
                    // the user is warned and layout stops.
                    if (iEnd > 0)
                    {
                        CPrItem last = this[iEnd - 1];
                        if (last.Type == PrItemTypes.NEW_PAGE)
                        {
                            string s = a_PrintData.Translate("TV4Print.SmallPageAdjustMargins");
                            MessageBox.Show(s);
                            breakHere = true;
                        }
                    }
                    if (breakHere)
                        break;
                    // The break is inserted at iEnd and iEnd moves past it, so the next pass
                    // starts at the first item that did not fit.
                    Insert(iEnd, new CPrItem(PrItemTypes.NEW_PAGE, null, 0));
                    iEnd += 1;
                }
            }
            return pages;
        }
        /// <summary>
        /// Draws every item in list order; the page bounds only set the progress step. Each drawn
        /// item advances the line by Height plus vSpaceAfter, the values left by PreparePrinting.
        /// </summary>
        public void PrintAllItems(CPrFixedDocument a_myDoc, int a_nfirstPage, int a_nlastPage, CPrintDataObject a_PrintDaten)
        {
            int nErrorCounter = 0;
            a_myDoc.PageList.Clear();
            double vSpace = 0;
            // Progress step per page break, computed in integer arithmetic, e.g. pages 1 to 4 give
            // 100 / 3 = 33; a single page uses 1.
            double progfactor = a_nlastPage > a_nfirstPage ? (100 / (a_nlastPage - a_nfirstPage)) : 1; ;
            double progval = 0;
            a_myDoc.GetNewPage(CPrFixedDocument.ListTyp.PAGELIST, true);

            foreach (CPrItem item in this)
            {
                try
                {
                    switch (item.Type)
                    {
                        case PrItemTypes.DIRECTORY:
                            {
                                string str = (string)item.Obj;
                                a_myDoc.CurrentPage.WriteTextUnderlined(str);
                                vSpace = item.Height + item.vSpaceAfter;
                                a_myDoc.CurrentPage.newLine(vSpace);
                            }
                            break;
                        case PrItemTypes.IMAGE:
                            {
                                item.PrintImage(a_myDoc);
                                vSpace = item.Height + item.vSpaceAfter;
                                a_myDoc.CurrentPage.newLine(vSpace);
                            }
                            break;
                        case PrItemTypes.PARAMETER:
                            {
                                CPrParameter par = (CPrParameter)item.Obj;
                                par.Write(item, a_myDoc);
                                vSpace = item.Height + item.vSpaceAfter;
                                a_myDoc.CurrentPage.newLine(vSpace);
                            }
                            break;
                        case PrItemTypes.SEPARATOR_TEXT:
                        case PrItemTypes.SEPARATOR_ENDE:
                            {
                                a_myDoc.WriteSeparator(item);
                                vSpace = item.Height + item.vSpaceAfter;
                                a_myDoc.CurrentPage.newLine(vSpace);
                            }
                            break;
                        case PrItemTypes.NEW_LINE:
                            {
                                // Skips the line advance at the top of a page so a new page does
                                // not start with a blank gap.
                                if (!a_myDoc.CurrentPage.IsFirstLine())
                                {
                                    vSpace = item.Height + item.vSpaceAfter;
                                    a_myDoc.CurrentPage.newLine(vSpace);
                                }
                                break;
                            }
                        case PrItemTypes.NEW_PAGE:
                            {
                                a_myDoc.GetNewPage(CPrFixedDocument.ListTyp.PAGELIST, true);
                                progval += progfactor;
                                a_PrintDaten.ProgressValue = progval;
                                break;
                            }
                    }
                }
                catch (System.SystemException sysex)
                {
                    // e.g. end separator error, if only parameters to print and they are no images..


                    string msg = "Fehler: " + sysex.Message;
                    // A failing item is replaced by a bold red error line and printing goes on
                    // with the next item; after 50 such errors the method returns, leaving the
                    // rest unprinted.
                    a_myDoc.CurrentPage.newLine();

                    a_myDoc.CurrentPage.WriteTextWithAttr(msg, FontWeights.Bold, Colors.Red);
                    a_myDoc.CurrentPage.newLine();

                    nErrorCounter++;
                    if(nErrorCounter >= 50)
                    {
                        return; // no more error-message-spamming!
                    }
                }
            }
        }

        /// <summary>
        /// Fills the current page from a_nStartIndex and returns the index of the first item that
        /// does not fit, or Count when all fit. Overflowing raises that item's escalation level,
        /// and items that fit are reset to level 0. Before every DIRECTORY it inserts a zero-height
        /// NEW_LINE with 16 of space after, so Count grows while measuring.
        /// </summary>
        private int checkPage(int a_nStartIndex, CPrFixedDocument a_myDoc)
        {
            a_myDoc.CurrentPage.Init();
            double pos_y1 = 0;
            int index = a_nStartIndex; // Startindex
            double usableX = a_myDoc.CurrentPage.RestX;
            double topMargin = 0;
            double hRest = a_myDoc.CurrentPage.RestY - topMargin;

            for (int i = a_nStartIndex; i < Count; i++)
            {
                CPrItem item = this[i];
                if (item.Type == PrItemTypes.DIRECTORY)
                {
                    CPrItem newItem = new CPrItem(PrItemTypes.NEW_LINE, "", item.Level);
                    newItem.Height = 0;
                    newItem.vSpaceAfter = 16;
                    Insert(i, newItem);
                    // The loop index then steps onto the heading itself. The heading is measured
                    // here and again in the common step below, so its height enters pos_y1 twice,
                    // while the inserted NEW_LINE is not measured.
                    Size spdir = chkItemSize(item, a_myDoc);
                    pos_y1 += spdir.Height;
                    i++;
                }

                Size sp = chkItemSize(item, a_myDoc);
                double tolerance = 0;  // additional space per page
                // An image that already overflowed once gets extra room of 20 plus its spacing,
                // e.g. vSpaceAfter 16 allows 36 beyond the page rest.
                if (item.Type == PrItemTypes.IMAGE && item.EscalationLevel == 1)
                    tolerance = 20 + item.vSpaceAfter;
                pos_y1 += sp.Height;
                if (pos_y1 > (hRest + tolerance))
                {
                    item.EscalationLevel += 1;   // increase escalation on retry (done by caller..)
                    return i;
                }

                item.EscalationLevel = 0;   // give us one chance to restore next page to level 0
            }
            return Count;
        }

        /// <summary>
        /// Stores a size on the item according to its type and returns (Width, Height +
        /// vSpaceAfter) read back from the item. The switch only matters for what it writes to the
        /// item, because the last lines overwrite outval in every case.
        /// </summary>
        private Size chkItemSize(CPrItem a_item, CPrFixedDocument a_myDoc)
        {
            Size outval = new Size(0, 0);

            switch (a_item.Type)
            {
                case PrItemTypes.DIRECTORY:
                    {
                        String str = a_item.Text;
                        outval = a_myDoc.CurrentPage.TextSize(str);
                        a_item.Width = outval.Width;
                        a_item.Height = outval.Height + 1;
                        break;
                    }
                case PrItemTypes.IMAGE:
                    {
                        // An already sized image gets a default gap of 20, e.g. 200 by 150 with no
                        // spacing yields a height of 170; otherwise the page measures it.
                        if (a_item.Width > 0 && a_item.Height > 0)
                        {
                            if (a_item.vSpaceAfter == 0)
                                a_item.vSpaceAfter = 20;
                            outval.Width = a_item.Width;
                            outval.Height = a_item.Height + a_item.vSpaceAfter;
                        }
                        else
                        {
                            Size sz = a_item.ChkImageSize(a_myDoc);
                            a_item.Width = sz.Width;
                            a_item.Height = sz.Height;
                        }
                        break;
                    }
                case PrItemTypes.PARAMETER:
                    {
                        // One line of a sample string gives the row height, and the row spans the
                        // rest of the page width.
                        outval = a_myDoc.CurrentPage.TextSize("ABCDE");
                        outval.Width = a_myDoc.CurrentPage.RestX;
                        a_item.Width = outval.Width;
                        a_item.Height = outval.Height + 1;
                        break;
                    }
                case PrItemTypes.SEPARATOR_TEXT:
                    {
                        outval = a_myDoc.CurrentPage.TextSize("ABCDE");
                        outval.Width = a_myDoc.CurrentPage.RestX;
                        a_item.Width = outval.Width;
                        // Text separators get one unit more height than parameter rows and end
                        // separators.
                        a_item.Height = outval.Height + 2;
                        break;
                    }
                case PrItemTypes.SEPARATOR_ENDE:
                    {
                        outval = a_myDoc.CurrentPage.TextSize("ABCDE");
                        outval.Width = a_myDoc.CurrentPage.RestX;
                        a_item.Width = outval.Width;
                        a_item.Height = outval.Height + 1;
                        break;
                    }
                case PrItemTypes.NEW_LINE:
                    {
                        outval.Width = 0;
                        // Line breaks keep their preset height and spacing, e.g. the NEW_LINE
                        // inserted by checkPage gives 0 + 16.
                        outval.Height = a_item.Height + a_item.vSpaceAfter;
                        break;
                    }
                case PrItemTypes.NEW_PAGE:
                    {
                        outval.Width = 0;
                        outval.Height = 0;
                        break;
                    }
                default:
                    {
                        outval.Width = 0;
                        outval.Height = 0;
                        break;
                    }
            }
            outval.Width = a_item.Width;
            outval.Height = a_item.Height + a_item.vSpaceAfter;
            return outval;
        }
    }
}
