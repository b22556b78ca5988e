using System.Runtime.InteropServices;
using System.Text;
namespace HubSettings
{
    /// <summary>
    /// The engine's hidden texts. The block is never shipped, so it stays blank (zero bytes) and
    /// every getter reads an empty text. Each getter owns the next cache slot, in order; a getter
    /// added later takes the next slot and the cache grows by one.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal partial class HubConstants
    {
        internal static byte[] EncodedBytes = new byte[0];

        internal static string[] DecodedCache = new string[153];

        private static string DecodeAndCache(int index, int offset, int length)
        {
            string value = Encoding.UTF8.GetString(EncodedBytes, offset, length);
            DecodedCache[index] = value;
            return value;
        }

        public static string i() { return DecodedCache[0] ?? DecodeAndCache(0, 0, 0); }
        public static string bG() { return DecodedCache[1] ?? DecodeAndCache(1, 0, 0); }
        public static string FL() { return DecodedCache[2] ?? DecodeAndCache(2, 0, 0); }
        public static string Fl() { return DecodedCache[3] ?? DecodeAndCache(3, 0, 0); }
        public static string FM() { return DecodedCache[4] ?? DecodeAndCache(4, 0, 0); }
        public static string Fm() { return DecodedCache[5] ?? DecodeAndCache(5, 0, 0); }
        public static string FN() { return DecodedCache[6] ?? DecodeAndCache(6, 0, 0); }
        public static string Fn() { return DecodedCache[7] ?? DecodeAndCache(7, 0, 0); }
        public static string FO() { return DecodedCache[8] ?? DecodeAndCache(8, 0, 0); }
        public static string Fo() { return DecodedCache[9] ?? DecodeAndCache(9, 0, 0); }
        public static string FP() { return DecodedCache[10] ?? DecodeAndCache(10, 0, 0); }
        public static string Fp() { return DecodedCache[11] ?? DecodeAndCache(11, 0, 0); }
        public static string FQ() { return DecodedCache[12] ?? DecodeAndCache(12, 0, 0); }
        public static string Fq() { return DecodedCache[13] ?? DecodeAndCache(13, 0, 0); }
        public static string FR() { return DecodedCache[14] ?? DecodeAndCache(14, 0, 0); }
        public static string Fr() { return DecodedCache[15] ?? DecodeAndCache(15, 0, 0); }
        public static string FS() { return DecodedCache[16] ?? DecodeAndCache(16, 0, 0); }
        public static string Fs() { return DecodedCache[17] ?? DecodeAndCache(17, 0, 0); }
        public static string FT() { return DecodedCache[18] ?? DecodeAndCache(18, 0, 0); }
        public static string Ft() { return DecodedCache[19] ?? DecodeAndCache(19, 0, 0); }
        public static string FU() { return DecodedCache[20] ?? DecodeAndCache(20, 0, 0); }
        public static string Fu() { return DecodedCache[21] ?? DecodeAndCache(21, 0, 0); }
        public static string FV() { return DecodedCache[22] ?? DecodeAndCache(22, 0, 0); }
        public static string Fv() { return DecodedCache[23] ?? DecodeAndCache(23, 0, 0); }
        public static string jy() { return DecodedCache[24] ?? DecodeAndCache(24, 0, 0); }
        public static string jZ() { return DecodedCache[25] ?? DecodeAndCache(25, 0, 0); }
        public static string gv() { return DecodedCache[26] ?? DecodeAndCache(26, 0, 0); }
        public static string gW() { return DecodedCache[27] ?? DecodeAndCache(27, 0, 0); }
        public static string gw() { return DecodedCache[28] ?? DecodeAndCache(28, 0, 0); }
        public static string Nn() { return DecodedCache[29] ?? DecodeAndCache(29, 0, 0); }
        public static string NQ() { return DecodedCache[30] ?? DecodeAndCache(30, 0, 0); }
        public static string F() { return DecodedCache[31] ?? DecodeAndCache(31, 0, 0); }
        public static string Nq() { return DecodedCache[32] ?? DecodeAndCache(32, 0, 0); }
        public static string Nr() { return DecodedCache[33] ?? DecodeAndCache(33, 0, 0); }
        public static string NR() { return DecodedCache[34] ?? DecodeAndCache(34, 0, 0); }
        public static string pR() { return DecodedCache[35] ?? DecodeAndCache(35, 0, 0); }
        public static string pr() { return DecodedCache[36] ?? DecodeAndCache(36, 0, 0); }
        public static string pS() { return DecodedCache[37] ?? DecodeAndCache(37, 0, 0); }
        public static string ps() { return DecodedCache[38] ?? DecodeAndCache(38, 0, 0); }
        public static string pT() { return DecodedCache[39] ?? DecodeAndCache(39, 0, 0); }
        public static string pt() { return DecodedCache[40] ?? DecodeAndCache(40, 0, 0); }
        public static string pU() { return DecodedCache[41] ?? DecodeAndCache(41, 0, 0); }
        public static string pu() { return DecodedCache[42] ?? DecodeAndCache(42, 0, 0); }
        public static string Bg() { return DecodedCache[43] ?? DecodeAndCache(43, 0, 0); }
        public static string px() { return DecodedCache[44] ?? DecodeAndCache(44, 0, 0); }
        public static string pY() { return DecodedCache[45] ?? DecodeAndCache(45, 0, 0); }
        public static string py() { return DecodedCache[46] ?? DecodeAndCache(46, 0, 0); }
        public static string pZ() { return DecodedCache[47] ?? DecodeAndCache(47, 0, 0); }
        public static string pX() { return DecodedCache[48] ?? DecodeAndCache(48, 0, 0); }
        public static string pw() { return DecodedCache[49] ?? DecodeAndCache(49, 0, 0); }
        public static string QL() { return DecodedCache[50] ?? DecodeAndCache(50, 0, 0); }
        public static string Ql() { return DecodedCache[51] ?? DecodeAndCache(51, 0, 0); }
        public static string QM() { return DecodedCache[52] ?? DecodeAndCache(52, 0, 0); }
        public static string Qk() { return DecodedCache[53] ?? DecodeAndCache(53, 0, 0); }
        public static string MissingImportHandlerMessage() { return DecodedCache[54] ?? DecodeAndCache(54, 0, 0); }
        public static string ImportFileMessage() { return DecodedCache[55] ?? DecodeAndCache(55, 0, 0); }
        public static string ImportStreamMessage() { return DecodedCache[56] ?? DecodeAndCache(56, 0, 0); }
        public static string CollectorLockName() { return DecodedCache[57] ?? DecodeAndCache(57, 0, 0); }
        public static string LocalHostName() { return DecodedCache[58] ?? DecodeAndCache(58, 0, 0); }
        public static string AliasSeparator() { return DecodedCache[59] ?? DecodeAndCache(59, 0, 0); }
        public static string DefaultSessionText() { return DecodedCache[60] ?? DecodeAndCache(60, 0, 0); }
        public static string PersistCheckMessage() { return DecodedCache[61] ?? DecodeAndCache(61, 0, 0); }
        public static string Qd() { return DecodedCache[62] ?? DecodeAndCache(62, 0, 0); }
        public static string QD() { return DecodedCache[63] ?? DecodeAndCache(63, 0, 0); }
        public static string Qg() { return DecodedCache[64] ?? DecodeAndCache(64, 0, 0); }
        public static string QE() { return DecodedCache[65] ?? DecodeAndCache(65, 0, 0); }
        public static string pV() { return DecodedCache[66] ?? DecodeAndCache(66, 0, 0); }
        public static string pv() { return DecodedCache[67] ?? DecodeAndCache(67, 0, 0); }
        public static string pW() { return DecodedCache[68] ?? DecodeAndCache(68, 0, 0); }
        public static string GS() { return DecodedCache[69] ?? DecodeAndCache(69, 0, 0); }
        public static string Cm() { return DecodedCache[70] ?? DecodeAndCache(70, 0, 0); }
        public static string gz() { return DecodedCache[71] ?? DecodeAndCache(71, 0, 0); }
        public static string GK() { return DecodedCache[72] ?? DecodeAndCache(72, 0, 0); }
        public static string Gv() { return DecodedCache[73] ?? DecodeAndCache(73, 0, 0); }
        public static string GW() { return DecodedCache[74] ?? DecodeAndCache(74, 0, 0); }
        public static string GY() { return DecodedCache[75] ?? DecodeAndCache(75, 0, 0); }
        public static string GZ() { return DecodedCache[76] ?? DecodeAndCache(76, 0, 0); }
        public static string kT() { return DecodedCache[77] ?? DecodeAndCache(77, 0, 0); }
        public static string kt() { return DecodedCache[78] ?? DecodeAndCache(78, 0, 0); }
        public static string kU() { return DecodedCache[79] ?? DecodeAndCache(79, 0, 0); }
        public static string Ff() { return DecodedCache[80] ?? DecodeAndCache(80, 0, 0); }
        public static string kV() { return DecodedCache[81] ?? DecodeAndCache(81, 0, 0); }
        public static string kv() { return DecodedCache[82] ?? DecodeAndCache(82, 0, 0); }
        public static string kW() { return DecodedCache[83] ?? DecodeAndCache(83, 0, 0); }
        public static string kw() { return DecodedCache[84] ?? DecodeAndCache(84, 0, 0); }
        public static string kX() { return DecodedCache[85] ?? DecodeAndCache(85, 0, 0); }
        public static string LicenseKeyServerUri() { return DecodedCache[86] ?? DecodeAndCache(86, 0, 0); }
        public static string LicenseKeyServerEntitlementPath() { return DecodedCache[87] ?? DecodeAndCache(87, 0, 0); }
        public static string ActivationID() { return DecodedCache[88] ?? DecodeAndCache(88, 0, 0); }
        public static string MagnetoName() { return DecodedCache[89] ?? DecodeAndCache(89, 0, 0); }
        public static string MachineID() { return DecodedCache[90] ?? DecodeAndCache(90, 0, 0); }
        public static string LicenceCheckFailedPrefix() { return DecodedCache[91] ?? DecodeAndCache(91, 0, 0); }
        public static string LicenseKeyServerConfigFilePath() { return DecodedCache[92] ?? DecodeAndCache(92, 0, 0); }
        public static string AgentName() { return DecodedCache[93] ?? DecodeAndCache(93, 0, 0); }
        public static string ConfigFile404ErrorMessage() { return DecodedCache[94] ?? DecodeAndCache(94, 0, 0); }
        public static string ConfigFileUnknownError() { return DecodedCache[95] ?? DecodeAndCache(95, 0, 0); }
        public static string ConfigFileContactAdminPostfix() { return DecodedCache[96] ?? DecodeAndCache(96, 0, 0); }
        public static string ClientConfigJson() { return DecodedCache[97] ?? DecodeAndCache(97, 0, 0); }
        public static string ConfigurationUrlParseError() { return DecodedCache[98] ?? DecodeAndCache(98, 0, 0); }
        public static string ConfigModeMismatchFormat() { return DecodedCache[99] ?? DecodeAndCache(99, 0, 0); }
        public static string TestAuthentication() { return DecodedCache[100] ?? DecodeAndCache(100, 0, 0); }
        public static string ServerResponseProcessError() { return DecodedCache[101] ?? DecodeAndCache(101, 0, 0); }
        public static string AuthenticationSuccessMessage() { return DecodedCache[102] ?? DecodeAndCache(102, 0, 0); }
        public static string AuthenticationErrorMessagePrefix() { return DecodedCache[103] ?? DecodeAndCache(103, 0, 0); }
        public static string MagHubMessageHandlerError_ErrorInfo1() { return DecodedCache[104] ?? DecodeAndCache(104, 0, 0); }
        public static string MagHubMessageHandlerError_ErrorInfo2() { return DecodedCache[105] ?? DecodeAndCache(105, 0, 0); }
        public static string FeatureNameMagnetoClient() { return DecodedCache[106] ?? DecodeAndCache(106, 0, 0); }
        public static string SessionIdPrefix() { return DecodedCache[107] ?? DecodeAndCache(107, 0, 0); }
        public static string UrlScheme() { return DecodedCache[108] ?? DecodeAndCache(108, 0, 0); }
        public static string ku() { return DecodedCache[109] ?? DecodeAndCache(109, 0, 0); }
        public static string Lg() { return DecodedCache[110] ?? DecodeAndCache(110, 0, 0); }
        public static string oo() { return DecodedCache[111] ?? DecodeAndCache(111, 0, 0); }
        public static string oP() { return DecodedCache[112] ?? DecodeAndCache(112, 0, 0); }
        public static string J() { return DecodedCache[113] ?? DecodeAndCache(113, 0, 0); }
        public static string op() { return DecodedCache[114] ?? DecodeAndCache(114, 0, 0); }
        public static string oQ() { return DecodedCache[115] ?? DecodeAndCache(115, 0, 0); }
        public static string oq() { return DecodedCache[116] ?? DecodeAndCache(116, 0, 0); }
        public static string oR() { return DecodedCache[117] ?? DecodeAndCache(117, 0, 0); }
        public static string LP() { return DecodedCache[118] ?? DecodeAndCache(118, 0, 0); }
        public static string Lp() { return DecodedCache[119] ?? DecodeAndCache(119, 0, 0); }
        public static string CouldNotParseServerUrl() { return DecodedCache[120] ?? DecodeAndCache(120, 0, 0); }
        public static string IsNotTheCorrectProtocol() { return DecodedCache[121] ?? DecodeAndCache(121, 0, 0); }
        public static string SwitchingUrlNow() { return DecodedCache[122] ?? DecodeAndCache(122, 0, 0); }
        public static string CreateSessionMessage() { return DecodedCache[123] ?? DecodeAndCache(123, 0, 0); }
        public static string CouldNotBeResolved() { return DecodedCache[124] ?? DecodeAndCache(124, 0, 0); }
        public static string LQ() { return DecodedCache[125] ?? DecodeAndCache(125, 0, 0); }
        public static string Lq() { return DecodedCache[126] ?? DecodeAndCache(126, 0, 0); }
        public static string LR() { return DecodedCache[127] ?? DecodeAndCache(127, 0, 0); }
        public static string Ls() { return DecodedCache[128] ?? DecodeAndCache(128, 0, 0); }
        public static string LT() { return DecodedCache[129] ?? DecodeAndCache(129, 0, 0); }
        public static string Lt() { return DecodedCache[130] ?? DecodeAndCache(130, 0, 0); }
        public static string LU() { return DecodedCache[131] ?? DecodeAndCache(131, 0, 0); }
        public static string Lu() { return DecodedCache[132] ?? DecodeAndCache(132, 0, 0); }
        public static string LV() { return DecodedCache[133] ?? DecodeAndCache(133, 0, 0); }
        public static string Lv() { return DecodedCache[134] ?? DecodeAndCache(134, 0, 0); }
        public static string LW() { return DecodedCache[135] ?? DecodeAndCache(135, 0, 0); }
        public static string Lw() { return DecodedCache[136] ?? DecodeAndCache(136, 0, 0); }
        public static string LX() { return DecodedCache[137] ?? DecodeAndCache(137, 0, 0); }
        public static string Lx() { return DecodedCache[138] ?? DecodeAndCache(138, 0, 0); }
        public static string LY() { return DecodedCache[139] ?? DecodeAndCache(139, 0, 0); }
        public static string Ly() { return DecodedCache[140] ?? DecodeAndCache(140, 0, 0); }
        public static string LZ() { return DecodedCache[141] ?? DecodeAndCache(141, 0, 0); }
        public static string Lz() { return DecodedCache[142] ?? DecodeAndCache(142, 0, 0); }
        public static string lA() { return DecodedCache[143] ?? DecodeAndCache(143, 0, 0); }
        public static string Lm() { return DecodedCache[144] ?? DecodeAndCache(144, 0, 0); }
        public static string la() { return DecodedCache[145] ?? DecodeAndCache(145, 0, 0); }
        public static string lB() { return DecodedCache[146] ?? DecodeAndCache(146, 0, 0); }
        public static string EmailSendToPerformText() { return DecodedCache[147] ?? DecodeAndCache(147, 0, 0); }
        public static string TestResultProperty() { return DecodedCache[148] ?? DecodeAndCache(148, 0, 0); }
        public static string TestResultCompleted() { return DecodedCache[149] ?? DecodeAndCache(149, 0, 0); }
        public static string MagnetoConfigUrlInvalidMessage() { return DecodedCache[150] ?? DecodeAndCache(150, 0, 0); }
        public static string MagnetoNotAuthorizedMessage() { return DecodedCache[151] ?? DecodeAndCache(151, 0, 0); }
        public static string PersistLockName() { return DecodedCache[152] ?? DecodeAndCache(152, 0, 0); }
    }
}
