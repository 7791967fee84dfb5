/*
 * Declares a disposable contract for a component that is built from a list of tree items and
 * application info. It shows and hides a user interface, moves data to and from those items, reads
 * and writes with progress callbacks, prints, and saves to a file or data set.
 */
using System;

using IXRIRIO.TroFileManager;

using IXRIRIO.TurboDataSet;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.TV4Interfaces
{
	public interface IfSIF4 : IDisposable
	    {
		    /// <summary>
		    /// The return type is object, so callers must cast the result themselves.
		    /// </summary>
		    object create(System.Collections.Generic.IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);

			WM_UpdateDelegate WM_UpdateEvent {get; set;}
			WM_PrintDelegate  WM_PrintEvent  {get; set;}

			// user interface
			// **************
            void show();
			void hide();
            void updateToSIF(System.Collections.Generic.IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
            void updateFromSIF(System.Collections.Generic.IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);

			// printing
			// ********
			object getMinPrintSize();
			/// <summary>
			/// Graphics and rectangle are typed as object, so this contract names no specific
			/// drawing library.
			/// </summary>
			void print(object a_graphics, object a_Rect);

		    /// <summary>
		    /// Returns a bool and reports progress through the given delegate.
		    /// </summary>
		    bool read(System.Collections.Generic.IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate);
			int getReadItemCount();

			bool write(System.Collections.Generic.IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate);
			int getWriteItemCount();

            void setOperatingMode (bool a_bOnline);

            void setLanguage(string a_strLanguage);
			void setCommunication(IClientConnection a_Sdc);
            void readFromFile(CTroFile a_file);
            void writeToFile(CTroFile a_file);
            bool checkModified();
            void reinitialize();
			void exportToDataSet(CTurboDataSet a_dataSet);
		}
}
