/*
 * Describes the ordinary directory kind through an instance created once by the static constructor
 * and exposed via singelton, while the private constructor keeps outside code from creating
 * others. Its capability answers are fixed: printable, shown in the normal tree, searchable and in
 * navigation, yet never movable by drag and drop, cut, pasted or deleted.
 */
namespace IXRIRIO.TrovisView4Logic.Database
{
	using System.Windows.Media;
	using IXRIRIO.TrovisView4SettingsManager;
	using IXRIRIO.CoreObjects;
	using IXRIRIO.BaseInterfacesAndTypes;
	using IXRIRIO.TV4Interfaces;


	public class CNormalDirectoryType : IDirectoryType 
	{
		static CNormalDirectoryType()
		{
			singelton = new CNormalDirectoryType();
		}

		
		
		public static CNormalDirectoryType singelton
		{
			get;
			set;
		}

		private CNormalDirectoryType()
		{
		}

		// ------------  IDirectoryType  -----------------

		#region IDirectoryType members


		public bool isPrintable
		{
			get 
			{ 
				return true; 
			}
		}

		public bool isVisibleInNormalTree
		{
			get 
			{ 
				return true; 
			}
		}

		public bool isSearchable
		{
			get 
			{ 
				return true; 
			}
		}

		

		/// <summary>
		/// Both folder images start null; nothing here assigns them.
		/// </summary>
		public ImageSource closedFolderImage
		{
			get;	
			set;
		}

		public ImageSource openFolderImage
		{
			get;
			set;
		}

		public bool isInNavigation
		{
			get
			{
				return true;
			}
		}

		public bool isDragAndDropMoveAllowed
		{
			get
			{
				return false;
			}
		}

		public bool isCutable
		{
			get
			{
				return false;
			}
		}
		public bool isPasteable
		{
			get
			{
				return false;
			}
		}
		public bool isDeleteable
		{
			get
			{
				return false;
			}
		}

		#endregion
	}


}
