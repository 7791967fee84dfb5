using System;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;           //for FrameworkConfiguration, BaseDataApi
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Wraps a plug-in SIF data core. When the directory has no SIF, every call is a no-op with a
    /// neutral result: read and write return true, counts return 0, and checkModified returns
    /// false.
    /// </summary>
    public class CSIFWrapper : IDisposable, ISIFDataCoreWrapper
    {
        private IBaseDirectory m_Directory;
        protected IfSIF4DataCore m_IfSIFDataCore;
        protected IApplicationInfo m_appInfo;

        internal CSIFWrapper(IBaseDirectory a_Directory, IApplicationInfo a_AppInfo)
        {
            m_Directory = a_Directory;
            m_appInfo = a_AppInfo;

            if (a_Directory.hasSIF)
            {
                string my_SIFInfo = a_Directory.SIFClassName;
                // When the class name is a ';' separated list, only the first entry, trimmed, is
                // used to create the data core.
                if (my_SIFInfo.Contains(";"))
                {
                    my_SIFInfo = a_Directory.SIFClassName.Split(';')[0].Trim();
                }
                m_IfSIFDataCore = CTV4ApplicationControlManager.provider.createSIFDataCore(my_SIFInfo, a_Directory.SIFAssemblyName);
            }
        }


        private void updateFromSIFEvent(EventArgs a_Args, object a_sender)
        {
            updateFromSIF();
        }

        private void updateFromSIF()
        {
            if (m_IfSIFDataCore == null)
            {
                return;
            }

            // The language is pushed before most core calls, so text always follows the current
            // application language.
            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            m_IfSIFDataCore.updateFromSIF(m_Directory.getSIFUpdateFromSIFParams(), m_appInfo);
        }


        /// <summary>
        /// Creates the SIF.
        /// </summary>
        public void create()
        {
            if (m_IfSIFDataCore == null)
            {
                return;
            }

            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            // The update callback is registered before create, so updates raised during creation
            // are already handled.
            m_IfSIFDataCore.WM_UpdateEvent = new WM_UpdateDelegate(updateFromSIFEvent);
            m_IfSIFDataCore.create(m_Directory.getSIFCreateParams(), m_appInfo);
        }

        /// <summary>
        /// Sets SIF variables
        /// </summary>
        public void updateToSIF()
        {
            if (m_IfSIFDataCore == null)
            {
                return;
            }

            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            m_IfSIFDataCore.updateToSIF(m_Directory.getSIFUpdateToSIFParams(), m_appInfo); 
        }

        /// <summary>
        /// Reads from a TRO file.
        /// </summary>
        /// <param name="a_ProgressDelegate">Value delegate: asynchronous.</param>
        /// <returns>SIF read returns - true.</returns>
        public bool read(progressDelegate a_ProgressDelegate)
        {
            if (m_IfSIFDataCore == null)
            {
                return true;
            }

            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            return m_IfSIFDataCore.read(m_Directory.getSIFReadParams(), m_appInfo, a_ProgressDelegate); 
        }

        /// <summary>
        /// Perform write operation for that SIF.
        /// </summary>
        /// <param name="a_ProgressDelegate">Value delegate: asynchronous.</param>
        /// <returns>SIF write returns - true.</returns>
        public bool write(progressDelegate a_ProgressDelegate)
        {
            if (m_IfSIFDataCore == null)
            {
                return true;
            }

            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            return m_IfSIFDataCore.write(m_Directory.getSIFWriteParams(), m_appInfo, a_ProgressDelegate); 
        }

        /// <summary>
        /// Reinitialize SIF
        /// </summary>
        public void reinitialize()
        {
            if (m_IfSIFDataCore == null)
            {
                return;
            }

            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            m_IfSIFDataCore.reinitialize(); 
        }

        /// <summary>
        /// SIF variables modification flag value
        /// </summary>
        /// <returns>True - if modified a flag to checked value</returns>
        public bool checkModified()
        {
            if (m_IfSIFDataCore == null)
            {
                return false;
            }

            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            return m_IfSIFDataCore.checkModified();
        }

        /// <summary>
        /// Set modified SIF variable flag to unmodified. 
        /// </summary>
        public void clearModified()
        {
            if (m_IfSIFDataCore == null)
            {
                return;
            }

            m_IfSIFDataCore.clearModified();
        }


        /// <summary>
        /// Read CTroFile file into SIF – variables
        /// </summary>
        /// <param name="a_TroFile">Content for SIF variables</param>
        public void readFromFile(CTroFile a_TroFile)
        {
            if (m_IfSIFDataCore == null)
            {
                return;
            }

            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            m_IfSIFDataCore.readFromFile(a_TroFile); 
        }

        /// <summary>
        /// Write SIF variables to CTroFile.
        /// </summary>
        /// <param name="a_TroFile">Target SIF variables</param>
        public void writeToFile(CTroFile a_TroFile)
        {
            if (m_IfSIFDataCore == null)
            {
                return;
            }

            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            m_IfSIFDataCore.writeToFile(a_TroFile); 
        }

        /// <summary>
        /// Operation mode of SIF.
        /// </summary>
        /// <param name="a_bOnline">(True SIF in online mode)</param>
        public void setOperatingMode(bool a_bOnline)
        {
            if (m_IfSIFDataCore == null)
            {
                return;
            }

            m_IfSIFDataCore.setOperatingMode(a_bOnline); 
        }

        /// <summary>
        /// Use CClientConnection for for Client-Server based SIF communiaction.
        /// </summary>
        /// <param name="a_Sdc">Bus interface</param>
        public void setCommunication(IClientConnection a_Sdc)
        {
            if (m_IfSIFDataCore == null)
            {
                return;
            }

            m_IfSIFDataCore.setCommunication(a_Sdc); 
        }


        /// <summary>
        /// Read item count of SIF.
        /// </summary>
        /// <returns>Item count (int)</returns>
        public int getReadItemCount()
        {
            if (m_IfSIFDataCore == null)
            {
                return 0;
            }

            return m_IfSIFDataCore.getReadItemCount();
        }

        /// <summary>
        /// Write item count of SIF.
        /// </summary>
        /// <returns>Write item count (int)</returns>
        public int getWriteItemCount()
        {
            if (m_IfSIFDataCore == null)
            {
                return 0;
            }

            return m_IfSIFDataCore.getWriteItemCount();
        }


        /// <summary>
        /// Internal export of the SIF data to a CTurboDataSet.
        /// </summary>
        /// <param name="a_ds">entry in internal CTurboDataSet format</param>
        public void exportToDataSet(CTurboDataSet a_ds)
        {
            if (m_IfSIFDataCore == null)
            {
                return;
            }

            m_IfSIFDataCore.exportToDataSet(a_ds); 
        }



        /// <summary>
        /// Dispose SIF
        /// </summary>
        public virtual void Dispose()
        {
            if (m_IfSIFDataCore != null)
            {
                ((IDisposable)m_IfSIFDataCore).Dispose();
                // Cleared after disposing, so a second Dispose does nothing and later calls fall
                // into the no-SIF paths.
                m_IfSIFDataCore = null;
            }
        }
    }
}
