using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

internal static partial class StringTable
{
	private static BinaryReader reader;

	private static byte[] data;

	private static short header;

	private static int position;

	private static byte[] key;

	private static int keyIndex;

	/// <summary>
	/// Cache of strings already read, keyed by the integer id passed to ad, with room for 86
	/// entries.
	/// </summary>
	private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(86);

	/// <summary>
	/// The strings behind these ids are hidden and their data is not in this source, so every
	/// call fails.
	/// </summary>
	internal static string ad(int id)
	{
		throw new System.NotSupportedException("StringTable.ad(" + id + ")");
	}
}
