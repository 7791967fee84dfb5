/*
 * Small text helpers for printing: copying a text block's format, replacing listed messages with
 * dashes, and formatting dates.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using System.Globalization;

namespace IXRIRIO.PrUtils
{
    public static class CTextUtils
    {
        private static string[] ValueListe = {"keine meldung"};

        /// <summary>
        /// Copies only font size, weight and wrapping; the text and all other properties are not
        /// carried over.
        /// </summary>
        public static TextBlock Clone(TextBlock a_source)
        {
            TextBlock lResult = new TextBlock() { FontSize = a_source.FontSize, FontWeight = a_source.FontWeight, TextWrapping = a_source.TextWrapping };

            // hier ist ein Clone der Vollständigkeit halber,
            // komplexere Objekte müssen vermutlich über eine andere Klone-Methode abgedeckt werden.
            // Stichwort dazu: Serialisierung
            return lResult;
        }

        public static string SubstiteValueString(string a_strText)
        {
            if (ContainsStringInList(a_strText, ValueListe))
            {
                return "---";
            }
            return a_strText;
        }

        /// <summary>
        /// Only the message is lowercased, so list entries must be lowercase to match. An empty
        /// message returns false, while a null message throws when it is lowercased.
        /// </summary>
        public static bool ContainsStringInList(string a_strMsg, string[] a_Liste)
        {

            if (a_strMsg == "")
            {
                return false;
            }

            foreach (string lString in a_Liste)
            {
                if (a_strMsg.ToLowerInvariant().Contains(lString))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Uses the current culture's short date and short time pattern; a_lang does not affect the
        /// result.
        /// </summary>
        public static string GetDateTimeString(DateTime a_date, string a_lang)
        {
            return a_date.ToString("g", CultureInfo.CurrentCulture);
        }
    }
}
