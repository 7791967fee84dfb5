/*
 * Prints a device database in one of three forms: a tree of directories, parameters and
 * separators; a single framework element; or the graphic of a directory that has a SIF. Each print
 * overload first prepares the static CPrintDataObject shared by all printer instances through
 * InitPrintDataObject, then either builds and prints the pages at once or shows the CPrintSetup
 * dialog. The print_n overloads fill that shared object with content and use it without a null
 * check, so they need a print overload (or InitPrintDataObject) to have run before them. The tree
 * variant collects items recursively into ItemListe and ParamListe and computes maxSeiten, while
 * the other two each lay out one page and add it to fullPageList. CMyVisualHost lets a drawn
 * Visual be sized and placed like an element, and CContentItemList gives table-of-contents entries
 * hierarchical numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Printing;
using System.Windows.Xps.Packaging;
using System.Windows.Markup;

using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;

using IXRIRIO.TroFileManager; // To get the description of the device loaded from file.

using IXRIRIO.PrUtils;

namespace IXRIRIO.TV4DatabasePrinter
{
  /// <summary>
  /// Wraps exactly one Visual as the only visual child of a FrameworkElement, so a DrawingVisual
  /// can be given a Width and Height, put into a Border and placed on a page like any other
  /// element.
  /// </summary>
  internal class CMyVisualHost : FrameworkElement
  {
    public CMyVisualHost(Visual a_visual)
    {
      // Creating the collection with this host as parent makes the added visual a child in the
      // visual tree; the two overrides below report it to WPF so that it is rendered.
      m_children = new VisualCollection(this);
      m_children.Add(a_visual);
    }

    protected override int VisualChildrenCount
    {
      get { return m_children.Count; }
    }

    protected override Visual GetVisualChild(int index)
    {
      // The constructor adds a single child, so only index 0 is valid here.
      if (index < 0 || index >= m_children.Count)
      {
        throw new ArgumentOutOfRangeException();
      }
      return m_children[index];
    }

    private VisualCollection m_children;
  }

  public class CTV4DatabasePrinter
  {
    /// <summary>
    /// Static, so every CTV4DatabasePrinter uses the same object; it is created lazily once and
    /// then reset for each job in InitPrintDataObject.
    /// </summary>
    static CPrintDataObject m_PrintDaten = null;
    private CPrintSetup m_printSetup;
    private CPrCoverSheet m_coverSheet;
    /// <summary>
    /// Depth of the node being handled during the addTreeNode recursion: 0 at the start node and
    /// one more for each level of children. It is stored as the level of every collected item.
    /// </summary>
    private int contentLevel;
    /// <summary>
    /// Number of visible, printable nodes found by CountTreeItems; the denominator of the progress
    /// percentage.
    /// </summary>
    private int treeItemCount;
    /// <summary>
    /// Running count of visible nodes handled by addTreeNode, used as the numerator of the progress
    /// percentage.
    /// </summary>
    private int currItemNum;

    #region PUBLIC methods
    public CTV4DatabasePrinter()
    {
    }

    /// <summary>
    /// Sets up the shared print object from the tree node's database. With PRINT_DIRECTLY the pages
    /// are built and printed without any dialog, and nothing is printed if BuildPages returns
    /// false; any other option opens the modal setup dialog with the same object instead.
    /// </summary>
    public void print(IBaseTreeNode a_treeNode, CTroProjectData a_projectData, ITV4ParameterImageProvider a_parameterImageProvider, TPrintOptions a_printOptions)
    {
      InitPrintDataObject(a_treeNode.treeItemDirectory.database);

      m_PrintDaten.InitParentData(this, a_treeNode, a_projectData, a_parameterImageProvider, a_printOptions);

      if (a_printOptions == TPrintOptions.PRINT_DIRECTLY)
      {
        if (!m_PrintDaten.BuildPages())
        {
          return;
        }
        m_PrintDaten.PrintPages();
      }
      else
      {
        m_printSetup = new CPrintSetup(m_PrintDaten);
        // The dialog's Owner is set only when a WPF application with a main window exists.
        if (Application.Current != null && m_printSetup != Application.Current.MainWindow)
        {
          m_printSetup.Owner = Application.Current.MainWindow;
        }
        m_printSetup.ShowDialog();
        // ShowDialog blocks until the dialog closes, so the reference is no longer needed after
        // it.
        m_printSetup = null;
      }
    }

    /// <summary>
    /// Same flow as the tree overload, but for one element whose database is passed in directly.
    /// </summary>
    public void print(FrameworkElement a_frameworkElement, IBaseDatabase a_database, TPrintOptions a_printOptions)
    {
      InitPrintDataObject(a_database);

      m_PrintDaten.InitParentData(this, a_frameworkElement, a_database, a_printOptions);

      if (a_printOptions == TPrintOptions.PRINT_DIRECTLY)
      {
        if (!m_PrintDaten.BuildPages())
        {
          return;
        }
        m_PrintDaten.PrintPages();
      }
      else
      {
        m_printSetup = new CPrintSetup(m_PrintDaten);
        if (Application.Current != null && m_printSetup != Application.Current.MainWindow)
        {
          m_printSetup.Owner = Application.Current.MainWindow;
        }
        m_printSetup.ShowDialog();
        m_printSetup = null;
      }
    }

    /// <summary>
    /// Same flow again, for a directory whose SIF graphic is to be printed.
    /// </summary>
    public void print(CTV4Directory a_directoryWithSIF, IBaseDatabase a_database, TPrintOptions a_printOptions)
    {
      InitPrintDataObject(a_database);

      m_PrintDaten.InitParentData(this, a_directoryWithSIF, a_database, a_printOptions);

      if (a_printOptions == TPrintOptions.PRINT_DIRECTLY)
      {
        if (!m_PrintDaten.BuildPages())
        {
          return;
        }
        m_PrintDaten.PrintPages();
      }
      else
      {
        m_printSetup = new CPrintSetup(m_PrintDaten);
        if (Application.Current != null && m_printSetup != Application.Current.MainWindow)
        {
          m_printSetup.Owner = Application.Current.MainWindow;
        }
        m_printSetup.ShowDialog();
        m_printSetup = null;
      }
    }

    /// <summary>
    /// Fills the shared object for a tree print: header lines, cover sheet, every visible printable
    /// item below a_treeNode, and the total page count in maxSeiten.
    /// </summary>
    public void print_n(IBaseTreeNode a_treeNode, CTroProjectData a_projectData, ITV4ParameterImageProvider a_parameterImageProvider, TPrintOptions a_printOptions)
    {
      // Startup-Parameter bereitstellen
      m_PrintDaten.MakeNewItemList();
      // New lists ensure that items and parameters from an earlier job on the shared object are
      // not printed again.
      m_PrintDaten.MakeNewParamList();

      string filePath = m_PrintDaten.fullFileName;
      string fileName = System.IO.Path.GetFileName(filePath);

      // a_treeNode has to be a CTV4DirectoryTreeNode; any other node type throws
      // InvalidCastException here.
      CTV4DirectoryTreeNode currentNode = (CTV4DirectoryTreeNode)a_treeNode;
      string strGeraetetyp = Geraetetyp(currentNode);

      string strGeräteBezeichnung = m_PrintDaten.Translate("TV4Print.Geraetetyp");
      string strDateiname = m_PrintDaten.Translate("TV4Print.Dateiname");

      // Both lines are set through static members of CPrFixedPage, not on a particular page
      // instance.
      CPrFixedPage.SetLine1(strGeräteBezeichnung + ": " + strGeraetetyp);
      CPrFixedPage.SetLine2(strDateiname + ": " + fileName);

      IBaseDatabase database = a_treeNode.treeItemDirectory.database;

      // GetCurrentLevel throws when the database's user level is not in its level table, which
      // ends the whole job here.
      string idx_dbTxt = GetCurrentLevel(database);
      m_PrintDaten.myDoc.UserLevel = idx_dbTxt;	// String
      string strCurrentVersion = database.versionTable.currentVersionName;
      // If the database carries no ApplicationRemoteControl value, the version stays empty;
      // InitPrintDataObject handles the same lookup with a null check.
      IApplicationRemoteControl iApp = database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
      string strAppVersion = (iApp != null) ? iApp.getVersionInfo().tv4VersionText : ""; // Version der Applikation 


      // The cover sheet is filled before any tree items are collected.
      m_coverSheet = new CPrCoverSheet(this, m_PrintDaten, a_projectData);
      m_coverSheet.GeraeteName = strGeraetetyp;
      m_coverSheet.GeraeteModul = strCurrentVersion;
      m_coverSheet.AppVersion = strAppVersion;

      m_coverSheet.FillCoverPages();

      // ProgressBar 
      treeItemCount = 0;
      // The count has to exist before the collection starts, because addTreeNode divides by it to
      // get the progress percentage.
      CountTreeItems(a_treeNode);
      if (!m_PrintDaten.PrintDirectly)
      {
        // Progress is reported only when printing goes through the dialog, not when printing
        // directly.
        m_PrintDaten.ProgressValue = 1;
      }

      // Alle Items aus dem Baum einsammeln.
      currItemNum = 0;
      addTreeNode(a_treeNode, a_parameterImageProvider, m_PrintDaten.myDoc);
      // A stop request made during collection ends the method here, before maxSeiten is computed.
      if (m_PrintDaten.Stop)
      {
        return;
      }

      int itemCount = 0;
      itemCount = m_PrintDaten.ItemListe.Count;
      if (itemCount > 0)
      {
        // PreparePrinting returns the number of pages the items need; only when that is positive
        // are the content and cover counts added. Example: 12 item pages, ContentList count 1 and
        // CoverList count 2 give maxSeiten 15. With no items at all, maxSeiten is 0.
        m_PrintDaten.maxSeiten = m_PrintDaten.ItemListe.PreparePrinting(m_PrintDaten);
        if (m_PrintDaten.maxSeiten > 0)
        {
          m_PrintDaten.maxSeiten = m_PrintDaten.maxSeiten + m_PrintDaten.myDoc.ContentList.Count() + m_PrintDaten.myDoc.CoverList.Count;
        }
      }
      else
      {
        m_PrintDaten.maxSeiten = 0;
      }
    }

    /// <summary>
    /// Lays out one page: a title taken from the database root directory, the element framed and
    /// drawn at a size that fits the rest of the page, and a footer line; the page is then added to
    /// fullPageList.
    /// </summary>
    public void print_n(FrameworkElement a_frameworkElement, IBaseDatabase a_database, TPrintOptions a_printOptions)
    {
      string strGeraetetyp = a_database.currentTreeTable.rootNode.treeItemDirectory.name;

      string strTitle = strGeraetetyp;

      // Placeholders only; CheckMinMax overwrites both with the element's own MinWidth/MinHeight
      // and MaxWidth/MaxHeight.
      Size sizeInfinity = new Size(double.NaN, double.NaN);
      Size maxSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

      string strGeräteBezeichnung = m_PrintDaten.Translate("TV4Print.Geraetetyp");
      string strDateiname = m_PrintDaten.Translate("TV4Print.Dateiname");
      CPrFixedPage.SetLine1(strGeräteBezeichnung + ": " + strGeraetetyp);
      CPrFixedPage.SetLine2(strDateiname + ": " + m_PrintDaten.fullFileName);

      CPrFixedDocument fixedDoc = m_PrintDaten.myDoc;

      CPrFixedPage myFixedPage = fixedDoc.GetNewPage(CPrFixedDocument.ListTyp.SINGLELIST, true);

      // The gap above the title is 30 in landscape and 100 in portrait.
      if (m_PrintDaten.Landscape)
      {
        myFixedPage.newLine(30);
      }
      else
      {
        myFixedPage.newLine(100);
      }
      myFixedPage.TitleLeftUnderlined(strTitle);
      myFixedPage.newLine(40);

      // The space still free on the page below the title is the starting size of the element.
      double restX = myFixedPage.RestX;
      double restY = myFixedPage.RestY;

      Size size = new Size(restX, restY);

      // CheckMinMax may enlarge the size to the element's minimum or shrink it to its maximum, and
      // returns the adjusted size through the ref parameter.
      bool bUseMinMax = CheckMinMax(a_frameworkElement, ref size, ref sizeInfinity, ref maxSize);

      restX = size.Width;
      restY = size.Height;

      // Passt das element nicht auf die Seite, so verkleinern wir die Gesamtgrafik und deren Einzelteile.

      if (restY > myFixedPage.RestY)
      {
        // A minimum height can push the height past the space left on the page, so the height is
        // clamped back to it; the width is not clamped.
        restY = myFixedPage.RestY;
      }

      Thickness margin = a_frameworkElement.Margin;
      // The element gets the free area minus its margins. Example: restX 500 with left and right
      // margins of 10 gives a width of 480.
      Size elementSize = new Size(restX - margin.Left - margin.Right, restY - margin.Top - margin.Bottom);
      a_frameworkElement.Width = elementSize.Width;
      a_frameworkElement.Height = elementSize.Height;

      // Right and bottom margins are dropped because Width and Height already exclude them; left
      // and top still offset the content.
      a_frameworkElement.Margin = new Thickness(margin.Left, margin.Top, 0, 0);

      // Layout is forced at the new size so that the element has been measured and arranged before
      // the VisualBrush below captures it.
      a_frameworkElement.Measure(elementSize);
      a_frameworkElement.Arrange(new Rect(elementSize));
      a_frameworkElement.InvalidateVisual();
      a_frameworkElement.UpdateLayout();

      // With Stretch None, top-left alignment and an absolute viewbox starting at 0,0 of size
      // restX by restY, the element is shown unscaled from its top-left corner and clipped to the
      // rectangle.
      VisualBrush vb = new VisualBrush(a_frameworkElement);
      vb.AlignmentX = AlignmentX.Left;
      vb.AlignmentY = AlignmentY.Top;
      vb.Stretch = Stretch.None;
      vb.AutoLayoutContent = true;

      // A rectangle with a 1-unit black stroke, filled with the brush, frames the captured
      // element.
      Rectangle rect = new Rectangle();
      rect.Stroke = Brushes.Black;
      rect.StrokeThickness = 1;
      rect.Width = restX;
      rect.Height = restY;

      vb.ViewboxUnits = BrushMappingMode.Absolute;
      vb.Viewbox = new Rect(new Point(0, 0), new Size(restX, restY));

      rect.Fill = vb;
      myFixedPage.ShowUIElement(rect, restX, restY);

      // Eine Fußzeile mit Datum, Uhrzeit und Seitenzahl einfügen.
      // (Seite aber noch nicht in das Document eintragen)

      string datumZeit = CTextUtils.GetDateTimeString(System.DateTime.Now, m_PrintDaten.Language.ToLowerInvariant());
      // The date and time text comes from CTextUtils using the lower-cased print language; the SIF
      // variant below formats the date with the current culture instead.
      string strDatumUhrzeit = m_PrintDaten.Translate("TV4Print.DatumUhrzeit") + ": " + datumZeit;
      string strSeite = strDatumUhrzeit + "       " + m_PrintDaten.Translate("TV4Print.Seite") + " ";
      myFixedPage.FootPagination(strSeite, 1, 1, GetCurrentLevel(a_database));

      // Seite in eine Seitenliste einfügen
      m_PrintDaten.fullPageList.Add(myFixedPage);
    } // Ende print_n nur ein element

    /// <summary>
    /// Lays out one page holding a SIF graphic: a title taken from the directory's current language
    /// name, the graphic drawn into a framed area, and a footer line; the page is then added to
    /// fullPageList.
    /// </summary>
    public void print_n(CTV4Directory a_directoryWithSIF, IBaseDatabase a_database, TPrintOptions a_printOptions)
    {
      // Startup-Parameter bereitstellen
      string strGeraetetyp = a_database.currentTreeTable.rootNode.treeItemDirectory.name;
                      
      string strGeräteBezeichnung = m_PrintDaten.Translate("TV4Print.Geraetetyp");
      string strDateiname = m_PrintDaten.Translate("TV4Print.Dateiname");
      CPrFixedPage.SetLine1(strGeräteBezeichnung + ": " + strGeraetetyp);
      CPrFixedPage.SetLine2(strDateiname + ": " + m_PrintDaten.fullFileName);

      string strLevel = a_directoryWithSIF.currentLanguageName;

      CPrFixedDocument fixedDoc = m_PrintDaten.myDoc;
      CPrFixedPage myFixedPage = fixedDoc.GetNewPage(CPrFixedDocument.ListTyp.SINGLELIST, true);

      if (m_PrintDaten.Landscape)
      {
        myFixedPage.newLine(30);
      }
      else
      {
        myFixedPage.newLine(100);
      }
      myFixedPage.TitleLeftUnderlined(strLevel);
      myFixedPage.newLine(40);

      double restX = myFixedPage.RestX;
      double restY = myFixedPage.RestY;
            
      // Passt das element nicht auf die Seite, so verkleinern wir die Gesamtgrafik und deren Einzelteile.

      if (restY > myFixedPage.RestY)
      {
        restY = myFixedPage.RestY;
      }

      // The DrawingContext has to be closed before the visual's content is used; the SIF draws
      // into an area 2 units smaller than the free space so the border fits.
      Visual visual = new DrawingVisual();
      DrawingContext drawingContext = ((DrawingVisual)visual).RenderOpen();
      a_directoryWithSIF.sifGUI.print(drawingContext, new Rect(new Size(restX - 2, restY - 2))); // we can calculate min size (for merging of texts) without border
      drawingContext.Close();

      // A Border with a 1-unit stroke and 1-unit left and top padding wraps the visual host, and
      // its outer size is set to the whole free area.
      FrameworkElement FE = new Border() 
      {
        BorderBrush = Brushes.Black, 
        BorderThickness = new Thickness(1), 
        Child = new CMyVisualHost(visual),
        Padding = new Thickness(1,1,0,0)
      };
      FE.Width = restX;
      FE.Height = restY;

      myFixedPage.ShowUIElement(FE, restX, restY);

      // Eine Fußzeile mit Datum, Uhrzeit und Seitenzahl einfügen.
      // (Seite aber noch nicht in das Document eintragen)

      string strDatum = System.DateTime.Now.ToString("g", CultureInfo.CurrentCulture);

      // The "g" format gives the current culture's short date and short time pattern.
      string strDatumUhrzeit = m_PrintDaten.Translate("TV4Print.DatumUhrzeit") + ": " + strDatum;
      string strSeite = strDatumUhrzeit + "       " + m_PrintDaten.Translate("TV4Print.Seite") + " ";
      myFixedPage.FootPagination(strSeite, 1, 1, GetCurrentLevel(a_database));

      // Seite in eine Seitenliste einfügen
      m_PrintDaten.fullPageList.Add(myFixedPage);
    } // Ende print_n nur SIF

    #endregion

    #region PRIVATE methods

		// Diese Methode wird rekursiv für jeden Knoten aufgerufen.
		private void addTreeNode( IBaseTreeNode a_treeNode, ITV4ParameterImageProvider a_parameterImageProvider, CPrFixedDocument myDoc)
		{
			// Called once for every node, depth first: a visible node is turned into an item
			// according to its type, and then all its children are visited, including those of an
			// invisible node. A directory that is not printable returns before its children are
			// visited, so its whole subtree is left out. Any other item type throws
			// ArgumentException.
			CPrFixedPage currentPage = myDoc.CurrentPage;
			if (a_treeNode.isItemVisible)
			{
				switch (a_treeNode.treeItemType)
				{
				case IXRIRIO.CoreObjects.TTreeItemTypes.DIRECTORY:

					// Diese Prüfung ist für Sammelgeräte relevant:
					if (!((CTV4DirectoryTreeNode)a_treeNode).directoryType.isPrintable)
						return;
					addDirectory(a_treeNode.treeItemDirectory, myDoc);
					break;

				case IXRIRIO.CoreObjects.TTreeItemTypes.PARAMETER:
					addParameter(a_treeNode, a_parameterImageProvider, myDoc);
					break;

				case IXRIRIO.CoreObjects.TTreeItemTypes.SEPARATOR:
					addSeparator(a_treeNode.treeItemSeparator, myDoc);
					break;

				default:
					// es gibt keine anderen TypeIds
					throw new System.ArgumentException();
				}

				// ProgressValue setzen
				if (!m_PrintDaten.PrintDirectly)
				{
					// Progress is updated on every 50th handled item. Example: item 150 of 600
					// sets the progress to 25. Returning on Stop skips only this node's children;
					// the caller's loop goes on with the remaining siblings, which check Stop
					// again at the next multiple of 50.
					if (++currItemNum % 50 == 0)
					{
						m_PrintDaten.ProgressValue = 100 * currItemNum / (double)treeItemCount;
						if (m_PrintDaten.Stop)
						{
							return;
						}
					}
				}
			}

			// contentLevel is raised around each child call, so every item gets its depth below
			// the start node.
			for (int n = 0; n < a_treeNode.childNodes.Count; ++n)
			{
				contentLevel++;
				addTreeNode(a_treeNode.childNodes[n], a_parameterImageProvider, myDoc);
				contentLevel--;
			}
		}

    /// <summary>
    /// Creates the shared object on first use and resets it for a new job: pages rebuilt, start
    /// page 1, message box provider, translation resources, language, and a shortened file name.
    /// </summary>
    private void InitPrintDataObject(IBaseDatabase a_database)
    {
      if (m_PrintDaten == null)
      {
        m_PrintDaten = new CPrintDataObject();
      }
      // The shared print data object starts each job with no pages and no page range of an earlier one.
      m_PrintDaten.Rebuild();
      m_PrintDaten.iPrintFromPage = 1;

      // The cast throws InvalidCastException if the stored value has another type; a missing
      // (null) value is assigned as null.
      m_PrintDaten.MsgBox = (IMessageBoxProvider)a_database.getAdditionalValue("MessageBoxProvider");

      // Language resources are loaded only while translation is not enabled, so the shared object
      // keeps an existing manager on later jobs.
      if (!m_PrintDaten.TranslateEnabled)
      {
        CWPFLanguageResourceManager resMgr = new CWPFLanguageResourceManager("TrovisView4DatabasePrinterLanguage.xml");
        m_PrintDaten.ResMgr = resMgr;
      }

      // Einstellen und Prüfen der aktuellen Sprache (sonst Default)
      string strLanguage = a_database.language;
      m_PrintDaten.Language = strLanguage;
      m_PrintDaten.CheckLanguage();

      IApplicationRemoteControl iApp = a_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
      // Only the file name part of the path is kept. Names longer than 70 characters are cut to 70
      // and get "...", so a 90-character name becomes 73 characters.
      if (iApp != null && iApp.fileName != null && iApp.fileName != "")
      {
        m_PrintDaten.fullFileName = System.IO.Path.GetFileName(iApp.fileName);
        if (m_PrintDaten.fullFileName.Length > 70) // Dateiname abschneiden, falls er zu lang ist
        {
          m_PrintDaten.fullFileName = m_PrintDaten.fullFileName.Substring(0, 70) + "...";
        }
      }
    }

    private void PrepareHeader()
    {
      return;
    }

    /// <summary>
    /// Walks up parentTreeNode links to the root and returns the root directory's name. Every
    /// ancestor is cast to CTV4DirectoryTreeNode, so a parent of another type throws
    /// InvalidCastException.
    /// </summary>
    private string Geraetetyp(CTV4DirectoryTreeNode currentNode)
    {
      // geht von dem übergebenen Node nach oben, bis Directory-Root erreicht ist.
      CTV4DirectoryTreeNode parentNode = currentNode;
      while (parentNode.parentTreeNode != null)
      {
        parentNode = (CTV4DirectoryTreeNode)parentNode.parentTreeNode;
      }
      // Directory-Root ist erreicht:

      string currentName = parentNode.treeItemDirectory.name; // Diese muss das Gerätecaption enthalten 
      return currentName;
    }

    /// <summary>
    /// Returns an empty string when there is no current tree table or no root node; otherwise it
    /// returns the root directory's name.
    /// </summary>
    private string GetFullName(IBaseDatabase a_database)
    {
      if (a_database.currentTreeTable == null)
      {
        return "";
      }
      IBaseDirectoryTreeNode root = (IBaseDirectoryTreeNode)a_database.currentTreeTable.rootNode;
      if (root == null)
      {
        return "";
      }
      return root.treeItemDirectory.name;
    }

    /// <summary>
    /// Uses the same filter as addTreeNode: a non-printable directory and its whole subtree are not
    /// counted, and an invisible node is not counted although its children are.
    /// </summary>
    private void CountTreeItems(IBaseTreeNode a_treeNode)
    {
      // Because && short-circuits, the cast is evaluated only for DIRECTORY nodes.
      if ((a_treeNode.treeItemType == TTreeItemTypes.DIRECTORY) && !((CTV4DirectoryTreeNode)a_treeNode).directoryType.isPrintable)
        return;

      if (a_treeNode.isItemVisible)
      {
        treeItemCount++;
      }
      for (int n = 0; n < a_treeNode.childNodes.Count; ++n)
      {
        CountTreeItems(a_treeNode.childNodes[n]);
      }
    }


    /// <summary>
    /// A separator with a name becomes a SEPARATOR_TEXT item. An empty name becomes SEPARATOR_ENDE
    /// with empty text. A null name is not equal to "", so it becomes SEPARATOR_TEXT with null
    /// text.
    /// </summary>
    private void addSeparator(IBaseSeparator a_BaseSeparator, CPrFixedDocument myDoc)
    {
      if (a_BaseSeparator.name != "")
      {
        m_PrintDaten.ItemListe.AddItem(new CPrItem(PrItemTypes.SEPARATOR_TEXT, a_BaseSeparator.name, contentLevel));
      }
      else
      {
        m_PrintDaten.ItemListe.AddItem(new CPrItem(PrItemTypes.SEPARATOR_ENDE, "", contentLevel));
      }
    }

    /// <summary>
    /// Builds a CPrParameter with images, value, unit and optional comment, then registers it
    /// twice: in ParamListe under its nearest parameter ancestor's id, and in ItemListe as a
    /// PARAMETER item at the current depth.
    /// </summary>
    private void addParameter(IBaseTreeNode a_ParameterTreeNode, ITV4ParameterImageProvider a_parameterImageProvider, CPrFixedDocument myDoc)
    {
      IBaseParameter BaseParameter = a_ParameterTreeNode.treeItemParameter;
      IBaseParameter superListParameter = null;
      IBaseTreeNode curTreeNode = a_ParameterTreeNode; // Akt. Node an der Spitze der zurück laufenden Kette
      bool hasSiblings = false;

      int indexId = curTreeNode.id;
      int lastParameterId = 0; // Parent-Id des letzten (rückw. zur Wurzel gesehen) Parameters
      int sublevel = 0;

      // Climbs while the parent is a parameter node. sublevel counts parameter ancestors, and
      // lastParameterId is the id of the nearest one (0 if there is none). Example: a parameter
      // under parameter 42, which sits under a directory, ends with sublevel 1 and lastParameterId
      // 42.
      while (curTreeNode.parentTreeNode is CTV4ParameterTreeNode)
      {
        sublevel++; // Verschachtelungstiefe
        curTreeNode = curTreeNode.parentTreeNode;
        if (superListParameter == null) // dieses Sublevel noch nicht erreicht
        {
          superListParameter = curTreeNode.treeItemParameter;
          lastParameterId = superListParameter.id;
        }
        bool last = false;
        // Checked only at the direct parent: hasSiblings is true when some child follows the
        // current node, matched by id. Example: with child ids 5, 7, 9, node 7 gets true and node
        // 9 gets false.
        if (sublevel == 1)
        {
          foreach (IBaseTreeNode nd in curTreeNode.childNodes) // Gibt es nach dem akt. Node noch weitere Söhne ?
          {
            if (last)
            {
              hasSiblings = true;
              break; 
            }
            if (nd.id == indexId) // kommt der akt. Node
              last = true;
          }
        }
      } // Ende: Zweigmarkierung setzen.

      CPrParameter theItem = new CPrParameter();
      theItem.HasSiblings = hasSiblings;

      // Parameter-Bild
      ImageSource params_img = a_parameterImageProvider.getParameterOverlayImage(a_ParameterTreeNode);
      // The overlay image is preferred and the plain parameter image is the fallback. Either one
      // is shown at 10 by 10; if neither exists, FirstImage stays unset.
      if (params_img != null)
      {
        theItem.FirstImage = new System.Windows.Controls.Image()
        {
          Source = params_img,
          Height = 10,
          Width = 10
        };
      }
      else
      {
        params_img = a_parameterImageProvider.getParameterImage(a_ParameterTreeNode);
        if (params_img != null)
        {
          theItem.FirstImage = new System.Windows.Controls.Image()
          {
            Source = params_img,
            Height = 10,
            Width = 10
          };
        }
      }

      // Datenquellen-Bild
      ImageSource source_img = a_parameterImageProvider.getDataSourceOverlayImage(a_ParameterTreeNode);
      // The same fallback is used for the data source image. The plain image is requested with
      // false, and its connected output is not used here.
      if (source_img != null)
      {
        theItem.SourceImage = new System.Windows.Controls.Image()
        {
          Source = source_img,
          Height = 10,
          Width = 10
        };
      }
      else
      {
        bool connected;
        source_img = a_parameterImageProvider.getDataSourceImage(a_ParameterTreeNode, false, out connected);
        if (source_img != null)
        {
          theItem.SourceImage = new System.Windows.Controls.Image()
          {
            Source = source_img,
            Height = 10,
            Width = 10
          };
        }
      }

      // The value image has no fallback and is set only when the provider returns one.
      ImageSource dataImage = a_parameterImageProvider.getParameterValueImage(a_ParameterTreeNode);
      if (dataImage != null)
      {
        theItem.DataImage = new System.Windows.Controls.Image()
        {
          Source = dataImage,
          Height = 10,
          Width = 10
        };
      }

      theItem.ID = BaseParameter.id; // ParamID vom Gerät 
      theItem.Sublevel = sublevel; // SubLevel für das Layout (s.o.)
      theItem.Name = BaseParameter.name;

      theItem.Value = BaseParameter.getProcessed();

      theItem.Unit = BaseParameter.unit;

      // Comments are taken only when the comment option is on; otherwise the comment is explicitly
      // null.
      if (m_PrintDaten.ChkKommentare)
      {
        theItem.Comment = BaseParameter.comment;
      }
      else
      {
        theItem.Comment = null;
      }

      // CPrParameter in die "myDoc"-Klassenstruktur einfügen.
      m_PrintDaten.ParamListe.Add(theItem, lastParameterId);

      // Ein CItem mit ItemType PARAMETER in die "myDoc"-Klassenstruktur einfügen.
      m_PrintDaten.ItemListe.AddItem(new CPrItem(PrItemTypes.PARAMETER, theItem, contentLevel));
    }
 
    /// <summary>
    /// Works out a standard graphic box that is half as tall as it is wide and fits the current
    /// page, renders the directory into it (as a SIF drawing or through its view), then adds a
    /// DIRECTORY heading item and, if a graphic was made, an IMAGE item with its size limits.
    /// </summary>
    private void addDirectory(IBaseDirectory a_BaseDirectory, CPrFixedDocument myDoc)
    {
      CTV4Directory BaseDirectory = (CTV4Directory)a_BaseDirectory;

      Visual visual = null; // now both are graphics with metafiles --> we can clone the graphics with a different size if needed.
      FrameworkElement FE = null;

      // Die Seitengrenzen haben sich beim Schreiben in eine Seite geändert. Vor dem Schreiben immer die Sollwerte neu herstellen.
      double writeStandardXPage = myDoc.CurrentPage.usableWidth - 3.0;
      // Example: usableWidth 603 gives a box 600 wide and 300 high.
      double writeStandardYPage = writeStandardXPage / 2.0;

      Size normalSize = new Size(double.NaN, double.NaN);
      Size maxSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

      if (myDoc.CurrentPage != null)
      {
        // At least 200 units of page height are kept free. Example: usableHeight 450 with a box
        // height of 300 gives a height of 250 and a width of 500; the width check below then
        // halves the height again if the page is narrower than that.
        if (myDoc.CurrentPage.usableHeight < writeStandardYPage + 200.0)
        {
          writeStandardYPage = myDoc.CurrentPage.usableHeight - 200.0;
          writeStandardXPage = 2.0 * writeStandardYPage;
        }

        if (myDoc.CurrentPage.usableWidth < writeStandardXPage)
        {
          writeStandardXPage = myDoc.CurrentPage.usableWidth;
          writeStandardYPage = writeStandardXPage / 2.0;
        }
      }

      // When the graphics option is off, no graphic is rendered and only the heading item can be
      // added.
      if(m_PrintDaten.ChkGrafiken)
      {
        if (BaseDirectory.hasSIF) // Darstellung ist ein SIF
        {
          visual = new DrawingVisual();
          DrawingContext drawingContext = ((DrawingVisual)visual).RenderOpen();

          // The SIF's minimum print height can raise the box height, up to the page's
          // usableHeight; the width stays the same.
          var minPrintSize = BaseDirectory.sifGUI.getMinPrintSize();
          if (minPrintSize.Height > writeStandardYPage)
          {
            writeStandardYPage = Math.Min(myDoc.CurrentPage.usableHeight, minPrintSize.Height);
          }

          BaseDirectory.sifGUI.print(drawingContext, new Rect(new Size(writeStandardXPage, writeStandardYPage)));
          drawingContext.Close();

          FE = new CMyVisualHost(visual);
          FE.Width = writeStandardXPage;
          FE.Height = writeStandardYPage;
        }
        else // Darstellung ist ein CVI oder irgendein user-defined directory.
        {
          // The content comes from invoking the directory's public method named "view" through
          // reflection. If getContent returns null, no graphic item is added.
          CBaseViewContentPresenter viewPresenter = new CBaseViewContentPresenter();
          viewPresenter.setDatabase(BaseDirectory.database as CTV4BaseDatabase);
          viewPresenter.executeViewFunction(BaseDirectory.GetType().GetMethod("view"), BaseDirectory);
          FrameworkElement FEz = viewPresenter.getContent();

          if (FEz != null)
          {
            Size writeStandardPage = new Size(writeStandardXPage, writeStandardYPage);

            // Wenn der Benutzer ein MinWidth, MinHeight, MaxWidth oder MaxHeight konfiguriert hat, dann ...
            bool bUseMinMax = CheckMinMax(FEz, ref writeStandardPage, ref normalSize, ref maxSize);

            // The box takes the size after CheckMinMax, so any minimum or maximum configured on
            // the view element wins over the standard size.
            writeStandardXPage = writeStandardPage.Width;
            writeStandardYPage = writeStandardPage.Height;

            FEz.Width = writeStandardXPage;
            FEz.Height = writeStandardYPage;

            // Layout is forced so the element has been arranged at the box size before the
            // VisualBrush captures it.
            FEz.Measure(new Size(writeStandardXPage, writeStandardYPage));
            FEz.Arrange(new Rect(new Size(writeStandardXPage, writeStandardYPage)));
            FEz.InvalidateVisual();
            FEz.UpdateLayout();

            VisualBrush vb = new VisualBrush(FEz);
            vb.Stretch = Stretch.None;
            Rectangle rect = new Rectangle();
            rect.Fill = vb;

            rect.Width = writeStandardXPage;
            rect.Height = writeStandardYPage;
            FE = rect;
          }
        }
      }
      
      // Directory in die Itemlist Einsammeln.
      if (contentLevel > 0) // Nicht den allerersten Node (Geraet) generieren
      {
        // The node at depth 0 gets no heading item.
        m_PrintDaten.ItemListe.AddItem(new CPrItem(PrItemTypes.DIRECTORY, a_BaseDirectory.name, contentLevel));
      }

      // normalSize and maxSize are set only by CheckMinMax in the view branch. For a SIF graphic
      // they keep NaN and positive infinity.
      if (FE != null && m_PrintDaten.ChkGrafiken) // Grafik-Item mit den Maßen einsammeln
      {
        CPrItem item = new CPrItem(PrItemTypes.IMAGE, FE, contentLevel);
        item.Width = FE.Width;
        item.Height = FE.Height; // Standardisierte Höhe.
        item.MinSize = normalSize; // evt. vom Benutzer verändert, aber mindestens die Mindestgröße
        item.MaxSize = maxSize;
        m_PrintDaten.ItemListe.AddItem(item);
      }
    }

    /// <summary>
    /// Searches the parallel ids and names arrays for the database's user level and returns the
    /// matching name. Example: ids {0, 1, 2} with user level 2 returns names[2]. It throws if there
    /// is no match.
    /// </summary>
    private string GetCurrentLevel(IBaseDatabase a_database)
    {
      for (int i = 0; i < a_database.currentLevelTable.ids.Length; i++)
      {
        if (a_database.currentLevelTable.ids[i] == a_database.userLevel)
        {
          return a_database.currentLevelTable.names[i];
        }
      }
      throw new Exception("Unknown UserLevel!");
    }

    /// <summary>
    /// Copies the element's Min and Max sizes into the ref parameters and clamps a_size to them:
    /// minimums first, then finite maximums, so a maximum below a minimum wins. Example: 500 by 250
    /// with MinHeight 300 and MaxWidth 400 becomes 400 by 300 and returns true. It returns false
    /// when nothing changed.
    /// </summary>
    private bool CheckMinMax(System.Windows.FrameworkElement a_fe, ref Size a_size, ref Size a_minSize, ref Size a_maxSize)
    {
      bool bUseMinMax = false;

      a_minSize.Width = a_fe.MinWidth;
      a_minSize.Height = a_fe.MinHeight;

      a_maxSize.Width = a_fe.MaxWidth;
      a_maxSize.Height = a_fe.MaxHeight;

      if (a_fe.MinWidth != double.NaN && a_fe.MinWidth > 0 && a_fe.MinWidth > a_size.Width)
      {
        a_size.Width = a_fe.MinWidth;
        bUseMinMax = true;
      }

      if (a_fe.MinHeight != double.NaN && a_fe.MinHeight > 0 && a_fe.MinHeight > a_size.Height)
      {
        a_size.Height = a_fe.MinHeight;
        bUseMinMax = true;
      }

      if (a_fe.MaxWidth != double.NaN && !double.IsInfinity(a_fe.MaxWidth) && a_fe.MaxWidth < a_size.Width)
      {
        a_size.Width = a_fe.MaxWidth;
        bUseMinMax = true;
      }

      if (a_fe.MaxHeight != double.NaN && !double.IsInfinity(a_fe.MaxHeight) && a_fe.MaxHeight < a_size.Height)
      {
        a_size.Height = a_fe.MaxHeight;
        bUseMinMax = true;
      }

      return bUseMinMax;
    }
    #endregion
  }
}

#region "Verwendete Strukturen und Klassen"
namespace IXRIRIO.PrUtils
{
  /// <summary>
  /// A table-of-contents entry holding a text, a nesting level and a page number.
  /// </summary>
  public class CContentItem
  {
    public CContentItem(string a_strText, int a_level, int a_pageNo)
    {
      m_strText = a_strText;
      m_nLevel = a_level;
      m_nPageNo = a_pageNo;
    }
    public string Text
    {
      get { return m_strText; }
      set { m_strText = value; }
    }

    public int Level
    {
      get { return m_nLevel; }
      // The setter turns a negative level into 0; the constructor stores its values without this
      // check.
      set { m_nLevel = (value >= 0) ? value : 0; }
    }

    public int PageNo
    {
      get { return m_nPageNo; }
      set { m_nPageNo = (value >= 0) ? value : 0; }
    }

    /// <summary>
    /// Shifts the page number by the offset without clamping and returns the new value.
    /// </summary>
    public int AddOffset(int a_offset)
    {
      m_nPageNo += a_offset;
      return m_nPageNo;
    }

    private string m_strText;
    private int m_nLevel;
    private int m_nPageNo;
  }

  /// <summary>
  /// Builds numbered table-of-contents entries such as "1.2. Name" from a sequence of nesting
  /// levels.
  /// </summary>
  public class CContentItemList
  {
    private List<CContentItem> m_ItemList = new List<CContentItem>();
    public List<CContentItem> List { get { return m_ItemList; } }
    private int m_nCurrLevel = 0;
    const int MAXLEVELCOUNT = 10;
    /// <summary>
    /// One counter per level; index 0 is not used, so levels 1 to 9 can be numbered.
    /// </summary>
    private int[] m_LevelIndex = new int[MAXLEVELCOUNT];

    /// <summary>
    /// Levels 0 or below return an empty string, and levels of 10 or more return "+++++++++"; in
    /// both cases nothing is added to the list.
    /// </summary>
    public string AddItem(string a_strText, int a_nlevel, int a_nPageNo)
    {
      if (a_nlevel <= 0)
      {
        return "";
      }

      if (a_nlevel >= MAXLEVELCOUNT)
      {
        return "+++++++++";
      }

      if (a_nlevel < 0)
      {
        return "---------";
      }

      // Going deeper restarts that level's counter. Example: levels 1, 2, 2, 1, 2 give the numbers
      // 1., 1.1., 1.2., 2., 2.1.
      if (a_nlevel > m_nCurrLevel)
      {
        m_LevelIndex[a_nlevel] = 0;
      }
      m_nCurrLevel = a_nlevel;
      m_LevelIndex[m_nCurrLevel]++;

      string strLevel = "";
      for (int i = 1; i <= m_nCurrLevel; i++)
      {
        strLevel += m_LevelIndex[i].ToString() + ".";
      }

      string strItem = strLevel + " " + a_strText;

      CContentItem item = new CContentItem(strItem, a_nlevel, a_nPageNo);
      m_ItemList.Add(item);

      return item.Text;
    }

    /// <summary>
    /// Adds the same offset to every entry's page number; for example, an offset of 3 turns page 1
    /// into page 4.
    /// </summary>
    public void AddPageOffset(int a_offset)
    {
      foreach (CContentItem item in m_ItemList)
      {
        item.AddOffset(a_offset);
      }
    }

    /// <summary>
    /// Counts the entries whose level is above 0. AddItem stores only levels 1 to 9, so this equals
    /// the list count unless a Level is later set to 0.
    /// </summary>
    public int GetLnzItems()
    {
      int lineNr = 0;
      foreach(CContentItem item in m_ItemList)
      {
        if(item.Level > 0)
          lineNr++;
      }
      return lineNr;
    }
  }
}
#endregion
