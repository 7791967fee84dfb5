/*
 * Calls routines of the SyneMex module the way the database engine does. Each call gets a list of
 * argument items, and a routine reads and writes those items in place and returns whether it
 * succeeded. CItem stores only a string Value and parses or formats it in the invariant culture.
 * This lets the tests set the arguments and read the results as plain strings.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.SyneMex;
using Xunit;

namespace IXRIRIO.Tests.TrendViewer
{
    public class SyneMexRoutineTests
    {
        /// <summary>The argument items the database engine hands to a routine.</summary>
        private class CItem : ITreeItem
        {
            public CItem(string a_strValue) { Value = a_strValue; }
            public int id { get { return 0; } }
            public string name { get { return ""; } }
            public string shortName { get { return ""; } }
            public string comment { get { return ""; } }
            public string unit { get { return ""; } }
            public string Value { get; set; }
            /// <summary>
            /// Parsing happens on each read, so a non-numeric Value throws here rather than when it
            /// is set.
            /// </summary>
            public int intValue { get { return int.Parse(Value, CultureInfo.InvariantCulture); } set { Value = value.ToString(CultureInfo.InvariantCulture); } }
            /// <summary>
            /// The "r" format keeps doubles round-trippable through the string.
            /// </summary>
            public double doubleValue { get { return double.Parse(Value, CultureInfo.InvariantCulture); } set { Value = value.ToString("r", CultureInfo.InvariantCulture); } }
            public string errorMessage { get; set; }
            public TParameterFlags parameterFlags { get; set; }
            public TTreeItemFlags treeItemFlags { get; set; }
            public double minValue { get { return double.MinValue; } }
            public double maxValue { get { return double.MaxValue; } }
        }

        private static List<ITreeItem> items(params string[] a_values)
        {
            return a_values.Select(v => (ITreeItem)new CItem(v)).ToList();
        }

        [Fact]
        public void sspTypeAAnswersDecodeByTypeAndByteOrder()
        {
            // Each case pairs a hex answer with the value the routine must leave in the first
            // item.
            string[][] cases = { new[] { "0105", "5" }, new[] { "0601F4", "500" }, new[] { "02F401", "500" }, new[] { "0EFF", "-1" }, new[] { "0DFFFFFFFF", "4294967295" } };
            foreach (string[] c in cases)
            {
                // The second item holds the flags; 0 lets the call succeed without the
                // error-keeping behaviour.
                List<ITreeItem> data = items(c[0], "0");
                Assert.True(CCommunicationFunctions.PostReadSSPTypeA(data, null), c[0]);
                Assert.Equal(c[1], data[0].Value);
            }
            // A payload too short for its type fails; bit 1 keeps the error on the item.
            List<ITreeItem> bad = items("0301", "2");
            Assert.False(CCommunicationFunctions.PostReadSSPTypeA(bad, null));
            Assert.False(string.IsNullOrEmpty(bad[0].errorMessage));
        }

        [Fact]
        public void setFlagsAppliesTheMatchingRangeOrTheDefaultsGroupByGroup()
        {
            // Two groups, one target each: group 1 (value 5) matches its range 0..9, so its
            // defaults are skipped; group 2 (value 50) matches no range and takes its defaults.
            List<ITreeItem> data = items("2",
                "5", "1", "t1", "1", "0", "9", "P_NoLimitTest+", "T_parameter_input+",
                "50", "1", "t2", "1", "0", "9", "P_NoLimitTest+", "P_writeable+|T_parameter_output+");
            // data[3] is group 1's target item "t1" and data[11] is group 2's target "t2". Each
            // takes either the flags of the range its group's value matched or its group's
            // defaults.
            Assert.True(CEdit.prePostSetFlags(data, null));
            Assert.Equal(TParameterFlags.NoLimitTest, data[3].parameterFlags);
            // Group 1's default "T_parameter_input+" was skipped, so no tree-item flag is set.
            Assert.Equal(TTreeItemFlags.none, data[3].treeItemFlags);
            Assert.Equal(TParameterFlags.writeable, data[11].parameterFlags);
            Assert.Equal(TTreeItemFlags.parameter_output, data[11].treeItemFlags);

            List<ITreeItem> sum = items("0", "1.5", "2", "-0.5");
            // The sum of the items after the first goes into the first item: 1.5 + 2 - 0.5 = 3.0.
            CEdit.MathADD(sum, null);
            Assert.Equal(3.0, sum[0].doubleValue);
        }
    }
}
