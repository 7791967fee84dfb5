/*
 * Expands a format string with % placeholders into a file name and writes it to the application
 * control manager whenever a file-name parameter changes. init must run first: it moves the change
 * subscriptions from the old database's file-name parameters to the new one's, reloads the format
 * and enabled flag from the provider, and computes the name once. Updates are skipped while
 * disabled or in offline edit mode.
 */
using IXRIRIO.CoreObjects;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace IXRIRIO.TrovisView4Logic
{
	public class CFilenameManager
	{
		private const string KEY_CHAR = "%";

		private string m_strFormatString;

		private CTV4BaseDatabase m_database;
		private IBaseParameter[] m_fileNameParameters;

		private Boolean m_bEnabled;

		public Boolean isEnabled
		{
			get
			{
				return m_bEnabled;
			}
			set
			{
				m_bEnabled = value;
				// Setting the flag here also stores it in the provider, whereas init only reads it
				// from there.
				CTV4ApplicationControlManager.provider.isFilenameFormatEnabled = m_bEnabled;
			}
		}


		public void init(CTV4BaseDatabase a_database)
		{
			m_database = a_database;

			// Remove events from previous database
			if (m_fileNameParameters != null)
			{
				foreach (IBaseParameter tp in m_fileNameParameters)
				{
					tp.parameterValueChangedEvent -= parameter_parameterValueChangedEvent;
				}
				m_fileNameParameters = null;
			}

			m_strFormatString    = CTV4ApplicationControlManager.provider.filenameFormatString;
			m_fileNameParameters = a_database.currentMainTable.fileNameParameters;
			m_bEnabled           = CTV4ApplicationControlManager.provider.isFilenameFormatEnabled;

			// An empty format forces the local field off without going through the property, so
			// the provider's stored flag stays as it was.
			if ( string.IsNullOrEmpty( m_strFormatString ) )
			{
				m_bEnabled = false;
			}

			// Add events from current database
			foreach (IBaseParameter tp in m_fileNameParameters)
			{
				tp.parameterValueChangedEvent += parameter_parameterValueChangedEvent;
			}

			updateFilenameIfRequired();
		}


		void parameter_parameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
		{
			updateFilenameIfRequired();
		}


		private void updateFilenameIfRequired()
		{
			// Both flags must be set to skip the update; a database with only one of them still
			// gets its name recomputed.
			if ((m_database.tv4Action & (TTV4Action.MethodRead | TTV4Action.MethodWriteActive)) == (TTV4Action.MethodRead | TTV4Action.MethodWriteActive))
			{ // database is in offline edit mode
				return;
			}
			updateFilename();
		}

		public void setFormatString(string a_strFormatString)
		{
			CTV4ApplicationControlManager.provider.filenameFormatString = a_strFormatString;
			m_strFormatString = a_strFormatString;
		}


		public string getFormatString()
		{
			return m_strFormatString;
		}


		public void updateFilename()
		{
			if (!m_bEnabled)
				return;

			CTV4ApplicationControlManager.applicationControlManager.fileName = getFilename(m_strFormatString);
		}


		public string getFilename(string a_strFormatString)
		{
			// Example: module key K, format "%T_%1P" and a first file-name parameter processed as
			// 42 give "K_42". Placeholders are replaced in the order written, and "%%" is
			// collapsed last.
			string strNewName = a_strFormatString;

			// replace module key
			strNewName = strNewName.Replace(KEY_CHAR + "T",  m_database.moduleKey);

			// replace date
			strNewName = strNewName.Replace(KEY_CHAR + "d",  System.DateTime.Now.ToString("dd",     CultureInfo.InvariantCulture));
			strNewName = strNewName.Replace(KEY_CHAR + "m",  System.DateTime.Now.ToString("MM",     CultureInfo.InvariantCulture));
			strNewName = strNewName.Replace(KEY_CHAR + "y",  System.DateTime.Now.ToString("yyyy",   CultureInfo.InvariantCulture));
			strNewName = strNewName.Replace(KEY_CHAR + "D",  System.DateTime.Now.ToString("yyyy-MMM-dd", CultureInfo.InvariantCulture));

			// replace parameters
			Int32 nParam = 1;
			foreach (IBaseParameter tp in m_fileNameParameters)
			{
				strNewName = strNewName.Replace(KEY_CHAR + nParam + "P",  tp.getProcessed());
				nParam++;
			}

			// replace KEY_CHAR twice with once
			strNewName = strNewName.Replace(KEY_CHAR + KEY_CHAR, KEY_CHAR);


			// assure that file name is valid
			foreach (char cC in System.IO.Path.GetInvalidFileNameChars())
			{
				// Every invalid file-name character becomes an underscore, so a parameter value
				// containing a path separator cannot turn the name into a path.
				strNewName = strNewName.Replace(cC, '_');
			}

			// The name is cut to 128 characters before the extension is appended, so the returned
			// name can be longer. The extension is moduleFullKey up to its first backslash; a key
			// without a backslash makes IndexOf return -1, and Substring then throws.
			if (strNewName.Length > 128)
			{
				strNewName = strNewName.Substring(0, 128);
			}

			// tro_xxxx.tro_TrovisView;

			strNewName = strNewName + ".tro_" + m_database.moduleFullKey.Substring(0, m_database.moduleFullKey.IndexOf("\\"));
			return strNewName;
		}

	}
}
