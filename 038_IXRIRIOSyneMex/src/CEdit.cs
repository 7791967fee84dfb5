using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.SyneMex.EditLineDialog;
using IXRIRIO.IGfWPF;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.SyneMex
{
	/// <summary>
	/// Description of CEdit.
	/// </summary>
	public class CEdit
	{
		private readonly AutoResetEvent m_communicationEvent = new AutoResetEvent( initialState: false );
		private string m_strReadAsyncValue = "";
		private string m_strErrorText = "";

		/// <summary>
		/// Zweite PostEdit-Routine: 
		/// Bearbeitet die Parameter nach einer 'normalen' Bearbeitung, sollte der Wert sich nicht geändert haben,
		/// wird eine MessageBox angezeigt die den Benutzer über die Situation informiert.
		/// </summary>
		public static bool PostEditBeforeWrite( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			bool result = true;
			// Asks only when entries 0 and 1 hold the same integer; otherwise the edit goes ahead
			// without a question. Cancel, which is the default button, rejects the write.
			if ( a_data[ 0 ].intValue == a_data[ 1 ].intValue ) {
				string strText;
				string strDescription;
				splitMessageBoxText( a_data[ 2 ].Value, out strText, out strDescription );
				result = CMessageBox.get( a_applicationInfo ).Show( strText, strDescription, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2 ) == ProviderMessageBoxResultEx.OK;
			}
			return result;
		}


		/// <summary>
		/// Zweite PostEdit-Routine: 
		/// Bearbeitet die Parameter nach einer 'normalen' Bearbeitung, sollte der Wert sich nicht geändert haben,
		/// wird eine MessageBox angezeigt die den Benutzer über die Situation informiert. Der Titel der MessageBox kommt 
		/// aus a_data[ 3 ]. Dies unterscheidet sich vom Verhalten der normalen PostEditBeforeWrite-PostEdit-Routine.
		/// </summary>
		public static bool PostEditBeforeWriteEx( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			bool result = true;
			// Same test as PostEditBeforeWrite, but the box title comes from entry 3, so the list
			// needs at least four entries.
			if ( a_data[ 0 ].intValue == a_data[ 1 ].intValue ) {
				string strText;
				string strDescription;
				splitMessageBoxText( a_data[ 2 ].Value, out strText, out strDescription );
				result = CMessageBox.get( a_applicationInfo ).Show( strText, strDescription, a_data[ 3 ].Value, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2 ) == ProviderMessageBoxResultEx.OK;
			}

			return result;
		}

		/// <summary>
		/// Zweite PostEdit-Routine:
		/// Bearbeitet die Parameter nach einer 'normalen' Bearbeitung, sollte der Wert sich geändert haben,
		/// wird eine MessageBox angezeigt die den Benutzer über die Situation informiert. Der Titel der MessageBox kommt 
		/// aus a_data[ 3 ]. Dies unterscheidet sich vom Verhalten der normalen PostEditBeforeWriteEx-PostEdit-Routine.
		/// </summary>
		public static bool PostEditBeforeWriteExNonEqual( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			bool result = true;
			// Asks only when the two integers differ, the opposite of PostEditBeforeWriteEx.
			if ( a_data[ 0 ].intValue != a_data[ 1 ].intValue ) {
				string strText;
				string strDescription;
				splitMessageBoxText( a_data[ 2 ].Value, out strText, out strDescription );
				result = CMessageBox.get( a_applicationInfo ).Show( strText, strDescription, a_data[ 3 ].Value, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2 ) == ProviderMessageBoxResultEx.OK;
			}

			return result;
		}

		/// <summary>
		/// Postedit-Routine: Kopiert den Inhalt von a_data[ 0 ] in a_data[ 1 ]
		/// </summary>
		public static bool PostEditCopyDataToData( IList<ITreeItem> a_data, IApplicationInfo a_info )
		{
			a_data[ 1 ].Value = a_data[ 0 ].Value;
			
			return true;
		}

		public static bool PostEditMessageEx( IList<ITreeItem> a_data, IApplicationInfo a_info )
		{
			string strOut = "";
			int value = a_data[ 0 ].intValue;
			int count = a_data[ 1 ].intValue;
			// Layout: 0 value, 1 number of pairs, then pairs of compare value and message. Two
			// pairs need exactly six entries; any other count throws.
			if ( a_data.Count != count * 2 + 2 ) {
				throw new ArgumentOutOfRangeException("a_data", a_data.Count, "Die Anzahl der Parameter stimmt nicht mit der angegebenen überein.");
			}

			// The first pair whose compare value matches wins. Without a match, or with an empty
			// message, no box is shown and the edit goes ahead.
			for ( int i = 0; i < count; i++ ) {
				if (a_data[i * 2 + 2].intValue == value) {
					strOut = a_data[i * 2 + 3].Value;
				    break;
				}
			}
			
			bool bRet = true;
		
			if (strOut != "") {
				string strText;
				string strDescription;
				splitMessageBoxText( strOut, out strText, out strDescription );
			    bRet = CMessageBox.get( a_info ).Show( strText, strDescription, applicationTitle: a_info.applicationTitle, buttons: ProviderMessageBoxButtons.OKCancel, icon: ProviderMessageBoxIcon.Question ) == ProviderMessageBoxResultEx.OK;
			}
			
			return bRet;
		}

		public static bool postReadAbortMessageBox( IList<ITreeItem> a_data, IApplicationInfo a_info )
		{
			// Differing values abort with an error box and return false; equal values pass
			// silently.
			if ( a_data[ 0 ].intValue != a_data[ 1 ].intValue ) {
				string strOut;
				string strOutEx;
				splitMessageBoxText( a_data[ 2 ].Value, out strOut, out strOutEx );
				CMessageBox.get( a_info ).Show( strOut, strOutEx, a_info.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error );
				return false;
			}
			return true;
		}

		public static bool TextSet( IList<ITreeItem> a_data, IApplicationInfo a_info )
		{
			// Layout: group count, then per group a target count, the text, and that many targets.
			// Group sizes must match exactly, or later groups read targets as counts.
			int count = a_data[ 0 ].intValue;
			int index = 1;
			for ( int i = 0; i < count; i++ ) {
				int count1 = a_data[ index ].intValue;
				index++;
				string strText = a_data[ index ].Value;
				index++;
				for ( int i1 = 0; i1 < count1; i1++ ) {
					a_data[ index ].Value = strText;
					index++;
				}
			}

			return true;
		}

		public static bool calculateSlope( IList<ITreeItem> a_data, IApplicationInfo a_info )
		{
		  int index = 1;
		  double x10 = a_data[ index ].doubleValue;
		  index++;
		  double x9 = a_data[ index ].doubleValue;
		  index++;
		  double x2 = a_data[ index ].doubleValue;
		  index++;
		  double x1 = a_data[ index ].doubleValue;
		  index++;
		  double x0 = a_data[ index ].doubleValue;
		  double num = 0.0;
		  // Equal x1 and x2 would divide by zero, so the slope becomes 0. Example: x10=10, x9=0,
		  // x2=5, x1=0, x0=2 gives 2*10/5 = 4.
		  if ( x1 != x2 )
		    num = x0 * ( x10 - x9 ) / ( x2 - x1 );
		  a_data[ 0 ].doubleValue = num;
		  return true;
		}

		/// <summary>
		/// Bitfeld bearbeiten.<br/>
		/// 0: Wert, 1: Titel, 2: Anzahl der Bits, danach je Bit Wert und Text,
		/// danach Anzahl der Masken und die Masken.
		/// </summary>
		public static bool EditBitField( IList<ITreeItem> a_data, IApplicationInfo a_info )
		{
			// Entry 2 sets how many value/text pairs follow from entry 3. The mask count sits
			// right after the last pair, so a wrong bit count shifts every mask.
			CBitFieldEntry[] entries = new CBitFieldEntry[ a_data[ 2 ].intValue ];
			int index = 3;
			for ( int i = 0; i < entries.Length; i++ ) {
				entries[ i ] = new CBitFieldEntry( a_data[ index ].intValue, a_data[ index + 1 ].Value );
				index += 2;
			}

			int[] masks = new int[ a_data[ index ].intValue ];
			index++;
			for ( int i = 0; i < masks.Length; i++ ) {
				masks[ i ] = a_data[ index ].intValue;
				index++;
			}

			CBitFieldDialog dlgBitField = new CBitFieldDialog( entries, masks, a_data[ 0 ].intValue, a_data[ 1 ].Value );
			if ( dlgBitField.ShowDialog() != true ) {
				return false;
			}

			// Only a confirmed dialog writes the value back; cancel leaves entry 0 unchanged and
			// rejects the edit.
			a_data[ 0 ].intValue = dlgBitField.getValue();
			return true;
		}

		public static bool EditStatusByte( IList<ITreeItem> a_data, IApplicationInfo a_info )
		{
			return true;
		}

		/// <param name="a_editLineUserControl"></param>
		/// <param name="a_data">function for edit</param>
		private void initEditLineUserControl( CEditLineUserControl a_editLineUserControl, IList<ITreeItem> a_data )
		{
			a_editLineUserControl.filename = a_data[ 0 ].Value;
			string graph = a_data[ 1 ].Value;
			// The background flag is always added, whatever entry 1 says.
			TGraphViewFlags graphViewFlags = ( TGraphViewFlags ) CView.convertEnum( typeof( TGraphViewFlags ), graph ) | TGraphViewFlags.showBackground;
			a_editLineUserControl.showArrows =  ( TGraphViewFlags.ShowArrows & graphViewFlags) == TGraphViewFlags.ShowArrows;
			a_editLineUserControl.squareSize =  ( TGraphViewFlags.squareSize & graphViewFlags) == TGraphViewFlags.squareSize;
			TGraphPresentationFlags graphPresentationFlags = (TGraphPresentationFlags) CView.convertEnum( typeof(TGraphPresentationFlags), a_data[3].Value );
			a_editLineUserControl.showGridX = ( TGraphPresentationFlags.ShowGridX & graphPresentationFlags) == TGraphPresentationFlags.ShowGridX;
			a_editLineUserControl.showGridY =  ( TGraphPresentationFlags.ShowGridY & graphPresentationFlags) == TGraphPresentationFlags.ShowGridY;
			a_editLineUserControl.increasing =  ( TGraphPresentationFlags.increasing & graphPresentationFlags) == TGraphPresentationFlags.increasing;
			a_editLineUserControl.decreasing =  ( TGraphPresentationFlags.decreasing & graphPresentationFlags) == TGraphPresentationFlags.decreasing;

			// Relative data is not supported; this flag aborts before the dialog opens.
			if (( TGraphPresentationFlags.DataIsRelativ & graphPresentationFlags) == TGraphPresentationFlags.DataIsRelativ) {
				throw new NotImplementedException();
			}			

			a_editLineUserControl.xAxe.axeName = a_data[5].Value; 	
			a_editLineUserControl.xAxe.axeUnit = a_data[6].Value;
			a_editLineUserControl.yAxe.axeName = a_data[8].Value; 	
			a_editLineUserControl.yAxe.axeUnit = a_data[9].Value;
			
			double xConversion;
			string strXFormatString;
			splitConversion( a_data[ 10 ].Value, out xConversion, out strXFormatString );			
			double yConversion;
			string strYFormatString;
			splitConversion( a_data[ 11 ].Value, out yConversion, out strYFormatString );
						
			a_editLineUserControl.graph.fixedXFormatString = CAnsiCFormatter.getNETFormatString( strXFormatString );
			a_editLineUserControl.graph.fixedYFormatString = CAnsiCFormatter.getNETFormatString( strYFormatString );
			
			a_editLineUserControl.xAxe.absoluteMin = a_data[12].doubleValue;
			// Entries 13 and 15 hold the maximum; the control wants a range, so max minus min. Min
			// 0 and max 100 give range 100.
			a_editLineUserControl.xAxe.absoluteRange = a_data[13].doubleValue - a_editLineUserControl.xAxe.absoluteMin;
			a_editLineUserControl.yAxe.absoluteMin = a_data[14].doubleValue;
			a_editLineUserControl.yAxe.absoluteRange = a_data[15].doubleValue - a_editLineUserControl.yAxe.absoluteMin;
			// The visible area starts as the whole absolute area.
			a_editLineUserControl.xAxe.currentMin = a_editLineUserControl.xAxe.absoluteMin;
			a_editLineUserControl.yAxe.currentMin = a_editLineUserControl.yAxe.absoluteMin;
			a_editLineUserControl.xAxe.currentRange = a_editLineUserControl.xAxe.absoluteRange;
			a_editLineUserControl.yAxe.currentRange = a_editLineUserControl.yAxe.absoluteRange;
			
			a_editLineUserControl.minPoints = a_data[ 16 ].intValue;
			a_editLineUserControl.maxPoints = a_data[ 17 ].intValue;
			a_editLineUserControl.deltaX = a_data[ 18 ].doubleValue;
			a_editLineUserControl.deltaY = a_data[ 19 ].doubleValue;
			
			a_editLineUserControl.editFlags = ( TEditXYLineFlags ) CView.convertEnum( typeof( TEditXYLineFlags ), a_data[ 20 ].Value );

			// Löschen aller vorhandenen Punkte
			a_editLineUserControl.graphData.Clear();

			int count = a_data[21].intValue;
			
			int index = 22;
			
			for ( int i = 0; i < count; i++ ) {
				bool xIsLocked = false;
				// Only the first and last point can be locked in x. With a single point both tests
				// refer to it.
				if (( TGraphPresentationFlags.fixFirstXAxeValue & graphPresentationFlags) == TGraphPresentationFlags.fixFirstXAxeValue && i == 0) {
					xIsLocked = true;
				}
				if (( TGraphPresentationFlags.fixLastXAxeValue & graphPresentationFlags) == TGraphPresentationFlags.fixLastXAxeValue && i == count - 1) {
					xIsLocked = true;
				}  
				// Raw values are multiplied by the factor from entries 10 and 11 for display;
				// applyEditLineUserControlData divides by the same factor on save, so both must
				// read the same entries.
				a_editLineUserControl.graphData.Add( new CCharacteristicGraphPoint( a_data[index].doubleValue * xConversion, a_data[index + 1].doubleValue * yConversion, a_editLineUserControl.graph) { isXLocked = xIsLocked }) ;
				index += 2;
			}						
		}

		/// <summary>
		/// Präpost-Routine zum editieren von Kennlinien.<br/>
		/// Aufbau des String-Datenfeldes a_data:<br/>
		/// 0: Filename<br/>
		/// 1: Graph-View Flags als String<br/>
		/// 2: Titel<br/>
		/// 3: Graph-Flags als String<br/>
		/// 4: erster Parameter für den Dialog<br/>
		/// 5: X-Achsen-Name<br/>
		/// 6: X-Achsen-Einheit<br/>
		/// 7: zweiter Parameter für den Dialog<br/>
		/// 8: Y-Achsen-Name<br/>
		/// 9: Y-Achsen-Einheit<br/>
		/// 10: Umrechnungsfaktor und Format-String X-Achse (C-Format)<br/>
		/// 11: Umrechnungsfaktor und Format-String Y-Achse (C-Format)<br/>
		/// 12: absoluter Min-Wert X-Achse als String<br/>
		/// 13: absoluter Max-Wert X-Achse als String<br/>
		/// 14: absoluter Min-Wert Y-Achse als String<br/>
		/// 15: absoluter Max-Wert Y-Achse als String<br/>
		/// 16: minimale Anzahl Wertepaare als String<br/>
		/// 17: maximale Anzahl Wertepaare als String<br/>
		/// 18: minimaler Abstand zwischen zwei X-Werten als String<br/>
		/// 19: minimaler Abstand zwischen zwei Y-Werten als String<br/>
		/// 20: Edit-XY-Graph-Flags als String für Editier-Optionen<br/>
		/// 21: Anzahl der Wertepaare als int<br/>
		/// ab 22: Wertepaare ( 22,23:P1; 24,25:P2, ... )<br/>
		/// </summary>
		/// <param name="a_data">Datenfeld, siehe Beschreibung</param>
		/// <param name="a_info">Applikations-Info</param>
		/// <returns>true, wenn Änderungen gespeichert werden sollen</returns>
		public bool EditLineXY( IList<ITreeItem> a_data, IApplicationInfo a_info )
		{
			// Ressourcen initialisieren
			( ( CBaseLanguageResourceManager ) CStaticLanguage.rm ).setLanguage( a_info.language );

			// Entries 4 and 7 go to the dialog constructor; they are not axis texts.
			CWPFEditLineDlg editLineForm = new CWPFEditLineDlg( a_info, a_data[4].Value, a_data[7].Value )
				                               {
												   Owner = Application.Current.MainWindow, 
												   Icon = Application.Current.MainWindow.Icon,
				                                   Title = a_data[2].Value
				                               };

			// The control must be filled before ShowDialog, since the dialog shows the points at
			// once.
			initEditLineUserControl( editLineForm.editLineUserControl, a_data );

			try {
				if ( editLineForm.ShowDialog() == true ) {
				  applyEditLineUserControlData(editLineForm.editLineUserControl, a_data);
					return true;				  			
				} else {
					return false;
				}						
			} catch ( Exception ) {
				// On an exception the dialog is closed before rethrowing, so no orphaned window
				// stays with the main window as owner.
				editLineForm.Close();
				throw;				
			}

		}

		/// <summary>
		/// Bearbeitet die Parameter aus dem editLineUserControl
		/// </summary>
		/// <param name="a_editLineUserControl">Datenquelle</param>
		/// <param name="a_data">zu bearbeitende Parameter</param>
		private void applyEditLineUserControlData(CEditLineUserControl a_editLineUserControl, IList<ITreeItem> a_data)
		{			
			// Same relative-data rule as on load, checked again before anything is written.
			if (( TGraphPresentationFlags.DataIsRelativ & ( TGraphPresentationFlags ) CView.convertEnum( typeof( TGraphPresentationFlags ), a_data[3].Value ) ) == TGraphPresentationFlags.DataIsRelativ) {
				throw new NotImplementedException();
			}			

			a_data[0].Value = a_editLineUserControl.filename;
			
			double xConversion;
			string strXFormatString;
			splitConversion( a_data[ 10 ].Value, out xConversion, out strXFormatString );			
			double yConversion;
			string strYFormatString;
			splitConversion( a_data[ 11 ].Value, out yConversion, out strYFormatString );
			
			int count = a_editLineUserControl.graphData.Count;
			
			// erst mal nur die Anzahl der Punkte merken...
			a_data[ 21 ].intValue = count;
			
			int i1 = 22;
			for ( int i = 0; i < count; i++ ) {
				// Each point is rounded through the axis format string before storing, so the
				// parameter gets the displayed precision; dividing by the factor undoes the
				// scaling applied on load. With factor 0.1 and a shown x of 12.3, the stored value
				// is 123.
				a_data[ i1 ].doubleValue = double.Parse( a_editLineUserControl.graph.xAxeCore.getFixedFormatNumber( a_editLineUserControl.graphData[ i ].x, a_editLineUserControl.graph.fixedXFormatString ), CultureInfo.CurrentCulture ) / xConversion;
				i1++;
				a_data[ i1 ].doubleValue = double.Parse( a_editLineUserControl.graph.yAxeCore.getFixedFormatNumber( a_editLineUserControl.graphData[ i ].y, a_editLineUserControl.graph.fixedYFormatString ), CultureInfo.CurrentCulture ) / yConversion;
				i1++;
			}
			
			// Axis limits are written back only when the matching edit flag allows it. Max is
			// stored again as min plus range.
			if ( ( a_editLineUserControl.editFlags & TEditXYLineFlags.EditMinX ) == TEditXYLineFlags.EditMinX ) {
				a_data[ 12 ].doubleValue = a_editLineUserControl.xAxe.absoluteMin;
			}
			
			if ( ( a_editLineUserControl.editFlags & TEditXYLineFlags.EditMaxX ) == TEditXYLineFlags.EditMaxX ) {
				a_data[ 13 ].doubleValue = a_editLineUserControl.xAxe.absoluteMin + a_editLineUserControl.xAxe.absoluteRange;
			}
			if ( ( a_editLineUserControl.editFlags & TEditXYLineFlags.EditMinY ) == TEditXYLineFlags.EditMinY ) {
				a_data[ 14 ].doubleValue = a_editLineUserControl.yAxe.absoluteMin;
			}
			
			if ( ( a_editLineUserControl.editFlags & TEditXYLineFlags.EditMaxY ) == TEditXYLineFlags.EditMaxY ) {
				a_data[ 15 ].doubleValue = a_editLineUserControl.yAxe.absoluteMin + a_editLineUserControl.yAxe.absoluteRange;
			}
						
			return;
		}

		private static void splitConversion( string a_strConversion, out double a_fXConversion, out string a_strXFormatString )
		{
			if ( a_strConversion.Contains( "," ) ) {
				// The text before the first comma is the factor, parsed with the invariant
				// culture, so the decimal separator must be a dot. "0.1,%5.1f" gives 0.1 and
				// "%5.1f". Anything after a second comma is dropped.
				a_fXConversion = double.Parse( a_strConversion.Split( new[] { ',' } )[ 0 ], NumberStyles.Float, CultureInfo.InvariantCulture );
				a_strXFormatString = a_strConversion.Split( new[] { ',' } )[ 1 ];
			} else {			
				// Without a comma the whole text is the format string and values are not scaled.
				a_fXConversion = 1.0;
				a_strXFormatString = a_strConversion;
			}
		}

		public static void splitMessageBoxText( string a_strText, out string a_strOutText, out string a_strOutDesc )
		{
			// Only a carriage return separates heading from description. A text that starts with
			// it or ends on it is shown whole with an empty description. In "Title\r\nMore", the
			// heading is "Title" and the description keeps the leading "\n".
			int index = a_strText.IndexOf( '\r' );
			if ( index > 0 && index < a_strText.Length-1 ) {
				a_strOutText = a_strText.Substring( 0, index ).Replace( "\r", "" ).Replace( "\n", "" );
				a_strOutDesc = a_strText.Substring( index + 1 );
			} else {
				a_strOutText = a_strText;
				a_strOutDesc = "";
			}
		}

		/// <summary>
		/// Lade eine Kennlinie im Format TurboDataset (xml, access o.ä.) 
		/// </summary>
		/// <param name="a_data">erstes Datenelement ist der Name der Datei ohne Pfad, die zweite eine Tabellenname.</param>
		/// <param name="a_info">Applikationsinformation</param>
		/// <returns>immer true.</returns>
		public static bool loadCharacteristic( IList<ITreeItem> a_data, IApplicationInfo a_info )
		{ 
		  // An empty file or table name skips loading and still counts as success.
		  if ( a_data[ 0 ].Value == "" ) { 
				return true; 
			} 
			
			if ( a_data[ 1 ].Value == "" ) {
				return true;
			}
			
			// Entry 0 is a file name relative to the module directory.
			string path = Path.Combine( ( string ) a_info.getAdditionalValue( "ModuleDirectory" ), a_data[ 0 ].Value );
			int count = a_data[ 2 ].intValue;
			
			try {
			  CTurboDataSet turboDataSet = new CTurboDataSet();
			  turboDataSet.readXml( path );

			  CTurboDataTable table = turboDataSet.getTable( a_data[ 1 ].Value );
			  // Never reads more rows than the table has; target slots beyond the loaded rows keep
			  // their old values.
			  if ( count > table.getRowCount() ) {
			    count = table.getRowCount();
			  }

			  for ( int i = 0; i < count; i++ ) {
			    string[] row = table.getRow( i );
			    // Row i fills entries 3+2i and 4+2i from columns X and Y. Row 1 goes to entries 5
			    // and 6.
			    a_data[ 3 + 2 * i ].Value = row[ table.indexOfColumn( "X" ) ];
			    a_data[ 4 + 2 * i ].Value = row[ table.indexOfColumn( "Y" ) ];
			  }
			} catch ( IOException exception ) {
				
				( ( IMessageBoxProvider ) a_info.getAdditionalValue( "MessageBoxProvider" ) ).Show( exception.Message, a_info.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error );
			} 
			
			return true;
		}

		/// <summary>
		/// Lade Parameter im Format TurboDataset (xml, access o.ä.) 
		/// </summary>
		/// <param name="a_data">Verzeichnis, Dateiname, Tabellenname, Feldname, Anzahl der Werte, danach die Zielparameter.</param>
		/// <param name="a_info">Applikationsinformation</param>
		/// <returns>immer true.</returns>
		public static bool loadParameterValuesFromXML( IList<ITreeItem> a_data, IApplicationInfo a_info )
		{
			if ( a_data[ 1 ].Value == "" ) { 
				return true; 
			} 
			
			if ( a_data[ 2 ].Value == "" ) {
				return true;
			}
			
			if ( a_data[ 3 ].Value == "" ) {
				return true;
			}

			// Entry 0 is a subdirectory and entry 1 the file, both under the module directory.
			string path = Path.Combine( ( string ) a_info.getAdditionalValue( "ModuleDirectory" ), a_data[ 0 ].Value );
			path = Path.Combine( path, a_data[ 1 ].Value );
			
			string strField = a_data[ 3 ].Value;
			int nSkipped = a_data[ 4 ].intValue;
			
			try {
			  CTurboDataSet turboDataSet = new CTurboDataSet();
			  turboDataSet.readXml( path );

			  CTurboDataTable table = turboDataSet.getTable( a_data[ 2 ].Value );
			  // Entry 4 is both the number of values to load and the offset of the flags that
			  // follow the targets.
			  int count = nSkipped;
			  if ( count > table.getRowCount() ) {
			    count = table.getRowCount();
			  }

			  for ( int i = 0; i < count; i++ ) {
			    // Row i goes to target 5+i only when flag 5+i+n is non-zero, or when the list ends
			    // before that flag. With n=3, row 0 is controlled by entry 8.
			    if (i + nSkipped + 5 > a_data.Count - 1 || a_data[i + nSkipped + 5].intValue != 0)
			    {
			      table.getRow( i );
			      a_data[ 5 + i ].Value = table.getItem( strField, i );
			    }
			  }
			} catch ( IOException exception ) {
				( ( IMessageBoxProvider ) a_info.getAdditionalValue( "MessageBoxProvider" ) ).Show( exception.Message, a_info.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error );
			} 
			
			return true;
		}

		public static bool PostEditAlarmSet( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			// Wenn niedrig gleich hoch, dann Alarmanzeige unterdrücken
			if ( Math.Abs( a_data[ 0 ].doubleValue - a_data[ 1 ].doubleValue ) < 1E-10 ) {
				a_data[ 0 ].parameterFlags |= TParameterFlags.NoLimitTest;
			}
			else {
				a_data[ 0 ].parameterFlags &= ~TParameterFlags.NoLimitTest;
			}
			
			return true;
		}

		public bool preActionAbortMessageBox( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			// The adapter is disposed in the finally block on every path, so each call needs a
			// fresh adapter from the application info.
			IEasyCommunicationAdapter easyCommunication = ( IEasyCommunicationAdapter ) a_applicationInfo.getAdditionalValue( "EasyCommunicationAdapter" );

			try {
			  int count = a_data[0].intValue;
			  int count1 = 1;
			  easyCommunication.readAsyncResultEvent += communication_readAsyncResultEvent;
			  easyCommunication.errorResultEvent += communication_errorResultEvent;			  
			  // The event is reset and the error text cleared before the first read, so old
			  // results cannot end a wait early.
			  m_communicationEvent.Reset();
			  m_strErrorText = "";
			  // Für alle Parameterpaare
			  for ( int i = 0; i < count; i++ ) {				
			    // Lese Name des Parameters			
			    string strDirective = a_data[ count1 ].Value;
			    count1++;
			    // Wert des Paramters
			    int num = 0;
			    string strRWValue = a_data[ count1 ].Value;
			    count1++;
				
			    if ( strRWValue.ToLowerInvariant() == "r" ) {
						easyCommunication.readAsync( strDirective );
						// Blocks with no timeout until a read result or an error event arrives;
						// without an event this call never returns.
						m_communicationEvent.WaitOne();
						if ( m_strErrorText != "" ) {
						  string strOut;
						  string strOutEx;
						  splitMessageBoxText( m_strErrorText, out strOut, out strOutEx );
						  CMessageBox.get( a_applicationInfo ).Show( strOut, strOutEx, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error );
						  return false;
						}

						try {
							// An empty or non-numeric read keeps num at 0, which is then checked
							// against the ranges.
							if (m_strReadAsyncValue != "") {
								num = int.Parse(m_strReadAsyncValue);
							}
						} catch {
						}
			    } else {
			      // For any mode other than "r", the parameter item itself supplies the value.
			      num = a_data[ count1 - 2 ].intValue;
			    }
			    // Anzahl der Bereiche, die einen Fehler auslösen
			    int countSub = a_data[ count1 ].intValue;
			    count1++;
			    // Prüfe alle Bereiche
			    for ( int j = 0; j < countSub; j++ ) {
			      // Linker Wert des Bereiches
			      int startRange = a_data[ count1 ].intValue;
			      count1++;
			      // Rechter Wert des Bereiches
			      int endRange = a_data[ count1 ].intValue;
			      count1++;
			      // Der Meldungstext
			      string strMessage = a_data[ count1 ].Value;
			      count1++;
						// Liegt der Wert im Meldebereich, dann Meldung anzeigen und Test abbrechen
			      if ( num >= startRange && num <= endRange ) {
							string strOut;
							string strOutEx;
							splitMessageBoxText( strMessage, out strOut, out strOutEx );
							CMessageBox.get( a_applicationInfo ).Show( strOut, strOutEx, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error );
							return false;
			      }
			    }
			  }
			  // Falls noch Elemente da sind, dann ist der Bestätigungstext vorhanden.
			  if (a_data.Count - 1 >= count1) {
					string strMessage = a_data[ count1 ].Value;
					count1++;
					if ( strMessage != "" ) {
					  string strOut;
					  string strOutEx;
					  splitMessageBoxText( strMessage, out strOut, out strOutEx );
					  ProviderMessageBoxResultEx result = CMessageBox.get( a_applicationInfo ).Show( strOut, strOutEx, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button1 );
					  if ( result != ProviderMessageBoxResultEx.OK ) {
					    return false;
					  }
					}
			  }
			} finally {
				easyCommunication.Dispose();
			}

			return true;
		}

		private void communication_errorResultEvent( object a_Sender, IErrorEventArg a_EventArgs )
		{
			m_strErrorText = a_EventArgs.error;
			m_communicationEvent.Set();
		}

		private void communication_readAsyncResultEvent( object a_Sender, IReadItemEventArg a_ReadEventArgs )
		{
			m_strReadAsyncValue = a_ReadEventArgs.Value;
			m_communicationEvent.Set();
		}

		/// <summary>
		/// Setzt die Datenquelle des Parameters a_data[ 0 ] aus der Liste in a_data[ 1 ].
		/// </summary>
		public static bool prePostSetSource( IList<ITreeItem> a_data, IApplicationInfo a_info )
		{
			TParameterDataSource source = 0;
			// Names are split on '|' and matched without case or surrounding blanks; unknown names
			// throw, and an empty list gives no source flags.
			foreach ( string strSource in a_data[ 1 ].Value.Split( new[] { '|' } ) ) {
				switch ( strSource.Trim().ToUpperInvariant() ) {
					case "STATUS_DEFAULT":
						source |= TParameterDataSource.Default;
						break;
					case "STATUS_DEVICE":
						source |= TParameterDataSource.Device;
						break;
					case "STATUS_MEMORYMODULE":
						source |= TParameterDataSource.MemoryModule;
						break;
					case "STATUS_USER":
						source |= TParameterDataSource.User;
						break;
					case "STATUS_FILE":
						source |= TParameterDataSource.File;
						break;
					default:
						throw new ArgumentException( strSource );
				}
			}
			( ( ITV4Parameter ) a_data[ 0 ] ).parameterSource = source;
			return true;
		}

		/// <summary>
		/// PostEdit setzt Flags für Parameter.
		/// </summary>
		/// <param name="a_data">Feld mit Argumenten (Parametern)</param>
		/// <param name="a_applicationInfo">Informationsstruktur</param>
		public static bool prePostSetFlags( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			const int FLAGS_COUNT = 0;

			int index = 1;

			// für alle Flag-Kombinationen wiederholen
			for ( int i = 0; i < a_data[ FLAGS_COUNT ].intValue; i++ ) {
				double value = a_data[ index ].doubleValue;
				index++;				
			  
				int countFlags = a_data[ index ].intValue;
				index++;				
			  
				int startFlags = index;
				index += countFlags;

				int count = a_data[ index ].intValue;
				index++;
				
				bool done = false;
				
				for ( int i1 = 0; i1 < count; i1++ ) {
					double min = a_data[ index ].doubleValue;
					index++;
					double max = a_data[ index ].doubleValue;
					index++;

			    // A matching range reads its flag strings; a range that does not match skips them.
			    // Later matches apply too.
			    if (value >= min && value <= max ) {
			      for ( int i2 = 0; i2 < countFlags; i2++ ) {
			        String strFlags = a_data[ index ].Value;
			        index++;
			        String[] strFlagStrings = strFlags.Split( new[] { ',', ';', '|' } );
			        foreach ( String s in strFlagStrings ) {
			          string res = s.Trim();
			          // setzen oder löschen
			          char lastChar = res[ res.Length - 1 ];
			          res = res.Substring( 0, res.Length - 1 );
			          // Type laden
			          if ( res.StartsWith( "T_" ) ) {
			            res = res.Substring( 2 );
			            // einen Type auslesen
			            TTreeItemFlags itemFlags = ( TTreeItemFlags ) Enum.Parse( typeof( TTreeItemFlags ), res, true );
			            // Flag setzen oder löschen
			            if ( lastChar == '+' ) {
			              a_data[ startFlags + i2 ].treeItemFlags |= itemFlags;
			            } else {
			              a_data[ startFlags + i2 ].treeItemFlags &= ~itemFlags;
			            }
			          } else {
			            res = res.Substring( 2 );
			            // einen Flag auslesen
			            TParameterFlags itemFlags = ( TParameterFlags ) Enum.Parse( typeof( TParameterFlags ), res, true );
			            // Flag setzen oder löschen
			            if ( lastChar == '+' ) {
			              a_data[ startFlags + i2 ].parameterFlags |= itemFlags;
			            } else {
			              a_data[ startFlags + i2 ].parameterFlags &= ~itemFlags;
			            }
			          }
			        }
			      }
						done = true;
			    }	else {
						index += countFlags;
			    }
			  }

				// Defaults apply only when no range matched; when one did, they are skipped.
				if ( done ) {
					index += countFlags;
				} else {
			    for ( int i2 = 0; i2 < countFlags; i2++ ) {
			      String strFlags = a_data[ index ].Value;
			      index++;
			      String[] strFlagStrings = strFlags.Split( new[] { ',', ';', '|' } );
			      
			      // Entsprechend der Flags setzen oder löschen
			      foreach ( String s in strFlagStrings ) {
			        string res = s.Trim();
			        // setzen oder löschen
			        char lastChar = res[ res.Length - 1 ];
			        res = res.Substring( 0, res.Length - 1 );
			        // Type laden
			        if ( res.StartsWith( "T_" ) ) {
			          res = res.Substring( 2 );
			          // einen Type auslesen
			          TTreeItemFlags itemFlags = ( TTreeItemFlags ) Enum.Parse( typeof( TTreeItemFlags ), res, true );
			          // Flag setzen oder löschen
			          if ( lastChar == '+' ) {
			            a_data[ startFlags + i2 ].treeItemFlags |= itemFlags;
			          } else {
			            a_data[ startFlags + i2 ].treeItemFlags &= ~itemFlags;
			          }
			        } else {
			          res = res.Substring( 2 );
			          // einen Flag auslesen
			          TParameterFlags itemFlags = ( TParameterFlags ) Enum.Parse( typeof( TParameterFlags ), res, true );
			          // Flag setzen oder löschen
			          if ( lastChar == '+' ) {
			            a_data[ startFlags + i2 ].parameterFlags |= itemFlags;
			          } else {
			            a_data[ startFlags + i2 ].parameterFlags &= ~itemFlags;
			          }
			        }
			      }
			    }			    
			  }
			}
			
			return true;
			
		}

	  /// <summary>
	  /// Min
	  /// Mindestens 2 Argumente, erstes Argument ist Rückgabeparameter
	  /// </summary>
	  /// <param name="a_list">Argumentliste mit den 2,3 .. n Argumenten </param>
	  /// <param name="a_info">Applikationsinformation</param>
	  /// <returns>immer true</returns>
	  public static bool MathMIN( IList<ITreeItem> a_list, IApplicationInfo a_info )
	  { 
	    // Needs at least two entries; entry 1 starts the fold and entry 0 only gets the result.
	    double nRet = a_list[ 1 ].doubleValue;
	    for ( int i = 2; i < a_list.Count; i++ ) {
	      if ( nRet > a_list[ i ].doubleValue ) {
	        nRet = a_list[ i ].doubleValue;
	      }
	    }
	    a_list[ 0 ].doubleValue = nRet;
	    return true;
	  }

	  /// <summary>
	  /// Max
	  /// Mindestens 2 Argumente, erstes Argument ist Rückgabeparameter
	  /// </summary>
	  /// <param name="a_list">Argumentliste mit den 2,3 .. n Argumenten </param>
	  /// <param name="a_info">Applikationsinformation</param>
	  /// <returns>immer true</returns>
	  public static bool MathMAX( IList<ITreeItem> a_list, IApplicationInfo a_info )
	  { 
	    double nRet = a_list[ 1 ].doubleValue;
	    for ( int i = 2; i < a_list.Count; i++ ) {
	      if ( nRet < a_list[ i ].doubleValue ) {
	        nRet = a_list[ i ].doubleValue;
	      }
	    }
	    a_list[ 0 ].doubleValue = nRet;
	    return true;
	  }

	  /// <summary>
	  /// ADD
	  /// Mindestens 2 Argumente, erstes Argument ist Rückgabeparameter
	  /// </summary>
	  /// <param name="a_list">Argumentliste mit den 2,3 .. n Argumenten </param>
	  /// <param name="a_info">Applikationsinformation</param>
	  /// <returns>immer true</returns>
	  public static bool MathADD( IList<ITreeItem> a_list, IApplicationInfo a_info )
	  {
	    double nRet = a_list[ 1 ].doubleValue;
	    for ( int i = 2; i < a_list.Count; i++ ) {
	      nRet += a_list[ i ].doubleValue;
	    }
	    a_list[ 0 ].doubleValue = nRet;
	    return true;
	  }

    /// <summary>
    /// AND
    /// 2 Argumente: arg0 = arg0 AND arg1, sonst arg0 = arg1 AND arg2
    /// </summary>
    /// <param name="a_list">Argumentliste mit den 2-3 Argumenten </param>
    /// <param name="a_info">Applikationsinformation</param>
    /// <returns>immer true</returns>
    public static bool MathAND( IList<ITreeItem> a_list, IApplicationInfo a_info )
    {
      // With two entries the target is also the first operand; with more, entries past 2 are
      // ignored.
      if ( a_list.Count == 2 ) {
        a_list[ 0 ].intValue = a_list[ 0 ].intValue & a_list[ 1 ].intValue;
      } else {
        a_list[ 0 ].intValue = a_list[ 1 ].intValue & a_list[ 2 ].intValue;
      }
      return true;
    }

    /// <summary>
    /// SUB
    /// </summary>
    /// Mindestens 2 Argumente, erstes Argument ist Rückgabeparameter
    /// <param name="a_info">Applikationsinformation</param>
    public static bool MathSUB( IList<ITreeItem> a_list, IApplicationInfo a_info )
    {
      // Entry 1 minus all later entries: 10, 3, 2 gives 5.
      double lRet = a_list[1].doubleValue;
      for (int i=2;i<a_list.Count;i++)
      {
        lRet -= a_list[i].doubleValue;
      }
      a_list[0].doubleValue = lRet;
      return true;
    }

    /// <summary>
    /// MUL
    /// </summary>
    /// Mindestens 2 Argumente, erstes Argument ist Rückgabeparameter
    /// <param name="a_info">Applikationsinformation</param>
    public static bool MathMUL( IList<ITreeItem> a_list, IApplicationInfo a_info )
    {
      // Starts from 1, so a list with only the target gets 1.
      double lRet = 1;
      for (int i=1;i<a_list.Count;i++)
      {
        lRet *= a_list[i].doubleValue;
      }
      a_list[0].doubleValue = lRet;
      return true;
    }

    /// <summary>
    /// DIV
    /// 2 Argumente: arg0 = arg0 / arg1, sonst arg0 = arg1 / arg2
    /// </summary>
    /// <param name="a_info">Applikationsinformation</param>
    public static bool MathDIV( IList<ITreeItem> a_list, IApplicationInfo a_info )
    {
      if ( a_list.Count == 2 ) {
        // Double division, so a zero divisor gives infinity or NaN instead of an exception.
        a_list[ 0 ].doubleValue = a_list[ 0 ].doubleValue / a_list[ 1 ].doubleValue;
      } else {
        a_list[ 0 ].doubleValue = a_list[ 1 ].doubleValue / a_list[ 2 ].doubleValue;
      }
      return true;
    }
    
    /// <summary>
    /// ABS
    /// Berechnet den Absolutwert von a_list[1] und legt ihn in a_list[0] ab
    /// </summary>
    /// <param name="a_info">Applikationsinformation</param>
    public static bool MathABS( IList<ITreeItem> a_list, IApplicationInfo a_info )
    {
      a_list[ 0 ].doubleValue = Math.Abs( a_list[ 1 ].doubleValue );
      return true;
    }

    public static bool setPathName( IList<ITreeItem> a_list, IApplicationInfo a_applicationInfo )
    {
      return true;
    }

    public static bool testPrePost( IList<ITreeItem> a_data, IApplicationInfo a_info )
    {
      string erg = "";
    
      erg += "Anzahl der Argumente:" + a_data.Count.ToString() + "\r\n";
      foreach ( ITreeItem i in a_data ) {
        erg += i.GetType().Name + ":" + i.Value + "\r\n";
      }
      return CMessageBox.get( a_info ).Show( erg, a_info.applicationTitle, ProviderMessageBoxButtons.OKCancel ) == ProviderMessageBoxResultEx.OK;
    }

    public static bool modifiedValueMessageBox( IList<ITreeItem> a_data, IApplicationInfo a_info )
    {
      //Preprozess für EDIT
      if ( a_data[ 0 ].intValue != a_data[ 1 ].intValue ) {
		  // Message slit in Text and Description
			string strOut;
			string strOutEx;
		  splitMessageBoxText( a_data[ 2 ].Value, out strOut, out strOutEx );
		  CMessageBox.get( a_info ).Show( strOut, strOutEx, a_info.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information );
      }
      return true;
    }
    
    public static bool StringAdd( IList<ITreeItem> a_list, IApplicationInfo a_info )
    {
      ITreeItem result = a_list[ 0 ];
      string s = "";
      
      for (int i=1;i<a_list.Count;i++) {
        s += a_list[i].Value;
      }
      result.Value = s;
      return true;
    }
    
    /// <summary>
    /// Einträge für editTimespanEx
    /// 0: variable, in der die Zeit in Sekunden abgelegt ist
    /// 1: Divisor (in s) in dem die Zeit gespeichert werden muss (als long, also i.d.R. 1 für s, 1000 für ms)
    /// 2: Minimal-Zeitdauer (in s) als long
    /// 3: Maximal-Zeitdauer (in s) als long
    /// 4: Zeitangabe (D-Day, H-Hour, M-Minutes, S-Seconds)
    /// </summary>
    public static bool EditTimeSpan( IList<ITreeItem> a_data, IApplicationInfo a_info )
    {
      ( ( CBaseLanguageResourceManager ) CStaticLanguage.rm ).setLanguage( a_info.language );

      // Entries 0 to 3 are parsed with the current culture and throw on non-integer text. The
      // value and limits are divided with integer division before the dialog: 1500 with divisor
      // 1000 shows 1 s.
      long timeInS = Int64.Parse( a_data[ 0 ].Value );
      long divisor = Int64.Parse( a_data[ 1 ].Value );
           
      timeInS /= divisor;

      long minTime = Int64.Parse( a_data[ 2 ].Value );
      long maxTime = Int64.Parse( a_data[ 3 ].Value );
      minTime /= divisor;
      maxTime /= divisor;

      CEditTimeSpanWPFDlg dlgTimeSpan = new CEditTimeSpanWPFDlg();
      dlgTimeSpan.time = new CTimeSpan( timeInS );
      dlgTimeSpan.minTime = new CTimeSpan( minTime );
      dlgTimeSpan.maxTime = new CTimeSpan( maxTime );
      // Unit letters are case-sensitive; "d" does not enable days.
      dlgTimeSpan.isDaysAvailable = a_data[ 4 ].Value.Contains( "D" );
      dlgTimeSpan.isHoursAvailable = a_data[ 4 ].Value.Contains( "H" );
      dlgTimeSpan.isMinutesAvailable = a_data[ 4 ].Value.Contains( "M" );
      dlgTimeSpan.isSecondsAvailable = a_data[ 4 ].Value.Contains( "S" );
      dlgTimeSpan.Owner = Application.Current.MainWindow;

      if ( dlgTimeSpan.ShowDialog() != true ) {
        return false;
      }
      
      timeInS = dlgTimeSpan.time.totalSeconds;
      // Multiplying back restores the stored unit, but the remainder lost in the division is not
      // restored: 1500 comes back as 1000.
      timeInS *= divisor;

      a_data[ 0 ].Value = timeInS.ToString();

      return true;
    }
  }
}
