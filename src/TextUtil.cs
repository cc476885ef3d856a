/*
 * Text and byte helpers for a packet tool: hex-string conversion, byte comparison, text encoding
 * chosen by the shared DefaultEncoding setting, checks on hex and text packet definitions, version
 * comparison, NCalc expression checks, escape handling and WPF message dialogs. The public methods
 * do their work through the small internal wrappers at the end of the class, and several patterns,
 * suffixes and encoding names are strings fetched from Module. The static fields hold process-wide
 * settings that the static constructor fills with defaults before first use; of these, only
 * DefaultEncoding is read in this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using NCalc;
using publicType;

internal static class TextUtil
{
	public static int RefreshInterval;
	public static RefreshSet RefreshMode;
	public static EncodeSet DefaultEncoding;

	/// <summary>
	/// Returns "" for null input; otherwise it formats each byte with a format string from Module
	/// and puts a Module separator between items but not after the last, so three bytes give three
	/// pieces and two separators.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string BytesToHexString(byte[] data)
	{
		string result = "";
		if (data == null)
		{
			return result;
		}
		for (int i = 0; i < data.Length; i++)
		{
			string text = FormatString(Module.dn<string>(-889768535), data[i]);
			result = ConcatStrings(result, text);
			if (i < data.Length - 1)
			{
				result = ConcatStrings(result, Module.dp<string>(-1078664893));
			}
		}
		return result;
	}

	/// <summary>
	/// Strips text matching two Module patterns, then reads the rest two characters at a time as
	/// base-16 bytes, so "0A1B" gives {0x0A, 0x1B}; any pair that fails to parse makes the whole
	/// result null instead of throwing.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static byte[] HexStringToBytes(string hex)
	{
		if (hex == null)
		{
			return null;
		}
		string text = RegexReplace(hex, Module.dq<string>(-483633815), "");
		text = ReplaceWithRegex(CreateRegex(Module.dq<string>(781453388)), text, "");
		// An odd length would leave a lone last character, so a Module suffix is appended before
		// pairing.
		if (GetLength(text) % 2 == 1)
		{
			text = ConcatStrings(text, Module.dn<string>(-1820540127));
		}
		byte[] result;
		try
		{
			List<byte> list = new List<byte>();
			for (int i = 0; i < GetLength(text); i += 2)
			{
				string s = GetSubstring(text, i, 2);
				list.Add(ParseByte(s, 16));
			}
			result = list.ToArray();
		}
		catch
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Does the same cleanup and odd-length padding as HexStringToBytes, then one more regex
	/// replacement, and returns text rather than bytes, so no parse step can fail here.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string NormalizeHexString(string hex)
	{
		if (hex == null)
		{
			return null;
		}
		string text = RegexReplace(hex, Module.dp<string>(-2133852288), "");
		text = ReplaceWithRegex(CreateRegex(Module.dn<string>(228834622)), text, "");
		if (GetLength(text) % 2 == 1)
		{
			text = ConcatStrings(text, Module.dp<string>(-1043064274));
		}
		return RegexReplace(text, Module.dm<string>(-254903119), Module.dp<string>(647728356));
	}

	/// <summary>
	/// Compares lengths first and then each element; two empty arrays are equal.
	/// </summary>
	public static bool BytesEqual(byte[] first, byte[] second)
	{
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Checks only the first count bytes and returns false when either array is shorter than count;
	/// a count of 0 returns true.
	/// </summary>
	public static bool StartsWithBytes(byte[] data, byte[] prefix, int count)
	{
		if (data.Length < count)
		{
			return false;
		}
		if (prefix.Length < count)
		{
			return false;
		}
		for (int i = 0; i < count; i++)
		{
			if (data[i] != prefix[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The encoding follows DefaultEncoding at call time; GB2312 and any unlisted value both use
	/// the encoding named by the default branch.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static byte[] EncodeText(string text)
	{
		switch (DefaultEncoding)
		{
		case EncodeSet.UTF8:
			return GetEncodedBytes(GetEncodingByName(Module.dl<string>(1007311698)), text);
		case EncodeSet.ASCII:
			return GetEncodedBytes(GetAsciiEncoding(), text);
		case EncodeSet.GB2312:
		default:
			return GetEncodedBytes(GetEncodingByName(Module.dn<string>(971774649)), text);
		}
	}

	/// <summary>
	/// Decoding counterpart of EncodeText, chosen by the same DefaultEncoding switch.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string DecodeText(byte[] data)
	{
		switch (DefaultEncoding)
		{
		case EncodeSet.UTF8:
			return GetEncodedString(GetEncodingByName(Module.dl<string>(1007311698)), data);
		case EncodeSet.ASCII:
			return GetEncodedString(GetAsciiEncoding(), data);
		case EncodeSet.GB2312:
		default:
			return GetEncodedString(GetEncodingByName(Module.dp<string>(142260646)), data);
		}
	}

	/// <summary>
	/// Returns the first rule broken, in this order: no fields, first field not Head, then the
	/// in-loop range checks, then duplicate counts, then the Any-field rules.
	/// </summary>
	public static RecvHexErroTypeDef ValidateHexPacket(PacketRecvL1 packet)
	{
		if (packet.hexFieldContent == null)
		{
			return RecvHexErroTypeDef.NoContent;
		}
		if (packet.hexFieldContent.Count == 0)
		{
			return RecvHexErroTypeDef.NoContent;
		}
		if (packet.hexFieldContent.First().HexType != RecvHexFieldTypeDef.Head)
		{
			return RecvHexErroTypeDef.NoHead;
		}
		int headCount = 0;
		int numberCount = 0;
		int idCount = 0;
		int lenCount = 0;
		int anyCount = 0;
		int tailCount = 0;
		bool hasLen = false;
		bool hasAny = false;
		int lenStart = 0;
		int lenEnd = 0;
		int anyId = 0;
		foreach (RecvHexFieldContentL2 field in packet.hexFieldContent)
		{
			if (field.HexType == RecvHexFieldTypeDef.Head)
			{
				headCount++;
			}
			else if (field.HexType == RecvHexFieldTypeDef.Nummber)
			{
				numberCount++;
			}
			else if (field.HexType == RecvHexFieldTypeDef.Msgid)
			{
				idCount++;
			}
			else if (field.HexType == RecvHexFieldTypeDef.Msglen)
			{
				lenCount++;
				hasLen = true;
				// Range errors return at once, so they win over duplicate-count errors found after
				// the loop.
				if (field.MsgLen.RangStart > field.MsgLen.RangEnd)
				{
					return RecvHexErroTypeDef.MsgLenSBigE;
				}
				lenStart = field.MsgLen.RangStart;
				lenEnd = field.MsgLen.RangEnd;
			}
			else if (field.HexType == RecvHexFieldTypeDef.CustomArrayAny)
			{
				anyCount++;
				hasAny = true;
				anyId = field.ID;
			}
			else if (field.HexType == RecvHexFieldTypeDef.Tail)
			{
				tailCount++;
			}
			else if (field.HexType == RecvHexFieldTypeDef.Check)
			{
				if (field.Check.RangStart > field.Check.RangEnd)
				{
					return RecvHexErroTypeDef.CheckSBigE;
				}
				// Both ends of a Check range must come before the Check field's own ID: a Check
				// with ID 5 and range 1..4 passes, while range 1..5 fails.
				if (field.Check.RangStart >= field.ID || field.Check.RangEnd >= field.ID)
				{
					return RecvHexErroTypeDef.CheckRangeBeforeId;
				}
			}
		}
		if (headCount > 1)
		{
			return RecvHexErroTypeDef.HeadMore;
		}
		if (numberCount > 1)
		{
			return RecvHexErroTypeDef.NumberMore;
		}
		if (idCount > 1)
		{
			return RecvHexErroTypeDef.IdMore;
		}
		if (lenCount > 1)
		{
			return RecvHexErroTypeDef.LenMore;
		}
		if (anyCount > 1)
		{
			return RecvHexErroTypeDef.AnyMore;
		}
		if (tailCount > 1)
		{
			return RecvHexErroTypeDef.TailMore;
		}
		if (hasAny)
		{
			if (!hasLen)
			{
				return RecvHexErroTypeDef.AnyButNoLen;
			}
			// The Any field's ID must lie inside the length range, inclusive: with range 2..5, ID
			// 5 passes and ID 6 gives AnyOutLen.
			if (anyId < lenStart || anyId > lenEnd)
			{
				return RecvHexErroTypeDef.AnyOutLen;
			}
		}
		return RecvHexErroTypeDef.None;
	}

	/// <summary>
	/// Match mode needs a head or a tail, split mode needs a split string, and every mode needs at
	/// least one field; only match mode also requires each field to have match text.
	/// </summary>
	public static RecvTxtErroTypeDef ValidateTxtPacket(PacketRecvTxtL1 packet)
	{
		if (packet.ParseMode == ParseTxtModeType.ModeMatch)
		{
			if (IsNullOrEmptyText(packet.Head) && IsNullOrEmptyText(packet.Tail))
			{
				return RecvTxtErroTypeDef.NoHeadAndTail;
			}
		}
		else if (packet.ParseMode == ParseTxtModeType.ModeSplit)
		{
			if (IsNullOrEmptyText(packet.Split))
			{
				return RecvTxtErroTypeDef.NoSplit;
			}
		}
		if (packet.TxtFieldContent == null)
		{
			return RecvTxtErroTypeDef.NoContent;
		}
		if (packet.TxtFieldContent.Count == 0)
		{
			return RecvTxtErroTypeDef.NoContent;
		}
		if (packet.ParseMode != ParseTxtModeType.ModeMatch)
		{
			return RecvTxtErroTypeDef.None;
		}
		foreach (RecvTxtFieldContentL2 field in packet.TxtFieldContent)
		{
			if (IsNullOrEmptyText(field.PreText))
			{
				return RecvTxtErroTypeDef.NoMatchText;
			}
		}
		return RecvTxtErroTypeDef.None;
	}

	/// <summary>
	/// Tests the boxed runtime type; null, char and bool all give false.
	/// </summary>
	public static bool IsNumericType(object objVal)
	{
		return objVal is sbyte
			|| objVal is byte
			|| objVal is short
			|| objVal is ushort
			|| objVal is int
			|| objVal is uint
			|| objVal is long
			|| objVal is ulong
			|| objVal is float
			|| objVal is double
			|| objVal is decimal;
	}

	/// <summary>
	/// An empty latest version is checked first, so two empty strings give false. Each string is
	/// cut down to its first match of a Module pattern and parsed as a Version; a failed match
	/// gives "", which the Version constructor rejects, and any such exception makes the result
	/// false.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool IsVersionNewer(string currentVersion, string latestVersion)
	{
		if (IsEqualText(latestVersion, ""))
		{
			return false;
		}
		if (IsEqualText(currentVersion, ""))
		{
			return true;
		}
		Regex pattern = CreateRegex(Module.dl<string>(-2127333810));
		string current = GetCaptureValue(MatchText(pattern, currentVersion));
		string latest = GetCaptureValue(MatchText(pattern, latestVersion));
		try
		{
			Version version = ParseVersion(current);
			if (IsGreaterVersion(ParseVersion(latest), version))
			{
				return true;
			}
		}
		catch
		{
		}
		return false;
	}

	/// <summary>
	/// An explicit owner takes priority; otherwise the main window is used only once it is loaded.
	/// The dialog blocks, and a null or false result both count as false.
	/// </summary>
	public static bool ShowModalDialog(string title, string message, Window owner = null)
	{
		MessageDialog dialog = new MessageDialog(title, message, true);
		if (owner != null)
		{
			SetOwner(dialog, owner);
		}
		else if (IsElementLoaded(GetMainWindow(GetCurrentApplication())))
		{
			SetOwner(dialog, GetMainWindow(GetCurrentApplication()));
		}
		bool? result = ShowDialogWindow(dialog);
		return result == true;
	}

	/// <summary>
	/// Same owner rules as ShowModalDialog, but Show returns at once and nothing is reported back.
	/// </summary>
	public static void ShowWindow(string title, string message, Window owner = null)
	{
		MessageDialog dialog = new MessageDialog(title, message, false);
		if (owner != null)
		{
			SetOwner(dialog, owner);
		}
		else if (IsElementLoaded(GetMainWindow(GetCurrentApplication())))
		{
			SetOwner(dialog, GetMainWindow(GetCurrentApplication()));
		}
		DisplayWindow(dialog);
	}

	/// <summary>
	/// Walks back over the trailing digits and adds one: "a9" gives "a10", "x009" gives "x10"
	/// because leading zeros are lost, and "abc" gives "abc1". Digits too long for an int fail
	/// TryParse and the text is returned unchanged.
	/// </summary>
	public static string IncrementTrailingNumber(string text)
	{
		int number = 0;
		int index = -1;
		for (int i = GetLength(text) - 1; i >= 0; i--)
		{
			if (!char.IsDigit(GetCharAt(text, i)))
			{
				break;
			}
			index = i;
		}
		if (index == -1)
		{
			int first = 1;
			return ConcatStrings(text, first.ToString());
		}
		if (!int.TryParse(GetSubstringFrom(text, index), out number))
		{
			return text;
		}
		number++;
		return ConcatStrings(GetSubstring(text, 0, index), number.ToString());
	}

	/// <summary>
	/// Rejects text that is empty after removing a Module pattern, then text lacking a required
	/// Module substring, then anything that fails to parse or evaluate to a number.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static ExpErrType ValidateExpression(string expression)
	{
		ExpErrType result;
		if (IsEqualText(RegexReplace(expression, Module.dn<string>(1268627243), ""), ""))
		{
			return ExpErrType.ErrNull;
		}
		if (!ContainsText(expression, Module.dq<string>(-859159794)))
		{
			return ExpErrType.ErrWithOutX;
		}
		try
		{
			NCalc.Expression exp = CreateExpression(expression, EvaluateOptions.IgnoreCase);
			// The parameter is bound to 1 so that evaluation can produce a concrete value to
			// type-check.
			GetParameters(exp)[Module.dq<string>(468017263)] = 1;
			if (ExpressionHasErrors(exp))
			{
				result = ExpErrType.ErrHasError;
			}
			else if (IsNumericType(EvaluateExpression(exp)))
			{
				result = ExpErrType.Success;
			}
			else
			{
				result = ExpErrType.ErrHasError;
			}
		}
		catch (Exception)
		{
			result = ExpErrType.ErrHasError;
		}
		return result;
	}

	/// <summary>
	/// Null or empty text is returned as it is; otherwise each pattern match is rewritten by
	/// EscapeMatch.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string EscapeSpecialChars(string text)
	{
		if (IsNullOrEmptyText(text))
		{
			return text;
		}
		return RegexReplaceWithEvaluator(text, Module.dq<string>(-245422360), new MatchEvaluator(EscapeMatch));
	}

	/// <summary>
	/// Defaults in force until other code assigns the fields.
	/// </summary>
	static TextUtil()
	{
		RefreshInterval = 300;
		RefreshMode = RefreshSet.RealTime;
		DefaultEncoding = EncodeSet.GB2312;
	}

	/// <summary>
	/// Looks at the first character of capture group 1; backslash, n, r and t map to Module
	/// replacements, and any other character leaves the whole match unchanged.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string EscapeMatch(Match match)
	{
		char c = GetCharAt(GetCaptureValue(GetGroup(GetGroups(match), 1)), 0);
		switch (c)
		{
		case '\\':
			return Module.dq<string>(1182054257);
		case 'n':
			return Module.dm<string>(-1006219738);
		case 'r':
			return Module.dp<string>(378602911);
		case 't':
			return Module.dn<string>(-1297259242);
		default:
			return GetCaptureValue(match);
		}
	}

	internal static string FormatString(string format, object arg)
	{
		return string.Format(format, arg);
	}

	internal static string ConcatStrings(string first, string second)
	{
		return first + second;
	}

	internal static string RegexReplace(string input, string pattern, string replacement)
	{
		return Regex.Replace(input, pattern, replacement);
	}

	internal static Regex CreateRegex(string pattern)
	{
		return new Regex(pattern);
	}

	internal static string ReplaceWithRegex(Regex regex, string input, string replacement)
	{
		return regex.Replace(input, replacement);
	}

	internal static int GetLength(string text)
	{
		return text.Length;
	}

	internal static string GetSubstring(string text, int startIndex, int length)
	{
		return text.Substring(startIndex, length);
	}

	internal static byte ParseByte(string text, int fromBase)
	{
		return Convert.ToByte(text, fromBase);
	}

	internal static Encoding GetEncodingByName(string name)
	{
		return Encoding.GetEncoding(name);
	}

	internal static byte[] GetEncodedBytes(Encoding encoding, string text)
	{
		return encoding.GetBytes(text);
	}

	internal static Encoding GetAsciiEncoding()
	{
		return Encoding.ASCII;
	}

	internal static string GetEncodedString(Encoding encoding, byte[] data)
	{
		return encoding.GetString(data);
	}

	internal static bool MoveNextItem(IEnumerator enumerator)
	{
		return enumerator.MoveNext();
	}

	internal static void DisposeResource(IDisposable resource)
	{
		resource.Dispose();
	}

	internal static bool IsNullOrEmptyText(string text)
	{
		return string.IsNullOrEmpty(text);
	}

	/// <summary>
	/// Uses string ==, an ordinal comparison in which null equals only null.
	/// </summary>
	internal static bool IsEqualText(string first, string second)
	{
		return first == second;
	}

	internal static Match MatchText(Regex regex, string input)
	{
		return regex.Match(input);
	}

	/// <summary>
	/// Accepts a Match or a Group, since both derive from Capture; a failed match has an empty
	/// Value.
	/// </summary>
	internal static string GetCaptureValue(Capture capture)
	{
		return capture.Value;
	}

	internal static Version ParseVersion(string text)
	{
		return new Version(text);
	}

	/// <summary>
	/// Version compares component by component, and a missing component counts as lower, so 1.2.0
	/// is greater than 1.2.
	/// </summary>
	internal static bool IsGreaterVersion(Version first, Version second)
	{
		return first > second;
	}

	internal static void SetOwner(Window window, Window owner)
	{
		window.Owner = owner;
	}

	internal static Application GetCurrentApplication()
	{
		return Application.Current;
	}

	internal static Window GetMainWindow(Application application)
	{
		return application.MainWindow;
	}

	internal static bool IsElementLoaded(FrameworkElement element)
	{
		return element.IsLoaded;
	}

	internal static bool? ShowDialogWindow(Window window)
	{
		return window.ShowDialog();
	}

	internal static void DisplayWindow(Window window)
	{
		window.Show();
	}

	internal static char GetCharAt(string text, int index)
	{
		return text[index];
	}

	internal static string GetSubstringFrom(string text, int startIndex)
	{
		return text.Substring(startIndex);
	}

	internal static bool ContainsText(string text, string value)
	{
		return text.Contains(value);
	}

	internal static NCalc.Expression CreateExpression(string expression, EvaluateOptions options)
	{
		return new NCalc.Expression(expression, options);
	}

	/// <summary>
	/// Returns the expression's own dictionary, so values assigned through it are seen by a later
	/// Evaluate.
	/// </summary>
	internal static Dictionary<string, object> GetParameters(NCalc.Expression expression)
	{
		return expression.Parameters;
	}

	internal static bool ExpressionHasErrors(NCalc.Expression expression)
	{
		return expression.HasErrors();
	}

	internal static object EvaluateExpression(NCalc.Expression expression)
	{
		return expression.Evaluate();
	}

	internal static string RegexReplaceWithEvaluator(string input, string pattern, MatchEvaluator evaluator)
	{
		return Regex.Replace(input, pattern, evaluator);
	}

	internal static GroupCollection GetGroups(Match match)
	{
		return match.Groups;
	}

	/// <summary>
	/// Group 0 is the whole match, so index 1 is the first parenthesised group.
	/// </summary>
	internal static Group GetGroup(GroupCollection groups, int index)
	{
		return groups[index];
	}
}
