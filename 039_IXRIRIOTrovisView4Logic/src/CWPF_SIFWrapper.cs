/*
 * Wraps a SIF data core together with a WPF GUI object and places that GUI into a content control.
 * The constructor resolves an optional GUI class named after a semicolon in the directory's SIF
 * class name. The sifGUI property creates that GUI lazily on first use, or otherwise treats the
 * data core itself as the GUI. show, hide and print set the data core's language first, and a
 * visibility flag keeps repeated show or hide calls from acting twice.
 */
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using System;
using System.Linq;
using IXRIRIO.CoreObjects;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.IO;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// SIFWrapper für SIF4, in Duze (SIF) für WPF (4).
    /// </summary>
    public class CWPF_SIFWrapper : CSIFWrapper
    {
        /// <summary>
        /// True from a show that placed the GUI until the next hide.
        /// </summary>
        private bool m_bVisible;
        private Type m_guiType = null;
        private IfSIF4GUI m_gui = null;

        internal CWPF_SIFWrapper(IBaseDirectory a_Directory, IApplicationInfo a_AppInfo)
            : base(a_Directory, a_AppInfo)
        {
            if (a_Directory.hasSIF)
            {
                // Only a class name with a semicolon names a separate GUI type; without one
                // m_guiType stays null and sifGUI later casts the data core itself to the GUI
                // interface.
                if (a_Directory.SIFClassName.Contains(";"))
                {
                    // The text after the first semicolon is the GUI class name, e.g. "Core; Gui"
                    // gives "Gui".
                    string strGUITypeName = a_Directory.SIFClassName.Split(';')[1].Trim();

                    Assembly WPF_Framework = null;
                    // Any load failure is swallowed here and reported below as a
                    // FileNotFoundException naming the configured assembly.
                    try
                    {
                        WPF_Framework = Assembly.Load(Path.GetFileNameWithoutExtension(a_Directory.SIFAssemblyName));
                    }
                    catch
                    {
                    }
                    if (WPF_Framework == null)
                    {
                        throw new FileNotFoundException("Die Datei " + a_Directory.SIFAssemblyName + " konnte nicht geladen werden.");
                    }

                    Type guiType = (from ty in WPF_Framework.GetTypes()
                                    where ty.IsClass && ty.Name == strGUITypeName
                                    select ty).FirstOrDefault();
                    if (guiType != null)
                    {
                        // The interface is matched by its simple name only, not by type identity.
                        if (guiType.GetInterfaces().Any(interf => interf.Name == "IfSIF4GUI"))
                        {
                            m_guiType = guiType;
                            return;
                        }
                    }
                    throw new System.Exception("Das SIF " + a_Directory.SIFClassName + " in " + a_Directory.SIFAssemblyName + " konnte nicht gefunden werden.");
                }
            }
        }

        public void show(ContentControl a_ContainerControl)
        {
            if (m_bVisible)
                return;
            // Without a data core nothing is shown and m_bVisible stays false.
            if(m_IfSIFDataCore == null)
                return;
            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            sifGUI.show();
            a_ContainerControl.Content = sifGUI.guiObject;
            m_bVisible = true;
            ((FrameworkElement)sifGUI.guiObject).Visibility = Visibility.Visible;
        }

        public void hide()
        {
            if (!m_bVisible)
                return;
            // The flag is cleared before the data-core check, so even a hide without a data core
            // lets a later show proceed.
            m_bVisible = false;
            if(m_IfSIFDataCore == null)
                return;
            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            sifGUI.hide();
            ((FrameworkElement)sifGUI.guiObject).Visibility = Visibility.Collapsed;
        }

        private IfSIF4GUI sifGUI
        {
            get
            {
                if (m_gui == null)
                {
                    if (m_guiType != null)
                    {
                        // The GUI is created once; it gets the data core before updateToSIF()
                        // runs.
                        m_gui = (IfSIF4GUI)Activator.CreateInstance(m_guiType);
                        m_gui.IfSIF4DataCore = m_IfSIFDataCore;
                        updateToSIF();
                    }
                    else
                    {
                        m_gui = (IfSIF4GUI)m_IfSIFDataCore;
                    }
                }
                return m_gui;
            }
        }

        public System.Windows.Size getMinPrintSize()
        {
            // Without a data core a zero size is returned, and no GUI is created.
            if (m_IfSIFDataCore == null)
                return new Size(0,0);
            return (Size)sifGUI.getMinPrintSize();
        }

        public void print(DrawingContext a_drawingContext, Rect a_Rect)
        {
            if(m_IfSIFDataCore == null)
                return;
            m_IfSIFDataCore.setLanguage(m_appInfo.language);
            sifGUI.print(a_drawingContext, a_Rect);
        }

        public override void Dispose()
        {
            // Checking the field instead of the property keeps the lazy getter from creating a GUI
            // only to dispose it.
            if (m_gui != null)
                ((IDisposable)sifGUI).Dispose();
            m_gui = null;
        }
    }
}
