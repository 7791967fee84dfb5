using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.Trovis5007_TV4;
using IXRIRIO.Trovis5007_TV4.Enumerations;
using IXRIRIO.Trovis5007_TV4.Containers;
using IXRIRIO.Trovis5007_TV4.Media;
using IXRIRIO.Trovis5007_TV4.Characteristics;

namespace IXRIRIO.Trovis500x_TV4
{
	/// <summary>
	/// Klasse CAction beschreibt die Aktionen des Moduls
	/// </summary>
	public class CAction
	{
		#region user methods

		/// <summary>
		/// Laden von Behälterdaten aus einer Datenbank
		/// </summary>
		/// <param name="a_parameters">
		/// Liste der Aktionsparameter
		/// </param>
		/// <param name="a_applicationInfo">
		/// Stellt Interaktionen mit der Umgebung zur Verfügung
		/// </param>
		/// <param name="a_delayedOperations">
		/// Liste der verzögert auszuführenden Operationen
		/// </param>
		/// <returns>
		/// Ergebnis des Dialogs, ob Daten übernommen wurden.
		/// </returns>
		/// <remarks>
		/// Diese Aktion darf nur ausgeführt werden, wenn der aktuelle Mediensatz
		/// editierbar und nicht lizenzgeschützt ist. Die Umgebung überprüft dies.
		/// Ebenfalls muss die globale Optimierung ausgeschaltet, globale Variable weak 
		/// eingeschaltet, Medium CheckDataBase deaktiviert sein. Die Umgebung überprüft dies.
		/// Wird einer der Punkte nicht eingehalten, ist der Menuepunkt nicht benutzbar.
		/// </remarks>
		public static CSimpleEditActionResult loadContainerData(
			IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
		{
			// Die Sprache muss gesetzt werden, damit in der Sprache der IXRIRIO-Software geladen wird
			CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
			// Dialog erzeugen
			CTankDataWindow tankDataWindow = new CTankDataWindow(a_applicationInfo);
			// Dem Hauptdialog als Eigner setzen
			tankDataWindow.Owner = Application.Current.MainWindow;
			// Titel des Dialogs setzen
			tankDataWindow.Title = CStaticLanguage.rm.getString("strCTankDataLoadTitle");
			// Gibt an, dass Daten geladen werden, also alle Eingabefelder editierbar sind
			tankDataWindow.isLoadingData = true;
			// Variable für die Rückgabe des Dialogs, ob es zu einer Änderung der
			// Mediensatzdaten durch den Benutzer kam
			bool dialogResult = true;
			// Only IOException is caught here, so any other exception raised below, including
			// those from double.Parse or the switch default, propagates to the caller instead of
			// being shown in a message box.
			try
			{
				//Determine path of database (IXRIRIO application data folder or user directory)
				string pathOfDatabase = getCurrentlyUsedDatabaseFilePath(a_applicationInfo, a_applicationInfo.getAdditionalValue("ModuleName").ToString());

				// Datentabelle einlesen
				tankDataWindow.dataTable = getTurboDataTable(a_applicationInfo, "Tank", pathOfDatabase);

				// Gibt es eine Datentabelle, und ist sie nicht leer
				if (tankDataWindow.dataTable != null && tankDataWindow.dataTable.rowCount > 0)
				{
					// Setze den Dateinamen der geladenen Datenbank im Eingabefeld
					tankDataWindow.databaseName = Path.GetFileName(pathOfDatabase);
					
					// Zeige den Dialog an
					dialogResult = tankDataWindow.ShowDialog().Value;

					// Wurde der Dialog mit OK verlassen
					if (dialogResult == true)
					{
						// Indexzähler auf 0 setzen
						int index = 0;

						// Kopiere die Behältermerkmale aus dem Dialog zurück in die Aktionsparameter via "a_parameters"
						a_parameters[index++].intValue = 2; // Medientyp des Behälters, hier = 2: CContainer

						#region rotation angle
						// Rechnerwinkel in eingepassten Wert umrechnen
						int horizontalAngle = (int)double.Parse(tankDataWindow.angle.Replace(',','.'),
							NumberFormatInfo.InvariantInfo);

						// Initialwert mit der Lage des Behälters abgleichen
						switch (horizontalAngle)
						{
							// The dialog reports the tank position as an angle string. -1 selects
							// a ball tank, 0 a horizontal tank and 90 a vertical tank. These codes
							// must stay the exact inverse of the EContainerType switch in
							// saveContainerData, or a saved tank would reload with the wrong
							// position.
							case -1:
								// Written to a_parameters[1], the slot that saveContainerData
								// reads back as EContainerType.BALL.
								a_parameters[index++].intValue = 3;
								break;

							case 0:
								// Written to a_parameters[1], the slot that saveContainerData
								// reads back as EContainerType.HORIZONTAL_CYLINDER.
								a_parameters[index++].intValue = 1;
								break;

							case 90:
								// Written to a_parameters[1], the slot that saveContainerData
								// reads back as EContainerType.VERTICAL_CYLINDER.
								a_parameters[index++].intValue = 0;
								break;

							// The angle is truncated by the int cast before this switch. For
							// example, "90,0" becomes 90 and matches, while "12,7" becomes 12 and
							// lands here.
							default:
								// This is not an IOException, so it escapes the catch below and no
								// parameter after a_parameters[1] has been written yet.
								throw new NotImplementedException();
						}
						#endregion

						#region bottom state
						// Wert Boden
						a_parameters[index++].intValue = tankDataWindow.bottom;
						#endregion

						#region bottom radius
						// Wert Bodenradius
						a_parameters[index++].doubleValue = double.Parse(tankDataWindow.bottomRadius.Replace(',','.'),
							NumberFormatInfo.InvariantInfo) / CTrovis500xConstants.SCALING_FACTOR_THOUSANDTH;
						#endregion

						#region corner radius
						// Wert Ecken-Radius
						a_parameters[index++].doubleValue = double.Parse(tankDataWindow.cornerRadius.Replace(',','.'),
							NumberFormatInfo.InvariantInfo) / CTrovis500xConstants.SCALING_FACTOR_THOUSANDTH;
						#endregion

						#region tank data diameter
						// Wert Behälterdurchmesser
						a_parameters[index++].doubleValue = double.Parse(tankDataWindow.diameter.Replace(',','.'),
							NumberFormatInfo.InvariantInfo) / CTrovis500xConstants.SCALING_FACTOR_THOUSANDTH;
						#endregion

						#region tank data length
						// Wert der Behälterlänge
						a_parameters[index].doubleValue = double.Parse(tankDataWindow.length.Replace(',','.'),
							NumberFormatInfo.InvariantInfo) / CTrovis500xConstants.SCALING_FACTOR_THOUSANDTH;
						#endregion

						// Length sits in a_parameters[6] without incrementing, so adding 5 moves
						// the index to 11. This skips the medium slots 7 to 10 and places the
						// filling level at 11, the same slot saveContainerData reads.
						index += 5; // Das Medium wird nicht von diesem Dialog beeinflusst

						#region filling level
						// Filling level is divided by the hundredth factor, while the dimensions
						// above use the thousandth factor. saveContainerData multiplies by the
						// same factors, so a value survives a save and load round trip.
						a_parameters[index++].doubleValue = double.Parse(tankDataWindow.fillingLevel.Replace(',','.'),
							NumberFormatInfo.InvariantInfo) / CTrovis500xConstants.SCALING_FACTOR_HUNDREDTH;
						#endregion

						//Ein neues Mediensystem wird aus den Daten der Parameterliste erzeugt.
						//index-Wert wird übergeben und von der Methode zurückgeliefert.
						index = 0;

						// Erzeuge aus den Aktionsparametern ein temporäres Behälter-Dummy-Systemobjekt
						CContainer dummyContainer = CMediaFactory.createContainerFromData(a_parameters, ref index);

						#region Label
						// Dialogmerkmal Anzeigename
						a_parameters[index++].Value = tankDataWindow.displayName;

						// Dialogmerkmal Bezeichner
						a_parameters[index++].Value = tankDataWindow.nameID;
						#endregion

						// Initialisiere den Index-Parameter
						index = 0;
						// Kopiere die Daten des temporären Behälter-Dummy-Systemobjekts in die Aktionsparameter
						CMediaFactory.extractDataFromContainer(dummyContainer, a_parameters, ref index);
					}
				}
				else
				{
					((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(
						CStaticLanguage.rm.getString("strDBnoData"), a_applicationInfo.applicationTitle,
						ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
				}
			}
			catch (IOException exception)
			{
				((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(
					exception.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK,
					ProviderMessageBoxIcon.Information);
			}
			
			// The result is true when no dialog was shown, either because the table was empty or
			// because an IOException was caught. It is false only when the user cancels the
			// dialog.
			return (CSimpleEditActionResult)dialogResult;
		}
		/// <summary>
		/// Laden von Mediumdaten aus einer Datenbank
		/// </summary>
		/// <param name="a_parameters">
		/// Liste der Aktionsparameter
		/// </param>
		/// <param name="a_applicationInfo">
		/// Stellt Interaktionen mit der Umgebung zur Verfügung
		/// </param>
		/// <param name="a_delayedOperations">
		/// Liste der verzögert auszuführenden Operationen
		/// </param>
		/// <returns>
		/// Ergebnis des Dialogs, ob Daten übernommen wurden.
		/// </returns>
		/// <remarks>
		/// Diese Aktion darf nur ausgeführt werden, wenn der aktuelle Mediensatz
		/// editierbar und nicht lizenzgeschützt ist. Die Umgebung überprüft dies.
		/// Ebenfalls muss die globale Optimierung ausgeschaltet, globale Variable weak 
		/// eingeschaltet, Medium CheckDataBase deaktiviert sein. Die Umgebung überprüft dies.
		/// Wird einer der Punkte nicht eingehalten, ist der Menuepunkt nicht benutzbar.
		/// </remarks>
		public static CSimpleEditActionResult loadMediumData(
			IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
		{
			// Die Sprache muss gesetzt werden, damit in der Sprache der IXRIRIO-Software geladen wird
			CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
			// Dialog erzeugen
			CMediumDataWindow mediumDataWindow = new CMediumDataWindow(a_applicationInfo);
			// Dem Hauptdialog als Eigner setzen
			mediumDataWindow.Owner = Application.Current.MainWindow;
			// Titel des Dialogs setzen
			mediumDataWindow.Title = CStaticLanguage.rm.getString("strCMediumDataLoadTitle");
			// Gibt an, dass Daten geladen werden, also alle Eingabefelder editierbar sind
			mediumDataWindow.isLoadingData = true;
			// Indexzähler initialisieren
			int index = 0;
			// Neuen Container mit den Daten aus den übergebenen Parametern erzeugen
			CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref index);
			// Neue CContainerSystem mit den Daten aus den übergebenen Parametern erzeugen
			CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref index);
			// Format von Container und Systemdaten aus den Parametern dem Medium zur Formatierung mitgeben
			mediumDataWindow.mediumCodeText = a_parameters[index + 0].name;
			// These offsets are relative to the index left after the container and
			// container-system data. The medium block is expected to hold the code at +0,
			// densities at +3 to +7 and the operating pressure at +11. Only the parameter names
			// are passed, and the dialog uses them for formatting.
			mediumDataWindow.rhoFluidText = a_parameters[index + 3].name;
			mediumDataWindow.rhoStandardGasText = a_parameters[index + 4].name;
			mediumDataWindow.rhoContainerText = a_parameters[index + 5].name;
			mediumDataWindow.rhoMeasuringLineText = a_parameters[index + 6].name;
			mediumDataWindow.rhoMixedText = a_parameters[index + 7].name;
			mediumDataWindow.operatingPressureText = a_parameters[index + 11].name;
			// Erzeuge neues Medium, früher aus dem aktuellen Füllstand,
			// muss aber ungeprüft bleiben, weil die Datei ungültige Wert aufweisen kann
			CMedium medium = CMediaFactory.createMediumFromData(a_parameters, ref index, EMediumFlags.NO_CHECK);
			// Setzen der Merkmale Bezeichner, Version aus den Parametern
			mediumDataWindow.nameID = a_parameters[index].Value;
			// Container initialisieren
			container.init();
			// Variable für die Rückgabe des Dialogs, ob es zu einer Änderung der
			// Mediensatzdaten durch den Benutzer kam
			bool dialogResult = true;
			// The medium, container and container system are built before the database is read. A
			// missing or empty database therefore still costs that construction, but leaves
			// a_parameters unchanged.
			try
			{
				//Determine path of database (IXRIRIO application data folder or user directory)
				string pathOfDatabase = getCurrentlyUsedDatabaseFilePath(a_applicationInfo,
					a_applicationInfo.getAdditionalValue("ModuleName").ToString());

				// Datentabelle einlesen
				mediumDataWindow.dataTable = getTurboDataTable(a_applicationInfo, "Gas", pathOfDatabase);
				// Gibt es eine Datentabelle, und ist sie nicht leer
				if (mediumDataWindow.dataTable != null && mediumDataWindow.dataTable.getRowCount() > 0)
				{
					// Setze den Dateinamen der geladenen Datenbank im Eingabefeld
					mediumDataWindow.databaseName = Path.GetFileName(pathOfDatabase);

					// Zeige den Dialog an
					dialogResult = mediumDataWindow.ShowDialog().Value;

					// Wurde der Dialog mit OK verlassen
					if (dialogResult == true)
					{
						// Medienwerte aus dem Dialog zuweisen
						medium.code = mediumDataWindow.mediumCodeValue;
						// The operating pressure has to be assigned before the 1.0 comparison
						// below.
						medium.operatingPressure = mediumDataWindow.operatingPressureValue;
						// This is an exact double comparison. Any value other than exactly 1.0,
						// even 1.0000001, marks the pressure as added.
						if (medium.operatingPressure != 1.0)
						{
							// The flag is only ever set here and never cleared, so a medium that
							// already carried an added pressure keeps it.
							medium.isPressureAdded = true;
						}
						medium.rhoFluid = mediumDataWindow.rhoFluidValue;
						medium.rhoMixed = mediumDataWindow.rhoMixedValue;
						medium.rhoStandardGas = mediumDataWindow.rhoStandardGasValue;
						medium.rhoContainer = mediumDataWindow.rhoContainerValue;
						medium.rhoMeasuringLine = mediumDataWindow.rhoMeasuringLineValue;
						// Flags zurücksetzen, wenn keine Mischdichte vorliegt
						if (mediumDataWindow.rhoMixedValue <= 0)
						{
							// When there is no mixed density, this clears every flag, including
							// the noCheck flag the medium was created with. It therefore has to
							// run before medium.init.
							medium.mediumFlags = EMediumFlags.NONE;
						}

						// Initialisiere den Mediumdummy mit den Daten des Dialogs
						// und allen weiteren Behälterdaten
						medium.init(container, containerSystem);

						// Initialisiere den Index-Parameter
						index = 18;

						// Mediumdaten in die Aktionsparameter kopieren
						CMediaFactory.extractDataFromMedium(medium, a_parameters, ref index);
						// After extraction from the fixed start index 18, the index points to the
						// identifier slot, so the name chosen in the dialog is written there.
						a_parameters[index].Value = mediumDataWindow.nameID;
					}
				}
				else
				{
					((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(
						CStaticLanguage.rm.getString("strDBnoData"), a_applicationInfo.applicationTitle,
						ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
				}
			}
			catch (IOException exception)
			{
				((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(
					exception.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK,
					ProviderMessageBoxIcon.Information);
			}

			// The result follows the same rule as in loadContainerData: it is false only when the
			// user cancels the dialog.
			return (CSimpleEditActionResult)dialogResult;
		}
		/// <summary>
		/// Speichern von Behälterdaten in einer Datenbank
		/// </summary>
		/// <param name="a_parameters">
		/// Liste der Aktionsparameter
		/// </param>
		/// <param name="a_applicationInfo">
		/// Stellt Interaktionen mit der Umgebung zur Verfügung
		/// </param>
		/// <param name="a_delayedOperations">
		/// Liste der verzögert auszuführenden Operationen
		/// </param>
		/// <returns>
		/// Ergebnis des Dialogs, ob Daten gespeichert werden sollten.
		/// </returns>
		/// <remarks>
		/// Diese Aktion darf nur ausgeführt werden, wenn der aktuelle Mediensatz
		/// editierbar und nicht lizenzgeschützt ist. Die Umgebung überprüft dies.
		/// Ebenfalls muss die globale Optimierung ausgeschaltet, globale Variable weak 
		/// eingeschaltet, Medium CheckDataBase deaktiviert sein. Die Umgebung überprüft dies.
		/// Wird einer der Punkte nicht eingehalten, ist der Menuepunkt nicht benutzbar.
		/// </remarks>
		public static CSimpleEditActionResult saveContainerData(
			IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
		{
			// Die Sprache muss gesetzt werden, damit in der Sprache der IXRIRIO-Software geladen wird
			CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

			// Die Dialog anzeigt
			CTankDataWindow tankDataWindow = new CTankDataWindow(a_applicationInfo);
			// The dialog owner is set so the modal dialog stays centred over and in front of the
			// main window.
			tankDataWindow.Owner = Application.Current.MainWindow;
			tankDataWindow.Title = CStaticLanguage.rm.getString("strCTankDataSaveTitle");
			// False puts the dialog into save mode, the counterpart of isLoadingData = true in the
			// load actions.
			tankDataWindow.isLoadingData = false;
			// Setze den Index auf 1, weil Index 0 für die Medientypinformation steht
			int index = 1;

			#region rotation angle
			// Initialwert mit der Lage des Behälters abgleichen
			switch ((EContainerType)a_parameters[index++].intValue)
			{
				// Erzeuge den Display-Input von der Höhe aus den Aktionsparametern
				case EContainerType.BALL:
					// This is the inverse of the -1 angle mapping in loadContainerData.
					tankDataWindow.angle = "-1";
					tankDataWindow.TankTyp = CStaticLanguage.rm.getString("strBallTank");
					break;

				case EContainerType.HORIZONTAL_CYLINDER:
					// This is the inverse of the 0 angle mapping in loadContainerData.
					tankDataWindow.angle = "0";
					tankDataWindow.TankTyp = CStaticLanguage.rm.getString("strHorizontalTank");
					break;

				case EContainerType.VERTICAL_CYLINDER:
					// This is the inverse of the 90 angle mapping in loadContainerData.
					tankDataWindow.angle = "90";
					tankDataWindow.TankTyp = CStaticLanguage.rm.getString("strVerticalTank");
					break;

				// Any other tank type throws before the try block, so no dialog is shown and no
				// file is touched.
				default:
					tankDataWindow.TankTyp = CStaticLanguage.rm.getString("strDefaultTank");
					// The exception is not caught by this method, so it reaches the caller.
					throw new NotImplementedException();
			}
			#endregion

			#region bottom state
			// Behälterboden
			tankDataWindow.bottom = a_parameters[index++].intValue;
			#endregion

			#region bottom radius
			// Behälterbodenradius
			tankDataWindow.bottomRadius = (a_parameters[index++].doubleValue * CTrovis500xConstants.SCALING_FACTOR_THOUSANDTH).ToString();
			#endregion

			#region corner radius
			// Eckenradius
			tankDataWindow.cornerRadius = (a_parameters[index++].doubleValue * CTrovis500xConstants.SCALING_FACTOR_THOUSANDTH).ToString();
			#endregion

			#region diameter
			// Behälterdurchmesser (Breite = 2 x Radius)
			tankDataWindow.diameter = (a_parameters[index++].doubleValue * CTrovis500xConstants.SCALING_FACTOR_THOUSANDTH).ToString();
			#endregion

			#region length
			// Behälterlänge
			tankDataWindow.length = (a_parameters[index].doubleValue * CTrovis500xConstants.SCALING_FACTOR_THOUSANDTH).ToString();
			#endregion

			// 5 Parameterwerte überspringen, weil sie Mediumdaten zuordnen sind
			index += 5;

			#region fillingLevel
			// Füllstandsangabe
			tankDataWindow.fillingLevel = (a_parameters[index].doubleValue * CTrovis500xConstants.SCALING_FACTOR_HUNDREDTH).ToString();
			#endregion

			// At this point the index is 11, the filling level slot. Adding 2 moves it to 13, the
			// display name, and the identifier follows at 14, the same slot written back after a
			// successful save.
			index += 2; // Ansonsten die Höhe des Messrohres und die Länge des Behälters überspringen

			// Anzeigename
			tankDataWindow.displayName = a_parameters[index++].Value;

			// Bezeichner
			tankDataWindow.nameID = a_parameters[index++].Value;

			//Show the dialog, show if document was saved successfully
			bool dialogResult = true;
			// The whole data set is read, not just the "Tank" table, because saveXml below writes
			// every table back. Loading only one table would drop the "Gas" rows from the file.
			try
			{
				//Create an empty TurboDataset
				CTurboDataSet turboDataSet = new CTurboDataSet();

				//Determine path of database (IXRIRIO application data folder or user directory)
				string pathOfDatabase = getCurrentlyUsedDatabaseFilePath(a_applicationInfo,
					a_applicationInfo.getAdditionalValue("ModuleName").ToString());

				//Fill it, if the file already exists
				if (File.Exists(pathOfDatabase))
				{
					// This reads from the currently used path, which may be the shipped default
					// database when no user copy exists yet.
					turboDataSet.readXml(pathOfDatabase);
				}
				else
				{
					//If the file does not exist, create an empty table
					turboDataSet.addTable(new CTurboDataTable("Tank"));
				}
				
				//Then show the dialog
				dialogResult = tankDataWindow.ShowDialog().Value;

				//If the user has made input:
				if (dialogResult == true)
				{
					//Query the row of the dialog and save it into the TurboDataTable
					CTurboDataTable dataTable = turboDataSet.getTable("Tank");
					// An existing file may lack a "Tank" table, for example one that so far only
					// holds "Gas" rows, so the table is created on demand.
					if (dataTable == null)
					{
						dataTable = new CTurboDataTable("Tank");
						turboDataSet.addTable(dataTable);
					}
					//Add the dialog data to the database table dummy
					if (tankDataWindow.saveDataRow(dataTable))
					{
						//Save the TurboDataSet into the file
						pathOfDatabase = getUserDirectoryDatabaseFilePath(a_applicationInfo,
							a_applicationInfo.getAdditionalValue("ModuleName").ToString());
						// The file is always written to the user directory, even when it was read
						// from the default database. The default file is therefore never modified,
						// and the next getCurrentlyUsedDatabaseFilePath call finds the user copy
						// first.
						turboDataSet.saveXml(pathOfDatabase);

						// Bezeichner
						a_parameters[14].Value = tankDataWindow.nameID;
					}
				}
			}
			catch (IOException exception)
			{
				((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(
					exception.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK,
					ProviderMessageBoxIcon.Information);
			}

			// The result is true when the dialog was confirmed, even if saveDataRow returned false
			// and nothing was written.
			return (CSimpleEditActionResult)dialogResult;
		}
		/// <summary>
		/// Speichern von Mediumdaten in einer Datenbank
		/// </summary>
		/// <param name="a_parameters">
		/// Liste der Aktionsparameter
		/// </param>
		/// <param name="a_applicationInfo">
		/// Stellt Interaktionen mit der Umgebung zur Verfügung
		/// </param>
		/// <param name="a_delayedOperations">
		/// Liste der verzögert auszuführenden Operationen
		/// </param>
		/// <returns>
		/// Ergebnis des Dialogs, ob Daten gespeichert werden sollten.
		/// </returns>
		/// <remarks>
		/// Diese Aktion darf nur ausgeführt werden, wenn der aktuelle Mediensatz
		/// editierbar und nicht lizenzgeschützt ist. Die Umgebung überprüft dies.
		/// Ebenfalls muss die globale Optimierung ausgeschaltet, globale Variable weak 
		/// eingeschaltet, Medium CheckDataBase deaktiviert sein. Die Umgebung überprüft dies.
		/// Wird einer der Punkte nicht eingehalten, ist der Menuepunkt nicht benutzbar.
		/// </remarks>
		public static CSimpleEditActionResult saveMediumData(
			IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
		{
			// Die Sprache muss gesetzt werden, damit in der Sprache der IXRIRIO-Software geladen wird
			CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
			// Die Dialog anzeigt
			CMediumDataWindow mediumDataWindow = new CMediumDataWindow(a_applicationInfo);
			// The dialog owner is set so the modal dialog stays over the main window.
			mediumDataWindow.Owner = Application.Current.MainWindow;
			mediumDataWindow.Title = CStaticLanguage.rm.getString("strCMediumDataSaveTitle");
			// False puts the dialog into save mode.
			mediumDataWindow.isLoadingData = false;
			// Indexzähler initialisieren
			int index = 0;
			// Neuen Container mit den Daten aus den übergebenen Parametern erzeugen
			CMediaFactory.createContainerFromData(a_parameters, ref index);
			// Neue CContainerSystem mit den Daten aus den übergebenen Parametern erzeugen
			CMediaFactory.createContainerSystemFromData(a_parameters, ref index);
			// Format von Container und Systemdaten aus den Parametern dem Medium zur Formatierung mitgeben
			mediumDataWindow.mediumCodeText = a_parameters[index + 0].name;
			// These use the same offsets as in loadMediumData, counted from the index left after
			// the container and container-system data.
			mediumDataWindow.rhoFluidText = a_parameters[index + 3].name;
			mediumDataWindow.rhoStandardGasText = a_parameters[index + 4].name;
			mediumDataWindow.rhoContainerText = a_parameters[index + 5].name;
			mediumDataWindow.rhoMeasuringLineText = a_parameters[index + 6].name;
			mediumDataWindow.rhoMixedText = a_parameters[index + 7].name;
			mediumDataWindow.operatingPressureText = a_parameters[index + 11].name;
			// Erzeuge neues Medium, früher aus dem aktuellen Füllstand,
			// muss aber ungeprüft bleiben, weil die Datei ungültige Wert aufweisen kann
			CMedium medium = CMediaFactory.createMediumFromData(a_parameters, ref index, EMediumFlags.NONE);
			// Setzen der Merkmale Bezeichner, Version aus den Parametern
			mediumDataWindow.nameID = a_parameters[index].Value;
			// Every medium row saved through this action is stored under the manufacturer
			// "Standard".
			mediumDataWindow.manufacturerID = "Standard";
			// Merkmale des Mediums setzen
			mediumDataWindow.mediumCodeValue = medium.code;
			// The dialog is prefilled from the current medium, so saving without edits stores the
			// data that is currently active.
			mediumDataWindow.rhoFluidValue = medium.rhoFluid;
			mediumDataWindow.rhoStandardGasValue = medium.rhoStandardGas;
			mediumDataWindow.rhoContainerValue = medium.rhoContainer;
			mediumDataWindow.rhoMeasuringLineValue = medium.rhoMeasuringLine;
			mediumDataWindow.rhoMixedValue = medium.rhoMixed;
			mediumDataWindow.operatingPressureValue = medium.operatingPressure;

			//Show the dialog, show if document was saved successfully
			bool dialogResult = true;
			// The whole data set is read so that saveXml keeps the "Tank" table alongside the
			// "Gas" table.
			try
			{
				//Create an empty TurboDataset
				CTurboDataSet turboDataSet = new CTurboDataSet();

				//Determine path of database (IXRIRIO application data folder or user directory)
				string pathOfDatabase = getCurrentlyUsedDatabaseFilePath(a_applicationInfo,
					a_applicationInfo.getAdditionalValue("ModuleName").ToString());

				//Fill it, if the file already exists
				if (File.Exists(pathOfDatabase))
				{
					// This reads from the currently used path, which may be the shipped default
					// database.
					turboDataSet.readXml(pathOfDatabase);
				}
				else
				{
					//If the file does not exist, create an empty table
					turboDataSet.addTable(new CTurboDataTable("Gas"));
				}

				//Then show the dialog
				dialogResult = mediumDataWindow.ShowDialog().Value;

				//If the user has made input:
				if (dialogResult == true)
				{
					//Query the row of the dialog and save it into the TurboDataTable
					CTurboDataTable dataTable = turboDataSet.getTable("Gas");
					// An existing file may have no "Gas" table, for example one that so far only
					// holds "Tank" rows.
					if (dataTable == null)
					{
						// The table name must match the "Gas" name that loadMediumData reads.
						dataTable = new CTurboDataTable("Gas");
						turboDataSet.addTable(dataTable);
					}
					//Add the dialog data to the database table dummy
					if (mediumDataWindow.saveDataRow(dataTable))
					{
						//Save the TurboDataSet into the file
						pathOfDatabase = getUserDirectoryDatabaseFilePath(a_applicationInfo,
							a_applicationInfo.getAdditionalValue("ModuleName").ToString());
						// As with tanks, the write always goes to the user-directory copy and
						// never to the default database.
						turboDataSet.saveXml(pathOfDatabase);
						// The index still points just past the medium data, at the identifier slot
						// that loadMediumData also reads.
						a_parameters[index].Value = mediumDataWindow.nameID;
					}
				}
			}
			catch (IOException exception)
			{
				((IMessageBoxProvider)a_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(
					exception.Message, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK,
					ProviderMessageBoxIcon.Information);
			}
			
			// The result is true when the dialog was confirmed, whether or not a row was written.
			return (CSimpleEditActionResult)dialogResult;
		}
		/// <summary>
		/// Anzeige der Füllstandstabelle
		/// </summary>
		/// <param name="a_parameters">
		/// Liste der Aktionsparameter
		/// </param>
		/// <param name="a_applicationInfo">
		/// Stellt Interaktionen mit der Umgebung zur Verfügung
		/// </param>
		/// <param name="a_delayedOperations">
		/// Liste der verzögert auszuführenden Operationen
		/// </param>
		/// <returns>
		/// Ergebnis einer simplen Editieraktion - hier immer true.
		/// </returns>
		/// <remarks>
		/// Diese Aktion darf nur ausgeführt werden, wenn der aktuelle Mediensatz
		/// editierbar und nicht lizenzgeschützt ist. Die Umgebung überprüft dies.
		/// Ebenfalls muss die globale Optimierung ausgeschaltet, globale Variable weak 
		/// eingeschaltet, Medium CheckDataBase deaktiviert sein. Die Umgebung überprüft dies.
		/// Wird einer der Punkte nicht eingehalten, ist der Menuepunkt nicht benutzbar.
		/// </remarks>
		public static CSimpleEditActionResult showFillLevelTable(
			IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
		{
			// Die Sprache muss gesetzt werden, damit in der Sprache der IXRIRIO-Software geladen wird
			CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
			
			// Indexzähler initialisieren
			int index = 0;

			// Erzeuge aus den Parameterdaten die Mediumsmodellklassen
			CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref index);
			// The factory calls share one running index, so their order must match the parameter
			// layout: container, characteristic, container system, then medium. In the other
			// actions the characteristic block is not read, because createContainerSystemFromData
			// follows the container directly there.
			CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref index);
			CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref index);
			// The medium is created unchecked, so stored values outside the valid ranges still
			// produce a table instead of failing.
			CMedium medium = CMediaFactory.createMediumFromData(a_parameters, ref index, EMediumFlags.NO_CHECK);

			// Initialisierung der Medien
			container.init(characteristic.gridPoints);
			// The container must be initialised with the characteristic grid points before
			// medium.init, which receives the container.
			medium.init(container, containerSystem);

			// Tabellenwert des Behälters:
			double permissibleHeight = container.permissibleHeight;

			// Erzeuge den Dialog und übergebe die Objekte
			CFillLevelTableWindow fillLevelTableWindow = new CFillLevelTableWindow(
				container, medium, containerSystem, characteristic, permissibleHeight);
			// The dialog owner is set so the modal dialog stays over the main window.
			fillLevelTableWindow.Owner = Application.Current.MainWindow;
			// The measuring-line height is passed separately from the constructor arguments.
			fillLevelTableWindow.containerHs = container.measuringLineHeight;

			// Zeige den Dialog
			bool result = fillLevelTableWindow.ShowDialog().Value;
						
			// The dialog result is ignored. The action only displays the table and always reports
			// true.
			return (CSimpleEditActionResult)true;
		}

		/// <summary>
		/// Get a data table of a specific turbo dataset object.
		/// </summary>
		/// <param name="a_applicationInfo">
		/// Environment interface instance.
		/// </param>
		/// <param name="a_strTableName">
		/// The specific name of the table.
		/// </param>
		/// <param name="a_databaseFilePath">
		/// Path of database file.
		/// </param>
		internal static CTurboDataTable getTurboDataTable(IApplicationInfo a_applicationInfo, string a_strTableName,
			string a_databaseFilePath)
		{
			//Create an empty TurboDataSet
			CTurboDataSet turboDataSet = new CTurboDataSet();

			//Fill it, if the file already exists
			if (File.Exists(a_databaseFilePath))
			{
				// Only the table requested by the caller is returned from the data set that was
				// read.
				turboDataSet.readXml(a_databaseFilePath);
			}
			else
			{
				// A missing file yields null, which callers treat the same way as an empty table.
				return null;
			}
			
			// This may also return null when the file exists but has no table of that name. Both
			// callers check for null before reading the row count.
			return turboDataSet.getTable(a_strTableName);
		}
		/// <summary>
		/// Evaluate directory path of the user directory database file.
		/// </summary>
		/// <param name="a_applicationInfo">
		/// Environment interface instance.
		/// </param>
		/// <param name="a_moduleName">
		/// Name of the module.
		/// </param>
		internal static string getUserDirectoryDatabaseFilePath(IApplicationInfo a_applicationInfo, string a_moduleName)
		{
			//Determine the module name, but without the Trovis part of the name
			string newModuleName = a_moduleName.StartsWith(TROVIS) ? 
				a_moduleName.Remove(0, TROVIS.Length) : a_moduleName;

			//Create the file name of the database
			string fileName = TROVIS + newModuleName + "_data.xml";

			//Determine the user directory path of the current module
			return Path.Combine(((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue(
				"ApplicationRemoteControl")).localModuleFilesPath, fileName);
		}
		/// <summary>
		/// Evaluate directory path of the currently used database file.
		/// </summary>
		/// <param name="a_applicationInfo">
		/// Environment interface instance.
		/// </param>
		/// <param name="a_moduleName">
		/// Name of the module.
		/// </param>
		internal static string getCurrentlyUsedDatabaseFilePath(IApplicationInfo a_applicationInfo, string a_moduleName)
		{
			// Try to load the database from user directory; if it does not exist, load the default
			// database from the IXRIRIO application data folder
			string pathOfDatabase = getUserDirectoryDatabaseFilePath(a_applicationInfo, a_moduleName);
			// When the user copy is missing, the shipped default database is used. It sits in a
			// subfolder named after the module without its "Trovis" prefix, under the parent of
			// the module directory. For example, "Trovis5007" gives the folder "5007" and the file
			// "Trovis5007_data.xml".
			if (!File.Exists(pathOfDatabase))
			{
				//Determine the module name, but without the Trovis part of the name
				string newModuleName = a_moduleName.StartsWith(TROVIS) ?
					a_moduleName.Remove(0, TROVIS.Length) : a_moduleName;

				//Create the file name of the database
				string fileName = TROVIS + newModuleName + "_data.xml";

				//Determine path of database file
				pathOfDatabase = Path.Combine(Path.GetDirectoryName(a_applicationInfo.getAdditionalValue(
					"ModuleDirectory").ToString()), newModuleName, fileName);
			}
			// The user copy always takes precedence over the default. Once any save has written
			// it, later loads read only the user copy.
			return pathOfDatabase;
		}
		#endregion
		
		//Language resource handling
		#region language resource handling
		//Property for language resources handling
		internal const string CONTAINER_DATABASE_LANGUAGE_STRING = "ContainerDatabase";
		//Property for language resources handling
		internal const string LAST_SAVED_DIRECTORY_PATH = "LastSavedDirectoryPath";
		#endregion

		//Prefix of the module and database file names
		private const string TROVIS = "Trovis";
		
		//Action settings
		#region action settings
		/// <summary>
		/// Settings instance
		/// </summary>
		internal static Trovis500x settings { get; } = new Trovis500x();
		#endregion
	}
}
