/*
 * Serves fixed texts by number from one shared UTF-8 byte block, decoding each text only on first
 * request. Each numbered getter carries its own slot number, byte offset and byte length. It first
 * reads its slot in the shared Entries cache and, on a miss, hands all three to DecodeString,
 * which decodes the bytes, stores the string in that slot and returns it. EncodedData and Entries
 * are the only state, and every getter reads both. No call order is required, since any getter
 * works on first use as long as both arrays exist and cover its range and slot.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace App.Text
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal partial class StringTable
    {
        /// <summary>
        /// Every text lives in this one block as UTF-8 bytes, packed end to end with no separators
        /// or length prefixes; here the block is blank (zero bytes), so the texts read blank. Only
        /// the offset and length pairs in the getters mark where one text stops and the next
        /// begins. It must hold at least 20952 bytes, since the last entry with bytes starts at
        /// 20943 and runs 9 bytes (20943 + 9 = 20952).
        /// </summary>
        internal static byte[] EncodedData = new byte[20952];
        /// <summary>
        /// Cache of decoded texts, one slot per getter number. A null slot means the text has not
        /// been decoded yet. The array must have at least 1078 slots (numbers 0 through 1077). A
        /// slot that already holds a string is returned as is, and its bytes are never read. Replacing the whole array drops every cached text, so each
        /// getter decodes again on its next call.
        /// </summary>
        internal static string[] Entries = new string[1078];

        /// <summary>
        /// Does the slow path for a getter on a cache miss. The caller supplies the slot number
        /// together with the byte range, and nothing here checks that they belong together, so a
        /// mismatched pair caches the wrong text under that number. Decoding comes before the
        /// store. If GetString throws, the slot stays null and the next call tries again; for
        /// example, offset 20950 with length 5 runs past the 20952-byte block and raises
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string DecodeString(int index, int offset, int length)
        {
            // Encoding.UTF8 puts U+FFFD in place of malformed byte sequences instead of throwing,
            // so a range that starts or stops inside a multi-byte character still decodes, with
            // replacement characters at its edge. The string length counts characters, not bytes:
            // 3 bytes holding one three-byte character give a 1-char string, while 3 ASCII bytes
            // give 3 chars. A length of 0 gives an empty string.
            string text = Encoding.UTF8.GetString(EncodedData, offset, length);
            // Only a finished string ever reaches the slot. If two threads miss on the same number
            // at once, both decode and both store, and the later write is what stays cached,
            // though each thread still returns the string it decoded itself. The Entries field is
            // read here, at store time, so if the whole array was replaced while decoding ran, the
            // text goes into the new array rather than the one the getter checked.
            Entries[index] = text;
            // Returning the local instead of reading Entries[index] again keeps the result fixed
            // even if another thread overwrites that slot or swaps the array between the store and
            // the return.
            return text;
        }

        /// <summary>
        /// Each getter repeats this shape with its own numbers: ?? returns the slot when it holds a
        /// string and otherwise calls DecodeString, whose result is both returned and cached. For
        /// text 0 that means the 26 bytes at offsets 0 through 25. After the first call the slot is
        /// reused, so editing EncodedData later does not change text 0; only setting Entries[0]
        /// back to null, or replacing Entries, makes it decode again. Storing a string into
        /// Entries[0] directly makes this getter return that string without reading any bytes.
        /// </summary>
        public static string GetString0() { return Entries[0] ?? DecodeString(0, 0, 26); }
        /// <summary>
        /// Ranges are packed with no gaps: text 0 ends at 0 + 26 = 26, exactly where text 1 begins,
        /// and 26 + 50 = 76 is where text 2 begins. Making any one entry longer or shorter
        /// therefore means moving the offset of each entry after it by the same number of bytes.
        /// </summary>
        public static string GetString1() { return Entries[1] ?? DecodeString(1, 26, 50); }
        /// <summary>
        /// 30 bytes at 76, and 76 + 30 = 106 is the start of text 3.
        /// </summary>
        public static string GetString2() { return Entries[2] ?? DecodeString(2, 76, 30); }
        public static string GetString3() { return Entries[3] ?? DecodeString(3, 106, 4); }
        public static string GetString4() { return Entries[4] ?? DecodeString(4, 110, 7); }
        public static string GetString5() { return Entries[5] ?? DecodeString(5, 117, 4); }
        /// <summary>
        /// A 75-byte range, 121 through 195, and 121 + 75 = 196 is the offset of text 7. Length is
        /// counted in bytes, so the text has 75 chars only if all 75 bytes are ASCII.
        /// </summary>
        public static string GetString6() { return Entries[6] ?? DecodeString(6, 121, 75); }
        public static string GetString7() { return Entries[7] ?? DecodeString(7, 196, 8); }
        /// <summary>
        /// A one-byte range at 204, directly followed by text 9 at 205. One byte decodes to exactly
        /// one char: the ASCII character for that byte, or U+FFFD if the byte is 128 or above,
        /// since such a byte cannot stand alone in UTF-8.
        /// </summary>
        public static string GetString8() { return Entries[8] ?? DecodeString(8, 204, 1); }
        public static string GetString9() { return Entries[9] ?? DecodeString(9, 205, 38); }
        public static string GetString10() { return Entries[10] ?? DecodeString(10, 243, 24); }
        public static string GetString11() { return Entries[11] ?? DecodeString(11, 267, 47); }
        /// <summary>
        /// Text 12 is 59 bytes at 314, and 314 + 59 = 373 is where text 13 starts. As in the other
        /// getters, the slot number matches the number in the method name, so the cache slot for a
        /// text can be found from its getter name.
        /// </summary>
        public static string GetString12() { return Entries[12] ?? DecodeString(12, 314, 59); }
        public static string GetString13() { return Entries[13] ?? DecodeString(13, 373, 6); }
        /// <summary>
        /// 66 bytes from 379 through 444, and 379 + 66 = 445 is where the one-byte text 15 sits.
        /// </summary>
        public static string GetString14() { return Entries[14] ?? DecodeString(14, 379, 66); }
        public static string GetString15() { return Entries[15] ?? DecodeString(15, 445, 1); }
        public static string GetString16() { return Entries[16] ?? DecodeString(16, 446, 11); }
        public static string GetString17() { return Entries[17] ?? DecodeString(17, 457, 4); }
        public static string GetString18() { return Entries[18] ?? DecodeString(18, 461, 12); }
        public static string GetString19() { return Entries[19] ?? DecodeString(19, 473, 13); }
        /// <summary>
        /// Text 20 is 6 bytes, 486 through 491. The first call returns a new string built from
        /// those bytes, and each later call returns that same instance from the slot. Since .NET
        /// strings are immutable, a caller cannot change the cached text through the returned
        /// reference.
        /// </summary>
        public static string GetString20() { return Entries[20] ?? DecodeString(20, 486, 6); }
        public static string GetString21() { return Entries[21] ?? DecodeString(21, 492, 5); }
        public static string GetString22() { return Entries[22] ?? DecodeString(22, 497, 5); }
        public static string GetString23() { return Entries[23] ?? DecodeString(23, 502, 15); }
        public static string GetString24() { return Entries[24] ?? DecodeString(24, 517, 17); }
        public static string GetString25() { return Entries[25] ?? DecodeString(25, 534, 5); }
        /// <summary>
        /// 33 bytes at 539, and 539 + 33 = 572 is the offset of text 27.
        /// </summary>
        public static string GetString26() { return Entries[26] ?? DecodeString(26, 539, 33); }
        public static string GetString27() { return Entries[27] ?? DecodeString(27, 572, 23); }
        public static string GetString28() { return Entries[28] ?? DecodeString(28, 595, 3); }
        public static string GetString29() { return Entries[29] ?? DecodeString(29, 598, 6); }
        public static string GetString30() { return Entries[30] ?? DecodeString(30, 604, 27); }
        public static string GetString31() { return Entries[31] ?? DecodeString(31, 631, 7); }
        public static string GetString32() { return Entries[32] ?? DecodeString(32, 638, 7); }
        /// <summary>
        /// Text 33 has length 0, so it occupies no bytes and text 34 begins at the same offset 645.
        /// DecodeString returns an empty string for it; that string is not null, so it is cached
        /// like any other and later calls skip decoding.
        /// </summary>
        public static string GetString33() { return Entries[33] ?? DecodeString(33, 645, 0); }
        /// <summary>
        /// Text 34 takes the 19 bytes from 645 through 663, and 645 + 19 = 664 is where text 35
        /// starts. Two getters share one offset without overlapping only because the earlier of
        /// them is empty.
        /// </summary>
        public static string GetString34() { return Entries[34] ?? DecodeString(34, 645, 19); }
        public static string GetString35() { return Entries[35] ?? DecodeString(35, 664, 16); }
        public static string GetString36() { return Entries[36] ?? DecodeString(36, 680, 33); }
        public static string GetString37() { return Entries[37] ?? DecodeString(37, 713, 6); }
        public static string GetString38() { return Entries[38] ?? DecodeString(38, 719, 5); }
        public static string GetString39() { return Entries[39] ?? DecodeString(39, 724, 4); }
        public static string GetString40() { return Entries[40] ?? DecodeString(40, 728, 4); }
        public static string GetString41() { return Entries[41] ?? DecodeString(41, 732, 4); }
        public static string GetString42() { return Entries[42] ?? DecodeString(42, 736, 9); }
        public static string GetString43() { return Entries[43] ?? DecodeString(43, 745, 3); }
        public static string GetString44() { return Entries[44] ?? DecodeString(44, 748, 7); }
        public static string GetString45() { return Entries[45] ?? DecodeString(45, 755, 21); }
        public static string GetString46() { return Entries[46] ?? DecodeString(46, 776, 24); }
        public static string GetString47() { return Entries[47] ?? DecodeString(47, 800, 37); }
        /// <summary>
        /// 60 bytes at 837, and 837 + 60 = 897 is the start of text 49.
        /// </summary>
        public static string GetString48() { return Entries[48] ?? DecodeString(48, 837, 60); }
        public static string GetString49() { return Entries[49] ?? DecodeString(49, 897, 30); }
        public static string GetString50() { return Entries[50] ?? DecodeString(50, 927, 50); }
        public static string GetString51() { return Entries[51] ?? DecodeString(51, 977, 50); }
        public static string GetString52() { return Entries[52] ?? DecodeString(52, 1027, 33); }
        public static string GetString53() { return Entries[53] ?? DecodeString(53, 1060, 37); }
        public static string GetString54() { return Entries[54] ?? DecodeString(54, 1097, 18); }
        public static string GetString55() { return Entries[55] ?? DecodeString(55, 1115, 1); }
        public static string GetString56() { return Entries[56] ?? DecodeString(56, 1116, 8); }
        public static string GetString57() { return Entries[57] ?? DecodeString(57, 1124, 19); }
        public static string GetString58() { return Entries[58] ?? DecodeString(58, 1143, 14); }
        public static string GetString59() { return Entries[59] ?? DecodeString(59, 1157, 15); }
        public static string GetString60() { return Entries[60] ?? DecodeString(60, 1172, 14); }
        public static string GetString61() { return Entries[61] ?? DecodeString(61, 1186, 19); }
        public static string GetString62() { return Entries[62] ?? DecodeString(62, 1205, 19); }
        public static string GetString63() { return Entries[63] ?? DecodeString(63, 1224, 12); }
        public static string GetString64() { return Entries[64] ?? DecodeString(64, 1236, 6); }
        public static string GetString65() { return Entries[65] ?? DecodeString(65, 1242, 13); }
        public static string GetString66() { return Entries[66] ?? DecodeString(66, 1255, 12); }
        public static string GetString67() { return Entries[67] ?? DecodeString(67, 1267, 8); }
        public static string GetString68() { return Entries[68] ?? DecodeString(68, 1275, 25); }
        /// <summary>
        /// Texts 69, 70 and 71 are each 2 bytes, at 1300, 1302 and 1304. Equal lengths do not make
        /// them share bytes or slots; each getter decodes its own pair and caches it under its own
        /// number.
        /// </summary>
        public static string GetString69() { return Entries[69] ?? DecodeString(69, 1300, 2); }
        public static string GetString70() { return Entries[70] ?? DecodeString(70, 1302, 2); }
        public static string GetString71() { return Entries[71] ?? DecodeString(71, 1304, 2); }
        public static string GetString72() { return Entries[72] ?? DecodeString(72, 1306, 22); }
        public static string GetString73() { return Entries[73] ?? DecodeString(73, 1328, 22); }
        public static string GetString74() { return Entries[74] ?? DecodeString(74, 1350, 14); }
        public static string GetString75() { return Entries[75] ?? DecodeString(75, 1364, 10); }
        public static string GetString76() { return Entries[76] ?? DecodeString(76, 1374, 35); }
        public static string GetString77() { return Entries[77] ?? DecodeString(77, 1409, 24); }
        public static string GetString78() { return Entries[78] ?? DecodeString(78, 1433, 13); }
        public static string GetString79() { return Entries[79] ?? DecodeString(79, 1446, 14); }
        public static string GetString80() { return Entries[80] ?? DecodeString(80, 1460, 8); }
        public static string GetString81() { return Entries[81] ?? DecodeString(81, 1468, 11); }
        public static string GetString82() { return Entries[82] ?? DecodeString(82, 1479, 14); }
        public static string GetString83() { return Entries[83] ?? DecodeString(83, 1493, 12); }
        public static string GetString84() { return Entries[84] ?? DecodeString(84, 1505, 13); }
        /// <summary>
        /// Another single byte, at 1518, with text 86 right after it at 1519. The one-byte entries
        /// 90 and 107, at 1568 and 1696, follow the same rule.
        /// </summary>
        public static string GetString85() { return Entries[85] ?? DecodeString(85, 1518, 1); }
        public static string GetString86() { return Entries[86] ?? DecodeString(86, 1519, 10); }
        public static string GetString87() { return Entries[87] ?? DecodeString(87, 1529, 10); }
        public static string GetString88() { return Entries[88] ?? DecodeString(88, 1539, 11); }
        public static string GetString89() { return Entries[89] ?? DecodeString(89, 1550, 18); }
        public static string GetString90() { return Entries[90] ?? DecodeString(90, 1568, 1); }
        public static string GetString91() { return Entries[91] ?? DecodeString(91, 1569, 32); }
        public static string GetString92() { return Entries[92] ?? DecodeString(92, 1601, 9); }
        public static string GetString93() { return Entries[93] ?? DecodeString(93, 1610, 13); }
        public static string GetString94() { return Entries[94] ?? DecodeString(94, 1623, 3); }
        public static string GetString95() { return Entries[95] ?? DecodeString(95, 1626, 2); }
        public static string GetString96() { return Entries[96] ?? DecodeString(96, 1628, 8); }
        public static string GetString97() { return Entries[97] ?? DecodeString(97, 1636, 5); }
        public static string GetString98() { return Entries[98] ?? DecodeString(98, 1641, 13); }
        public static string GetString99() { return Entries[99] ?? DecodeString(99, 1654, 4); }
        public static string GetString100() { return Entries[100] ?? DecodeString(100, 1658, 5); }
        public static string GetString101() { return Entries[101] ?? DecodeString(101, 1663, 4); }
        public static string GetString102() { return Entries[102] ?? DecodeString(102, 1667, 7); }
        public static string GetString103() { return Entries[103] ?? DecodeString(103, 1674, 8); }
        public static string GetString104() { return Entries[104] ?? DecodeString(104, 1682, 9); }
        public static string GetString105() { return Entries[105] ?? DecodeString(105, 1691, 2); }
        public static string GetString106() { return Entries[106] ?? DecodeString(106, 1693, 3); }
        public static string GetString107() { return Entries[107] ?? DecodeString(107, 1696, 1); }
        public static string GetString108() { return Entries[108] ?? DecodeString(108, 1697, 7); }
        public static string GetString109() { return Entries[109] ?? DecodeString(109, 1704, 17); }
        public static string GetString110() { return Entries[110] ?? DecodeString(110, 1721, 20); }
        public static string GetString111() { return Entries[111] ?? DecodeString(111, 1741, 14); }
        public static string GetString112() { return Entries[112] ?? DecodeString(112, 1755, 14); }
        public static string GetString113() { return Entries[113] ?? DecodeString(113, 1769, 13); }
        public static string GetString114() { return Entries[114] ?? DecodeString(114, 1782, 7); }
        public static string GetString115() { return Entries[115] ?? DecodeString(115, 1789, 29); }
        public static string GetString116() { return Entries[116] ?? DecodeString(116, 1818, 5); }
        public static string GetString117() { return Entries[117] ?? DecodeString(117, 1823, 7); }
        public static string GetString118() { return Entries[118] ?? DecodeString(118, 1830, 10); }
        public static string GetString119() { return Entries[119] ?? DecodeString(119, 1840, 3); }
        public static string GetString120() { return Entries[120] ?? DecodeString(120, 1843, 7); }
        public static string GetString121() { return Entries[121] ?? DecodeString(121, 1850, 7); }
        public static string GetString122() { return Entries[122] ?? DecodeString(122, 1857, 7); }
        public static string GetString123() { return Entries[123] ?? DecodeString(123, 1864, 7); }
        public static string GetString124() { return Entries[124] ?? DecodeString(124, 1871, 6); }
        public static string GetString125() { return Entries[125] ?? DecodeString(125, 1877, 10); }
        public static string GetString126() { return Entries[126] ?? DecodeString(126, 1887, 11); }
        public static string GetString127() { return Entries[127] ?? DecodeString(127, 1898, 24); }
        /// <summary>
        /// 30 bytes at 1922, ending before 1952, where text 129 starts. A range this long can still
        /// decode to fewer than 30 chars when it holds two-, three- or four-byte characters.
        /// </summary>
        public static string GetString128() { return Entries[128] ?? DecodeString(128, 1922, 30); }
        public static string GetString129() { return Entries[129] ?? DecodeString(129, 1952, 3); }
        public static string GetString130() { return Entries[130] ?? DecodeString(130, 1955, 6); }
        public static string GetString131() { return Entries[131] ?? DecodeString(131, 1961, 4); }
        public static string GetString132() { return Entries[132] ?? DecodeString(132, 1965, 5); }
        public static string GetString133() { return Entries[133] ?? DecodeString(133, 1970, 6); }
        public static string GetString134() { return Entries[134] ?? DecodeString(134, 1976, 7); }
        public static string GetString135() { return Entries[135] ?? DecodeString(135, 1983, 5); }
        public static string GetString136() { return Entries[136] ?? DecodeString(136, 1988, 11); }
        public static string GetString137() { return Entries[137] ?? DecodeString(137, 1999, 21); }
        public static string GetString138() { return Entries[138] ?? DecodeString(138, 2020, 4); }
        /// <summary>
        /// Texts 139 and 140 are adjacent single bytes at 2024 and 2025, and text 141 starts at
        /// 2026. Swapping which getter reads which offset would swap the two texts without any
        /// error, since nothing checks which bytes a getter reads.
        /// </summary>
        public static string GetString139() { return Entries[139] ?? DecodeString(139, 2024, 1); }
        public static string GetString140() { return Entries[140] ?? DecodeString(140, 2025, 1); }
        public static string GetString141() { return Entries[141] ?? DecodeString(141, 2026, 9); }
        public static string GetString142() { return Entries[142] ?? DecodeString(142, 2035, 7); }
        public static string GetString143() { return Entries[143] ?? DecodeString(143, 2042, 16); }
        public static string GetString144() { return Entries[144] ?? DecodeString(144, 2058, 16); }
        public static string GetString145() { return Entries[145] ?? DecodeString(145, 2074, 25); }
        public static string GetString146() { return Entries[146] ?? DecodeString(146, 2099, 13); }
        public static string GetString147() { return Entries[147] ?? DecodeString(147, 2112, 5); }
        public static string GetString148() { return Entries[148] ?? DecodeString(148, 2117, 10); }
        public static string GetString149() { return Entries[149] ?? DecodeString(149, 2127, 9); }
        public static string GetString150() { return Entries[150] ?? DecodeString(150, 2136, 13); }
        public static string GetString151() { return Entries[151] ?? DecodeString(151, 2149, 13); }
        public static string GetString152() { return Entries[152] ?? DecodeString(152, 2162, 15); }
        public static string GetString153() { return Entries[153] ?? DecodeString(153, 2177, 19); }
        public static string GetString154() { return Entries[154] ?? DecodeString(154, 2196, 2); }
        public static string GetString155() { return Entries[155] ?? DecodeString(155, 2198, 10); }
        public static string GetString156() { return Entries[156] ?? DecodeString(156, 2208, 4); }
        public static string GetString157() { return Entries[157] ?? DecodeString(157, 2212, 4); }
        public static string GetString158() { return Entries[158] ?? DecodeString(158, 2216, 11); }
        public static string GetString159() { return Entries[159] ?? DecodeString(159, 2227, 5); }
        public static string GetString160() { return Entries[160] ?? DecodeString(160, 2232, 11); }
        public static string GetString161() { return Entries[161] ?? DecodeString(161, 2243, 14); }
        /// <summary>
        /// The longest range among these getters: 139 bytes from 2257 through 2395, so text 163
        /// starts at 2257 + 139 = 2396. Only the first call decodes all 139 bytes; later calls
        /// return the cached string at the cost of one array read.
        /// </summary>
        public static string GetString162() { return Entries[162] ?? DecodeString(162, 2257, 139); }
        /// <summary>
        /// Text 163 is a single byte at 2396, immediately after the longest entry, and text 164
        /// begins at 2397.
        /// </summary>
        public static string GetString163() { return Entries[163] ?? DecodeString(163, 2396, 1); }
        public static string GetString164() { return Entries[164] ?? DecodeString(164, 2397, 25); }
        public static string GetString165() { return Entries[165] ?? DecodeString(165, 2422, 16); }
        public static string GetString166() { return Entries[166] ?? DecodeString(166, 2438, 8); }
        /// <summary>
        /// 57 bytes from 2446, and 2446 + 57 = 2503 is the offset of text 168.
        /// </summary>
        public static string GetString167() { return Entries[167] ?? DecodeString(167, 2446, 57); }
        public static string GetString168() { return Entries[168] ?? DecodeString(168, 2503, 3); }
        public static string GetString169() { return Entries[169] ?? DecodeString(169, 2506, 7); }
        public static string GetString170() { return Entries[170] ?? DecodeString(170, 2513, 12); }
        public static string GetString171() { return Entries[171] ?? DecodeString(171, 2525, 17); }
        public static string GetString172() { return Entries[172] ?? DecodeString(172, 2542, 16); }
        public static string GetString173() { return Entries[173] ?? DecodeString(173, 2558, 14); }
        public static string GetString174() { return Entries[174] ?? DecodeString(174, 2572, 21); }
        public static string GetString175() { return Entries[175] ?? DecodeString(175, 2593, 13); }
        public static string GetString176() { return Entries[176] ?? DecodeString(176, 2606, 13); }
        public static string GetString177() { return Entries[177] ?? DecodeString(177, 2619, 46); }
        public static string GetString178() { return Entries[178] ?? DecodeString(178, 2665, 7); }
        public static string GetString179() { return Entries[179] ?? DecodeString(179, 2672, 8); }
        public static string GetString180() { return Entries[180] ?? DecodeString(180, 2680, 7); }
        public static string GetString181() { return Entries[181] ?? DecodeString(181, 2687, 6); }
        public static string GetString182() { return Entries[182] ?? DecodeString(182, 2693, 24); }
        public static string GetString183() { return Entries[183] ?? DecodeString(183, 2717, 8); }
        public static string GetString184() { return Entries[184] ?? DecodeString(184, 2725, 7); }
        public static string GetString185() { return Entries[185] ?? DecodeString(185, 2732, 25); }
        public static string GetString186() { return Entries[186] ?? DecodeString(186, 2757, 9); }
        public static string GetString187() { return Entries[187] ?? DecodeString(187, 2766, 16); }
        public static string GetString188() { return Entries[188] ?? DecodeString(188, 2782, 5); }
        public static string GetString189() { return Entries[189] ?? DecodeString(189, 2787, 18); }
        public static string GetString190() { return Entries[190] ?? DecodeString(190, 2805, 18); }
        public static string GetString191() { return Entries[191] ?? DecodeString(191, 2823, 12); }
        public static string GetString192() { return Entries[192] ?? DecodeString(192, 2835, 15); }
        public static string GetString193() { return Entries[193] ?? DecodeString(193, 2850, 12); }
        public static string GetString194() { return Entries[194] ?? DecodeString(194, 2862, 16); }
        public static string GetString195() { return Entries[195] ?? DecodeString(195, 2878, 26); }
        public static string GetString196() { return Entries[196] ?? DecodeString(196, 2904, 15); }
        public static string GetString197() { return Entries[197] ?? DecodeString(197, 2919, 11); }
        public static string GetString198() { return Entries[198] ?? DecodeString(198, 2930, 3); }
        public static string GetString199() { return Entries[199] ?? DecodeString(199, 2933, 15); }
        public static string GetString200() { return Entries[200] ?? DecodeString(200, 2948, 14); }
        public static string GetString201() { return Entries[201] ?? DecodeString(201, 2962, 20); }
        public static string GetString202() { return Entries[202] ?? DecodeString(202, 2982, 8); }
        public static string GetString203() { return Entries[203] ?? DecodeString(203, 2990, 4); }
        /// <summary>
        /// Texts 204 and 205 are single bytes at 2994 and 2995, and text 206 continues at 2996.
        /// </summary>
        public static string GetString204() { return Entries[204] ?? DecodeString(204, 2994, 1); }
        public static string GetString205() { return Entries[205] ?? DecodeString(205, 2995, 1); }
        public static string GetString206() { return Entries[206] ?? DecodeString(206, 2996, 11); }
        public static string GetString207() { return Entries[207] ?? DecodeString(207, 3007, 8); }
        public static string GetString208() { return Entries[208] ?? DecodeString(208, 3015, 33); }
        /// <summary>
        /// 47 bytes from 3048 through 3094, and text 210 begins at 3095.
        /// </summary>
        public static string GetString209() { return Entries[209] ?? DecodeString(209, 3048, 47); }
        public static string GetString210() { return Entries[210] ?? DecodeString(210, 3095, 10); }
        public static string GetString211() { return Entries[211] ?? DecodeString(211, 3105, 9); }
        public static string GetString212() { return Entries[212] ?? DecodeString(212, 3114, 12); }
        public static string GetString213() { return Entries[213] ?? DecodeString(213, 3126, 39); }
        public static string GetString214() { return Entries[214] ?? DecodeString(214, 3165, 15); }
        public static string GetString215() { return Entries[215] ?? DecodeString(215, 3180, 9); }
        /// <summary>
        /// 36 bytes at 3189, and 3189 + 36 = 3225 starts text 217. If EncodedData were null when
        /// this slot is still empty, Encoding.GetString would throw ArgumentNullException inside
        /// DecodeString and the slot would stay null.
        /// </summary>
        public static string GetString216() { return Entries[216] ?? DecodeString(216, 3189, 36); }
        public static string GetString217() { return Entries[217] ?? DecodeString(217, 3225, 27); }
        public static string GetString218() { return Entries[218] ?? DecodeString(218, 3252, 28); }
        public static string GetString219() { return Entries[219] ?? DecodeString(219, 3280, 22); }
        public static string GetString220() { return Entries[220] ?? DecodeString(220, 3302, 20); }
        public static string GetString221() { return Entries[221] ?? DecodeString(221, 3322, 11); }
        public static string GetString222() { return Entries[222] ?? DecodeString(222, 3333, 32); }
        public static string GetString223() { return Entries[223] ?? DecodeString(223, 3365, 37); }
        public static string GetString224() { return Entries[224] ?? DecodeString(224, 3402, 13); }
        /// <summary>
        /// 34 bytes from 3415, ending before 3449, where text 226 starts. If Entries itself were
        /// null, the read of Entries[225] here would throw NullReferenceException before any bytes
        /// were touched.
        /// </summary>
        public static string GetString225() { return Entries[225] ?? DecodeString(225, 3415, 34); }
        public static string GetString226() { return Entries[226] ?? DecodeString(226, 3449, 33); }
        public static string GetString227() { return Entries[227] ?? DecodeString(227, 3482, 14); }
        public static string GetString228() { return Entries[228] ?? DecodeString(228, 3496, 11); }
        public static string GetString229() { return Entries[229] ?? DecodeString(229, 3507, 13); }
        public static string GetString230() { return Entries[230] ?? DecodeString(230, 3520, 20); }
        public static string GetString231() { return Entries[231] ?? DecodeString(231, 3540, 6); }
        public static string GetString232() { return Entries[232] ?? DecodeString(232, 3546, 3); }
        public static string GetString233() { return Entries[233] ?? DecodeString(233, 3549, 4); }
        public static string GetString234() { return Entries[234] ?? DecodeString(234, 3553, 7); }
        public static string GetString235() { return Entries[235] ?? DecodeString(235, 3560, 9); }
        /// <summary>
        /// Texts 236 and 237 are both 29 bytes, at 3569 and 3598. Since 3569 + 29 = 3598 and 3598 +
        /// 29 = 3627, text 238 begins at 3627.
        /// </summary>
        public static string GetString236() { return Entries[236] ?? DecodeString(236, 3569, 29); }
        public static string GetString237() { return Entries[237] ?? DecodeString(237, 3598, 29); }
        public static string GetString238() { return Entries[238] ?? DecodeString(238, 3627, 7); }
        public static string GetString239() { return Entries[239] ?? DecodeString(239, 3634, 21); }
        public static string GetString240() { return Entries[240] ?? DecodeString(240, 3655, 14); }
        public static string GetString241() { return Entries[241] ?? DecodeString(241, 3669, 22); }
        public static string GetString242() { return Entries[242] ?? DecodeString(242, 3691, 5); }
        public static string GetString243() { return Entries[243] ?? DecodeString(243, 3696, 26); }
        public static string GetString244() { return Entries[244] ?? DecodeString(244, 3722, 11); }
        public static string GetString245() { return Entries[245] ?? DecodeString(245, 3733, 22); }
        public static string GetString246() { return Entries[246] ?? DecodeString(246, 3755, 7); }
        public static string GetString247() { return Entries[247] ?? DecodeString(247, 3762, 26); }
        public static string GetString248() { return Entries[248] ?? DecodeString(248, 3788, 10); }
        public static string GetString249() { return Entries[249] ?? DecodeString(249, 3798, 23); }
        public static string GetString250() { return Entries[250] ?? DecodeString(250, 3821, 28); }
        public static string GetString251() { return Entries[251] ?? DecodeString(251, 3849, 6); }
        public static string GetString252() { return Entries[252] ?? DecodeString(252, 3855, 25); }
        public static string GetString253() { return Entries[253] ?? DecodeString(253, 3880, 6); }
        public static string GetString254() { return Entries[254] ?? DecodeString(254, 3886, 12); }
        public static string GetString255() { return Entries[255] ?? DecodeString(255, 3898, 7); }
        public static string GetString256() { return Entries[256] ?? DecodeString(256, 3905, 19); }
        public static string GetString257() { return Entries[257] ?? DecodeString(257, 3924, 29); }
        public static string GetString258() { return Entries[258] ?? DecodeString(258, 3953, 30); }
        /// <summary>
        /// One byte at 3983. It sits between text 258, which ends at 3953 + 30 = 3983, and text
        /// 260, which starts at 3984.
        /// </summary>
        public static string GetString259() { return Entries[259] ?? DecodeString(259, 3983, 1); }
        /// <summary>
        /// 29 bytes from 3984, then text 261 at 4013. Getters do not depend on each other: calling
        /// this one before or after its neighbours decodes the same bytes and fills only slot 260.
        /// </summary>
        public static string GetString260() { return Entries[260] ?? DecodeString(260, 3984, 29); }
        public static string GetString261() { return Entries[261] ?? DecodeString(261, 4013, 30); }
        public static string GetString262() { return Entries[262] ?? DecodeString(262, 4043, 9); }
        public static string GetString263() { return Entries[263] ?? DecodeString(263, 4052, 9); }
        public static string GetString264() { return Entries[264] ?? DecodeString(264, 4061, 6); }
        public static string GetString265() { return Entries[265] ?? DecodeString(265, 4067, 15); }
        public static string GetString266() { return Entries[266] ?? DecodeString(266, 4082, 12); }
        public static string GetString267() { return Entries[267] ?? DecodeString(267, 4094, 24); }
        public static string GetString268() { return Entries[268] ?? DecodeString(268, 4118, 13); }
        public static string GetString269() { return Entries[269] ?? DecodeString(269, 4131, 17); }
        public static string GetString270() { return Entries[270] ?? DecodeString(270, 4148, 16); }
        public static string GetString271() { return Entries[271] ?? DecodeString(271, 4164, 19); }
        public static string GetString272() { return Entries[272] ?? DecodeString(272, 4183, 18); }
        public static string GetString273() { return Entries[273] ?? DecodeString(273, 4201, 8); }
        public static string GetString274() { return Entries[274] ?? DecodeString(274, 4209, 8); }
        public static string GetString275() { return Entries[275] ?? DecodeString(275, 4217, 16); }
        public static string GetString276() { return Entries[276] ?? DecodeString(276, 4233, 7); }
        public static string GetString277() { return Entries[277] ?? DecodeString(277, 4240, 10); }
        public static string GetString278() { return Entries[278] ?? DecodeString(278, 4250, 4); }
        public static string GetString279() { return Entries[279] ?? DecodeString(279, 4254, 11); }
        public static string GetString280() { return Entries[280] ?? DecodeString(280, 4265, 8); }
        public static string GetString281() { return Entries[281] ?? DecodeString(281, 4273, 5); }
        public static string GetString282() { return Entries[282] ?? DecodeString(282, 4278, 4); }
        public static string GetString283() { return Entries[283] ?? DecodeString(283, 4282, 5); }
        public static string GetString284() { return Entries[284] ?? DecodeString(284, 4287, 14); }
        /// <summary>
        /// Text 285 spans 86 bytes from 4301, and text 286 the next 76 bytes from 4387, since 4301
        /// + 86 = 4387; then 4387 + 76 = 4463 is where text 287 begins. A slot whose getter is
        /// never called is never decoded, so a long text costs nothing until its getter runs.
        /// </summary>
        public static string GetString285() { return Entries[285] ?? DecodeString(285, 4301, 86); }
        public static string GetString286() { return Entries[286] ?? DecodeString(286, 4387, 76); }
        public static string GetString287() { return Entries[287] ?? DecodeString(287, 4463, 23); }
        public static string GetString288() { return Entries[288] ?? DecodeString(288, 4486, 23); }
        /// <summary>
        /// 63 bytes at 4509, and 4509 + 63 = 4572 is the start of text 290.
        /// </summary>
        public static string GetString289() { return Entries[289] ?? DecodeString(289, 4509, 63); }
        public static string GetString290() { return Entries[290] ?? DecodeString(290, 4572, 13); }
        public static string GetString291() { return Entries[291] ?? DecodeString(291, 4585, 31); }
        public static string GetString292() { return Entries[292] ?? DecodeString(292, 4616, 1); }
        public static string GetString293() { return Entries[293] ?? DecodeString(293, 4617, 9); }
        public static string GetString294() { return Entries[294] ?? DecodeString(294, 4626, 25); }
        /// <summary>
        /// 32 bytes from 4651, so text 296 starts at 4683. Offsets and lengths are absolute byte
        /// counts into EncodedData; a negative value in either would make GetString throw
        /// ArgumentOutOfRangeException on the first call.
        /// </summary>
        public static string GetString295() { return Entries[295] ?? DecodeString(295, 4651, 32); }
        public static string GetString296() { return Entries[296] ?? DecodeString(296, 4683, 2); }
        public static string GetString297() { return Entries[297] ?? DecodeString(297, 4685, 7); }
        public static string GetString298() { return Entries[298] ?? DecodeString(298, 4692, 13); }
        public static string GetString299() { return Entries[299] ?? DecodeString(299, 4705, 3); }
        public static string GetString300() { return Entries[300] ?? DecodeString(300, 4708, 18); }
        public static string GetString301() { return Entries[301] ?? DecodeString(301, 4726, 4); }
        /// <summary>
        /// 35 bytes at 4730, ending before 4765, where the 42-byte text 303 begins.
        /// </summary>
        public static string GetString302() { return Entries[302] ?? DecodeString(302, 4730, 35); }
        /// <summary>
        /// 42 bytes from 4765 through 4806, and text 304 takes over at 4807.
        /// </summary>
        public static string GetString303() { return Entries[303] ?? DecodeString(303, 4765, 42); }
        public static string GetString304() { return Entries[304] ?? DecodeString(304, 4807, 7); }
        public static string GetString305() { return Entries[305] ?? DecodeString(305, 4814, 9); }
        public static string GetString306() { return Entries[306] ?? DecodeString(306, 4823, 5); }
        public static string GetString307() { return Entries[307] ?? DecodeString(307, 4828, 3); }
        public static string GetString308() { return Entries[308] ?? DecodeString(308, 4831, 26); }
        public static string GetString309() { return Entries[309] ?? DecodeString(309, 4857, 17); }
        public static string GetString310() { return Entries[310] ?? DecodeString(310, 4874, 22); }
        public static string GetString311() { return Entries[311] ?? DecodeString(311, 4896, 14); }
        public static string GetString312() { return Entries[312] ?? DecodeString(312, 4910, 15); }
        public static string GetString313() { return Entries[313] ?? DecodeString(313, 4925, 14); }
        public static string GetString314() { return Entries[314] ?? DecodeString(314, 4939, 15); }
        public static string GetString315() { return Entries[315] ?? DecodeString(315, 4954, 13); }
        public static string GetString316() { return Entries[316] ?? DecodeString(316, 4967, 19); }
        public static string GetString317() { return Entries[317] ?? DecodeString(317, 4986, 17); }
        /// <summary>
        /// A single byte at 5003; text 323 at 5057 is likewise a single byte.
        /// </summary>
        public static string GetString318() { return Entries[318] ?? DecodeString(318, 5003, 1); }
        public static string GetString319() { return Entries[319] ?? DecodeString(319, 5004, 19); }
        public static string GetString320() { return Entries[320] ?? DecodeString(320, 5023, 16); }
        public static string GetString321() { return Entries[321] ?? DecodeString(321, 5039, 8); }
        public static string GetString322() { return Entries[322] ?? DecodeString(322, 5047, 10); }
        public static string GetString323() { return Entries[323] ?? DecodeString(323, 5057, 1); }
        public static string GetString324() { return Entries[324] ?? DecodeString(324, 5058, 15); }
        public static string GetString325() { return Entries[325] ?? DecodeString(325, 5073, 4); }
        public static string GetString326() { return Entries[326] ?? DecodeString(326, 5077, 6); }
        public static string GetString327() { return Entries[327] ?? DecodeString(327, 5083, 6); }
        public static string GetString328() { return Entries[328] ?? DecodeString(328, 5089, 24); }
        public static string GetString329() { return Entries[329] ?? DecodeString(329, 5113, 25); }
        public static string GetString330() { return Entries[330] ?? DecodeString(330, 5138, 11); }
        public static string GetString331() { return Entries[331] ?? DecodeString(331, 5149, 17); }
        public static string GetString332() { return Entries[332] ?? DecodeString(332, 5166, 15); }
        public static string GetString333() { return Entries[333] ?? DecodeString(333, 5181, 12); }
        /// <summary>
        /// 89 bytes from 5193, and 5193 + 89 = 5282 is the offset of text 335. If Entries had fewer
        /// than 335 slots, reading Entries[334] would throw IndexOutOfRangeException before any
        /// bytes were read.
        /// </summary>
        public static string GetString334() { return Entries[334] ?? DecodeString(334, 5193, 89); }
        public static string GetString335() { return Entries[335] ?? DecodeString(335, 5282, 15); }
        public static string GetString336() { return Entries[336] ?? DecodeString(336, 5297, 12); }
        /// <summary>
        /// The second-longest range here after text 162: 92 bytes from 5309 through 5400, and text
        /// 338 starts at 5309 + 92 = 5401.
        /// </summary>
        public static string GetString337() { return Entries[337] ?? DecodeString(337, 5309, 92); }
        public static string GetString338() { return Entries[338] ?? DecodeString(338, 5401, 21); }
        public static string GetString339() { return Entries[339] ?? DecodeString(339, 5422, 11); }
        public static string GetString340() { return Entries[340] ?? DecodeString(340, 5433, 19); }
        public static string GetString341() { return Entries[341] ?? DecodeString(341, 5452, 3); }
        public static string GetString342() { return Entries[342] ?? DecodeString(342, 5455, 3); }
        public static string GetString343() { return Entries[343] ?? DecodeString(343, 5458, 7); }
        public static string GetString344() { return Entries[344] ?? DecodeString(344, 5465, 13); }
        public static string GetString345() { return Entries[345] ?? DecodeString(345, 5478, 11); }
        /// <summary>
        /// 32 bytes at 5489, ending before 5521, the offset of text 347.
        /// </summary>
        public static string GetString346() { return Entries[346] ?? DecodeString(346, 5489, 32); }
        public static string GetString347() { return Entries[347] ?? DecodeString(347, 5521, 14); }
        public static string GetString348() { return Entries[348] ?? DecodeString(348, 5535, 15); }
        public static string GetString349() { return Entries[349] ?? DecodeString(349, 5550, 16); }
        public static string GetString350() { return Entries[350] ?? DecodeString(350, 5566, 16); }
        public static string GetString351() { return Entries[351] ?? DecodeString(351, 5582, 23); }
        /// <summary>
        /// Texts 352 and 353 run 61 and 64 bytes: 5605 + 61 = 5666 starts text 353, and 5666 + 64 =
        /// 5730 starts text 354.
        /// </summary>
        public static string GetString352() { return Entries[352] ?? DecodeString(352, 5605, 61); }
        public static string GetString353() { return Entries[353] ?? DecodeString(353, 5666, 64); }
        public static string GetString354() { return Entries[354] ?? DecodeString(354, 5730, 19); }
        /// <summary>
        /// 2 bytes at 5749, so text 356 begins at 5751.
        /// </summary>
        public static string GetString355() { return Entries[355] ?? DecodeString(355, 5749, 2); }
        public static string GetString356() { return Entries[356] ?? DecodeString(356, 5751, 21); }
        public static string GetString357() { return Entries[357] ?? DecodeString(357, 5772, 17); }
        public static string GetString358() { return Entries[358] ?? DecodeString(358, 5789, 20); }
        public static string GetString359() { return Entries[359] ?? DecodeString(359, 5809, 18); }
        public static string GetString360() { return Entries[360] ?? DecodeString(360, 5827, 15); }
        public static string GetString361() { return Entries[361] ?? DecodeString(361, 5842, 19); }
        public static string GetString362() { return Entries[362] ?? DecodeString(362, 5861, 19); }
        public static string GetString363() { return Entries[363] ?? DecodeString(363, 5880, 16); }
        public static string GetString364() { return Entries[364] ?? DecodeString(364, 5896, 20); }
        public static string GetString365() { return Entries[365] ?? DecodeString(365, 5916, 20); }
        public static string GetString366() { return Entries[366] ?? DecodeString(366, 5936, 7); }
        /// <summary>
        /// 2 bytes at 5943, then text 368 at 5945.
        /// </summary>
        public static string GetString367() { return Entries[367] ?? DecodeString(367, 5943, 2); }
        public static string GetString368() { return Entries[368] ?? DecodeString(368, 5945, 7); }
        public static string GetString369() { return Entries[369] ?? DecodeString(369, 5952, 19); }
        /// <summary>
        /// 23 bytes at 5971, and 5971 + 23 = 5994 starts text 371.
        /// </summary>
        public static string GetString370() { return Entries[370] ?? DecodeString(370, 5971, 23); }
        public static string GetString371() { return Entries[371] ?? DecodeString(371, 5994, 4); }
        public static string GetString372() { return Entries[372] ?? DecodeString(372, 5998, 2); }
        public static string GetString373() { return Entries[373] ?? DecodeString(373, 6000, 10); }
        /// <summary>
        /// The final getter in this list reads 14 bytes from 6010 through 6023. These getters
        /// therefore read no byte at or past 6024 and use slots 0 to 374, all within the 20952-byte
        /// block and the 1078-slot cache. If EncodedData were replaced by an array shorter than
        /// 6024 bytes, this getter's first call would throw ArgumentOutOfRangeException inside
        /// DecodeString and leave slot 374 empty.
        /// </summary>
        public static string GetString374() { return Entries[374] ?? DecodeString(374, 6010, 14); }
    }
}
