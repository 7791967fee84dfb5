/*
 * Makes a string usable as a file name by replacing each character the platform forbids in file
 * names with an underscore, then cutting the result to at most 128 characters.
 */
using System;


namespace IXRIRIO.TrovisView4Logic
{
    public interface IInvalidStringTransformation
    {
        string getValidString(string a_strPossibleInvalidString);
    }

    public class CFilenameInvalidStringTransformation : IInvalidStringTransformation
    {
        public string getValidString(string a_strPossibleInvalidString)
        {
            foreach (var invalidChar in System.IO.Path.GetInvalidFileNameChars())
                a_strPossibleInvalidString = a_strPossibleInvalidString.Replace(invalidChar, '_');
            // Replacement is one-for-one and keeps the length, so a 200-character input comes back
            // as its first 128 characters.
            if (a_strPossibleInvalidString.Length > 128)
                a_strPossibleInvalidString = a_strPossibleInvalidString.Substring(0, 128);
            return a_strPossibleInvalidString;
        }
    }
}
