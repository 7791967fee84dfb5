using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Basisklasse für als Baum interpretierbare Behälter für einzelne Presenter, die entweder
    /// geführten Ansichten mit Auswahlbild oder Einzelansichten angehören.
    /// </summary>
    public class CBaseViewContentPresenter : UserControl
    {
        private CTV4BaseDatabase m_database;

        /// <summary>
        /// Setzt die Datenbankreferenz.
        /// </summary>
        public void setDatabase(CTV4BaseDatabase a_database)
        {
            m_database = a_database;
        }

        /// <summary>
        /// Ausführung der virtuellen Ansichtsfunktion in der attributlosen Ansichtskarte.
        /// </summary>
        /// <param name="a_methodInfo">Methode für die Ansicht mit Hilfe der aufgerufen werden kann.</param>
        /// <param name="a_object">Verweis auf das Objekt, in dem die Methode zu finden ist.</param>
        public void executeViewFunction(MethodInfo a_methodInfo, object a_object)
        {
            // Only parameterless view methods can run here, because Invoke is called with a null
            // argument array.
            if (a_methodInfo.GetParameters().Length != 0)
                throw new System.InvalidOperationException();
            // Cleared first so that if the invoked method fails, no stale view is left behind.
            m_database.wpfFrameworkElement = null;
            try
            {
                a_methodInfo.Invoke(a_object, null);
            }
            catch (System.Exception x)
            {
                string msg = x.Message;
                // Reflection wraps exceptions from the invoked method in
                // TargetInvocationException, so the inner message is the one worth showing.
                if (x is TargetInvocationException)
                    msg = (x as TargetInvocationException).InnerException.Message;

                // On failure the view shows the error text in red instead of the content.
                m_database.wpfFrameworkElement = new TextBlock()
                {
                    Text = msg,
                    Foreground = System.Windows.Media.Brushes.Red
                };
            }
        }

        /// <summary>
        /// Liefert den Inhalt der Ansichtskarte.
        /// </summary>
        /// <returns>Inhalt der Ansichtskarte</returns>
        public FrameworkElement getContent()
        {
            return m_database.wpfFrameworkElement;
        }
    }
}
