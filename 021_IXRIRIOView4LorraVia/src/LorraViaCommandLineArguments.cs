using IXRIRIO.Common;
using System;
using System.Linq;

namespace IXRIRIO.View4.LorraVia
{
    /// <summary>
    /// The <see cref="LorraViaCommandLineArguments"/> class let the caller perform an automatic data export
    /// for the given serial number.
    /// </summary>
    public class LorraViaCommandLineArguments
    {
        /// <summary>
        /// Gets whether this <see cref="LorraViaCommandLineArguments"/> instance is
        /// launched by module changed. If <see langword="true"/>, deactivates 
        /// every MessageBox window that is initiated by the ViewX module.
        /// </summary>
        public bool IsLaunchedByModuleChange
        {
            get;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber
        {
            get;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LorraViaCommandLineArguments"/> class
        /// with the desired values.
        /// </summary>
        /// <param name="a_serialNumber">
        /// The serial number.
        /// </param>
        /// <param name="a_isLaunchedByAutomaticModuleChange">
        /// Flag whether the <see cref="LorraViaCommandLineArguments"/> were launched after a module change
        /// was automatically performed so that message boxes as triggered by ViewX shall be automatically dismissed.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The serial number may not be null or empty!
        /// </exception>
        public LorraViaCommandLineArguments(string a_serialNumber, bool a_isLaunchedByAutomaticModuleChange)
        {
            // Whitespace-only values are rejected as well, so Parse ends here when no SerialNumber
            // key was given.
            if (string.IsNullOrWhiteSpace(a_serialNumber))
            {
                throw new ArgumentNullException("The serial number may not be null or empty!");
            }

            this.SerialNumber = a_serialNumber;
            this.IsLaunchedByModuleChange = a_isLaunchedByAutomaticModuleChange;
        }

        /// <summary>
        /// Parses the command line arguments.
        /// </summary>
        /// <param name="a_commandLineArguments">The command line arguments.</param>
        /// <returns>
        /// The parsed <see cref="LorraViaCommandLineArguments"/> if any; <see langword="null"/> otherwise.
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// The argument \"" + <paramref name="a_commandLineArguments"/>.Key + "\" is not supported by the
        /// LorraVia!
        /// </exception>
        public static LorraViaCommandLineArguments Parse(string[] a_commandLineArguments)
        {
            // A null array yields null, just as when no argument carries the add-on switch.
            if (a_commandLineArguments != null)
            {
                foreach (string l_commandLineArgument in a_commandLineArguments)
                {
                    // Only the first argument containing the switch is parsed, because the method
                    // returns from inside the loop. The switch may appear anywhere in the
                    // argument.
                    if (l_commandLineArgument.Contains("/LorraVia"))
                    {
                        // Removing the prefix leaves only the pair list. For example,
                        // "/LorraVia:a;b" leaves "a;b", which splits into "a" and "b".
                        // Empty entries from doubled or trailing semicolons are dropped.
                        string l_commandLineArgumentValue = l_commandLineArgument.Replace("/LorraVia:", String.Empty);
                        string[] l_keyValuePairsAsStrings = l_commandLineArgumentValue.Split(new Char[]
                        {';'}, StringSplitOptions.RemoveEmptyEntries);
                        // These defaults apply when a key is absent: no module change, and an
                        // empty serial number that the constructor rejects.
                        Boolean l_isLaunchedByAutomaticModuleChange = false;
                        String l_serialNumber = String.Empty;

                        foreach (string l_keyValuePairString in l_keyValuePairsAsStrings)
                        {
                            CStringKeyValuePair l_keyValuePair = CStringKeyValuePair.parse(l_keyValuePairString);

                            switch (l_keyValuePair.key)
                            {
                                case "IsLaunchedByModuleChange":
                                    // A value that is not a Boolean keeps the earlier value
                                    // instead of failing.
                                    if (Boolean.TryParse(l_keyValuePair.value, out Boolean l_isAutomaticCheckboxSelected))
                                    {
                                        l_isLaunchedByAutomaticModuleChange = l_isAutomaticCheckboxSelected;
                                    }

                                    break;
                                case "SerialNumber":
                                    // If the key is repeated, the last occurrence wins.
                                    l_serialNumber = l_keyValuePair.value;
                                    break;
                                // Keys are matched case-sensitively. Any other key aborts parsing
                                // of the whole argument.
                                default:
                                    throw new ArgumentException("The argument \"" + l_keyValuePair.key + 
                                                                "\" is not supported by the LorraVia!");
                            }
                        }

                        return new LorraViaCommandLineArguments(l_serialNumber,
                            l_isLaunchedByAutomaticModuleChange);
                    }
                }
            }

            return null;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Builds the switch, a colon and ';'-separated pairs. Parse reads this back only if
            // CStringKeyValuePair formats a pair the way its parse method reads it.
            return string.Format("/{0}:{1};{2}",
                     "LorraVia",
                     new CStringKeyValuePair("SerialNumber", this.SerialNumber),
                     new CStringKeyValuePair("IsLaunchedByModuleChange", this.IsLaunchedByModuleChange.ToString()));
        }
    }
}
