/*
 * Turns a term string into a postfix queue with a shunting-yard pass (parseTerm), then runs that
 * queue on a value stack (evaluateTerm), reading variables from the Hashtable handed in. Function
 * items keep their arguments as raw text, and function parses and evaluates each argument by a
 * recursive evaluateTerm call. So variables named only inside those arguments never appear as
 * variable items of the outer queue. Values travel as double, string or bool, and tryToDouble
 * decides where a value counts as a number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace IXRIRIO.Evaluator
{
	public enum TItemType
	{
		constant,
		variable,
		function,
		operation
	}

	/// <summary>One item of a parsed term in postfix order. A function keeps its arguments as unparsed terms.</summary>
	public class CExecutionItem
	{
		public TItemType itemType { get; internal set; }
		public string itemString { get; internal set; }
		public string[] itemParams { get; internal set; }
		internal object m_constant;
	}

	/// <summary>A parsed term: its items in postfix (execution) order.</summary>
	public class CExecutionQueue : List<CExecutionItem>
	{
	}

	/// <summary>The result of a term: a number (double), a string or a bool.</summary>
	public class CVariant
	{
		public CVariant(object a_value)
		{
			oValue = a_value;
		}

		public object oValue { get; private set; }

		public bool bValue
		{
			// Only a bool or a value that converts to a number works here: 2 gives true, 0 and "0"
			// give false, and a non-numeric string throws FormatException.
			get { return oValue is bool ? (bool)oValue : CEvaluator.toDouble(oValue) != 0; }
		}

		public double dValue
		{
			get { return CEvaluator.toDouble(oValue); }
		}

		public override string ToString()
		{
			return Convert.ToString(oValue, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Evaluates terms such as "P12 &gt; 3 &amp;&amp; !(P4 == 1)" or "max(P1, 2) * 10". Variables are
	/// names whose values come from the table handed in; numbers use '.' as decimal point, strings
	/// stand in single or double quotes. Functions: min, max, abs, if(condition, then, else).
	/// </summary>
	public static class CEvaluator
	{
		/// <summary>
		/// Two-character operators come before their one-character prefixes because the first match
		/// wins: "&lt;=" must be tried before "&lt;" and "!=" before "!".
		/// </summary>
		private static readonly string[] s_operators = { "||", "&&", "==", "!=", "<=", ">=", "<", ">", "+", "-", "*", "/", "%", "!", "~" };

		/// <summary>
		/// Higher binds tighter, and the unary operators outrank every binary one, so "-2*3"
		/// evaluates as (-2)*3.
		/// </summary>
		private static int precedence(string a_op)
		{
			switch (a_op)
			{
				case "||": return 1;
				case "&&": return 2;
				case "==": case "!=": return 3;
				case "<": case ">": case "<=": case ">=": return 4;
				case "+": case "-": return 5;
				case "*": case "/": case "%": return 6;
				default: return 7;	// unary "!" and "~" (negation)
			}
		}

		public static CExecutionQueue parseTerm(string a_strTerm)
		{
			CExecutionQueue queue = new CExecutionQueue();
			Stack<string> ops = new Stack<string>();
			// True at the start and after "(" or a binary operator; this is the position where "-"
			// and "+" are read as unary signs.
			bool bExpectOperand = true;
			int i = 0;
			string s = a_strTerm ?? "";
			while (i < s.Length)
			{
				char c = s[i];
				if (char.IsWhiteSpace(c)) { i++; continue; }
				if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
				{
					int start = i;
					while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.')) i++;
					string num = s.Substring(start, i - start);
					double d = num.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
						? Convert.ToInt64(num.Substring(2), 16)
						: double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
					queue.Add(new CExecutionItem { itemType = TItemType.constant, itemString = num, m_constant = d });
					bExpectOperand = false;
				}
				else if (c == '"' || c == '\'')
				{
					int end = s.IndexOf(c, i + 1);
					if (end < 0) throw new FormatException("Missing closing quote in: " + s);
					string str = s.Substring(i + 1, end - i - 1);
					queue.Add(new CExecutionItem { itemType = TItemType.constant, itemString = str, m_constant = str });
					i = end + 1;
					bExpectOperand = false;
				}
				// a link to the database ("&T12", "&12", "&name") is a variable too; "&&" stays the operator
				else if (char.IsLetter(c) || c == '_' || c == '$' || (c == '&' && i + 1 < s.Length && char.IsLetterOrDigit(s[i + 1])))
				{
					int start = i;
					if (c == '&') i++;
					while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '.' || s[i] == '$')) i++;
					string name = s.Substring(start, i - start);
					int j = i;
					while (j < s.Length && char.IsWhiteSpace(s[j])) j++;
					// A name followed, after optional blanks, by "(" is a function call. The loop
					// walks to the matching ")" by depth and splits only at commas of depth 1, so
					// "max(P1, min(2, 3))" gets the two arguments "P1" and " min(2, 3)".
					if (j < s.Length && s[j] == '(')
					{
						List<string> args = new List<string>();
						int depth = 0, argStart = j + 1;
						for (i = j; i < s.Length; i++)
						{
							if (s[i] == '(') depth++;
							else if (s[i] == ')' && --depth == 0) break;
							else if (s[i] == ',' && depth == 1) { args.Add(s.Substring(argStart, i - argStart)); argStart = i + 1; }
						}
						if (i >= s.Length) throw new FormatException("Missing ')' in: " + s);
						string last = s.Substring(argStart, i - argStart);
						if (args.Count > 0 || last.Trim().Length > 0) args.Add(last);
						i++;
						queue.Add(new CExecutionItem { itemType = TItemType.function, itemString = name, itemParams = args.ToArray() });
					}
					else if (name == "true" || name == "false")
					{
						queue.Add(new CExecutionItem { itemType = TItemType.constant, itemString = name, m_constant = name == "true" });
					}
					else
					{
						queue.Add(new CExecutionItem { itemType = TItemType.variable, itemString = name });
					}
					bExpectOperand = false;
				}
				else if (c == '(')
				{
					ops.Push("(");
					i++;
					bExpectOperand = true;
				}
				else if (c == ')')
				{
					while (ops.Count > 0 && ops.Peek() != "(") queue.Add(operation(ops.Pop()));
					if (ops.Count == 0) throw new FormatException("Unbalanced ')' in: " + s);
					ops.Pop();
					i++;
					bExpectOperand = false;
				}
				else
				{
					string op = null;
					foreach (string candidate in s_operators)
					{
						if (string.CompareOrdinal(s, i, candidate, 0, candidate.Length) == 0) { op = candidate; break; }
					}
					if (op == null) throw new FormatException("Unexpected '" + c + "' in: " + s);
					i += op.Length;
					// In operand position "-" becomes the unary "~", "+" is dropped, "!" is
					// pushed, and any other operator is an error. The flag stays true so the
					// operand still follows.
					if (bExpectOperand)
					{
						if (op == "-") op = "~";
						else if (op == "+") continue;
						else if (op != "!") throw new FormatException("Missing operand before '" + op + "' in: " + s);
						ops.Push(op);
						continue;
					}
					while (ops.Count > 0 && ops.Peek() != "(" && precedence(ops.Peek()) >= precedence(op)) queue.Add(operation(ops.Pop()));
					ops.Push(op);
					bExpectOperand = true;
				}
			}
			while (ops.Count > 0)
			{
				string op = ops.Pop();
				if (op == "(") throw new FormatException("Missing ')' in: " + s);
				queue.Add(operation(op));
			}
			return queue;
		}

		private static CExecutionItem operation(string a_op)
		{
			return new CExecutionItem { itemType = TItemType.operation, itemString = a_op };
		}

		public static CVariant evaluateTerm(string a_strTerm, Hashtable a_variables)
		{
			Stack<object> stack = new Stack<object>();
			foreach (CExecutionItem item in parseTerm(a_strTerm))
			{
				switch (item.itemType)
				{
					case TItemType.constant:
						stack.Push(item.m_constant);
						break;
					case TItemType.variable:
						// Every variable in the queue must be a key of the table, even on the side
						// of && or || whose value would not matter, because both operands are
						// evaluated before the operator is applied.
						if (a_variables == null || !a_variables.ContainsKey(item.itemString))
							throw new KeyNotFoundException("Unknown variable '" + item.itemString + "'");
						stack.Push(a_variables[item.itemString]);
						break;
					case TItemType.function:
						stack.Push(function(item.itemString, item.itemParams, a_variables));
						break;
					default:
						if (item.itemString == "!" || item.itemString == "~")
						{
							object v = stack.Pop();
							stack.Push(item.itemString == "!" ? (object)!new CVariant(v).bValue : -toDouble(v));
						}
						else
						{
							object b = stack.Pop();
							object a = stack.Pop();
							stack.Push(binary(item.itemString, a, b));
						}
						break;
				}
			}
			// A term that leaves anything other than one value, such as the empty term or "1 2",
			// is rejected.
			if (stack.Count != 1) throw new FormatException("Incomplete term: " + a_strTerm);
			return new CVariant(stack.Pop());
		}

		private static object function(string a_strName, string[] a_params, Hashtable a_variables)
		{
			// Function names match regardless of case. "if" evaluates only the argument it picks,
			// while min and max fold over all arguments, so max(1, 7, 3) returns 7.
			switch (a_strName.ToLowerInvariant())
			{
				case "if":
					return evaluateTerm(a_params[0], a_variables).bValue ? evaluateTerm(a_params[1], a_variables).oValue : evaluateTerm(a_params[2], a_variables).oValue;
				case "abs":
					return Math.Abs(evaluateTerm(a_params[0], a_variables).dValue);
				case "min":
				case "max":
					double result = evaluateTerm(a_params[0], a_variables).dValue;
					for (int i = 1; i < a_params.Length; i++)
					{
						double d = evaluateTerm(a_params[i], a_variables).dValue;
						result = a_strName.ToLowerInvariant() == "min" ? Math.Min(result, d) : Math.Max(result, d);
					}
					return result;
				default:
					throw new NotSupportedException("Unknown function '" + a_strName + "'");
			}
		}

		private static object binary(string a_op, object a, object b)
		{
			double da, db;
			// The single & makes both conversions run so that da and db are both set; bNumeric is
			// true only if both operands count as numbers.
			bool bNumeric = tryToDouble(a, out da) & tryToDouble(b, out db);
			switch (a_op)
			{
				case "&&": return new CVariant(a).bValue && new CVariant(b).bValue;
				case "||": return new CVariant(a).bValue || new CVariant(b).bValue;
				// When both sides parse as numbers they are compared as numbers, so "3" == 3 is
				// true; otherwise their invariant texts are compared ordinally.
				case "==": return bNumeric ? da == db : string.Equals(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
				case "!=": return bNumeric ? da != db : !string.Equals(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
				case "+":
					// Plus concatenates as soon as one side is not a number, so "P" + 1 gives
					// "P1".
					if (!bNumeric) return Convert.ToString(a, CultureInfo.InvariantCulture) + Convert.ToString(b, CultureInfo.InvariantCulture);
					return da + db;
			}
			// The remaining operators need two numbers and follow double rules, so division by
			// zero yields an infinity or NaN rather than throwing.
			if (!bNumeric) throw new FormatException("'" + a_op + "' needs numbers");
			switch (a_op)
			{
				case "<": return da < db;
				case ">": return da > db;
				case "<=": return da <= db;
				case ">=": return da >= db;
				case "-": return da - db;
				case "*": return da * db;
				case "/": return da / db;
				default: return da % db;
			}
		}

		internal static bool tryToDouble(object a_value, out double a_d)
		{
			if (a_value is bool) { a_d = (bool)a_value ? 1 : 0; return true; }
			if (a_value is string) return double.TryParse((string)a_value, NumberStyles.Float, CultureInfo.InvariantCulture, out a_d);
			if (a_value is IConvertible) { a_d = Convert.ToDouble(a_value, CultureInfo.InvariantCulture); return true; }
			a_d = 0;
			return false;
		}

		internal static double toDouble(object a_value)
		{
			double d;
			if (!tryToDouble(a_value, out d)) throw new FormatException("Not a number: " + a_value);
			return d;
		}
	}
}
