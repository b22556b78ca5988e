/*
 * Serves fixed texts by number, decoding each one lazily from a shared UTF-8 byte block. Each
 * getter first reads its own slot in DecodedCache. Only when that slot is null does it pass a slot
 * index, a byte offset and a byte count to DecodeAndCache, which decodes that range of
 * EncodedBytes, stores the string in the slot and returns it. The two static arrays are all the
 * state there is, and no call order is required: the first call of a getter does the decode and
 * later calls return the stored string. Once a slot is filled, later changes to EncodedBytes no
 * longer reach that getter.
 */
using System.Runtime.InteropServices;
using System.Text;
namespace App.Resources
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal partial class StringTable
    {
        /// <summary>
        /// This is the single block that every getter slices, for the fixed texts of the storage
        /// component; here it is blank (zero bytes), so the texts read blank. The slices are laid end to end in getter order, so each offset equals
        /// the previous offset plus the previous length. For example, GetString0 covers bytes 0 to
        /// 19 and GetString1 starts at 20. If one text changes its byte length, the offset of every
        /// later getter has to shift by the same amount. The last slice ends at 15849 + 11 = 15860,
        /// so the array must hold at least 15860 bytes.
        /// </summary>
        internal static byte[] EncodedBytes = new byte[15860];

        /// <summary>
        /// There is one slot per getter, indexed by the number in the getter's name. The highest
        /// slot is 377, so the array needs at least 378 elements. A null slot means the text has
        /// not been decoded yet, and any non-null value is returned as it stands. Every getter
        /// reads this array before it touches EncodedBytes.
        /// </summary>
        internal static string[] DecodedCache = new string[378];

        /// <summary>
        /// Decodes one slice of EncodedBytes, stores it in DecodedCache at index and returns it, so
        /// the caller's ?? expression gets the text on this call and finds it stored on the next.
        /// The index has to be a real slot, 0 to 377 at the size allocated here; a larger one
        /// throws IndexOutOfRangeException on the store, after the decode work has already been
        /// done.
        /// </summary>
        private static string DecodeAndCache(int index, int offset, int length)
        {
            // Offset and length count bytes, not characters. A slice of n bytes yields at most n
            // chars, and fewer where a UTF-8 character takes several bytes. Encoding.UTF8 replaces
            // byte sequences it cannot decode, including one cut in two by a slice edge, with
            // U+FFFD instead of throwing. GetString throws ArgumentOutOfRangeException when offset
            // or length is negative or offset + length passes EncodedBytes.Length, and
            // ArgumentNullException when EncodedBytes is null; in each case the store below is
            // skipped, the slot stays null and the next call tries again.
            string value = System.Text.Encoding.UTF8.GetString(EncodedBytes, offset, length);
            // A plain array store with no lock: two threads that both find the slot null each
            // decode and each store, and the later store stays. Both callers then hold strings
            // with equal content as long as EncodedBytes did not change between the two decodes.
            DecodedCache[index] = value;
            // Returning the local rather than reading DecodedCache[index] again hands the caller
            // this call's own decode, even if another thread has stored into the same slot in the
            // meantime.
            return value;
        }

        /// <summary>
        /// Like the getters below, this one must pass DecodeAndCache the same index it reads before
        /// the ??; with a different index the text would land in another slot and this slot would
        /// stay null, so every call would decode again.
        /// </summary>
        public static string GetString0()
        {
            // The ?? reads the slot once; any non-null string, an empty one included, is returned
            // without touching EncodedBytes. Traced: the first call finds slot 0 null, decodes 20
            // bytes from offset 0 and stores them, and a second call returns that stored string.
            return DecodedCache[0] ?? DecodeAndCache(0, 0, 20);
        }

        public static string GetString1()
        {
            // Starts at 0 + 20 = 20, right after GetString0; its end, 20 + 6 = 26, is the offset
            // GetString2 passes.
            return DecodedCache[1] ?? DecodeAndCache(1, 20, 6);
        }

        public static string GetString2()
        {
            return DecodedCache[2] ?? DecodeAndCache(2, 26, 10);
        }

        public static string GetString3()
        {
            // 36 + 18 = 54, the offset of the 32-byte slice read by GetString4.
            return DecodedCache[3] ?? DecodeAndCache(3, 36, 18);
        }

        public static string GetString4()
        {
            // Bytes 54 to 85. If this count grew by one byte without moving the offsets after it,
            // this slice would take the first byte of GetString5's range at 86, and both texts
            // would then share that byte.
            return DecodedCache[4] ?? DecodeAndCache(4, 54, 32);
        }

        public static string GetString5()
        {
            return DecodedCache[5] ?? DecodeAndCache(5, 86, 36);
        }

        public static string GetString6()
        {
            // Sixty bytes from 122, ending before 182; the string has 60 chars only when each of
            // those bytes is a one-byte UTF-8 character.
            return DecodedCache[6] ?? DecodeAndCache(6, 122, 60);
        }

        public static string GetString7()
        {
            return DecodedCache[7] ?? DecodeAndCache(7, 182, 18);
        }

        public static string GetString8()
        {
            return DecodedCache[8] ?? DecodeAndCache(8, 200, 16);
        }

        public static string GetString9()
        {
            // Last of three short slices in a row: 182 + 18 = 200, 200 + 16 = 216, and this one
            // covers 216 to 230.
            return DecodedCache[9] ?? DecodeAndCache(9, 216, 15);
        }

        public static string GetString10()
        {
            // One of the longer early slices: 231 + 137 = 368, where GetString11 starts its 12
            // bytes.
            return DecodedCache[10] ?? DecodeAndCache(10, 231, 137);
        }

        public static string GetString11()
        {
            return DecodedCache[11] ?? DecodeAndCache(11, 368, 12);
        }

        public static string GetString12()
        {
            return DecodedCache[12] ?? DecodeAndCache(12, 380, 11);
        }

        public static string GetString13()
        {
            // 391 + 103 = 494; GetString14 then takes 10 bytes, ending before 504.
            return DecodedCache[13] ?? DecodeAndCache(13, 391, 103);
        }

        public static string GetString14()
        {
            return DecodedCache[14] ?? DecodeAndCache(14, 494, 10);
        }

        public static string GetString15()
        {
            return DecodedCache[15] ?? DecodeAndCache(15, 504, 55);
        }

        public static string GetString16()
        {
            // 559 + 111 = 670, and GetString17 adds 99 more, ending before 769, where the 3-byte
            // slice of GetString18 starts.
            return DecodedCache[16] ?? DecodeAndCache(16, 559, 111);
        }

        public static string GetString17()
        {
            return DecodedCache[17] ?? DecodeAndCache(17, 670, 99);
        }

        public static string GetString18()
        {
            return DecodedCache[18] ?? DecodeAndCache(18, 769, 3);
        }

        public static string GetString19()
        {
            // Eight bytes, 772 to 779, directly after the 3-byte slice at 769, since 769 + 3 =
            // 772.
            return DecodedCache[19] ?? DecodeAndCache(19, 772, 8);
        }

        public static string GetString20()
        {
            return DecodedCache[20] ?? DecodeAndCache(20, 780, 7);
        }

        public static string GetString21()
        {
            return DecodedCache[21] ?? DecodeAndCache(21, 787, 97);
        }

        public static string GetString22()
        {
            // 884 + 104 = 988, where the 7-byte slice of GetString23 begins.
            return DecodedCache[22] ?? DecodeAndCache(22, 884, 104);
        }

        public static string GetString23()
        {
            return DecodedCache[23] ?? DecodeAndCache(23, 988, 7);
        }

        public static string GetString24()
        {
            return DecodedCache[24] ?? DecodeAndCache(24, 995, 42);
        }

        public static string GetString25()
        {
            // 1037 + 123 = 1160; the next three getters take 5, 12 and 10 bytes, reaching 1187.
            return DecodedCache[25] ?? DecodeAndCache(25, 1037, 123);
        }

        public static string GetString26()
        {
            return DecodedCache[26] ?? DecodeAndCache(26, 1160, 5);
        }

        public static string GetString27()
        {
            return DecodedCache[27] ?? DecodeAndCache(27, 1165, 12);
        }

        public static string GetString28()
        {
            return DecodedCache[28] ?? DecodeAndCache(28, 1177, 10);
        }

        public static string GetString29()
        {
            // A single byte at 1187. It decodes to exactly one char: a byte below 0x80 is a whole
            // UTF-8 character, and any other lone byte is an incomplete sequence that becomes
            // U+FFFD.
            return DecodedCache[29] ?? DecodeAndCache(29, 1187, 1);
        }

        public static string GetString30()
        {
            // 114 bytes starting at 1188, one past the single byte of GetString29; 1188 + 114 =
            // 1302.
            return DecodedCache[30] ?? DecodeAndCache(30, 1188, 114);
        }

        public static string GetString31()
        {
            // 1302 + 139 = 1441, where GetString32 reads 48 bytes up to 1489.
            return DecodedCache[31] ?? DecodeAndCache(31, 1302, 139);
        }

        public static string GetString32()
        {
            return DecodedCache[32] ?? DecodeAndCache(32, 1441, 48);
        }

        public static string GetString33()
        {
            // 158 bytes, 1489 to 1646; 1489 + 158 = 1647, where two 11-byte slices follow and end
            // at 1669.
            return DecodedCache[33] ?? DecodeAndCache(33, 1489, 158);
        }

        public static string GetString34()
        {
            // Equal counts do not mean equal texts: this getter and GetString35 both read 11
            // bytes, but from 1647 and 1658, and each fills its own slot.
            return DecodedCache[34] ?? DecodeAndCache(34, 1647, 11);
        }

        public static string GetString35()
        {
            return DecodedCache[35] ?? DecodeAndCache(35, 1658, 11);
        }

        public static string GetString36()
        {
            return DecodedCache[36] ?? DecodeAndCache(36, 1669, 13);
        }

        public static string GetString37()
        {
            // 1682 + 149 = 1831; GetString38 then runs 157 bytes to 1988.
            return DecodedCache[37] ?? DecodeAndCache(37, 1682, 149);
        }

        public static string GetString38()
        {
            return DecodedCache[38] ?? DecodeAndCache(38, 1831, 157);
        }

        public static string GetString39()
        {
            return DecodedCache[39] ?? DecodeAndCache(39, 1988, 51);
        }

        public static string GetString40()
        {
            // The same count as GetString37, 149 bytes, but from 2039; it ends at 2188.
            return DecodedCache[40] ?? DecodeAndCache(40, 2039, 149);
        }

        public static string GetString41()
        {
            return DecodedCache[41] ?? DecodeAndCache(41, 2188, 14);
        }

        public static string GetString42()
        {
            // 2202 + 155 = 2357, and GetString43's 47 bytes then bring the chain to 2404.
            return DecodedCache[42] ?? DecodeAndCache(42, 2202, 155);
        }

        public static string GetString43()
        {
            return DecodedCache[43] ?? DecodeAndCache(43, 2357, 47);
        }

        public static string GetString44()
        {
            // Two bytes, 2404 and 2405; they decode to one char if they form a single two-byte
            // UTF-8 character, or to two chars if each is a one-byte character.
            return DecodedCache[44] ?? DecodeAndCache(44, 2404, 2);
        }

        public static string GetString45()
        {
            return DecodedCache[45] ?? DecodeAndCache(45, 2406, 7);
        }

        public static string GetString46()
        {
            return DecodedCache[46] ?? DecodeAndCache(46, 2413, 6);
        }

        public static string GetString47()
        {
            // 2419 + 57 = 2476; the 9- and 6-byte slices after it reach 2491.
            return DecodedCache[47] ?? DecodeAndCache(47, 2419, 57);
        }

        public static string GetString48()
        {
            return DecodedCache[48] ?? DecodeAndCache(48, 2476, 9);
        }

        public static string GetString49()
        {
            return DecodedCache[49] ?? DecodeAndCache(49, 2485, 6);
        }

        public static string GetString50()
        {
            // 2491 + 54 = 2545; GetString51 then covers the four bytes 2545 to 2548.
            return DecodedCache[50] ?? DecodeAndCache(50, 2491, 54);
        }

        public static string GetString51()
        {
            return DecodedCache[51] ?? DecodeAndCache(51, 2545, 4);
        }

        public static string GetString52()
        {
            return DecodedCache[52] ?? DecodeAndCache(52, 2549, 11);
        }

        public static string GetString53()
        {
            return DecodedCache[53] ?? DecodeAndCache(53, 2560, 9);
        }

        public static string GetString54()
        {
            // 66 bytes, 2569 to 2634, followed by slices of 10 and 13 bytes that reach 2658.
            return DecodedCache[54] ?? DecodeAndCache(54, 2569, 66);
        }

        public static string GetString55()
        {
            return DecodedCache[55] ?? DecodeAndCache(55, 2635, 10);
        }

        public static string GetString56()
        {
            return DecodedCache[56] ?? DecodeAndCache(56, 2645, 13);
        }

        public static string GetString57()
        {
            // 2658 + 73 = 2731.
            return DecodedCache[57] ?? DecodeAndCache(57, 2658, 73);
        }

        public static string GetString58()
        {
            return DecodedCache[58] ?? DecodeAndCache(58, 2731, 10);
        }

        public static string GetString59()
        {
            return DecodedCache[59] ?? DecodeAndCache(59, 2741, 12);
        }

        public static string GetString60()
        {
            // 131 bytes, 2753 to 2883; 2753 + 131 = 2884, where the run of short slices from
            // GetString61 to GetString66 begins.
            return DecodedCache[60] ?? DecodeAndCache(60, 2753, 131);
        }

        public static string GetString61()
        {
            return DecodedCache[61] ?? DecodeAndCache(61, 2884, 13);
        }

        public static string GetString62()
        {
            return DecodedCache[62] ?? DecodeAndCache(62, 2897, 15);
        }

        public static string GetString63()
        {
            return DecodedCache[63] ?? DecodeAndCache(63, 2912, 16);
        }

        public static string GetString64()
        {
            return DecodedCache[64] ?? DecodeAndCache(64, 2928, 9);
        }

        public static string GetString65()
        {
            return DecodedCache[65] ?? DecodeAndCache(65, 2937, 14);
        }

        public static string GetString66()
        {
            return DecodedCache[66] ?? DecodeAndCache(66, 2951, 10);
        }

        public static string GetString67()
        {
            // One byte at 2961; GetString68 and GetString69 follow with 2 and 7 bytes, reaching
            // 2971.
            return DecodedCache[67] ?? DecodeAndCache(67, 2961, 1);
        }

        public static string GetString68()
        {
            return DecodedCache[68] ?? DecodeAndCache(68, 2962, 2);
        }

        public static string GetString69()
        {
            return DecodedCache[69] ?? DecodeAndCache(69, 2964, 7);
        }

        public static string GetString70()
        {
            // A count of 0 at 2971: GetString reads no byte and returns an empty string, which is
            // non-null, so the first call fills the slot and later calls never reach
            // DecodeAndCache. Because the count is zero, GetString71 starts at the same offset.
            return DecodedCache[70] ?? DecodeAndCache(70, 2971, 0);
        }

        public static string GetString71()
        {
            // Shares offset 2971 with the empty slice of GetString70; its 6 bytes, 2971 to 2976,
            // are the first bytes read after 2964 + 7 = 2971.
            return DecodedCache[71] ?? DecodeAndCache(71, 2971, 6);
        }

        public static string GetString72()
        {
            return DecodedCache[72] ?? DecodeAndCache(72, 2977, 21);
        }

        public static string GetString73()
        {
            // 2977 + 21 = 2998; this slice covers 2998 to 3001.
            return DecodedCache[73] ?? DecodeAndCache(73, 2998, 4);
        }

        public static string GetString74()
        {
            return DecodedCache[74] ?? DecodeAndCache(74, 3002, 2);
        }

        public static string GetString75()
        {
            // A one-byte slice at 3004, between a 2-byte slice (3002 + 2 = 3004) and GetString76,
            // which starts at 3005.
            return DecodedCache[75] ?? DecodeAndCache(75, 3004, 1);
        }

        public static string GetString76()
        {
            return DecodedCache[76] ?? DecodeAndCache(76, 3005, 36);
        }

        public static string GetString77()
        {
            return DecodedCache[77] ?? DecodeAndCache(77, 3041, 25);
        }

        public static string GetString78()
        {
            // 3041 + 25 = 3066 and 3066 + 27 = 3093, where GetString79 reads 25 bytes.
            return DecodedCache[78] ?? DecodeAndCache(78, 3066, 27);
        }

        public static string GetString79()
        {
            return DecodedCache[79] ?? DecodeAndCache(79, 3093, 25);
        }

        public static string GetString80()
        {
            // This getter and GetString81 each read 32 bytes: 3118 + 32 = 3150 and 3150 + 32 =
            // 3182.
            return DecodedCache[80] ?? DecodeAndCache(80, 3118, 32);
        }

        public static string GetString81()
        {
            return DecodedCache[81] ?? DecodeAndCache(81, 3150, 32);
        }

        public static string GetString82()
        {
            // 3182 + 67 = 3249, where GetString83 reads one byte.
            return DecodedCache[82] ?? DecodeAndCache(82, 3182, 67);
        }

        public static string GetString83()
        {
            return DecodedCache[83] ?? DecodeAndCache(83, 3249, 1);
        }

        public static string GetString84()
        {
            return DecodedCache[84] ?? DecodeAndCache(84, 3250, 6);
        }

        public static string GetString85()
        {
            return DecodedCache[85] ?? DecodeAndCache(85, 3256, 10);
        }

        public static string GetString86()
        {
            return DecodedCache[86] ?? DecodeAndCache(86, 3266, 3);
        }

        public static string GetString87()
        {
            return DecodedCache[87] ?? DecodeAndCache(87, 3269, 14);
        }

        public static string GetString88()
        {
            // 3283 + 18 = 3301, the start of four short slices of 2, 4, 3 and 1 bytes that reach
            // 3311.
            return DecodedCache[88] ?? DecodeAndCache(88, 3283, 18);
        }

        public static string GetString89()
        {
            return DecodedCache[89] ?? DecodeAndCache(89, 3301, 2);
        }

        public static string GetString90()
        {
            return DecodedCache[90] ?? DecodeAndCache(90, 3303, 4);
        }

        public static string GetString91()
        {
            return DecodedCache[91] ?? DecodeAndCache(91, 3307, 3);
        }

        public static string GetString92()
        {
            return DecodedCache[92] ?? DecodeAndCache(92, 3310, 1);
        }

        public static string GetString93()
        {
            // 3311 + 46 = 3357; the 4-byte slice of GetString94 follows.
            return DecodedCache[93] ?? DecodeAndCache(93, 3311, 46);
        }

        public static string GetString94()
        {
            return DecodedCache[94] ?? DecodeAndCache(94, 3357, 4);
        }

        public static string GetString95()
        {
            return DecodedCache[95] ?? DecodeAndCache(95, 3361, 21);
        }

        public static string GetString96()
        {
            // One byte at 3382, between GetString95 (3361 + 21 = 3382) and GetString97 at 3383.
            return DecodedCache[96] ?? DecodeAndCache(96, 3382, 1);
        }

        public static string GetString97()
        {
            return DecodedCache[97] ?? DecodeAndCache(97, 3383, 12);
        }

        public static string GetString98()
        {
            return DecodedCache[98] ?? DecodeAndCache(98, 3395, 11);
        }

        public static string GetString99()
        {
            return DecodedCache[99] ?? DecodeAndCache(99, 3406, 14);
        }

        public static string GetString100()
        {
            // Three bytes, 3420 to 3422.
            return DecodedCache[100] ?? DecodeAndCache(100, 3420, 3);
        }

        public static string GetString101()
        {
            return DecodedCache[101] ?? DecodeAndCache(101, 3423, 12);
        }

        public static string GetString102()
        {
            return DecodedCache[102] ?? DecodeAndCache(102, 3435, 9);
        }

        public static string GetString103()
        {
            return DecodedCache[103] ?? DecodeAndCache(103, 3444, 6);
        }

        public static string GetString104()
        {
            // 33 bytes, 3450 to 3482; 3450 + 33 = 3483.
            return DecodedCache[104] ?? DecodeAndCache(104, 3450, 33);
        }

        public static string GetString105()
        {
            return DecodedCache[105] ?? DecodeAndCache(105, 3483, 15);
        }

        public static string GetString106()
        {
            return DecodedCache[106] ?? DecodeAndCache(106, 3498, 11);
        }

        public static string GetString107()
        {
            return DecodedCache[107] ?? DecodeAndCache(107, 3509, 5);
        }

        public static string GetString108()
        {
            return DecodedCache[108] ?? DecodeAndCache(108, 3514, 20);
        }

        public static string GetString109()
        {
            // 3534 + 22 = 3556, the start of GetString110's 36 bytes.
            return DecodedCache[109] ?? DecodeAndCache(109, 3534, 22);
        }

        public static string GetString110()
        {
            return DecodedCache[110] ?? DecodeAndCache(110, 3556, 36);
        }

        public static string GetString111()
        {
            return DecodedCache[111] ?? DecodeAndCache(111, 3592, 26);
        }

        public static string GetString112()
        {
            return DecodedCache[112] ?? DecodeAndCache(112, 3618, 29);
        }

        public static string GetString113()
        {
            return DecodedCache[113] ?? DecodeAndCache(113, 3647, 19);
        }

        public static string GetString114()
        {
            return DecodedCache[114] ?? DecodeAndCache(114, 3666, 26);
        }

        public static string GetString115()
        {
            // 3692 + 40 = 3732.
            return DecodedCache[115] ?? DecodeAndCache(115, 3692, 40);
        }

        public static string GetString116()
        {
            return DecodedCache[116] ?? DecodeAndCache(116, 3732, 19);
        }

        public static string GetString117()
        {
            // Three getters in a row read 28 bytes each: 3751, 3779 and 3807, each 28 past the
            // last, so the run ends at 3835.
            return DecodedCache[117] ?? DecodeAndCache(117, 3751, 28);
        }

        public static string GetString118()
        {
            return DecodedCache[118] ?? DecodeAndCache(118, 3779, 28);
        }

        public static string GetString119()
        {
            return DecodedCache[119] ?? DecodeAndCache(119, 3807, 28);
        }

        public static string GetString120()
        {
            return DecodedCache[120] ?? DecodeAndCache(120, 3835, 26);
        }

        public static string GetString121()
        {
            // 26 bytes like GetString120, from 3861 to 3886.
            return DecodedCache[121] ?? DecodeAndCache(121, 3861, 26);
        }

        public static string GetString122()
        {
            return DecodedCache[122] ?? DecodeAndCache(122, 3887, 29);
        }

        public static string GetString123()
        {
            return DecodedCache[123] ?? DecodeAndCache(123, 3916, 36);
        }

        public static string GetString124()
        {
            return DecodedCache[124] ?? DecodeAndCache(124, 3952, 20);
        }

        public static string GetString125()
        {
            return DecodedCache[125] ?? DecodeAndCache(125, 3972, 25);
        }

        public static string GetString126()
        {
            // 3997 + 37 = 4034, where the 52-byte slice of GetString127 begins.
            return DecodedCache[126] ?? DecodeAndCache(126, 3997, 37);
        }

        public static string GetString127()
        {
            // 4034 + 52 = 4086; four short slices of 3, 4, 5 and 2 bytes then reach 4100.
            return DecodedCache[127] ?? DecodeAndCache(127, 4034, 52);
        }

        public static string GetString128()
        {
            return DecodedCache[128] ?? DecodeAndCache(128, 4086, 3);
        }

        public static string GetString129()
        {
            return DecodedCache[129] ?? DecodeAndCache(129, 4089, 4);
        }

        public static string GetString130()
        {
            return DecodedCache[130] ?? DecodeAndCache(130, 4093, 5);
        }

        public static string GetString131()
        {
            return DecodedCache[131] ?? DecodeAndCache(131, 4098, 2);
        }

        public static string GetString132()
        {
            // 4100 + 17 = 4117, then a 2-byte slice at 4117.
            return DecodedCache[132] ?? DecodeAndCache(132, 4100, 17);
        }

        public static string GetString133()
        {
            return DecodedCache[133] ?? DecodeAndCache(133, 4117, 2);
        }

        public static string GetString134()
        {
            return DecodedCache[134] ?? DecodeAndCache(134, 4119, 9);
        }

        public static string GetString135()
        {
            return DecodedCache[135] ?? DecodeAndCache(135, 4128, 35);
        }

        public static string GetString136()
        {
            // 4163 + 71 = 4234, the start of the 208-byte slice of GetString137.
            return DecodedCache[136] ?? DecodeAndCache(136, 4163, 71);
        }

        public static string GetString137()
        {
            // 208 bytes, 4234 to 4441; GetString138 starts at 4234 + 208 = 4442, so a change in
            // this count has to move every offset from there on.
            return DecodedCache[137] ?? DecodeAndCache(137, 4234, 208);
        }

        public static string GetString138()
        {
            return DecodedCache[138] ?? DecodeAndCache(138, 4442, 2);
        }

        public static string GetString139()
        {
            return DecodedCache[139] ?? DecodeAndCache(139, 4444, 10);
        }

        public static string GetString140()
        {
            return DecodedCache[140] ?? DecodeAndCache(140, 4454, 17);
        }

        public static string GetString141()
        {
            return DecodedCache[141] ?? DecodeAndCache(141, 4471, 13);
        }

        public static string GetString142()
        {
            return DecodedCache[142] ?? DecodeAndCache(142, 4484, 10);
        }

        public static string GetString143()
        {
            // 4494 + 13 = 4507.
            return DecodedCache[143] ?? DecodeAndCache(143, 4494, 13);
        }

        public static string GetString144()
        {
            return DecodedCache[144] ?? DecodeAndCache(144, 4507, 12);
        }

        public static string GetString145()
        {
            return DecodedCache[145] ?? DecodeAndCache(145, 4519, 9);
        }

        public static string GetString146()
        {
            return DecodedCache[146] ?? DecodeAndCache(146, 4528, 14);
        }

        public static string GetString147()
        {
            return DecodedCache[147] ?? DecodeAndCache(147, 4542, 15);
        }

        public static string GetString148()
        {
            return DecodedCache[148] ?? DecodeAndCache(148, 4557, 18);
        }

        public static string GetString149()
        {
            return DecodedCache[149] ?? DecodeAndCache(149, 4575, 12);
        }

        public static string GetString150()
        {
            // 4587 + 15 = 4602, the start of the 255-byte slice of GetString151.
            return DecodedCache[150] ?? DecodeAndCache(150, 4587, 15);
        }

        public static string GetString151()
        {
            // 255 bytes from 4602; 4602 + 255 = 4857, the offset of the 3-byte slice of
            // GetString152.
            return DecodedCache[151] ?? DecodeAndCache(151, 4602, 255);
        }

        public static string GetString152()
        {
            return DecodedCache[152] ?? DecodeAndCache(152, 4857, 3);
        }

        public static string GetString153()
        {
            return DecodedCache[153] ?? DecodeAndCache(153, 4860, 11);
        }

        public static string GetString154()
        {
            return DecodedCache[154] ?? DecodeAndCache(154, 4871, 18);
        }

        public static string GetString155()
        {
            return DecodedCache[155] ?? DecodeAndCache(155, 4889, 16);
        }

        public static string GetString156()
        {
            // 16 bytes like GetString155, at 4905; 4905 + 16 = 4921.
            return DecodedCache[156] ?? DecodeAndCache(156, 4905, 16);
        }

        public static string GetString157()
        {
            return DecodedCache[157] ?? DecodeAndCache(157, 4921, 15);
        }

        public static string GetString158()
        {
            return DecodedCache[158] ?? DecodeAndCache(158, 4936, 10);
        }

        public static string GetString159()
        {
            return DecodedCache[159] ?? DecodeAndCache(159, 4946, 11);
        }

        public static string GetString160()
        {
            return DecodedCache[160] ?? DecodeAndCache(160, 4957, 14);
        }

        public static string GetString161()
        {
            return DecodedCache[161] ?? DecodeAndCache(161, 4971, 14);
        }

        public static string GetString162()
        {
            return DecodedCache[162] ?? DecodeAndCache(162, 4985, 13);
        }

        public static string GetString163()
        {
            // 4998 + 19 = 5017.
            return DecodedCache[163] ?? DecodeAndCache(163, 4998, 19);
        }

        public static string GetString164()
        {
            return DecodedCache[164] ?? DecodeAndCache(164, 5017, 13);
        }

        public static string GetString165()
        {
            return DecodedCache[165] ?? DecodeAndCache(165, 5030, 18);
        }

        public static string GetString166()
        {
            // 201 bytes; 5048 + 201 = 5249, where GetString167 begins.
            return DecodedCache[166] ?? DecodeAndCache(166, 5048, 201);
        }

        public static string GetString167()
        {
            return DecodedCache[167] ?? DecodeAndCache(167, 5249, 9);
        }

        public static string GetString168()
        {
            return DecodedCache[168] ?? DecodeAndCache(168, 5258, 10);
        }

        public static string GetString169()
        {
            return DecodedCache[169] ?? DecodeAndCache(169, 5268, 11);
        }

        public static string GetString170()
        {
            return DecodedCache[170] ?? DecodeAndCache(170, 5279, 12);
        }

        public static string GetString171()
        {
            return DecodedCache[171] ?? DecodeAndCache(171, 5291, 12);
        }

        public static string GetString172()
        {
            // 5303 + 20 = 5323, the start of the 558-byte slice.
            return DecodedCache[172] ?? DecodeAndCache(172, 5303, 20);
        }

        public static string GetString173()
        {
            // 558 bytes, longer than any slice before it: 5323 + 558 = 5881. Its decode runs once,
            // on the first call, and the string then stays in slot 173.
            return DecodedCache[173] ?? DecodeAndCache(173, 5323, 558);
        }

        public static string GetString174()
        {
            // 439 bytes from 5881; 5881 + 439 = 6320, where GetString175 starts.
            return DecodedCache[174] ?? DecodeAndCache(174, 5881, 439);
        }

        public static string GetString175()
        {
            return DecodedCache[175] ?? DecodeAndCache(175, 6320, 20);
        }

        public static string GetString176()
        {
            return DecodedCache[176] ?? DecodeAndCache(176, 6340, 11);
        }

        public static string GetString177()
        {
            return DecodedCache[177] ?? DecodeAndCache(177, 6351, 38);
        }

        public static string GetString178()
        {
            return DecodedCache[178] ?? DecodeAndCache(178, 6389, 37);
        }

        public static string GetString179()
        {
            return DecodedCache[179] ?? DecodeAndCache(179, 6426, 16);
        }

        public static string GetString180()
        {
            // This getter and GetString181 read 8 bytes each: 6442 + 8 = 6450 and 6450 + 8 = 6458.
            return DecodedCache[180] ?? DecodeAndCache(180, 6442, 8);
        }

        public static string GetString181()
        {
            return DecodedCache[181] ?? DecodeAndCache(181, 6450, 8);
        }

        public static string GetString182()
        {
            return DecodedCache[182] ?? DecodeAndCache(182, 6458, 36);
        }

        public static string GetString183()
        {
            return DecodedCache[183] ?? DecodeAndCache(183, 6494, 18);
        }

        public static string GetString184()
        {
            return DecodedCache[184] ?? DecodeAndCache(184, 6512, 22);
        }

        public static string GetString185()
        {
            return DecodedCache[185] ?? DecodeAndCache(185, 6534, 14);
        }

        public static string GetString186()
        {
            // This getter and GetString187 both take 42 bytes, 6548 to 6589 and 6590 to 6631, and
            // GetString188 takes 41, ending at 6673.
            return DecodedCache[186] ?? DecodeAndCache(186, 6548, 42);
        }

        public static string GetString187()
        {
            return DecodedCache[187] ?? DecodeAndCache(187, 6590, 42);
        }

        public static string GetString188()
        {
            return DecodedCache[188] ?? DecodeAndCache(188, 6632, 41);
        }

        public static string GetString189()
        {
            return DecodedCache[189] ?? DecodeAndCache(189, 6673, 14);
        }

        public static string GetString190()
        {
            return DecodedCache[190] ?? DecodeAndCache(190, 6687, 15);
        }

        public static string GetString191()
        {
            // 6702 + 40 = 6742.
            return DecodedCache[191] ?? DecodeAndCache(191, 6702, 40);
        }

        public static string GetString192()
        {
            return DecodedCache[192] ?? DecodeAndCache(192, 6742, 31);
        }

        public static string GetString193()
        {
            return DecodedCache[193] ?? DecodeAndCache(193, 6773, 39);
        }

        public static string GetString194()
        {
            return DecodedCache[194] ?? DecodeAndCache(194, 6812, 26);
        }

        public static string GetString195()
        {
            // 39 bytes like GetString193, at 6838; 6838 + 39 = 6877.
            return DecodedCache[195] ?? DecodeAndCache(195, 6838, 39);
        }

        public static string GetString196()
        {
            return DecodedCache[196] ?? DecodeAndCache(196, 6877, 25);
        }

        public static string GetString197()
        {
            return DecodedCache[197] ?? DecodeAndCache(197, 6902, 8);
        }

        public static string GetString198()
        {
            return DecodedCache[198] ?? DecodeAndCache(198, 6910, 24);
        }

        public static string GetString199()
        {
            return DecodedCache[199] ?? DecodeAndCache(199, 6934, 30);
        }

        public static string GetString200()
        {
            return DecodedCache[200] ?? DecodeAndCache(200, 6964, 29);
        }

        public static string GetString201()
        {
            return DecodedCache[201] ?? DecodeAndCache(201, 6993, 33);
        }

        public static string GetString202()
        {
            // 7026 + 23 = 7049, and GetString203 also reads 23 bytes, reaching 7072.
            return DecodedCache[202] ?? DecodeAndCache(202, 7026, 23);
        }

        public static string GetString203()
        {
            return DecodedCache[203] ?? DecodeAndCache(203, 7049, 23);
        }

        public static string GetString204()
        {
            return DecodedCache[204] ?? DecodeAndCache(204, 7072, 27);
        }

        public static string GetString205()
        {
            return DecodedCache[205] ?? DecodeAndCache(205, 7099, 31);
        }

        public static string GetString206()
        {
            return DecodedCache[206] ?? DecodeAndCache(206, 7130, 24);
        }

        public static string GetString207()
        {
            return DecodedCache[207] ?? DecodeAndCache(207, 7154, 12);
        }

        public static string GetString208()
        {
            return DecodedCache[208] ?? DecodeAndCache(208, 7166, 18);
        }

        public static string GetString209()
        {
            // 7184 + 28 = 7212.
            return DecodedCache[209] ?? DecodeAndCache(209, 7184, 28);
        }

        public static string GetString210()
        {
            return DecodedCache[210] ?? DecodeAndCache(210, 7212, 23);
        }

        public static string GetString211()
        {
            return DecodedCache[211] ?? DecodeAndCache(211, 7235, 21);
        }

        public static string GetString212()
        {
            return DecodedCache[212] ?? DecodeAndCache(212, 7256, 24);
        }

        public static string GetString213()
        {
            return DecodedCache[213] ?? DecodeAndCache(213, 7280, 27);
        }

        public static string GetString214()
        {
            return DecodedCache[214] ?? DecodeAndCache(214, 7307, 18);
        }

        public static string GetString215()
        {
            return DecodedCache[215] ?? DecodeAndCache(215, 7325, 24);
        }

        public static string GetString216()
        {
            // 7349 + 29 = 7378.
            return DecodedCache[216] ?? DecodeAndCache(216, 7349, 29);
        }

        public static string GetString217()
        {
            return DecodedCache[217] ?? DecodeAndCache(217, 7378, 17);
        }

        public static string GetString218()
        {
            return DecodedCache[218] ?? DecodeAndCache(218, 7395, 20);
        }

        public static string GetString219()
        {
            return DecodedCache[219] ?? DecodeAndCache(219, 7415, 17);
        }

        public static string GetString220()
        {
            // Six bytes, 7432 to 7437, among slices of 17 to 34 bytes.
            return DecodedCache[220] ?? DecodeAndCache(220, 7432, 6);
        }

        public static string GetString221()
        {
            return DecodedCache[221] ?? DecodeAndCache(221, 7438, 18);
        }

        public static string GetString222()
        {
            // 7456 + 34 = 7490.
            return DecodedCache[222] ?? DecodeAndCache(222, 7456, 34);
        }

        public static string GetString223()
        {
            return DecodedCache[223] ?? DecodeAndCache(223, 7490, 25);
        }

        public static string GetString224()
        {
            return DecodedCache[224] ?? DecodeAndCache(224, 7515, 13);
        }

        public static string GetString225()
        {
            return DecodedCache[225] ?? DecodeAndCache(225, 7528, 24);
        }

        public static string GetString226()
        {
            return DecodedCache[226] ?? DecodeAndCache(226, 7552, 22);
        }

        public static string GetString227()
        {
            // 7574 + 30 = 7604, and GetString228 then reads 29 bytes up to 7633.
            return DecodedCache[227] ?? DecodeAndCache(227, 7574, 30);
        }

        public static string GetString228()
        {
            return DecodedCache[228] ?? DecodeAndCache(228, 7604, 29);
        }

        public static string GetString229()
        {
            return DecodedCache[229] ?? DecodeAndCache(229, 7633, 14);
        }

        public static string GetString230()
        {
            return DecodedCache[230] ?? DecodeAndCache(230, 7647, 29);
        }

        public static string GetString231()
        {
            return DecodedCache[231] ?? DecodeAndCache(231, 7676, 19);
        }

        public static string GetString232()
        {
            return DecodedCache[232] ?? DecodeAndCache(232, 7695, 26);
        }

        public static string GetString233()
        {
            return DecodedCache[233] ?? DecodeAndCache(233, 7721, 17);
        }

        public static string GetString234()
        {
            // 7738 + 13 = 7751.
            return DecodedCache[234] ?? DecodeAndCache(234, 7738, 13);
        }

        public static string GetString235()
        {
            return DecodedCache[235] ?? DecodeAndCache(235, 7751, 14);
        }

        public static string GetString236()
        {
            return DecodedCache[236] ?? DecodeAndCache(236, 7765, 22);
        }

        public static string GetString237()
        {
            return DecodedCache[237] ?? DecodeAndCache(237, 7787, 20);
        }

        public static string GetString238()
        {
            return DecodedCache[238] ?? DecodeAndCache(238, 7807, 21);
        }

        public static string GetString239()
        {
            return DecodedCache[239] ?? DecodeAndCache(239, 7828, 20);
        }

        public static string GetString240()
        {
            // 7848 + 10 = 7858, the start of the 346-byte slice.
            return DecodedCache[240] ?? DecodeAndCache(240, 7848, 10);
        }

        public static string GetString241()
        {
            // 346 bytes from 7858: 7858 + 346 = 8204. The nine getters after it read long slices
            // of 89 to 123 bytes, ending at 9163.
            return DecodedCache[241] ?? DecodeAndCache(241, 7858, 346);
        }

        public static string GetString242()
        {
            return DecodedCache[242] ?? DecodeAndCache(242, 8204, 94);
        }

        public static string GetString243()
        {
            return DecodedCache[243] ?? DecodeAndCache(243, 8298, 115);
        }

        public static string GetString244()
        {
            return DecodedCache[244] ?? DecodeAndCache(244, 8413, 119);
        }

        public static string GetString245()
        {
            return DecodedCache[245] ?? DecodeAndCache(245, 8532, 92);
        }

        public static string GetString246()
        {
            return DecodedCache[246] ?? DecodeAndCache(246, 8624, 102);
        }

        public static string GetString247()
        {
            // The longest slice of that run: 8726 + 123 = 8849.
            return DecodedCache[247] ?? DecodeAndCache(247, 8726, 123);
        }

        public static string GetString248()
        {
            return DecodedCache[248] ?? DecodeAndCache(248, 8849, 109);
        }

        public static string GetString249()
        {
            return DecodedCache[249] ?? DecodeAndCache(249, 8958, 116);
        }

        public static string GetString250()
        {
            // 9074 + 89 = 9163, where the 11-byte slice of GetString251 ends the run of long
            // slices.
            return DecodedCache[250] ?? DecodeAndCache(250, 9074, 89);
        }

        public static string GetString251()
        {
            return DecodedCache[251] ?? DecodeAndCache(251, 9163, 11);
        }

        public static string GetString252()
        {
            return DecodedCache[252] ?? DecodeAndCache(252, 9174, 44);
        }

        public static string GetString253()
        {
            return DecodedCache[253] ?? DecodeAndCache(253, 9218, 64);
        }

        public static string GetString254()
        {
            // This getter and GetString255 read 55 bytes each, 9282 to 9336 and then 9337 to 9391.
            return DecodedCache[254] ?? DecodeAndCache(254, 9282, 55);
        }

        public static string GetString255()
        {
            return DecodedCache[255] ?? DecodeAndCache(255, 9337, 55);
        }

        public static string GetString256()
        {
            return DecodedCache[256] ?? DecodeAndCache(256, 9392, 10);
        }

        public static string GetString257()
        {
            // 9402 + 65 = 9467, followed by a 7-byte slice to 9474.
            return DecodedCache[257] ?? DecodeAndCache(257, 9402, 65);
        }

        public static string GetString258()
        {
            return DecodedCache[258] ?? DecodeAndCache(258, 9467, 7);
        }

        public static string GetString259()
        {
            return DecodedCache[259] ?? DecodeAndCache(259, 9474, 64);
        }

        public static string GetString260()
        {
            return DecodedCache[260] ?? DecodeAndCache(260, 9538, 84);
        }

        public static string GetString261()
        {
            return DecodedCache[261] ?? DecodeAndCache(261, 9622, 49);
        }

        public static string GetString262()
        {
            // 9671 + 108 = 9779.
            return DecodedCache[262] ?? DecodeAndCache(262, 9671, 108);
        }

        public static string GetString263()
        {
            return DecodedCache[263] ?? DecodeAndCache(263, 9779, 32);
        }

        public static string GetString264()
        {
            return DecodedCache[264] ?? DecodeAndCache(264, 9811, 80);
        }

        public static string GetString265()
        {
            return DecodedCache[265] ?? DecodeAndCache(265, 9891, 42);
        }

        public static string GetString266()
        {
            // 9933 + 83 = 10016, the first offset past 10000; all offsets and counts fit easily in
            // int, with the block ending at 15860.
            return DecodedCache[266] ?? DecodeAndCache(266, 9933, 83);
        }

        public static string GetString267()
        {
            return DecodedCache[267] ?? DecodeAndCache(267, 10016, 20);
        }

        public static string GetString268()
        {
            return DecodedCache[268] ?? DecodeAndCache(268, 10036, 26);
        }

        public static string GetString269()
        {
            // Five bytes, 10062 to 10066, the first of a run of short slices that reach 10118.
            return DecodedCache[269] ?? DecodeAndCache(269, 10062, 5);
        }

        public static string GetString270()
        {
            return DecodedCache[270] ?? DecodeAndCache(270, 10067, 10);
        }

        public static string GetString271()
        {
            return DecodedCache[271] ?? DecodeAndCache(271, 10077, 5);
        }

        public static string GetString272()
        {
            return DecodedCache[272] ?? DecodeAndCache(272, 10082, 8);
        }

        public static string GetString273()
        {
            return DecodedCache[273] ?? DecodeAndCache(273, 10090, 6);
        }

        public static string GetString274()
        {
            return DecodedCache[274] ?? DecodeAndCache(274, 10096, 10);
        }

        public static string GetString275()
        {
            return DecodedCache[275] ?? DecodeAndCache(275, 10106, 12);
        }

        public static string GetString276()
        {
            // 10118 + 23 = 10141.
            return DecodedCache[276] ?? DecodeAndCache(276, 10118, 23);
        }

        public static string GetString277()
        {
            return DecodedCache[277] ?? DecodeAndCache(277, 10141, 20);
        }

        public static string GetString278()
        {
            return DecodedCache[278] ?? DecodeAndCache(278, 10161, 8);
        }

        public static string GetString279()
        {
            return DecodedCache[279] ?? DecodeAndCache(279, 10169, 21);
        }

        public static string GetString280()
        {
            return DecodedCache[280] ?? DecodeAndCache(280, 10190, 27);
        }

        public static string GetString281()
        {
            return DecodedCache[281] ?? DecodeAndCache(281, 10217, 18);
        }

        public static string GetString282()
        {
            // 10235 + 15 = 10250.
            return DecodedCache[282] ?? DecodeAndCache(282, 10235, 15);
        }

        public static string GetString283()
        {
            return DecodedCache[283] ?? DecodeAndCache(283, 10250, 13);
        }

        public static string GetString284()
        {
            return DecodedCache[284] ?? DecodeAndCache(284, 10263, 17);
        }

        public static string GetString285()
        {
            return DecodedCache[285] ?? DecodeAndCache(285, 10280, 14);
        }

        public static string GetString286()
        {
            return DecodedCache[286] ?? DecodeAndCache(286, 10294, 12);
        }

        public static string GetString287()
        {
            return DecodedCache[287] ?? DecodeAndCache(287, 10306, 11);
        }

        public static string GetString288()
        {
            // Seven bytes from 10317; 10317 + 7 = 10324.
            return DecodedCache[288] ?? DecodeAndCache(288, 10317, 7);
        }

        public static string GetString289()
        {
            return DecodedCache[289] ?? DecodeAndCache(289, 10324, 8);
        }

        public static string GetString290()
        {
            return DecodedCache[290] ?? DecodeAndCache(290, 10332, 16);
        }

        public static string GetString291()
        {
            return DecodedCache[291] ?? DecodeAndCache(291, 10348, 30);
        }

        public static string GetString292()
        {
            // 10378 + 39 = 10417.
            return DecodedCache[292] ?? DecodeAndCache(292, 10378, 39);
        }

        public static string GetString293()
        {
            return DecodedCache[293] ?? DecodeAndCache(293, 10417, 8);
        }

        public static string GetString294()
        {
            return DecodedCache[294] ?? DecodeAndCache(294, 10425, 22);
        }

        public static string GetString295()
        {
            return DecodedCache[295] ?? DecodeAndCache(295, 10447, 13);
        }

        public static string GetString296()
        {
            return DecodedCache[296] ?? DecodeAndCache(296, 10460, 20);
        }

        public static string GetString297()
        {
            return DecodedCache[297] ?? DecodeAndCache(297, 10480, 17);
        }

        public static string GetString298()
        {
            return DecodedCache[298] ?? DecodeAndCache(298, 10497, 15);
        }

        public static string GetString299()
        {
            // 10512 + 18 = 10530.
            return DecodedCache[299] ?? DecodeAndCache(299, 10512, 18);
        }

        public static string GetString300()
        {
            return DecodedCache[300] ?? DecodeAndCache(300, 10530, 15);
        }

        public static string GetString301()
        {
            // 10545 + 20 = 10565, the start of the 233-byte slice of GetString302.
            return DecodedCache[301] ?? DecodeAndCache(301, 10545, 20);
        }

        public static string GetString302()
        {
            // 233 bytes; 10565 + 233 = 10798, where the 5-byte slice of GetString303 begins.
            return DecodedCache[302] ?? DecodeAndCache(302, 10565, 233);
        }

        public static string GetString303()
        {
            return DecodedCache[303] ?? DecodeAndCache(303, 10798, 5);
        }

        public static string GetString304()
        {
            // 10803 + 69 = 10872.
            return DecodedCache[304] ?? DecodeAndCache(304, 10803, 69);
        }

        public static string GetString305()
        {
            return DecodedCache[305] ?? DecodeAndCache(305, 10872, 5);
        }

        public static string GetString306()
        {
            return DecodedCache[306] ?? DecodeAndCache(306, 10877, 65);
        }

        public static string GetString307()
        {
            return DecodedCache[307] ?? DecodeAndCache(307, 10942, 72);
        }

        public static string GetString308()
        {
            // 11014 + 93 = 11107.
            return DecodedCache[308] ?? DecodeAndCache(308, 11014, 93);
        }

        public static string GetString309()
        {
            return DecodedCache[309] ?? DecodeAndCache(309, 11107, 10);
        }

        public static string GetString310()
        {
            // Also 93 bytes, at 11117; 11117 + 93 = 11210.
            return DecodedCache[310] ?? DecodeAndCache(310, 11117, 93);
        }

        public static string GetString311()
        {
            return DecodedCache[311] ?? DecodeAndCache(311, 11210, 4);
        }

        public static string GetString312()
        {
            return DecodedCache[312] ?? DecodeAndCache(312, 11214, 11);
        }

        public static string GetString313()
        {
            return DecodedCache[313] ?? DecodeAndCache(313, 11225, 16);
        }

        public static string GetString314()
        {
            return DecodedCache[314] ?? DecodeAndCache(314, 11241, 26);
        }

        public static string GetString315()
        {
            return DecodedCache[315] ?? DecodeAndCache(315, 11267, 7);
        }

        public static string GetString316()
        {
            // 11274 + 43 = 11317, then 40 bytes for GetString317 up to 11357.
            return DecodedCache[316] ?? DecodeAndCache(316, 11274, 43);
        }

        public static string GetString317()
        {
            return DecodedCache[317] ?? DecodeAndCache(317, 11317, 40);
        }

        public static string GetString318()
        {
            return DecodedCache[318] ?? DecodeAndCache(318, 11357, 15);
        }

        public static string GetString319()
        {
            return DecodedCache[319] ?? DecodeAndCache(319, 11372, 21);
        }

        public static string GetString320()
        {
            // Three bytes, 11393 to 11395.
            return DecodedCache[320] ?? DecodeAndCache(320, 11393, 3);
        }

        public static string GetString321()
        {
            return DecodedCache[321] ?? DecodeAndCache(321, 11396, 7);
        }

        public static string GetString322()
        {
            // 11403 + 94 = 11497.
            return DecodedCache[322] ?? DecodeAndCache(322, 11403, 94);
        }

        public static string GetString323()
        {
            return DecodedCache[323] ?? DecodeAndCache(323, 11497, 5);
        }

        public static string GetString324()
        {
            return DecodedCache[324] ?? DecodeAndCache(324, 11502, 14);
        }

        public static string GetString325()
        {
            return DecodedCache[325] ?? DecodeAndCache(325, 11516, 7);
        }

        public static string GetString326()
        {
            // Seven bytes like GetString325: 11516 + 7 = 11523 and 11523 + 7 = 11530.
            return DecodedCache[326] ?? DecodeAndCache(326, 11523, 7);
        }

        public static string GetString327()
        {
            return DecodedCache[327] ?? DecodeAndCache(327, 11530, 19);
        }

        public static string GetString328()
        {
            return DecodedCache[328] ?? DecodeAndCache(328, 11549, 31);
        }

        public static string GetString329()
        {
            return DecodedCache[329] ?? DecodeAndCache(329, 11580, 46);
        }

        public static string GetString330()
        {
            return DecodedCache[330] ?? DecodeAndCache(330, 11626, 19);
        }

        public static string GetString331()
        {
            // Two bytes, 11645 and 11646, between slices of 19 and 44 bytes.
            return DecodedCache[331] ?? DecodeAndCache(331, 11645, 2);
        }

        public static string GetString332()
        {
            return DecodedCache[332] ?? DecodeAndCache(332, 11647, 44);
        }

        public static string GetString333()
        {
            return DecodedCache[333] ?? DecodeAndCache(333, 11691, 9);
        }

        public static string GetString334()
        {
            return DecodedCache[334] ?? DecodeAndCache(334, 11700, 5);
        }

        public static string GetString335()
        {
            // 11705 + 42 = 11747.
            return DecodedCache[335] ?? DecodeAndCache(335, 11705, 42);
        }

        public static string GetString336()
        {
            return DecodedCache[336] ?? DecodeAndCache(336, 11747, 20);
        }

        public static string GetString337()
        {
            return DecodedCache[337] ?? DecodeAndCache(337, 11767, 10);
        }

        public static string GetString338()
        {
            return DecodedCache[338] ?? DecodeAndCache(338, 11777, 37);
        }

        public static string GetString339()
        {
            return DecodedCache[339] ?? DecodeAndCache(339, 11814, 5);
        }

        public static string GetString340()
        {
            return DecodedCache[340] ?? DecodeAndCache(340, 11819, 32);
        }

        public static string GetString341()
        {
            // 11851 + 73 = 11924, and GetString342 then reads 86 bytes up to 12010.
            return DecodedCache[341] ?? DecodeAndCache(341, 11851, 73);
        }

        public static string GetString342()
        {
            return DecodedCache[342] ?? DecodeAndCache(342, 11924, 86);
        }

        public static string GetString343()
        {
            return DecodedCache[343] ?? DecodeAndCache(343, 12010, 5);
        }

        public static string GetString344()
        {
            return DecodedCache[344] ?? DecodeAndCache(344, 12015, 31);
        }

        public static string GetString345()
        {
            return DecodedCache[345] ?? DecodeAndCache(345, 12046, 19);
        }

        public static string GetString346()
        {
            return DecodedCache[346] ?? DecodeAndCache(346, 12065, 16);
        }

        public static string GetString347()
        {
            // 12081 + 42 = 12123.
            return DecodedCache[347] ?? DecodeAndCache(347, 12081, 42);
        }

        public static string GetString348()
        {
            return DecodedCache[348] ?? DecodeAndCache(348, 12123, 7);
        }

        public static string GetString349()
        {
            // 12130 + 60 = 12190, followed by slices of 4 and 3 bytes that reach 12197.
            return DecodedCache[349] ?? DecodeAndCache(349, 12130, 60);
        }

        public static string GetString350()
        {
            return DecodedCache[350] ?? DecodeAndCache(350, 12190, 4);
        }

        public static string GetString351()
        {
            return DecodedCache[351] ?? DecodeAndCache(351, 12194, 3);
        }

        public static string GetString352()
        {
            return DecodedCache[352] ?? DecodeAndCache(352, 12197, 17);
        }

        public static string GetString353()
        {
            // 12214 + 71 = 12285.
            return DecodedCache[353] ?? DecodeAndCache(353, 12214, 71);
        }

        public static string GetString354()
        {
            return DecodedCache[354] ?? DecodeAndCache(354, 12285, 19);
        }

        public static string GetString355()
        {
            return DecodedCache[355] ?? DecodeAndCache(355, 12304, 18);
        }

        public static string GetString356()
        {
            // 12322 + 64 = 12386.
            return DecodedCache[356] ?? DecodeAndCache(356, 12322, 64);
        }

        public static string GetString357()
        {
            return DecodedCache[357] ?? DecodeAndCache(357, 12386, 15);
        }

        public static string GetString358()
        {
            // 237 bytes from 12401: 12401 + 237 = 12638.
            return DecodedCache[358] ?? DecodeAndCache(358, 12401, 237);
        }

        public static string GetString359()
        {
            // 12638 + 135 = 12773.
            return DecodedCache[359] ?? DecodeAndCache(359, 12638, 135);
        }

        public static string GetString360()
        {
            return DecodedCache[360] ?? DecodeAndCache(360, 12773, 65);
        }

        public static string GetString361()
        {
            return DecodedCache[361] ?? DecodeAndCache(361, 12838, 35);
        }

        public static string GetString362()
        {
            // 12873 + 42 = 12915, the start of the two longest slices.
            return DecodedCache[362] ?? DecodeAndCache(362, 12873, 42);
        }

        public static string GetString363()
        {
            // 1052 bytes, 12915 to 13966; the first call pays for a 1052-byte decode, and later
            // calls only read slot 363.
            return DecodedCache[363] ?? DecodeAndCache(363, 12915, 1052);
        }

        public static string GetString364()
        {
            // The longest slice, 1194 bytes: 13967 + 1194 = 15161.
            return DecodedCache[364] ?? DecodeAndCache(364, 13967, 1194);
        }

        public static string GetString365()
        {
            return DecodedCache[365] ?? DecodeAndCache(365, 15161, 51);
        }

        public static string GetString366()
        {
            return DecodedCache[366] ?? DecodeAndCache(366, 15212, 15);
        }

        public static string GetString367()
        {
            // 15227 + 124 = 15351.
            return DecodedCache[367] ?? DecodeAndCache(367, 15227, 124);
        }

        public static string GetString368()
        {
            return DecodedCache[368] ?? DecodeAndCache(368, 15351, 10);
        }

        public static string GetString369()
        {
            return DecodedCache[369] ?? DecodeAndCache(369, 15361, 24);
        }

        public static string GetString370()
        {
            // 15385 + 119 = 15504.
            return DecodedCache[370] ?? DecodeAndCache(370, 15385, 119);
        }

        public static string GetString371()
        {
            // 334 bytes; 15504 + 334 = 15838, after which two 11-byte slices end the chain at
            // 15860.
            return DecodedCache[371] ?? DecodeAndCache(371, 15504, 334);
        }

        public static string GetString372()
        {
            // 15838 + 11 = 15849, the offset GetString373 passes.
            return DecodedCache[372] ?? DecodeAndCache(372, 15838, 11);
        }

        /// <summary>
        /// If EncodedBytes were replaced by an array shorter than 15860 bytes, this getter's
        /// GetString call would throw ArgumentOutOfRangeException, the slot would stay null, and
        /// every later call would throw again.
        /// </summary>
        public static string GetString373()
        {
            // This is the last slice with bytes, covering 15849 to 15859; the getters after it
            // read empty slices at 15860, on slots 374 to 377.
            return DecodedCache[373] ?? DecodeAndCache(373, 15849, 11);
        }

        /// <summary>
        /// The 435 in the name is not a slot number: this getter reads and fills slot 374, the
        /// first slot after GetString373.
        /// </summary>
        public static string DecodedText435()
        {
            // Offset 15860 equals the array length and the count is 0. GetString accepts an index
            // equal to the length when the count is zero and returns an empty string, which is
            // non-null, so one call fills the slot.
            return DecodedCache[374] ?? DecodeAndCache(374, 15860, 0);
        }

        /// <summary>
        /// Reads and fills slot 375, with the same zero-length slice at 15860 as DecodedText435.
        /// </summary>
        public static string DecodedText436()
        {
            return DecodedCache[375] ?? DecodeAndCache(375, 15860, 0);
        }

        /// <summary>
        /// The 681 in the name is not its slot either; this getter uses slot 376.
        /// </summary>
        public static string DecodedText681()
        {
            return DecodedCache[376] ?? DecodeAndCache(376, 15860, 0);
        }

        /// <summary>
        /// Uses slot 377, the highest index that DecodedCache can hold at its size of 378; a getter
        /// with slot 378 or higher would throw IndexOutOfRangeException on the cache read, before
        /// any decode.
        /// </summary>
        public static string DD()
        {
            // The same zero-length read at 15860 as the three getters above; it returns an empty
            // string and caches it on the first call.
            return DecodedCache[377] ?? DecodeAndCache(377, 15860, 0);
        }
    }
}
