/*
 * Serves 363 text entries from one shared UTF-8 byte buffer, decoding each entry the first time it
 * is requested and keeping the result for later calls. Every StringEntryN accessor checks slot N
 * of CachedStrings and, while that slot is still null, calls DecodeAndCache with N and that
 * entry's fixed byte offset and byte length. DecodeAndCache turns the byte range into a string,
 * writes it into slot N and returns it. A later call for the same entry therefore finds the slot
 * filled and skips decoding. Both static arrays are shared by all accessors and must be assigned
 * before the first accessor runs. The byte ranges lie back to back, starting at byte 0 and ending
 * at byte 8056.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace App.Strings
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal partial class StringTable
	{
		/// <summary>
		/// Holds the UTF-8 bytes of every entry laid end to end with no separators, so an entry's
		/// bounds come only from the offset and length written in its accessor. Together the
		/// accessors read bytes 0 through 8055, so the array needs at least 8056 bytes; if a range
		/// runs past its end, Encoding.UTF8.GetString throws ArgumentOutOfRangeException. A null
		/// array makes GetString throw ArgumentNullException on the first cache miss. Changing the
		/// bytes after an entry is cached does not refresh that entry, because a filled slot is
		/// returned without reading the bytes again.
		/// </summary>
		internal static byte[] EncodedBytes;
		
		/// <summary>
		/// Per-entry cache indexed by entry number: a null slot means the entry is not yet decoded,
		/// and a non-null slot is returned as it is. The highest index used is 362, so the array
		/// needs at least 363 elements. A shorter array makes the accessor that reads past its end
		/// throw IndexOutOfRangeException, and a null array throws NullReferenceException on the
		/// first read. Setting a slot back to null makes the next call for that entry decode again.
		/// Storing a string in a slot in advance makes the accessor return it without decoding.
		/// </summary>
		internal static string[] CachedStrings;
		
		/// <summary>
		/// Shared slow path for all accessors; it runs only when the caller has found its slot
		/// null. The offset and length are byte positions in EncodedBytes, not character counts.
		/// The index must be the same number as the slot the caller checked. If it differs, the
		/// result lands in another entry's slot, the caller's slot stays null, and every call for
		/// that entry decodes again.
		/// </summary>
		private static string DecodeAndCache(int index, int offset, int length)
		{
			// UTF-8 uses one to four bytes per character, so the string can be shorter than the
			// length: three bytes that form one character give a one-character string. The default
			// Encoding.UTF8 replaces malformed bytes with U+FFFD instead of throwing. A range that
			// starts or ends inside a multi-byte character therefore gives replacement characters,
			// not an exception. A length of zero gives an empty, non-null string.
			string value = Encoding.UTF8.GetString(EncodedBytes, offset, length);
			// The slot is written only after decoding succeeds, so an exception from GetString
			// leaves the slot null and the next call tries again. The decoded value is never null,
			// so once a slot is filled it stays filled, and the accessor's ?? check short-circuits
			// from then on. If two threads find the same slot null at the same time, each may
			// decode and store; both store strings with the same contents, and the later write is
			// the one kept.
			CachedStrings[index] = value;
			// Returning the value just stored lets the accessor hand back the result of its first
			// call without reading the slot a second time.
			return value;
		}
		
		/// <summary>
		/// Entry 0 starts at byte 0 and spans 33 bytes, so it covers bytes 0 through 32, and entry
		/// 1 begins at byte 33.
		/// </summary>
		public static string StringEntry0()
		{
			// The ?? operator calls DecodeAndCache only when slot 0 is null. On every later call
			// it returns the cached reference and never touches the byte buffer.
			return CachedStrings[0] ?? DecodeAndCache(0, 0, 33);
		}
		
		public static string StringEntry1()
		{
			// Offset 33 is entry 0's offset plus its length (0 + 33). Every accessor follows this
			// rule: each offset equals the previous offset plus the previous length, so the ranges
			// neither overlap nor leave gaps. Changing the length of one entry means moving the
			// offsets of all later entries by the same amount, or the later entries decode the
			// wrong bytes.
			return CachedStrings[1] ?? DecodeAndCache(1, 33, 36);
		}
		
		public static string StringEntry2()
		{
			// Entry 2 starts at 33 + 36 = 69, the end of entry 1, and its 32 bytes reach 101,
			// where entry 3 starts.
			return CachedStrings[2] ?? DecodeAndCache(2, 69, 32);
		}
		
		public static string StringEntry3()
		{
			return CachedStrings[3] ?? DecodeAndCache(3, 101, 38);
		}
		
		public static string StringEntry4()
		{
			// Entry 4: 139 + 40 = 179, which entry 5 uses as its offset; entry 5 then ends at 179
			// + 37 = 216.
			return CachedStrings[4] ?? DecodeAndCache(4, 139, 40);
		}
		
		public static string StringEntry5()
		{
			return CachedStrings[5] ?? DecodeAndCache(5, 179, 37);
		}
		
		public static string StringEntry6()
		{
			// Entry 6 is one of the longer ranges: 226 bytes from byte 216. It ends just before
			// byte 442, where entry 7 starts (216 + 226 = 442).
			return CachedStrings[6] ?? DecodeAndCache(6, 216, 226);
		}
		
		public static string StringEntry7()
		{
			// Entry 7 reads 133 bytes from 442 and ends at 575, the start of entry 8.
			return CachedStrings[7] ?? DecodeAndCache(7, 442, 133);
		}
		
		public static string StringEntry8()
		{
			// Entry 8 has the largest length in the table, 236 bytes from byte 575, so entry 9
			// starts at 575 + 236 = 811.
			return CachedStrings[8] ?? DecodeAndCache(8, 575, 236);
		}
		
		public static string StringEntry9()
		{
			return CachedStrings[9] ?? DecodeAndCache(9, 811, 73);
		}
		
		public static string StringEntry10()
		{
			return CachedStrings[10] ?? DecodeAndCache(10, 884, 63);
		}
		
		public static string StringEntry11()
		{
			return CachedStrings[11] ?? DecodeAndCache(11, 947, 88);
		}
		
		public static string StringEntry12()
		{
			// Entry 12 covers 149 bytes from 1035; 1035 + 149 = 1184, the offset that entry 13
			// uses.
			return CachedStrings[12] ?? DecodeAndCache(12, 1035, 149);
		}
		
		public static string StringEntry13()
		{
			return CachedStrings[13] ?? DecodeAndCache(13, 1184, 62);
		}
		
		public static string StringEntry14()
		{
			// Entry 14 is 125 bytes long, from 1246 to 1371. A string decoded from it holds at
			// most 125 characters, and fewer if any character takes more than one byte.
			return CachedStrings[14] ?? DecodeAndCache(14, 1246, 125);
		}
		
		public static string StringEntry15()
		{
			return CachedStrings[15] ?? DecodeAndCache(15, 1371, 37);
		}
		
		public static string StringEntry16()
		{
			return CachedStrings[16] ?? DecodeAndCache(16, 1408, 36);
		}
		
		public static string StringEntry17()
		{
			return CachedStrings[17] ?? DecodeAndCache(17, 1444, 72);
		}
		
		public static string StringEntry18()
		{
			return CachedStrings[18] ?? DecodeAndCache(18, 1516, 29);
		}
		
		public static string StringEntry19()
		{
			// Entry 19 reads 109 bytes from 1545 and ends at 1654, where the run of short entries
			// from 20 onward begins.
			return CachedStrings[19] ?? DecodeAndCache(19, 1545, 109);
		}
		
		public static string StringEntry20()
		{
			// Entries 20 through 24 are short ranges packed tightly: 1654 + 8 = 1662 for entry 21,
			// then 1662 + 7 = 1669 for entry 22.
			return CachedStrings[20] ?? DecodeAndCache(20, 1654, 8);
		}
		
		public static string StringEntry21()
		{
			return CachedStrings[21] ?? DecodeAndCache(21, 1662, 7);
		}
		
		public static string StringEntry22()
		{
			return CachedStrings[22] ?? DecodeAndCache(22, 1669, 13);
		}
		
		public static string StringEntry23()
		{
			return CachedStrings[23] ?? DecodeAndCache(23, 1682, 10);
		}
		
		public static string StringEntry24()
		{
			return CachedStrings[24] ?? DecodeAndCache(24, 1692, 3);
		}
		
		public static string StringEntry25()
		{
			return CachedStrings[25] ?? DecodeAndCache(25, 1695, 17);
		}
		
		public static string StringEntry26()
		{
			return CachedStrings[26] ?? DecodeAndCache(26, 1712, 9);
		}
		
		public static string StringEntry27()
		{
			// Entry 27 covers 47 bytes from 1721 to 1768, followed by the 5-byte entry 28 and the
			// 1-byte entry 29.
			return CachedStrings[27] ?? DecodeAndCache(27, 1721, 47);
		}
		
		public static string StringEntry28()
		{
			return CachedStrings[28] ?? DecodeAndCache(28, 1768, 5);
		}
		
		public static string StringEntry29()
		{
			// A length of 1 reads a single byte. UTF-8 decodes it to one character only when the
			// byte is below 0x80; any other single byte decodes to U+FFFD. Entry 30 starts at 1773
			// + 1 = 1774.
			return CachedStrings[29] ?? DecodeAndCache(29, 1773, 1);
		}
		
		public static string StringEntry30()
		{
			return CachedStrings[30] ?? DecodeAndCache(30, 1774, 19);
		}
		
		public static string StringEntry31()
		{
			return CachedStrings[31] ?? DecodeAndCache(31, 1793, 2);
		}
		
		/// <summary>
		/// Entries 31 to 34 take 2, 2, 1 and 2 bytes from 1793, so entry 35 starts at 1793 + 7 =
		/// 1800.
		/// </summary>
		public static string StringEntry32()
		{
			return CachedStrings[32] ?? DecodeAndCache(32, 1795, 2);
		}
		
		public static string StringEntry33()
		{
			return CachedStrings[33] ?? DecodeAndCache(33, 1797, 1);
		}
		
		public static string StringEntry34()
		{
			return CachedStrings[34] ?? DecodeAndCache(34, 1798, 2);
		}
		
		public static string StringEntry35()
		{
			return CachedStrings[35] ?? DecodeAndCache(35, 1800, 15);
		}
		
		public static string StringEntry36()
		{
			return CachedStrings[36] ?? DecodeAndCache(36, 1815, 9);
		}
		
		public static string StringEntry37()
		{
			return CachedStrings[37] ?? DecodeAndCache(37, 1824, 15);
		}
		
		public static string StringEntry38()
		{
			return CachedStrings[38] ?? DecodeAndCache(38, 1839, 27);
		}
		
		public static string StringEntry39()
		{
			return CachedStrings[39] ?? DecodeAndCache(39, 1866, 1);
		}
		
		public static string StringEntry40()
		{
			return CachedStrings[40] ?? DecodeAndCache(40, 1867, 8);
		}
		
		public static string StringEntry41()
		{
			return CachedStrings[41] ?? DecodeAndCache(41, 1875, 44);
		}
		
		public static string StringEntry42()
		{
			return CachedStrings[42] ?? DecodeAndCache(42, 1919, 25);
		}
		
		public static string StringEntry43()
		{
			// Entry 43 reads 87 bytes; 1944 + 87 = 2031, which leaves 5 bytes for entry 44 up to
			// 2036.
			return CachedStrings[43] ?? DecodeAndCache(43, 1944, 87);
		}
		
		public static string StringEntry44()
		{
			return CachedStrings[44] ?? DecodeAndCache(44, 2031, 5);
		}
		
		public static string StringEntry45()
		{
			// Entry 45 has length 0, so GetString returns an empty string without reading any
			// byte. That empty string is non-null, so it is cached like any other entry and later
			// calls skip decoding. Because it uses no bytes, entry 46 starts at the same offset,
			// 2036.
			return CachedStrings[45] ?? DecodeAndCache(45, 2036, 0);
		}
		
		public static string StringEntry46()
		{
			// Sharing offset 2036 with entry 45 works because entry 45 is zero bytes long. Entry
			// 46 takes bytes 2036 through 2100, and 2036 + 65 = 2101 is where entry 47 starts.
			return CachedStrings[46] ?? DecodeAndCache(46, 2036, 65);
		}
		
		public static string StringEntry47()
		{
			return CachedStrings[47] ?? DecodeAndCache(47, 2101, 7);
		}
		
		public static string StringEntry48()
		{
			return CachedStrings[48] ?? DecodeAndCache(48, 2108, 14);
		}
		
		public static string StringEntry49()
		{
			return CachedStrings[49] ?? DecodeAndCache(49, 2122, 5);
		}
		
		public static string StringEntry50()
		{
			return CachedStrings[50] ?? DecodeAndCache(50, 2127, 22);
		}
		
		public static string StringEntry51()
		{
			return CachedStrings[51] ?? DecodeAndCache(51, 2149, 21);
		}
		
		public static string StringEntry52()
		{
			return CachedStrings[52] ?? DecodeAndCache(52, 2170, 13);
		}
		
		public static string StringEntry53()
		{
			return CachedStrings[53] ?? DecodeAndCache(53, 2183, 41);
		}
		
		public static string StringEntry54()
		{
			return CachedStrings[54] ?? DecodeAndCache(54, 2224, 9);
		}
		
		public static string StringEntry55()
		{
			return CachedStrings[55] ?? DecodeAndCache(55, 2233, 6);
		}
		
		public static string StringEntry56()
		{
			// Entry 56 spans 87 bytes from 2239 and ends at 2326.
			return CachedStrings[56] ?? DecodeAndCache(56, 2239, 87);
		}
		
		public static string StringEntry57()
		{
			return CachedStrings[57] ?? DecodeAndCache(57, 2326, 18);
		}
		
		public static string StringEntry58()
		{
			// Entry 58 reads 127 bytes from 2344 and ends at 2471, the next offset.
			return CachedStrings[58] ?? DecodeAndCache(58, 2344, 127);
		}
		
		public static string StringEntry59()
		{
			return CachedStrings[59] ?? DecodeAndCache(59, 2471, 32);
		}
		
		public static string StringEntry60()
		{
			return CachedStrings[60] ?? DecodeAndCache(60, 2503, 74);
		}
		
		public static string StringEntry61()
		{
			// Entries 60 and 61 run 74 and 83 bytes: 2503 + 74 = 2577, then 2577 + 83 = 2660.
			return CachedStrings[61] ?? DecodeAndCache(61, 2577, 83);
		}
		
		public static string StringEntry62()
		{
			return CachedStrings[62] ?? DecodeAndCache(62, 2660, 21);
		}
		
		public static string StringEntry63()
		{
			return CachedStrings[63] ?? DecodeAndCache(63, 2681, 29);
		}
		
		public static string StringEntry64()
		{
			// Entries 64 and 65 each take 2 bytes: 2710 + 2 = 2712 and 2712 + 2 = 2714, where
			// entry 66 begins.
			return CachedStrings[64] ?? DecodeAndCache(64, 2710, 2);
		}
		
		public static string StringEntry65()
		{
			return CachedStrings[65] ?? DecodeAndCache(65, 2712, 2);
		}
		
		public static string StringEntry66()
		{
			return CachedStrings[66] ?? DecodeAndCache(66, 2714, 28);
		}
		
		public static string StringEntry67()
		{
			return CachedStrings[67] ?? DecodeAndCache(67, 2742, 28);
		}
		
		public static string StringEntry68()
		{
			return CachedStrings[68] ?? DecodeAndCache(68, 2770, 3);
		}
		
		public static string StringEntry69()
		{
			return CachedStrings[69] ?? DecodeAndCache(69, 2773, 5);
		}
		
		public static string StringEntry70()
		{
			return CachedStrings[70] ?? DecodeAndCache(70, 2778, 24);
		}
		
		public static string StringEntry71()
		{
			return CachedStrings[71] ?? DecodeAndCache(71, 2802, 21);
		}
		
		public static string StringEntry72()
		{
			return CachedStrings[72] ?? DecodeAndCache(72, 2823, 4);
		}
		
		public static string StringEntry73()
		{
			return CachedStrings[73] ?? DecodeAndCache(73, 2827, 12);
		}
		
		public static string StringEntry74()
		{
			return CachedStrings[74] ?? DecodeAndCache(74, 2839, 10);
		}
		
		public static string StringEntry75()
		{
			return CachedStrings[75] ?? DecodeAndCache(75, 2849, 9);
		}
		
		public static string StringEntry76()
		{
			return CachedStrings[76] ?? DecodeAndCache(76, 2858, 8);
		}
		
		public static string StringEntry77()
		{
			return CachedStrings[77] ?? DecodeAndCache(77, 2866, 25);
		}
		
		public static string StringEntry78()
		{
			return CachedStrings[78] ?? DecodeAndCache(78, 2891, 9);
		}
		
		public static string StringEntry79()
		{
			return CachedStrings[79] ?? DecodeAndCache(79, 2900, 2);
		}
		
		public static string StringEntry80()
		{
			return CachedStrings[80] ?? DecodeAndCache(80, 2902, 14);
		}
		
		public static string StringEntry81()
		{
			return CachedStrings[81] ?? DecodeAndCache(81, 2916, 10);
		}
		
		public static string StringEntry82()
		{
			return CachedStrings[82] ?? DecodeAndCache(82, 2926, 30);
		}
		
		public static string StringEntry83()
		{
			return CachedStrings[83] ?? DecodeAndCache(83, 2956, 7);
		}
		
		public static string StringEntry84()
		{
			return CachedStrings[84] ?? DecodeAndCache(84, 2963, 24);
		}
		
		public static string StringEntry85()
		{
			return CachedStrings[85] ?? DecodeAndCache(85, 2987, 7);
		}
		
		public static string StringEntry86()
		{
			// Entry 86 reads 40 bytes from 2994, reaching 3034, the offset of entry 87.
			return CachedStrings[86] ?? DecodeAndCache(86, 2994, 40);
		}
		
		public static string StringEntry87()
		{
			return CachedStrings[87] ?? DecodeAndCache(87, 3034, 16);
		}
		
		public static string StringEntry88()
		{
			return CachedStrings[88] ?? DecodeAndCache(88, 3050, 2);
		}
		
		public static string StringEntry89()
		{
			return CachedStrings[89] ?? DecodeAndCache(89, 3052, 12);
		}
		
		public static string StringEntry90()
		{
			return CachedStrings[90] ?? DecodeAndCache(90, 3064, 1);
		}
		
		public static string StringEntry91()
		{
			return CachedStrings[91] ?? DecodeAndCache(91, 3065, 9);
		}
		
		public static string StringEntry92()
		{
			return CachedStrings[92] ?? DecodeAndCache(92, 3074, 5);
		}
		
		public static string StringEntry93()
		{
			return CachedStrings[93] ?? DecodeAndCache(93, 3079, 9);
		}
		
		public static string StringEntry94()
		{
			return CachedStrings[94] ?? DecodeAndCache(94, 3088, 11);
		}
		
		public static string StringEntry95()
		{
			return CachedStrings[95] ?? DecodeAndCache(95, 3099, 6);
		}
		
		public static string StringEntry96()
		{
			return CachedStrings[96] ?? DecodeAndCache(96, 3105, 11);
		}
		
		public static string StringEntry97()
		{
			return CachedStrings[97] ?? DecodeAndCache(97, 3116, 13);
		}
		
		public static string StringEntry98()
		{
			return CachedStrings[98] ?? DecodeAndCache(98, 3129, 7);
		}
		
		public static string StringEntry99()
		{
			// Entry 99 is another long range, 230 bytes; 3136 + 230 = 3366 gives entry 100's
			// offset.
			return CachedStrings[99] ?? DecodeAndCache(99, 3136, 230);
		}
		
		public static string StringEntry100()
		{
			return CachedStrings[100] ?? DecodeAndCache(100, 3366, 18);
		}
		
		public static string StringEntry101()
		{
			return CachedStrings[101] ?? DecodeAndCache(101, 3384, 24);
		}
		
		public static string StringEntry102()
		{
			return CachedStrings[102] ?? DecodeAndCache(102, 3408, 1);
		}
		
		public static string StringEntry103()
		{
			return CachedStrings[103] ?? DecodeAndCache(103, 3409, 5);
		}
		
		public static string StringEntry104()
		{
			return CachedStrings[104] ?? DecodeAndCache(104, 3414, 23);
		}
		
		public static string StringEntry105()
		{
			return CachedStrings[105] ?? DecodeAndCache(105, 3437, 10);
		}
		
		public static string StringEntry106()
		{
			return CachedStrings[106] ?? DecodeAndCache(106, 3447, 11);
		}
		
		public static string StringEntry107()
		{
			return CachedStrings[107] ?? DecodeAndCache(107, 3458, 18);
		}
		
		/// <summary>
		/// Entries 108 through 111 are each 7 bytes, so their offsets step by 7: 3476, 3483, 3490,
		/// 3497. Entry 112 starts at 3504.
		/// </summary>
		public static string StringEntry108()
		{
			return CachedStrings[108] ?? DecodeAndCache(108, 3476, 7);
		}
		
		public static string StringEntry109()
		{
			return CachedStrings[109] ?? DecodeAndCache(109, 3483, 7);
		}
		
		public static string StringEntry110()
		{
			return CachedStrings[110] ?? DecodeAndCache(110, 3490, 7);
		}
		
		public static string StringEntry111()
		{
			return CachedStrings[111] ?? DecodeAndCache(111, 3497, 7);
		}
		
		public static string StringEntry112()
		{
			return CachedStrings[112] ?? DecodeAndCache(112, 3504, 20);
		}
		
		public static string StringEntry113()
		{
			return CachedStrings[113] ?? DecodeAndCache(113, 3524, 18);
		}
		
		public static string StringEntry114()
		{
			return CachedStrings[114] ?? DecodeAndCache(114, 3542, 15);
		}
		
		public static string StringEntry115()
		{
			// Entry 115 is one byte at 3557, and entry 116 follows at 3558.
			return CachedStrings[115] ?? DecodeAndCache(115, 3557, 1);
		}
		
		public static string StringEntry116()
		{
			return CachedStrings[116] ?? DecodeAndCache(116, 3558, 7);
		}
		
		public static string StringEntry117()
		{
			return CachedStrings[117] ?? DecodeAndCache(117, 3565, 4);
		}
		
		public static string StringEntry118()
		{
			return CachedStrings[118] ?? DecodeAndCache(118, 3569, 9);
		}
		
		public static string StringEntry119()
		{
			return CachedStrings[119] ?? DecodeAndCache(119, 3578, 7);
		}
		
		/// <summary>
		/// Entries 120 to 125 are 2 to 4 bytes each. Summing from 3585 gives 3585 + 4 + 4 + 2 + 2 +
		/// 3 + 4 = 3604, the offset of entry 126.
		/// </summary>
		public static string StringEntry120()
		{
			return CachedStrings[120] ?? DecodeAndCache(120, 3585, 4);
		}
		
		public static string StringEntry121()
		{
			return CachedStrings[121] ?? DecodeAndCache(121, 3589, 4);
		}
		
		public static string StringEntry122()
		{
			return CachedStrings[122] ?? DecodeAndCache(122, 3593, 2);
		}
		
		public static string StringEntry123()
		{
			return CachedStrings[123] ?? DecodeAndCache(123, 3595, 2);
		}
		
		public static string StringEntry124()
		{
			return CachedStrings[124] ?? DecodeAndCache(124, 3597, 3);
		}
		
		public static string StringEntry125()
		{
			return CachedStrings[125] ?? DecodeAndCache(125, 3600, 4);
		}
		
		public static string StringEntry126()
		{
			return CachedStrings[126] ?? DecodeAndCache(126, 3604, 28);
		}
		
		public static string StringEntry127()
		{
			return CachedStrings[127] ?? DecodeAndCache(127, 3632, 7);
		}
		
		public static string StringEntry128()
		{
			return CachedStrings[128] ?? DecodeAndCache(128, 3639, 3);
		}
		
		public static string StringEntry129()
		{
			return CachedStrings[129] ?? DecodeAndCache(129, 3642, 17);
		}
		
		public static string StringEntry130()
		{
			return CachedStrings[130] ?? DecodeAndCache(130, 3659, 7);
		}
		
		public static string StringEntry131()
		{
			return CachedStrings[131] ?? DecodeAndCache(131, 3666, 3);
		}
		
		public static string StringEntry132()
		{
			return CachedStrings[132] ?? DecodeAndCache(132, 3669, 2);
		}
		
		public static string StringEntry133()
		{
			return CachedStrings[133] ?? DecodeAndCache(133, 3671, 4);
		}
		
		public static string StringEntry134()
		{
			return CachedStrings[134] ?? DecodeAndCache(134, 3675, 4);
		}
		
		public static string StringEntry135()
		{
			return CachedStrings[135] ?? DecodeAndCache(135, 3679, 23);
		}
		
		public static string StringEntry136()
		{
			return CachedStrings[136] ?? DecodeAndCache(136, 3702, 17);
		}
		
		public static string StringEntry137()
		{
			return CachedStrings[137] ?? DecodeAndCache(137, 3719, 7);
		}
		
		public static string StringEntry138()
		{
			// Entry 138 spans 121 bytes from 3726; 3726 + 121 = 3847.
			return CachedStrings[138] ?? DecodeAndCache(138, 3726, 121);
		}
		
		public static string StringEntry139()
		{
			return CachedStrings[139] ?? DecodeAndCache(139, 3847, 20);
		}
		
		public static string StringEntry140()
		{
			return CachedStrings[140] ?? DecodeAndCache(140, 3867, 14);
		}
		
		public static string StringEntry141()
		{
			return CachedStrings[141] ?? DecodeAndCache(141, 3881, 18);
		}
		
		public static string StringEntry142()
		{
			return CachedStrings[142] ?? DecodeAndCache(142, 3899, 26);
		}
		
		public static string StringEntry143()
		{
			return CachedStrings[143] ?? DecodeAndCache(143, 3925, 8);
		}
		
		public static string StringEntry144()
		{
			return CachedStrings[144] ?? DecodeAndCache(144, 3933, 17);
		}
		
		public static string StringEntry145()
		{
			return CachedStrings[145] ?? DecodeAndCache(145, 3950, 23);
		}
		
		public static string StringEntry146()
		{
			return CachedStrings[146] ?? DecodeAndCache(146, 3973, 6);
		}
		
		public static string StringEntry147()
		{
			// Entry 147 reads 38 bytes from 3979 and ends at 4017.
			return CachedStrings[147] ?? DecodeAndCache(147, 3979, 38);
		}
		
		public static string StringEntry148()
		{
			return CachedStrings[148] ?? DecodeAndCache(148, 4017, 9);
		}
		
		public static string StringEntry149()
		{
			return CachedStrings[149] ?? DecodeAndCache(149, 4026, 17);
		}
		
		public static string StringEntry150()
		{
			return CachedStrings[150] ?? DecodeAndCache(150, 4043, 6);
		}
		
		public static string StringEntry151()
		{
			return CachedStrings[151] ?? DecodeAndCache(151, 4049, 13);
		}
		
		public static string StringEntry152()
		{
			return CachedStrings[152] ?? DecodeAndCache(152, 4062, 8);
		}
		
		public static string StringEntry153()
		{
			// Entry 153 reads 53 bytes from 4070, reaching 4123, where entry 154 starts.
			return CachedStrings[153] ?? DecodeAndCache(153, 4070, 53);
		}
		
		public static string StringEntry154()
		{
			return CachedStrings[154] ?? DecodeAndCache(154, 4123, 13);
		}
		
		public static string StringEntry155()
		{
			return CachedStrings[155] ?? DecodeAndCache(155, 4136, 10);
		}
		
		public static string StringEntry156()
		{
			return CachedStrings[156] ?? DecodeAndCache(156, 4146, 12);
		}
		
		public static string StringEntry157()
		{
			return CachedStrings[157] ?? DecodeAndCache(157, 4158, 15);
		}
		
		public static string StringEntry158()
		{
			return CachedStrings[158] ?? DecodeAndCache(158, 4173, 18);
		}
		
		public static string StringEntry159()
		{
			return CachedStrings[159] ?? DecodeAndCache(159, 4191, 42);
		}
		
		public static string StringEntry160()
		{
			return CachedStrings[160] ?? DecodeAndCache(160, 4233, 37);
		}
		
		public static string StringEntry161()
		{
			return CachedStrings[161] ?? DecodeAndCache(161, 4270, 23);
		}
		
		public static string StringEntry162()
		{
			return CachedStrings[162] ?? DecodeAndCache(162, 4293, 14);
		}
		
		public static string StringEntry163()
		{
			return CachedStrings[163] ?? DecodeAndCache(163, 4307, 11);
		}
		
		public static string StringEntry164()
		{
			// Entries 164 and 165 use 3 bytes between them, 4318 + 1 + 2 = 4321, before the
			// 42-byte entry 166.
			return CachedStrings[164] ?? DecodeAndCache(164, 4318, 1);
		}
		
		public static string StringEntry165()
		{
			return CachedStrings[165] ?? DecodeAndCache(165, 4319, 2);
		}
		
		public static string StringEntry166()
		{
			return CachedStrings[166] ?? DecodeAndCache(166, 4321, 42);
		}
		
		public static string StringEntry167()
		{
			return CachedStrings[167] ?? DecodeAndCache(167, 4363, 15);
		}
		
		public static string StringEntry168()
		{
			return CachedStrings[168] ?? DecodeAndCache(168, 4378, 1);
		}
		
		public static string StringEntry169()
		{
			return CachedStrings[169] ?? DecodeAndCache(169, 4379, 30);
		}
		
		public static string StringEntry170()
		{
			return CachedStrings[170] ?? DecodeAndCache(170, 4409, 14);
		}
		
		public static string StringEntry171()
		{
			return CachedStrings[171] ?? DecodeAndCache(171, 4423, 1);
		}
		
		public static string StringEntry172()
		{
			// Entry 172: 4424 + 51 = 4475, the start of the 26-byte entry 173.
			return CachedStrings[172] ?? DecodeAndCache(172, 4424, 51);
		}
		
		public static string StringEntry173()
		{
			return CachedStrings[173] ?? DecodeAndCache(173, 4475, 26);
		}
		
		public static string StringEntry174()
		{
			return CachedStrings[174] ?? DecodeAndCache(174, 4501, 7);
		}
		
		public static string StringEntry175()
		{
			return CachedStrings[175] ?? DecodeAndCache(175, 4508, 27);
		}
		
		public static string StringEntry176()
		{
			return CachedStrings[176] ?? DecodeAndCache(176, 4535, 8);
		}
		
		public static string StringEntry177()
		{
			return CachedStrings[177] ?? DecodeAndCache(177, 4543, 46);
		}
		
		public static string StringEntry178()
		{
			// Entry 178 reads 63 bytes from 4589 and ends at 4652.
			return CachedStrings[178] ?? DecodeAndCache(178, 4589, 63);
		}
		
		public static string StringEntry179()
		{
			return CachedStrings[179] ?? DecodeAndCache(179, 4652, 10);
		}
		
		public static string StringEntry180()
		{
			return CachedStrings[180] ?? DecodeAndCache(180, 4662, 4);
		}
		
		public static string StringEntry181()
		{
			return CachedStrings[181] ?? DecodeAndCache(181, 4666, 7);
		}
		
		public static string StringEntry182()
		{
			return CachedStrings[182] ?? DecodeAndCache(182, 4673, 23);
		}
		
		public static string StringEntry183()
		{
			return CachedStrings[183] ?? DecodeAndCache(183, 4696, 11);
		}
		
		public static string StringEntry184()
		{
			return CachedStrings[184] ?? DecodeAndCache(184, 4707, 18);
		}
		
		public static string StringEntry185()
		{
			return CachedStrings[185] ?? DecodeAndCache(185, 4725, 10);
		}
		
		public static string StringEntry186()
		{
			return CachedStrings[186] ?? DecodeAndCache(186, 4735, 13);
		}
		
		public static string StringEntry187()
		{
			return CachedStrings[187] ?? DecodeAndCache(187, 4748, 4);
		}
		
		public static string StringEntry188()
		{
			return CachedStrings[188] ?? DecodeAndCache(188, 4752, 38);
		}
		
		public static string StringEntry189()
		{
			// The one-byte entries 189 and 191 sit on either side of the 19-byte entry 190: 4790 +
			// 1 = 4791, 4791 + 19 = 4810, 4810 + 1 = 4811.
			return CachedStrings[189] ?? DecodeAndCache(189, 4790, 1);
		}
		
		public static string StringEntry190()
		{
			return CachedStrings[190] ?? DecodeAndCache(190, 4791, 19);
		}
		
		public static string StringEntry191()
		{
			return CachedStrings[191] ?? DecodeAndCache(191, 4810, 1);
		}
		
		public static string StringEntry192()
		{
			return CachedStrings[192] ?? DecodeAndCache(192, 4811, 9);
		}
		
		public static string StringEntry193()
		{
			return CachedStrings[193] ?? DecodeAndCache(193, 4820, 11);
		}
		
		public static string StringEntry194()
		{
			return CachedStrings[194] ?? DecodeAndCache(194, 4831, 14);
		}
		
		public static string StringEntry195()
		{
			// Entries 195 and 196 are 63 and 64 bytes: 4845 + 63 = 4908, then 4908 + 64 = 4972.
			return CachedStrings[195] ?? DecodeAndCache(195, 4845, 63);
		}
		
		public static string StringEntry196()
		{
			return CachedStrings[196] ?? DecodeAndCache(196, 4908, 64);
		}
		
		public static string StringEntry197()
		{
			return CachedStrings[197] ?? DecodeAndCache(197, 4972, 16);
		}
		
		public static string StringEntry198()
		{
			return CachedStrings[198] ?? DecodeAndCache(198, 4988, 1);
		}
		
		public static string StringEntry199()
		{
			// Entries 198 and 199 are one byte each, at 4988 and 4989, so entry 200 starts at 4990
			// and takes 93 bytes up to 5083.
			return CachedStrings[199] ?? DecodeAndCache(199, 4989, 1);
		}
		
		public static string StringEntry200()
		{
			return CachedStrings[200] ?? DecodeAndCache(200, 4990, 93);
		}
		
		public static string StringEntry201()
		{
			return CachedStrings[201] ?? DecodeAndCache(201, 5083, 56);
		}
		
		public static string StringEntry202()
		{
			return CachedStrings[202] ?? DecodeAndCache(202, 5139, 41);
		}
		
		public static string StringEntry203()
		{
			return CachedStrings[203] ?? DecodeAndCache(203, 5180, 3);
		}
		
		public static string StringEntry204()
		{
			return CachedStrings[204] ?? DecodeAndCache(204, 5183, 3);
		}
		
		public static string StringEntry205()
		{
			return CachedStrings[205] ?? DecodeAndCache(205, 5186, 5);
		}
		
		public static string StringEntry206()
		{
			return CachedStrings[206] ?? DecodeAndCache(206, 5191, 7);
		}
		
		public static string StringEntry207()
		{
			return CachedStrings[207] ?? DecodeAndCache(207, 5198, 1);
		}
		
		public static string StringEntry208()
		{
			return CachedStrings[208] ?? DecodeAndCache(208, 5199, 69);
		}
		
		/// <summary>
		/// Entries 209 through 215 step by 3 bytes except entry 213, which is 4 bytes long. The
		/// offsets run 5268, 5271, 5274, 5277, 5280, then 5284 and 5287, and entry 216 starts at
		/// 5290.
		/// </summary>
		public static string StringEntry209()
		{
			return CachedStrings[209] ?? DecodeAndCache(209, 5268, 3);
		}
		
		public static string StringEntry210()
		{
			return CachedStrings[210] ?? DecodeAndCache(210, 5271, 3);
		}
		
		public static string StringEntry211()
		{
			return CachedStrings[211] ?? DecodeAndCache(211, 5274, 3);
		}
		
		public static string StringEntry212()
		{
			return CachedStrings[212] ?? DecodeAndCache(212, 5277, 3);
		}
		
		public static string StringEntry213()
		{
			return CachedStrings[213] ?? DecodeAndCache(213, 5280, 4);
		}
		
		public static string StringEntry214()
		{
			return CachedStrings[214] ?? DecodeAndCache(214, 5284, 3);
		}
		
		public static string StringEntry215()
		{
			return CachedStrings[215] ?? DecodeAndCache(215, 5287, 3);
		}
		
		public static string StringEntry216()
		{
			return CachedStrings[216] ?? DecodeAndCache(216, 5290, 10);
		}
		
		public static string StringEntry217()
		{
			return CachedStrings[217] ?? DecodeAndCache(217, 5300, 9);
		}
		
		public static string StringEntry218()
		{
			return CachedStrings[218] ?? DecodeAndCache(218, 5309, 16);
		}
		
		public static string StringEntry219()
		{
			return CachedStrings[219] ?? DecodeAndCache(219, 5325, 15);
		}
		
		public static string StringEntry220()
		{
			return CachedStrings[220] ?? DecodeAndCache(220, 5340, 20);
		}
		
		public static string StringEntry221()
		{
			return CachedStrings[221] ?? DecodeAndCache(221, 5360, 1);
		}
		
		public static string StringEntry222()
		{
			return CachedStrings[222] ?? DecodeAndCache(222, 5361, 4);
		}
		
		public static string StringEntry223()
		{
			return CachedStrings[223] ?? DecodeAndCache(223, 5365, 3);
		}
		
		public static string StringEntry224()
		{
			return CachedStrings[224] ?? DecodeAndCache(224, 5368, 29);
		}
		
		public static string StringEntry225()
		{
			return CachedStrings[225] ?? DecodeAndCache(225, 5397, 23);
		}
		
		public static string StringEntry226()
		{
			return CachedStrings[226] ?? DecodeAndCache(226, 5420, 3);
		}
		
		public static string StringEntry227()
		{
			return CachedStrings[227] ?? DecodeAndCache(227, 5423, 1);
		}
		
		public static string StringEntry228()
		{
			return CachedStrings[228] ?? DecodeAndCache(228, 5424, 15);
		}
		
		public static string StringEntry229()
		{
			return CachedStrings[229] ?? DecodeAndCache(229, 5439, 6);
		}
		
		public static string StringEntry230()
		{
			return CachedStrings[230] ?? DecodeAndCache(230, 5445, 2);
		}
		
		public static string StringEntry231()
		{
			// Entry 231: 5447 + 64 = 5511.
			return CachedStrings[231] ?? DecodeAndCache(231, 5447, 64);
		}
		
		public static string StringEntry232()
		{
			return CachedStrings[232] ?? DecodeAndCache(232, 5511, 12);
		}
		
		public static string StringEntry233()
		{
			return CachedStrings[233] ?? DecodeAndCache(233, 5523, 23);
		}
		
		public static string StringEntry234()
		{
			// Entry 234 reads 68 bytes from 5546 and ends at 5614.
			return CachedStrings[234] ?? DecodeAndCache(234, 5546, 68);
		}
		
		public static string StringEntry235()
		{
			return CachedStrings[235] ?? DecodeAndCache(235, 5614, 35);
		}
		
		public static string StringEntry236()
		{
			return CachedStrings[236] ?? DecodeAndCache(236, 5649, 31);
		}
		
		public static string StringEntry237()
		{
			return CachedStrings[237] ?? DecodeAndCache(237, 5680, 65);
		}
		
		public static string StringEntry238()
		{
			return CachedStrings[238] ?? DecodeAndCache(238, 5745, 62);
		}
		
		public static string StringEntry239()
		{
			return CachedStrings[239] ?? DecodeAndCache(239, 5807, 2);
		}
		
		public static string StringEntry240()
		{
			return CachedStrings[240] ?? DecodeAndCache(240, 5809, 8);
		}
		
		public static string StringEntry241()
		{
			return CachedStrings[241] ?? DecodeAndCache(241, 5817, 6);
		}
		
		public static string StringEntry242()
		{
			return CachedStrings[242] ?? DecodeAndCache(242, 5823, 1);
		}
		
		public static string StringEntry243()
		{
			return CachedStrings[243] ?? DecodeAndCache(243, 5824, 14);
		}
		
		public static string StringEntry244()
		{
			return CachedStrings[244] ?? DecodeAndCache(244, 5838, 20);
		}
		
		public static string StringEntry245()
		{
			// Entries 245 and 247 are 62 and 61 bytes: 5858 + 62 = 5920 and 5946 + 61 = 6007.
			return CachedStrings[245] ?? DecodeAndCache(245, 5858, 62);
		}
		
		public static string StringEntry246()
		{
			return CachedStrings[246] ?? DecodeAndCache(246, 5920, 26);
		}
		
		public static string StringEntry247()
		{
			return CachedStrings[247] ?? DecodeAndCache(247, 5946, 61);
		}
		
		public static string StringEntry248()
		{
			return CachedStrings[248] ?? DecodeAndCache(248, 6007, 22);
		}
		
		public static string StringEntry249()
		{
			return CachedStrings[249] ?? DecodeAndCache(249, 6029, 23);
		}
		
		public static string StringEntry250()
		{
			return CachedStrings[250] ?? DecodeAndCache(250, 6052, 5);
		}
		
		public static string StringEntry251()
		{
			return CachedStrings[251] ?? DecodeAndCache(251, 6057, 9);
		}
		
		public static string StringEntry252()
		{
			return CachedStrings[252] ?? DecodeAndCache(252, 6066, 10);
		}
		
		public static string StringEntry253()
		{
			return CachedStrings[253] ?? DecodeAndCache(253, 6076, 7);
		}
		
		public static string StringEntry254()
		{
			return CachedStrings[254] ?? DecodeAndCache(254, 6083, 7);
		}
		
		public static string StringEntry255()
		{
			// Entries 250 through 257 are each 4 to 10 bytes, running from 6052 to 6106, where the
			// 60-byte entry 258 begins.
			return CachedStrings[255] ?? DecodeAndCache(255, 6090, 5);
		}
		
		public static string StringEntry256()
		{
			return CachedStrings[256] ?? DecodeAndCache(256, 6095, 7);
		}
		
		public static string StringEntry257()
		{
			return CachedStrings[257] ?? DecodeAndCache(257, 6102, 4);
		}
		
		public static string StringEntry258()
		{
			return CachedStrings[258] ?? DecodeAndCache(258, 6106, 60);
		}
		
		public static string StringEntry259()
		{
			// Entry 259 takes 70 bytes from 6166, up to 6236.
			return CachedStrings[259] ?? DecodeAndCache(259, 6166, 70);
		}
		
		public static string StringEntry260()
		{
			return CachedStrings[260] ?? DecodeAndCache(260, 6236, 7);
		}
		
		public static string StringEntry261()
		{
			return CachedStrings[261] ?? DecodeAndCache(261, 6243, 3);
		}
		
		public static string StringEntry262()
		{
			return CachedStrings[262] ?? DecodeAndCache(262, 6246, 7);
		}
		
		public static string StringEntry263()
		{
			return CachedStrings[263] ?? DecodeAndCache(263, 6253, 7);
		}
		
		public static string StringEntry264()
		{
			return CachedStrings[264] ?? DecodeAndCache(264, 6260, 6);
		}
		
		public static string StringEntry265()
		{
			return CachedStrings[265] ?? DecodeAndCache(265, 6266, 7);
		}
		
		public static string StringEntry266()
		{
			return CachedStrings[266] ?? DecodeAndCache(266, 6273, 3);
		}
		
		public static string StringEntry267()
		{
			return CachedStrings[267] ?? DecodeAndCache(267, 6276, 6);
		}
		
		public static string StringEntry268()
		{
			return CachedStrings[268] ?? DecodeAndCache(268, 6282, 62);
		}
		
		public static string StringEntry269()
		{
			return CachedStrings[269] ?? DecodeAndCache(269, 6344, 2);
		}
		
		public static string StringEntry270()
		{
			// Entry 270 reads 64 bytes; 6346 + 64 = 6410.
			return CachedStrings[270] ?? DecodeAndCache(270, 6346, 64);
		}
		
		public static string StringEntry271()
		{
			return CachedStrings[271] ?? DecodeAndCache(271, 6410, 11);
		}
		
		public static string StringEntry272()
		{
			return CachedStrings[272] ?? DecodeAndCache(272, 6421, 21);
		}
		
		public static string StringEntry273()
		{
			// Entry 273 reads 69 bytes; 6442 + 69 = 6511.
			return CachedStrings[273] ?? DecodeAndCache(273, 6442, 69);
		}
		
		public static string StringEntry274()
		{
			return CachedStrings[274] ?? DecodeAndCache(274, 6511, 6);
		}
		
		public static string StringEntry275()
		{
			return CachedStrings[275] ?? DecodeAndCache(275, 6517, 14);
		}
		
		public static string StringEntry276()
		{
			return CachedStrings[276] ?? DecodeAndCache(276, 6531, 37);
		}
		
		public static string StringEntry277()
		{
			return CachedStrings[277] ?? DecodeAndCache(277, 6568, 6);
		}
		
		public static string StringEntry278()
		{
			// Entry 278 covers 52 bytes from 6574 to 6626.
			return CachedStrings[278] ?? DecodeAndCache(278, 6574, 52);
		}
		
		public static string StringEntry279()
		{
			return CachedStrings[279] ?? DecodeAndCache(279, 6626, 12);
		}
		
		public static string StringEntry280()
		{
			return CachedStrings[280] ?? DecodeAndCache(280, 6638, 7);
		}
		
		public static string StringEntry281()
		{
			return CachedStrings[281] ?? DecodeAndCache(281, 6645, 5);
		}
		
		public static string StringEntry282()
		{
			return CachedStrings[282] ?? DecodeAndCache(282, 6650, 4);
		}
		
		public static string StringEntry283()
		{
			return CachedStrings[283] ?? DecodeAndCache(283, 6654, 6);
		}
		
		public static string StringEntry284()
		{
			return CachedStrings[284] ?? DecodeAndCache(284, 6660, 25);
		}
		
		public static string StringEntry285()
		{
			return CachedStrings[285] ?? DecodeAndCache(285, 6685, 15);
		}
		
		public static string StringEntry286()
		{
			return CachedStrings[286] ?? DecodeAndCache(286, 6700, 15);
		}
		
		public static string StringEntry287()
		{
			return CachedStrings[287] ?? DecodeAndCache(287, 6715, 2);
		}
		
		public static string StringEntry288()
		{
			return CachedStrings[288] ?? DecodeAndCache(288, 6717, 4);
		}
		
		/// <summary>
		/// Entries 289 through 292 are one byte each, at 6721, 6722, 6723 and 6724; entry 293 then
		/// starts at 6725.
		/// </summary>
		public static string StringEntry289()
		{
			return CachedStrings[289] ?? DecodeAndCache(289, 6721, 1);
		}
		
		public static string StringEntry290()
		{
			return CachedStrings[290] ?? DecodeAndCache(290, 6722, 1);
		}
		
		public static string StringEntry291()
		{
			return CachedStrings[291] ?? DecodeAndCache(291, 6723, 1);
		}
		
		public static string StringEntry292()
		{
			return CachedStrings[292] ?? DecodeAndCache(292, 6724, 1);
		}
		
		public static string StringEntry293()
		{
			return CachedStrings[293] ?? DecodeAndCache(293, 6725, 3);
		}
		
		public static string StringEntry294()
		{
			return CachedStrings[294] ?? DecodeAndCache(294, 6728, 11);
		}
		
		public static string StringEntry295()
		{
			return CachedStrings[295] ?? DecodeAndCache(295, 6739, 8);
		}
		
		public static string StringEntry296()
		{
			return CachedStrings[296] ?? DecodeAndCache(296, 6747, 7);
		}
		
		public static string StringEntry297()
		{
			// Entry 297 reads 51 bytes from 6754 and ends at 6805.
			return CachedStrings[297] ?? DecodeAndCache(297, 6754, 51);
		}
		
		public static string StringEntry298()
		{
			return CachedStrings[298] ?? DecodeAndCache(298, 6805, 11);
		}
		
		public static string StringEntry299()
		{
			return CachedStrings[299] ?? DecodeAndCache(299, 6816, 12);
		}
		
		public static string StringEntry300()
		{
			return CachedStrings[300] ?? DecodeAndCache(300, 6828, 7);
		}
		
		public static string StringEntry301()
		{
			return CachedStrings[301] ?? DecodeAndCache(301, 6835, 3);
		}
		
		public static string StringEntry302()
		{
			return CachedStrings[302] ?? DecodeAndCache(302, 6838, 8);
		}
		
		public static string StringEntry303()
		{
			return CachedStrings[303] ?? DecodeAndCache(303, 6846, 26);
		}
		
		public static string StringEntry304()
		{
			// Entries 304 and 305 are 46 and 44 bytes: 6872 + 46 = 6918, then 6918 + 44 = 6962.
			return CachedStrings[304] ?? DecodeAndCache(304, 6872, 46);
		}
		
		public static string StringEntry305()
		{
			return CachedStrings[305] ?? DecodeAndCache(305, 6918, 44);
		}
		
		public static string StringEntry306()
		{
			return CachedStrings[306] ?? DecodeAndCache(306, 6962, 21);
		}
		
		public static string StringEntry307()
		{
			return CachedStrings[307] ?? DecodeAndCache(307, 6983, 7);
		}
		
		public static string StringEntry308()
		{
			return CachedStrings[308] ?? DecodeAndCache(308, 6990, 6);
		}
		
		public static string StringEntry309()
		{
			return CachedStrings[309] ?? DecodeAndCache(309, 6996, 31);
		}
		
		public static string StringEntry310()
		{
			return CachedStrings[310] ?? DecodeAndCache(310, 7027, 44);
		}
		
		public static string StringEntry311()
		{
			return CachedStrings[311] ?? DecodeAndCache(311, 7071, 16);
		}
		
		public static string StringEntry312()
		{
			return CachedStrings[312] ?? DecodeAndCache(312, 7087, 2);
		}
		
		public static string StringEntry313()
		{
			return CachedStrings[313] ?? DecodeAndCache(313, 7089, 4);
		}
		
		public static string StringEntry314()
		{
			// Entry 314 reads 64 bytes, from 7093 up to 7157.
			return CachedStrings[314] ?? DecodeAndCache(314, 7093, 64);
		}
		
		public static string StringEntry315()
		{
			return CachedStrings[315] ?? DecodeAndCache(315, 7157, 16);
		}
		
		public static string StringEntry316()
		{
			return CachedStrings[316] ?? DecodeAndCache(316, 7173, 15);
		}
		
		public static string StringEntry317()
		{
			return CachedStrings[317] ?? DecodeAndCache(317, 7188, 1);
		}
		
		public static string StringEntry318()
		{
			// Entry 318 spans 55 bytes; 7189 + 55 = 7244.
			return CachedStrings[318] ?? DecodeAndCache(318, 7189, 55);
		}
		
		public static string StringEntry319()
		{
			return CachedStrings[319] ?? DecodeAndCache(319, 7244, 4);
		}
		
		public static string StringEntry320()
		{
			return CachedStrings[320] ?? DecodeAndCache(320, 7248, 1);
		}
		
		public static string StringEntry321()
		{
			return CachedStrings[321] ?? DecodeAndCache(321, 7249, 2);
		}
		
		public static string StringEntry322()
		{
			return CachedStrings[322] ?? DecodeAndCache(322, 7251, 8);
		}
		
		public static string StringEntry323()
		{
			return CachedStrings[323] ?? DecodeAndCache(323, 7259, 5);
		}
		
		/// <summary>
		/// Entries 324 to 327 are 2 bytes each, at 7264, 7266, 7268 and 7270, so entry 328 starts
		/// at 7272.
		/// </summary>
		public static string StringEntry324()
		{
			return CachedStrings[324] ?? DecodeAndCache(324, 7264, 2);
		}
		
		public static string StringEntry325()
		{
			return CachedStrings[325] ?? DecodeAndCache(325, 7266, 2);
		}
		
		public static string StringEntry326()
		{
			return CachedStrings[326] ?? DecodeAndCache(326, 7268, 2);
		}
		
		public static string StringEntry327()
		{
			return CachedStrings[327] ?? DecodeAndCache(327, 7270, 2);
		}
		
		public static string StringEntry328()
		{
			return CachedStrings[328] ?? DecodeAndCache(328, 7272, 8);
		}
		
		public static string StringEntry329()
		{
			return CachedStrings[329] ?? DecodeAndCache(329, 7280, 32);
		}
		
		public static string StringEntry330()
		{
			return CachedStrings[330] ?? DecodeAndCache(330, 7312, 42);
		}
		
		public static string StringEntry331()
		{
			// Entry 331: 7354 + 66 = 7420.
			return CachedStrings[331] ?? DecodeAndCache(331, 7354, 66);
		}
		
		public static string StringEntry332()
		{
			return CachedStrings[332] ?? DecodeAndCache(332, 7420, 47);
		}
		
		public static string StringEntry333()
		{
			// Entry 333 reads 55 bytes from 7467 and ends at 7522.
			return CachedStrings[333] ?? DecodeAndCache(333, 7467, 55);
		}
		
		public static string StringEntry334()
		{
			return CachedStrings[334] ?? DecodeAndCache(334, 7522, 21);
		}
		
		public static string StringEntry335()
		{
			return CachedStrings[335] ?? DecodeAndCache(335, 7543, 11);
		}
		
		public static string StringEntry336()
		{
			return CachedStrings[336] ?? DecodeAndCache(336, 7554, 26);
		}
		
		public static string StringEntry337()
		{
			return CachedStrings[337] ?? DecodeAndCache(337, 7580, 40);
		}
		
		public static string StringEntry338()
		{
			return CachedStrings[338] ?? DecodeAndCache(338, 7620, 26);
		}
		
		public static string StringEntry339()
		{
			return CachedStrings[339] ?? DecodeAndCache(339, 7646, 21);
		}
		
		public static string StringEntry340()
		{
			return CachedStrings[340] ?? DecodeAndCache(340, 7667, 1);
		}
		
		public static string StringEntry341()
		{
			return CachedStrings[341] ?? DecodeAndCache(341, 7668, 17);
		}
		
		public static string StringEntry342()
		{
			return CachedStrings[342] ?? DecodeAndCache(342, 7685, 18);
		}
		
		public static string StringEntry343()
		{
			return CachedStrings[343] ?? DecodeAndCache(343, 7703, 24);
		}
		
		public static string StringEntry344()
		{
			return CachedStrings[344] ?? DecodeAndCache(344, 7727, 19);
		}
		
		public static string StringEntry345()
		{
			return CachedStrings[345] ?? DecodeAndCache(345, 7746, 28);
		}
		
		public static string StringEntry346()
		{
			return CachedStrings[346] ?? DecodeAndCache(346, 7774, 28);
		}
		
		public static string StringEntry347()
		{
			return CachedStrings[347] ?? DecodeAndCache(347, 7802, 18);
		}
		
		public static string StringEntry348()
		{
			return CachedStrings[348] ?? DecodeAndCache(348, 7820, 18);
		}
		
		public static string StringEntry349()
		{
			return CachedStrings[349] ?? DecodeAndCache(349, 7838, 16);
		}
		
		public static string StringEntry350()
		{
			return CachedStrings[350] ?? DecodeAndCache(350, 7854, 11);
		}
		
		public static string StringEntry351()
		{
			return CachedStrings[351] ?? DecodeAndCache(351, 7865, 8);
		}
		
		public static string StringEntry352()
		{
			// Entry 352 reads 41 bytes; 7873 + 41 = 7914.
			return CachedStrings[352] ?? DecodeAndCache(352, 7873, 41);
		}
		
		public static string StringEntry353()
		{
			return CachedStrings[353] ?? DecodeAndCache(353, 7914, 30);
		}
		
		public static string StringEntry354()
		{
			return CachedStrings[354] ?? DecodeAndCache(354, 7944, 12);
		}
		
		public static string StringEntry355()
		{
			return CachedStrings[355] ?? DecodeAndCache(355, 7956, 1);
		}
		
		/// <summary>
		/// Entries 355 to 357 take 1, 2 and 2 bytes from 7956, so entry 358 starts at 7961.
		/// </summary>
		public static string StringEntry356()
		{
			return CachedStrings[356] ?? DecodeAndCache(356, 7957, 2);
		}
		
		public static string StringEntry357()
		{
			return CachedStrings[357] ?? DecodeAndCache(357, 7959, 2);
		}
		
		public static string StringEntry358()
		{
			return CachedStrings[358] ?? DecodeAndCache(358, 7961, 11);
		}
		
		public static string StringEntry359()
		{
			return CachedStrings[359] ?? DecodeAndCache(359, 7972, 25);
		}
		
		public static string StringEntry360()
		{
			return CachedStrings[360] ?? DecodeAndCache(360, 7997, 18);
		}
		
		public static string StringEntry361()
		{
			return CachedStrings[361] ?? DecodeAndCache(361, 8015, 18);
		}
		
		/// <summary>
		/// Entry 362 is the last in the table: 8033 + 23 = 8056, the total number of bytes the
		/// accessors read. A new entry would take its bytes from offset 8056 in EncodedBytes and
		/// use slot 363, which needs CachedStrings to have at least 364 elements.
		/// </summary>
		public static string StringEntry362()
		{
			return CachedStrings[362] ?? DecodeAndCache(362, 8033, 23);
		}
	}
}
