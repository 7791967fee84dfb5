/*
 * Checks that an interactive form's state survives a trip through a stream in the parameter-file
 * format, and that a foreign stream leaves it untouched. The test form keeps all its state in one
 * text in a FORM table. Its stream methods hand over to CInteractiveFormsHelper, so the helper's
 * format is what is actually tested. The rest of the interface is stubbed with empty bodies or
 * fixed results. One form is written, its bytes are read into a second form, and that second form
 * is then fed a data set of another kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisCommonSIF;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests.DeviceModules
{
	public class TrovisCommonSIFTests
	{
		/// <summary>An interactive form whose state is one text, kept in a table of the parameter file, as a device module's form keeps it.</summary>
		private class CForm : IfSIF4Extended
		{
			public string text = "";
			/// <summary>
			/// Stores the text as the single row of a one-column table named FORM, which
			/// readFromFile looks up again by the same table and column names.
			/// </summary>
			public void writeToFile(CTroFile a_file)
			{
				CTurboDataTable table = new CTurboDataTable("FORM");
				table.addColumn("Text");
				table.addRow(text);
				a_file.dataSet.addTable(table);
			}
			/// <summary>
			/// Reads back row 0 of the column writeToFile filled, so both methods must keep the
			/// same table and column names.
			/// </summary>
			public void readFromFile(CTroFile a_file) { text = a_file.dataSet.getTable("FORM").getItem("Text", 0); }
			public WM_UpdateDelegate WM_UpdateEvent { get; set; }
			public RWParameterErrorEnum errorEnum => default(RWParameterErrorEnum);
			public bool requiresParentDirectoryDataForReading => false;
			public void readFromStream(Stream a_stream) => CInteractiveFormsHelper.readInteractiveFormFromStream(this, a_stream);
			public void writeToStream(Stream a_stream) => CInteractiveFormsHelper.writeInteractiveFormToStream(this, a_stream);
			public void setLanguage(string a_strLanguage) { }
			public object create(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo) => null;
			public void updateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo) { }
			public void updateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo) { }
			public bool read(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate) => false;
			public bool write(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate) => false;
			public int getReadItemCount() => 0;
			public int getWriteItemCount() => 0;
			public void reinitialize() { }
			public bool checkModified() => false;
			public void clearModified() { }
			public void setOperatingMode(bool a_bOnline) { }
			public void setCommunication(IClientConnection a_Sdc) { }
			public void exportToDataSet(CTurboDataSet a_dataSet) { }
			public void Dispose() { }
		}

		/// <summary>037: a form is saved to a stream in the parameter-file format and loaded again; a stream of another kind leaves the form as it was.</summary>
		[Fact]
		public void interactiveFormThroughAStream()
		{
			MemoryStream stream = new MemoryStream();
			new CForm { text = "curve 3" }.writeToStream(stream);
			CForm loaded = new CForm();
			// ToArray copies the written bytes into a fresh stream that starts at position 0, so
			// reading does not begin where the write left the first stream.
			loaded.readFromStream(new MemoryStream(stream.ToArray()));
			Assert.Equal("curve 3", loaded.text);

			// A bare TurboDataSet document is not in the parameter-file format, so reading it must
			// throw InvalidDataException, and the next assertion shows the text kept its earlier
			// value.
			Assert.Throws<InvalidDataException>(() => loaded.readFromStream(new MemoryStream(Encoding.UTF8.GetBytes("<TurboDataSet name=\"x\"></TurboDataSet>"))));
			Assert.Equal("curve 3", loaded.text);
		}
	}
}
