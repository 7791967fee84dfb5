/*
 * Test step that reads one watched parameter from the device and checks its value against patterns
 * from the monitoring item. runInternal reads the value to decide whether the function is still
 * active. proofPreValue checks the value before the function starts and proofExpectedValue checks
 * it after the function ends. Each starts an asynchronous read (proofPreValue only when pre-values
 * exist), and the read's callback records a failure or success and then calls signalFinishedTest.
 * All comparisons go through proofIfVar1PartOfVar2, which understands ranges, upper and lower
 * limits, and exact text.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Globalization;
using System.Linq;


namespace IXRIRIO.View4.AutoTestAddOn
{
    internal class CProofWatchParameterTestStep : CTestStepBase
    {
        /// <summary>
        /// Starts true. Each successful read in readWatchItemValueCallback sets it false and back
        /// to true only when the value matches an active value within the timeout; a failed read
        /// leaves it unchanged.
        /// </summary>
        internal bool functionStillActive { get; private set; }


        internal CProofWatchParameterTestStep(ITestEnvironmentProvider_PLUS a_TestEnvironmentProvider, IBaseTreeNode a_parameterTreeNode, TestCreation.DataModel.CMonitoringParameterItem a_WatchItem) :
                base(a_TestEnvironmentProvider, a_parameterTreeNode, a_WatchItem)
        {
            functionStillActive = true;
        }


        void readWatchItemValueCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result != AsyncCommResult.Success || parameterTreeNode.treeItemParameter.errorMessage != null)
            {
                addFailedObjectText("Parameter " + watchItem.name + " konnte nicht gelesen werden. " + parameterTreeNode.treeItemParameter.errorMessage);
                signalFinishedTest();
                return;
            }

            functionStillActive = false;

            // A positive timeOut, in milliseconds, limits how long the function may stay active.
            // It is measured from the first successful read, whose time is stored on watchItem and
            // so kept across repeated runs of this step.
            if (watchItem.timeOut > 0)
            {
                // Year 1 means firstTimeProofed still holds DateTime's default value, so no read
                // has been timed yet.
                if(watchItem.firstTimeProofed.Year == 1)
                {
                    watchItem.firstTimeProofed = DateTime.Now;
                }

                TimeSpan TimeAferFirstProof = DateTime.Now - watchItem.firstTimeProofed;
                // E.g. timeOut 5000 and a read 6 s after the first gives 6000 > 5000: a failure is
                // recorded and the flag stays false even if the value still matches.
                if (TimeAferFirstProof.TotalMilliseconds > watchItem.timeOut)
                {
                    addFailedObjectText("timeOutwert wurde überschritten");
                    functionStillActive = false;
                }
                else
                {
                    for (int i = 0; i < watchItem.activeValues.Count; i++)
                    {
                        if (proofIfVar1PartOfVar2(parameterTreeNode.treeItemParameter.Value, watchItem.activeValues[i]))
                        {
                            functionStillActive = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Without a timeout the flag depends only on whether the current value matches any
                // active value.
                for (int i = 0; i < watchItem.activeValues.Count; i++)
                {
                    if (proofIfVar1PartOfVar2(parameterTreeNode.treeItemParameter.Value, watchItem.activeValues[i]))
                    {
                        functionStillActive = true;
                        break;
                    }
                }
            }

            signalFinishedTest();

        }

        void proofPreValueReadCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result != AsyncCommResult.Success || parameterTreeNode.treeItemParameter.errorMessage != null)
            {
                addFailedObjectText("Fehler beim Lesen des Parameters " + watchItem.name + ": " + parameterTreeNode.treeItemParameter.errorMessage);
                signalFinishedTest();
                return;
            }

            // Passes as soon as one pre-value matches. A failure is recorded only at the last
            // index, when none matched, and an empty preValues list records nothing.
            for (int i = 0; i < watchItem.preValues.Count; i++)
            {
                if (proofIfVar1PartOfVar2(parameterTreeNode.treeItemParameter.Value, watchItem.preValues[i]))
                {
                    break;
                }
                else if (i == watchItem.preValues.Count - 1)
                {
                    string str = "";
                    foreach (var preValue in watchItem.preValues)
                    {
                        // Pre-values are joined with no separator in the message.
                        str += preValue;
                    }
                    addFailedObjectText("Der Parameter " + watchItem.name + " hatte vorm Funktionsstart den Wert: " + parameterTreeNode.treeItemParameter.Value + ". \nFolgende Werte waren zulässig: " + str);
                }
            }

            signalFinishedTest();
        }

        void readWatchItemValueAndCompareToExpectedValue(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result != AsyncCommResult.Success || parameterTreeNode.treeItemParameter.errorMessage != null)
            {
                addFailedObjectText("Parameter " + watchItem.name + " konnte nicht gelesen werden. " + parameterTreeNode.treeItemParameter.errorMessage);
            }
            else
            {
                bool matchingValue = false;
                string output = "Folgende Werte waren erlaubt: \n";
                // Every expected value is visited without stopping at a match, so the output text
                // lists all allowed values, and the verdict is made once, at the last index. An
                // empty list records neither failure nor success.
                for(int i = 0; i < watchItem.expectedValues.Count; i++)
                {
                    output += watchItem.expectedValues[i] + ", ";
                    if (proofIfVar1PartOfVar2(parameterTreeNode.treeItemParameter.Value, watchItem.expectedValues[i]))
                    {
                        matchingValue = true;
                    }

                    if (i == watchItem.expectedValues.Count - 1)
                    {
                        if (!matchingValue)
                        {
                            string expectedStr = "";
                            foreach (var expectedValue in watchItem.expectedValues)
                            {
                                expectedStr += expectedValue + "; ";
                            }
                            addFailedObjectText("Der Parameter " + watchItem.name + " hatte nach Funktionsende den Wert: " + parameterTreeNode.treeItemParameter.Value + ". \nFolgende Werte waren zulässig: " + expectedStr);
                        }
                        else
                        {
                            finalizeSucceededTest("Der Parameter " + watchItem.name + " hatte den Wert " + parameterTreeNode.treeItemParameter.Value + ". \n" + output);
                        }
                    }
                }
            }

            // Reached after a read error as well, so this callback signals completion in both
            // cases.
            signalFinishedTest();
        }

        protected override void runInternal()
        {
            beginRead(readWatchItemValueCallback, " ");
        }

        public void proofPreValue(Action a_callback)
        {
            m_callback = a_callback;
            // With preValues null no read starts, and nothing in this method calls
            // signalFinishedTest.
            if (watchItem.preValues != null)
            {
                beginRead(proofPreValueReadCallback, " ");
            }
        }

        /// <summary>
        /// NumberStyles.Float allows surrounding whitespace, a sign, a decimal point and an
        /// exponent but no thousands separator. With the invariant culture, "1.5" is a number and
        /// "1,5" is not.
        /// </summary>
        static bool isInvariantNumber(string a_str)
        {
            double test;
            return double.TryParse(a_str, NumberStyles.Float, CultureInfo.InvariantCulture, out test);
        }

        /// <summary>
        /// Checks var1, the read value, against a var2 pattern, tried in this order: a range
        /// "a..b", then "&lt;x", then "&gt;x", then exact text. A pattern containing both ".." and
        /// "&lt;" is treated as a range, and one with both "&lt;" and "&gt;" as an upper limit.
        /// Text comparisons are exact and case-sensitive.
        /// </summary>
        bool proofIfVar1PartOfVar2(string var1, string var2)
        {
            if(var2.Contains(".."))
            {
                // E.g. "10..20" splits into "10" and "20": var1 "15" or "20" matches because both
                // bounds are inclusive, and "21" does not. Parts after a second ".." are ignored.
                string[] fromToValue = var2.Split(new string[] { ".." }, StringSplitOptions.None);
                // The bounds and var1 are read as invariant-culture numbers. If one of them is no
                // number, var1 matches only when it equals one of the bound strings.
                if(isInvariantNumber(fromToValue[0]) && isInvariantNumber(fromToValue[1]) && isInvariantNumber(var1))
                {
                    if(double.Parse(var1, System.Globalization.CultureInfo.InvariantCulture) >= double.Parse(fromToValue[0], CultureInfo.InvariantCulture) && double.Parse(var1, CultureInfo.InvariantCulture) <= double.Parse(fromToValue[1], CultureInfo.InvariantCulture))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if(var1 == fromToValue[0] || var1 == fromToValue[1])
                    {
                        return true;
                    }

                    return false;
                }               
            }
            var tmp = var2;
            if(var2.Contains("<"))
            {
                string[] array = var2.Split(new string[] { "<" }, StringSplitOptions.None);
                // Only the text after the last "<" is used as the limit. If it or var1 is not
                // numeric, var2 must match var1 exactly, including the "<".
                var2 = array[array.Length - 1];
                if(isInvariantNumber(var2) && isInvariantNumber(var1))
                {
                    // The limit is strict: with var2 "<5", var1 "3" matches and "5" does not.
                    if (double.Parse(var1, System.Globalization.CultureInfo.InvariantCulture) < double.Parse(var2, CultureInfo.InvariantCulture))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    var2 = tmp;
                    if(var2 == var1)
                    {
                        return true;
                    }

                    return false;
                }               
            }

            if(var2.Contains(">"))
            {
                string[] array = var2.Split(new string[] { ">" }, StringSplitOptions.None);
                var2 = array[array.Length - 1];
                // Mirrors the "<" case with the comparison reversed: ">5" matches "7" but not "5",
                // and non-numeric input falls back to exact match with the whole pattern.
                if (isInvariantNumber(var2) && isInvariantNumber(var1))
                {
                    if (double.Parse(var1, System.Globalization.CultureInfo.InvariantCulture) > double.Parse(var2, CultureInfo.InvariantCulture))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    var2 = tmp;
                    if(var2 == var1)
                    {
                        return true;
                    }

                    return false;
                }               
            }

            if(var1 == var2)
            {
                return true;
            }

            return false;
        }

        public void proofExpectedValue(Action a_callback)
        {
            // Unlike proofPreValue, this starts a read every time, even when expectedValues is
            // empty.
            m_callback = a_callback;
            beginRead(readWatchItemValueAndCompareToExpectedValue, " ");
        }
    }
}
