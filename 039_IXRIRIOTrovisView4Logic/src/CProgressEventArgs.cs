/*
 * Progress report for a command: action text, progress value and error flag are fixed at
 * construction, plus a settable tag for any caller data. ToString leaves out the tag.
 */
using System;

namespace IXRIRIO.TrovisView4Logic
{
	public class CProgressEventArgs
	{
		private Int32 m_nProgress;
		private String m_strAction;
		private Boolean m_bError;

		public Boolean error 
		{
			get 
			{
				return m_bError;
			}
		}

		public Int32 progress
		{
			get
			{
				return m_nProgress;
			}
		}

		public String action
		{
			get
			{
				return m_strAction;
			}
		}

		public Object tag { get; set; }


		public CProgressEventArgs(String a_strAction, Int32 a_nProgress, Boolean a_bError)
		{
			m_nProgress = a_nProgress;
			m_strAction = a_strAction;
			m_bError = a_bError;
		}

		public override string ToString()
		{
            return "action='" + action + "', progress=" + progress + ", error=" + error;
		}
	}

}
