/*
 * Gives read access to the string-table entries numbered 749 to 1077, with one static accessor per
 * entry. Each accessor returns its slot in the shared Entries array when that slot is non-null,
 * and otherwise returns whatever DecodeString gives for the entry number and two further numbers.
 * From 749 to 1018, each call's second number equals the previous call's second number plus its
 * third, so the calls walk one unbroken run from 13374 to 20952. From 1019 onward, every call
 * passes 20952 and 0. No call order is needed, because each accessor reads only its own slot and
 * its own literals.
 */
namespace App.Text
{
    internal partial class StringTable
    {
        /// <summary>
        /// Returns Entries[749] when that slot is non-null, and only then is DecodeString not
        /// called. When the slot is null, the ?? operator evaluates DecodeString and returns its
        /// result unchanged, so a null result would reach the caller too. Nothing in this method
        /// writes to the slot, so the slot's value decides on every call whether decoding runs.
        /// </summary>
        public static string LocalizedText749()
        {
// Opens the run at 13374 with a third argument of 13, so the next entry's second argument is 13374
// + 13 = 13387.
return Entries[749] ?? DecodeString(749, 13374, 13);        }
        public static string LocalizedText750()
        {
// The Entries index 750 and DecodeString's first argument are the same literal. Every accessor in
// this file keeps that pairing, so changing one literal without the other would make the fallback
// name a different entry from the slot it stands behind.
return Entries[750] ?? DecodeString(750, 13387, 20);        }
        public static string LocalizedText751()
        {
// Continues from 750: 13387 + 20 = 13407 is the second argument here, and 13407 + 16 = 13423 is
// the next.
return Entries[751] ?? DecodeString(751, 13407, 16);        }
        public static string LocalizedText752()
        {
return Entries[752] ?? DecodeString(752, 13423, 23);        }
        public static string LocalizedText753()
        {
// 13446 + 34 = 13480, which is exactly where 754 starts, with no gap or overlap between the two.
return Entries[753] ?? DecodeString(753, 13446, 34);        }
        public static string LocalizedText754()
        {
return Entries[754] ?? DecodeString(754, 13480, 18);        }
        public static string LocalizedText755()
        {
// Starts at 13498, carried over from 754 as 13480 + 18, and passes 31 on: 13498 + 31 = 13529.
return Entries[755] ?? DecodeString(755, 13498, 31);        }
        public static string LocalizedText756()
        {
// Each second argument in 749–1018 is 13374 plus the sum of all earlier third arguments. Here that
// is 13374 + 13 + 20 + 16 + 23 + 34 + 18 + 31 = 13529.
return Entries[756] ?? DecodeString(756, 13529, 17);        }
        public static string LocalizedText757()
        {
return Entries[757] ?? DecodeString(757, 13546, 18);        }
        public static string LocalizedText758()
        {
// 13564 + 34 = 13598, matching 759's second argument.
return Entries[758] ?? DecodeString(758, 13564, 34);        }
        public static string LocalizedText759()
        {
return Entries[759] ?? DecodeString(759, 13598, 30);        }
        public static string LocalizedText760()
        {
// 13628 comes from 759: 13598 + 30. This call hands 13628 + 29 = 13657 to 761.
return Entries[760] ?? DecodeString(760, 13628, 29);        }
        public static string LocalizedText761()
        {
// A third argument of 6 makes this the shortest step so far: 13657 + 6 = 13663.
return Entries[761] ?? DecodeString(761, 13657, 6);        }
        public static string LocalizedText762()
        {
return Entries[762] ?? DecodeString(762, 13663, 17);        }
        public static string LocalizedText763()
        {
// 13680 + 7 = 13687 feeds 764. The chain holds even where neighbouring third arguments differ
// widely, as 17 then 7 then 18 here.
return Entries[763] ?? DecodeString(763, 13680, 7);        }
        public static string LocalizedText764()
        {
return Entries[764] ?? DecodeString(764, 13687, 18);        }
        public static string LocalizedText765()
        {
// 13705 + 4 = 13709, the start of 766.
return Entries[765] ?? DecodeString(765, 13705, 4);        }
        public static string LocalizedText766()
        {
return Entries[766] ?? DecodeString(766, 13709, 9);        }
        public static string LocalizedText767()
        {
// Continues the run: 13718 = 13709 + 9 from 766, and 13718 + 11 = 13729 for 768.
return Entries[767] ?? DecodeString(767, 13718, 11);        }
        public static string LocalizedText768()
        {
return Entries[768] ?? DecodeString(768, 13729, 13);        }
        public static string LocalizedText769()
        {
return Entries[769] ?? DecodeString(769, 13742, 11);        }
        public static string LocalizedText770()
        {
// 13753 + 5 = 13758, which 771 takes as its second argument.
return Entries[770] ?? DecodeString(770, 13753, 5);        }
        public static string LocalizedText771()
        {
return Entries[771] ?? DecodeString(771, 13758, 17);        }
        public static string LocalizedText772()
        {
return Entries[772] ?? DecodeString(772, 13775, 7);        }
        public static string LocalizedText773()
        {
return Entries[773] ?? DecodeString(773, 13782, 6);        }
        public static string LocalizedText774()
        {
// 13788 + 18 = 13806, and 775 starts there.
return Entries[774] ?? DecodeString(774, 13788, 18);        }
        public static string LocalizedText775()
        {
// The third argument is 1, the smallest nonzero value in the file, so the next entry starts just
// one further on: 13806 + 1 = 13807.
return Entries[775] ?? DecodeString(775, 13806, 1);        }
        public static string LocalizedText776()
        {
return Entries[776] ?? DecodeString(776, 13807, 5);        }
        public static string LocalizedText777()
        {
return Entries[777] ?? DecodeString(777, 13812, 13);        }
        public static string LocalizedText778()
        {
return Entries[778] ?? DecodeString(778, 13825, 12);        }
        public static string LocalizedText779()
        {
return Entries[779] ?? DecodeString(779, 13837, 6);        }
        public static string LocalizedText780()
        {
// A third argument of 46 moves the run from 13843 to 13889, where 781 begins.
return Entries[780] ?? DecodeString(780, 13843, 46);        }
        public static string LocalizedText781()
        {
return Entries[781] ?? DecodeString(781, 13889, 9);        }
        public static string LocalizedText782()
        {
// 782 and 835 are the only entries with a third argument of 2. Here 13898 + 2 = 13900.
return Entries[782] ?? DecodeString(782, 13898, 2);        }
        public static string LocalizedText783()
        {
return Entries[783] ?? DecodeString(783, 13900, 3);        }
        public static string LocalizedText784()
        {
return Entries[784] ?? DecodeString(784, 13903, 6);        }
        public static string LocalizedText785()
        {
return Entries[785] ?? DecodeString(785, 13909, 9);        }
        public static string LocalizedText786()
        {
// 249 is the largest step so far: 13918 + 249 = 14167. 787 starts at that sum, so this entry's
// step moves every later start by the same amount.
return Entries[786] ?? DecodeString(786, 13918, 249);        }
        public static string LocalizedText787()
        {
// Follows 786 directly: 14167 + 19 = 14186.
return Entries[787] ?? DecodeString(787, 14167, 19);        }
        public static string LocalizedText788()
        {
return Entries[788] ?? DecodeString(788, 14186, 16);        }
        public static string LocalizedText789()
        {
return Entries[789] ?? DecodeString(789, 14202, 25);        }
        public static string LocalizedText790()
        {
// 14227 + 28 = 14255, handed to 791.
return Entries[790] ?? DecodeString(790, 14227, 28);        }
        public static string LocalizedText791()
        {
return Entries[791] ?? DecodeString(791, 14255, 21);        }
        public static string LocalizedText792()
        {
return Entries[792] ?? DecodeString(792, 14276, 12);        }
        public static string LocalizedText793()
        {
return Entries[793] ?? DecodeString(793, 14288, 26);        }
        public static string LocalizedText794()
        {
// 14314 + 51 = 14365. This begins a stretch of long third arguments that runs through 799, such as
// 43, 41, 32 and 59.
return Entries[794] ?? DecodeString(794, 14314, 51);        }
        public static string LocalizedText795()
        {
return Entries[795] ?? DecodeString(795, 14365, 43);        }
        public static string LocalizedText796()
        {
return Entries[796] ?? DecodeString(796, 14408, 41);        }
        public static string LocalizedText797()
        {
return Entries[797] ?? DecodeString(797, 14449, 32);        }
        public static string LocalizedText798()
        {
// 14481 + 59 = 14540, the start of 799.
return Entries[798] ?? DecodeString(798, 14481, 59);        }
        public static string LocalizedText799()
        {
return Entries[799] ?? DecodeString(799, 14540, 37);        }
        public static string LocalizedText800()
        {
// 14577 is 799's 14540 + 37. This call passes 14577 + 12 = 14589 to 801.
return Entries[800] ?? DecodeString(800, 14577, 12);        }
        public static string LocalizedText801()
        {
return Entries[801] ?? DecodeString(801, 14589, 22);        }
        public static string LocalizedText802()
        {
return Entries[802] ?? DecodeString(802, 14611, 16);        }
        public static string LocalizedText803()
        {
// 14627 + 35 = 14662, matching 804.
return Entries[803] ?? DecodeString(803, 14627, 35);        }
        public static string LocalizedText804()
        {
return Entries[804] ?? DecodeString(804, 14662, 26);        }
        public static string LocalizedText805()
        {
return Entries[805] ?? DecodeString(805, 14688, 19);        }
        public static string LocalizedText806()
        {
return Entries[806] ?? DecodeString(806, 14707, 52);        }
        public static string LocalizedText807()
        {
// 14759 + 65 = 14824. Because the run has no gaps, a change to this 65 would shift the second
// argument of every accessor from 808 to 1018.
return Entries[807] ?? DecodeString(807, 14759, 65);        }
        public static string LocalizedText808()
        {
return Entries[808] ?? DecodeString(808, 14824, 40);        }
        public static string LocalizedText809()
        {
// 14864 + 67 = 14931, the start of 810.
return Entries[809] ?? DecodeString(809, 14864, 67);        }
        public static string LocalizedText810()
        {
return Entries[810] ?? DecodeString(810, 14931, 42);        }
        public static string LocalizedText811()
        {
// 14973 + 69 = 15042, where 812 starts.
return Entries[811] ?? DecodeString(811, 14973, 69);        }
        public static string LocalizedText812()
        {
return Entries[812] ?? DecodeString(812, 15042, 25);        }
        public static string LocalizedText813()
        {
// 15067 + 52 = 15119, matching 814.
return Entries[813] ?? DecodeString(813, 15067, 52);        }
        public static string LocalizedText814()
        {
return Entries[814] ?? DecodeString(814, 15119, 43);        }
        public static string LocalizedText815()
        {
return Entries[815] ?? DecodeString(815, 15162, 23);        }
        public static string LocalizedText816()
        {
// 15185 + 50 = 15235, which 817 uses.
return Entries[816] ?? DecodeString(816, 15185, 50);        }
        public static string LocalizedText817()
        {
return Entries[817] ?? DecodeString(817, 15235, 19);        }
        public static string LocalizedText818()
        {
// A step of 91 takes the run from 15254 to 15345, the start of 819.
return Entries[818] ?? DecodeString(818, 15254, 91);        }
        public static string LocalizedText819()
        {
return Entries[819] ?? DecodeString(819, 15345, 72);        }
        public static string LocalizedText820()
        {
// 15417 + 61 = 15478, matching 821.
return Entries[820] ?? DecodeString(820, 15417, 61);        }
        public static string LocalizedText821()
        {
return Entries[821] ?? DecodeString(821, 15478, 28);        }
        public static string LocalizedText822()
        {
// 15506 + 55 = 15561, 823's second argument.
return Entries[822] ?? DecodeString(822, 15506, 55);        }
        public static string LocalizedText823()
        {
return Entries[823] ?? DecodeString(823, 15561, 28);        }
        public static string LocalizedText824()
        {
return Entries[824] ?? DecodeString(824, 15589, 39);        }
        public static string LocalizedText825()
        {
// 15628 + 47 = 15675, where 826 begins.
return Entries[825] ?? DecodeString(825, 15628, 47);        }
        public static string LocalizedText826()
        {
return Entries[826] ?? DecodeString(826, 15675, 27);        }
        public static string LocalizedText827()
        {
return Entries[827] ?? DecodeString(827, 15702, 26);        }
        public static string LocalizedText828()
        {
// Short step: 15728 + 6 = 15734.
return Entries[828] ?? DecodeString(828, 15728, 6);        }
        public static string LocalizedText829()
        {
return Entries[829] ?? DecodeString(829, 15734, 22);        }
        public static string LocalizedText830()
        {
return Entries[830] ?? DecodeString(830, 15756, 26);        }
        public static string LocalizedText831()
        {
return Entries[831] ?? DecodeString(831, 15782, 37);        }
        public static string LocalizedText832()
        {
// 15819 + 40 = 15859, the start of 833.
return Entries[832] ?? DecodeString(832, 15819, 40);        }
        public static string LocalizedText833()
        {
return Entries[833] ?? DecodeString(833, 15859, 24);        }
        public static string LocalizedText834()
        {
// 15883 + 47 = 15930. 835 then takes only 2, ending at 15932.
return Entries[834] ?? DecodeString(834, 15883, 47);        }
        public static string LocalizedText835()
        {
return Entries[835] ?? DecodeString(835, 15930, 2);        }
        public static string LocalizedText836()
        {
// 15932 + 10 = 15942, followed by steps of 4, 5 and 7 through 839.
return Entries[836] ?? DecodeString(836, 15932, 10);        }
        public static string LocalizedText837()
        {
return Entries[837] ?? DecodeString(837, 15942, 4);        }
        public static string LocalizedText838()
        {
return Entries[838] ?? DecodeString(838, 15946, 5);        }
        public static string LocalizedText839()
        {
return Entries[839] ?? DecodeString(839, 15951, 7);        }
        public static string LocalizedText840()
        {
// 15958 + 20 = 15978, the start of 841.
return Entries[840] ?? DecodeString(840, 15958, 20);        }
        public static string LocalizedText841()
        {
// 104 is the first three-digit step since 786: 15978 + 104 = 16082, the start of 842.
return Entries[841] ?? DecodeString(841, 15978, 104);        }
        public static string LocalizedText842()
        {
return Entries[842] ?? DecodeString(842, 16082, 11);        }
        public static string LocalizedText843()
        {
return Entries[843] ?? DecodeString(843, 16093, 6);        }
        public static string LocalizedText844()
        {
return Entries[844] ?? DecodeString(844, 16099, 10);        }
        public static string LocalizedText845()
        {
return Entries[845] ?? DecodeString(845, 16109, 11);        }
        public static string LocalizedText846()
        {
return Entries[846] ?? DecodeString(846, 16120, 14);        }
        public static string LocalizedText847()
        {
return Entries[847] ?? DecodeString(847, 16134, 16);        }
        public static string LocalizedText848()
        {
return Entries[848] ?? DecodeString(848, 16150, 17);        }
        public static string LocalizedText849()
        {
// 16167 + 3 = 16170.
return Entries[849] ?? DecodeString(849, 16167, 3);        }
        public static string LocalizedText850()
        {
return Entries[850] ?? DecodeString(850, 16170, 23);        }
        public static string LocalizedText851()
        {
return Entries[851] ?? DecodeString(851, 16193, 24);        }
        public static string LocalizedText852()
        {
return Entries[852] ?? DecodeString(852, 16217, 19);        }
        public static string LocalizedText853()
        {
// 16236 + 31 = 16267, where 854 begins.
return Entries[853] ?? DecodeString(853, 16236, 31);        }
        public static string LocalizedText854()
        {
return Entries[854] ?? DecodeString(854, 16267, 22);        }
        public static string LocalizedText855()
        {
return Entries[855] ?? DecodeString(855, 16289, 32);        }
        public static string LocalizedText856()
        {
return Entries[856] ?? DecodeString(856, 16321, 14);        }
        public static string LocalizedText857()
        {
return Entries[857] ?? DecodeString(857, 16335, 29);        }
        public static string LocalizedText858()
        {
return Entries[858] ?? DecodeString(858, 16364, 16);        }
        public static string LocalizedText859()
        {
return Entries[859] ?? DecodeString(859, 16380, 9);        }
        public static string LocalizedText860()
        {
// 16389 + 49 = 16438, then 861 adds 46 to reach 16484.
return Entries[860] ?? DecodeString(860, 16389, 49);        }
        public static string LocalizedText861()
        {
return Entries[861] ?? DecodeString(861, 16438, 46);        }
        public static string LocalizedText862()
        {
return Entries[862] ?? DecodeString(862, 16484, 25);        }
        public static string LocalizedText863()
        {
return Entries[863] ?? DecodeString(863, 16509, 7);        }
        public static string LocalizedText864()
        {
return Entries[864] ?? DecodeString(864, 16516, 13);        }
        public static string LocalizedText865()
        {
return Entries[865] ?? DecodeString(865, 16529, 20);        }
        public static string LocalizedText866()
        {
// 16549 + 4 = 16553, handed to 867.
return Entries[866] ?? DecodeString(866, 16549, 4);        }
        public static string LocalizedText867()
        {
return Entries[867] ?? DecodeString(867, 16553, 7);        }
        public static string LocalizedText868()
        {
return Entries[868] ?? DecodeString(868, 16560, 12);        }
        public static string LocalizedText869()
        {
return Entries[869] ?? DecodeString(869, 16572, 8);        }
        public static string LocalizedText870()
        {
return Entries[870] ?? DecodeString(870, 16580, 6);        }
        public static string LocalizedText871()
        {
return Entries[871] ?? DecodeString(871, 16586, 10);        }
        public static string LocalizedText872()
        {
// 16596 + 18 = 16614, the start of 873.
return Entries[872] ?? DecodeString(872, 16596, 18);        }
        public static string LocalizedText873()
        {
return Entries[873] ?? DecodeString(873, 16614, 9);        }
        public static string LocalizedText874()
        {
return Entries[874] ?? DecodeString(874, 16623, 11);        }
        public static string LocalizedText875()
        {
return Entries[875] ?? DecodeString(875, 16634, 10);        }
        public static string LocalizedText876()
        {
return Entries[876] ?? DecodeString(876, 16644, 18);        }
        public static string LocalizedText877()
        {
return Entries[877] ?? DecodeString(877, 16662, 13);        }
        public static string LocalizedText878()
        {
// 16675 + 21 = 16696.
return Entries[878] ?? DecodeString(878, 16675, 21);        }
        public static string LocalizedText879()
        {
return Entries[879] ?? DecodeString(879, 16696, 8);        }
        public static string LocalizedText880()
        {
return Entries[880] ?? DecodeString(880, 16704, 18);        }
        public static string LocalizedText881()
        {
return Entries[881] ?? DecodeString(881, 16722, 19);        }
        public static string LocalizedText882()
        {
return Entries[882] ?? DecodeString(882, 16741, 16);        }
        public static string LocalizedText883()
        {
return Entries[883] ?? DecodeString(883, 16757, 14);        }
        public static string LocalizedText884()
        {
return Entries[884] ?? DecodeString(884, 16771, 11);        }
        public static string LocalizedText885()
        {
// 16782 + 20 = 16802, 886's second argument.
return Entries[885] ?? DecodeString(885, 16782, 20);        }
        public static string LocalizedText886()
        {
return Entries[886] ?? DecodeString(886, 16802, 14);        }
        public static string LocalizedText887()
        {
return Entries[887] ?? DecodeString(887, 16816, 6);        }
        public static string LocalizedText888()
        {
return Entries[888] ?? DecodeString(888, 16822, 20);        }
        public static string LocalizedText889()
        {
return Entries[889] ?? DecodeString(889, 16842, 11);        }
        public static string LocalizedText890()
        {
// 16853 + 29 = 16882, where 891 begins.
return Entries[890] ?? DecodeString(890, 16853, 29);        }
        public static string LocalizedText891()
        {
return Entries[891] ?? DecodeString(891, 16882, 6);        }
        public static string LocalizedText892()
        {
return Entries[892] ?? DecodeString(892, 16888, 15);        }
        public static string LocalizedText893()
        {
return Entries[893] ?? DecodeString(893, 16903, 11);        }
        public static string LocalizedText894()
        {
// 16914 + 38 = 16952, the start of 895.
return Entries[894] ?? DecodeString(894, 16914, 38);        }
        public static string LocalizedText895()
        {
return Entries[895] ?? DecodeString(895, 16952, 26);        }
        public static string LocalizedText896()
        {
return Entries[896] ?? DecodeString(896, 16978, 21);        }
        public static string LocalizedText897()
        {
return Entries[897] ?? DecodeString(897, 16999, 3);        }
        public static string LocalizedText898()
        {
// A step of 90 moves the run from 17002 to 17092, where 899 starts.
return Entries[898] ?? DecodeString(898, 17002, 90);        }
        public static string LocalizedText899()
        {
return Entries[899] ?? DecodeString(899, 17092, 13);        }
        public static string LocalizedText900()
        {
return Entries[900] ?? DecodeString(900, 17105, 24);        }
        public static string LocalizedText901()
        {
return Entries[901] ?? DecodeString(901, 17129, 20);        }
        public static string LocalizedText902()
        {
// 17149 + 9 = 17158, matching 903.
return Entries[902] ?? DecodeString(902, 17149, 9);        }
        public static string LocalizedText903()
        {
return Entries[903] ?? DecodeString(903, 17158, 16);        }
        public static string LocalizedText904()
        {
return Entries[904] ?? DecodeString(904, 17174, 5);        }
        public static string LocalizedText905()
        {
return Entries[905] ?? DecodeString(905, 17179, 4);        }
        public static string LocalizedText906()
        {
return Entries[906] ?? DecodeString(906, 17183, 10);        }
        public static string LocalizedText907()
        {
// 17193 + 60 = 17253. 908 then steps by 3 to 17256.
return Entries[907] ?? DecodeString(907, 17193, 60);        }
        public static string LocalizedText908()
        {
return Entries[908] ?? DecodeString(908, 17253, 3);        }
        public static string LocalizedText909()
        {
return Entries[909] ?? DecodeString(909, 17256, 16);        }
        public static string LocalizedText910()
        {
// 17272 + 46 = 17318, the start of 911.
return Entries[910] ?? DecodeString(910, 17272, 46);        }
        public static string LocalizedText911()
        {
return Entries[911] ?? DecodeString(911, 17318, 22);        }
        public static string LocalizedText912()
        {
return Entries[912] ?? DecodeString(912, 17340, 10);        }
        public static string LocalizedText913()
        {
return Entries[913] ?? DecodeString(913, 17350, 16);        }
        public static string LocalizedText914()
        {
// A step of 152 takes the run from 17366 to 17518, and 915 starts there.
return Entries[914] ?? DecodeString(914, 17366, 152);        }
        public static string LocalizedText915()
        {
return Entries[915] ?? DecodeString(915, 17518, 15);        }
        public static string LocalizedText916()
        {
return Entries[916] ?? DecodeString(916, 17533, 9);        }
        public static string LocalizedText917()
        {
return Entries[917] ?? DecodeString(917, 17542, 6);        }
        public static string LocalizedText918()
        {
return Entries[918] ?? DecodeString(918, 17548, 7);        }
        public static string LocalizedText919()
        {
return Entries[919] ?? DecodeString(919, 17555, 12);        }
        public static string LocalizedText920()
        {
// 17567 + 6 = 17573.
return Entries[920] ?? DecodeString(920, 17567, 6);        }
        public static string LocalizedText921()
        {
return Entries[921] ?? DecodeString(921, 17573, 12);        }
        public static string LocalizedText922()
        {
return Entries[922] ?? DecodeString(922, 17585, 14);        }
        public static string LocalizedText923()
        {
return Entries[923] ?? DecodeString(923, 17599, 11);        }
        public static string LocalizedText924()
        {
return Entries[924] ?? DecodeString(924, 17610, 9);        }
        public static string LocalizedText925()
        {
return Entries[925] ?? DecodeString(925, 17619, 11);        }
        public static string LocalizedText926()
        {
return Entries[926] ?? DecodeString(926, 17630, 10);        }
        public static string LocalizedText927()
        {
return Entries[927] ?? DecodeString(927, 17640, 11);        }
        public static string LocalizedText928()
        {
return Entries[928] ?? DecodeString(928, 17651, 15);        }
        public static string LocalizedText929()
        {
// 17666 + 48 = 17714, the start of 930.
return Entries[929] ?? DecodeString(929, 17666, 48);        }
        public static string LocalizedText930()
        {
// 17714 + 100 = 17814, where 931 begins.
return Entries[930] ?? DecodeString(930, 17714, 100);        }
        public static string LocalizedText931()
        {
// 17814 + 116 = 17930, 932's second argument. Together 929–931 span 48 + 100 + 116 = 264 from
// 17666.
return Entries[931] ?? DecodeString(931, 17814, 116);        }
        public static string LocalizedText932()
        {
return Entries[932] ?? DecodeString(932, 17930, 5);        }
        public static string LocalizedText933()
        {
return Entries[933] ?? DecodeString(933, 17935, 34);        }
        public static string LocalizedText934()
        {
return Entries[934] ?? DecodeString(934, 17969, 12);        }
        public static string LocalizedText935()
        {
return Entries[935] ?? DecodeString(935, 17981, 20);        }
        public static string LocalizedText936()
        {
// Repeats 935's third argument of 20: 18001 + 20 = 18021. Equal third arguments still give
// distinct starts because the run keeps advancing.
return Entries[936] ?? DecodeString(936, 18001, 20);        }
        public static string LocalizedText937()
        {
return Entries[937] ?? DecodeString(937, 18021, 7);        }
        public static string LocalizedText938()
        {
return Entries[938] ?? DecodeString(938, 18028, 5);        }
        public static string LocalizedText939()
        {
return Entries[939] ?? DecodeString(939, 18033, 15);        }
        public static string LocalizedText940()
        {
return Entries[940] ?? DecodeString(940, 18048, 7);        }
        public static string LocalizedText941()
        {
return Entries[941] ?? DecodeString(941, 18055, 5);        }
        public static string LocalizedText942()
        {
return Entries[942] ?? DecodeString(942, 18060, 10);        }
        public static string LocalizedText943()
        {
return Entries[943] ?? DecodeString(943, 18070, 12);        }
        public static string LocalizedText944()
        {
// 450 is the second-largest third argument in the file. 18082 + 450 = 18532 is where 945 starts.
return Entries[944] ?? DecodeString(944, 18082, 450);        }
        public static string LocalizedText945()
        {
return Entries[945] ?? DecodeString(945, 18532, 16);        }
        public static string LocalizedText946()
        {
return Entries[946] ?? DecodeString(946, 18548, 11);        }
        public static string LocalizedText947()
        {
return Entries[947] ?? DecodeString(947, 18559, 6);        }
        public static string LocalizedText948()
        {
// 947 and 948 both pass 6: 18559 + 6 = 18565, then 18565 + 6 = 18571.
return Entries[948] ?? DecodeString(948, 18565, 6);        }
        public static string LocalizedText949()
        {
return Entries[949] ?? DecodeString(949, 18571, 11);        }
        public static string LocalizedText950()
        {
// 18582 + 35 = 18617, the start of 951.
return Entries[950] ?? DecodeString(950, 18582, 35);        }
        public static string LocalizedText951()
        {
return Entries[951] ?? DecodeString(951, 18617, 24);        }
        public static string LocalizedText952()
        {
return Entries[952] ?? DecodeString(952, 18641, 11);        }
        public static string LocalizedText953()
        {
return Entries[953] ?? DecodeString(953, 18652, 15);        }
        public static string LocalizedText954()
        {
return Entries[954] ?? DecodeString(954, 18667, 12);        }
        public static string LocalizedText955()
        {
return Entries[955] ?? DecodeString(955, 18679, 14);        }
        public static string LocalizedText956()
        {
return Entries[956] ?? DecodeString(956, 18693, 10);        }
        public static string LocalizedText957()
        {
return Entries[957] ?? DecodeString(957, 18703, 4);        }
        public static string LocalizedText958()
        {
return Entries[958] ?? DecodeString(958, 18707, 16);        }
        public static string LocalizedText959()
        {
return Entries[959] ?? DecodeString(959, 18723, 22);        }
        public static string LocalizedText960()
        {
return Entries[960] ?? DecodeString(960, 18745, 8);        }
        public static string LocalizedText961()
        {
// 18753 + 95 = 18848, where 962 starts.
return Entries[961] ?? DecodeString(961, 18753, 95);        }
        public static string LocalizedText962()
        {
return Entries[962] ?? DecodeString(962, 18848, 54);        }
        public static string LocalizedText963()
        {
return Entries[963] ?? DecodeString(963, 18902, 52);        }
        public static string LocalizedText964()
        {
// Same step as 961: 18954 + 95 = 19049, the start of 965.
return Entries[964] ?? DecodeString(964, 18954, 95);        }
        public static string LocalizedText965()
        {
return Entries[965] ?? DecodeString(965, 19049, 24);        }
        public static string LocalizedText966()
        {
return Entries[966] ?? DecodeString(966, 19073, 29);        }
        public static string LocalizedText967()
        {
// 19102 + 3 = 19105. 969 also steps by 3, from 19114 to 19117.
return Entries[967] ?? DecodeString(967, 19102, 3);        }
        public static string LocalizedText968()
        {
return Entries[968] ?? DecodeString(968, 19105, 9);        }
        public static string LocalizedText969()
        {
return Entries[969] ?? DecodeString(969, 19114, 3);        }
        public static string LocalizedText970()
        {
return Entries[970] ?? DecodeString(970, 19117, 20);        }
        public static string LocalizedText971()
        {
// 19137 + 44 = 19181, the start of 972.
return Entries[971] ?? DecodeString(971, 19137, 44);        }
        public static string LocalizedText972()
        {
return Entries[972] ?? DecodeString(972, 19181, 14);        }
        public static string LocalizedText973()
        {
return Entries[973] ?? DecodeString(973, 19195, 11);        }
        public static string LocalizedText974()
        {
return Entries[974] ?? DecodeString(974, 19206, 12);        }
        public static string LocalizedText975()
        {
return Entries[975] ?? DecodeString(975, 19218, 27);        }
        public static string LocalizedText976()
        {
return Entries[976] ?? DecodeString(976, 19245, 15);        }
        public static string LocalizedText977()
        {
return Entries[977] ?? DecodeString(977, 19260, 7);        }
        public static string LocalizedText978()
        {
return Entries[978] ?? DecodeString(978, 19267, 6);        }
        public static string LocalizedText979()
        {
return Entries[979] ?? DecodeString(979, 19273, 14);        }
        public static string LocalizedText980()
        {
// 19287 + 46 = 19333, matching 981.
return Entries[980] ?? DecodeString(980, 19287, 46);        }
        public static string LocalizedText981()
        {
return Entries[981] ?? DecodeString(981, 19333, 11);        }
        public static string LocalizedText982()
        {
return Entries[982] ?? DecodeString(982, 19344, 36);        }
        public static string LocalizedText983()
        {
return Entries[983] ?? DecodeString(983, 19380, 5);        }
        public static string LocalizedText984()
        {
return Entries[984] ?? DecodeString(984, 19385, 29);        }
        public static string LocalizedText985()
        {
return Entries[985] ?? DecodeString(985, 19414, 10);        }
        public static string LocalizedText986()
        {
return Entries[986] ?? DecodeString(986, 19424, 11);        }
        public static string LocalizedText987()
        {
// 19435 + 56 = 19491, then 988 adds 42 to reach 19533.
return Entries[987] ?? DecodeString(987, 19435, 56);        }
        public static string LocalizedText988()
        {
return Entries[988] ?? DecodeString(988, 19491, 42);        }
        public static string LocalizedText989()
        {
return Entries[989] ?? DecodeString(989, 19533, 5);        }
        public static string LocalizedText990()
        {
return Entries[990] ?? DecodeString(990, 19538, 18);        }
        public static string LocalizedText991()
        {
// 19556 + 14 = 19570, which 992 takes as its start.
return Entries[991] ?? DecodeString(991, 19556, 14);        }
        public static string LocalizedText992()
        {
// 988 is the largest third argument in the file: 19570 + 988 = 20558, the start of 993. About one
// eighth of the run's 7578 total, since 20952 − 13374 = 7578, lies in this single entry.
return Entries[992] ?? DecodeString(992, 19570, 988);        }
        public static string LocalizedText993()
        {
return Entries[993] ?? DecodeString(993, 20558, 9);        }
        public static string LocalizedText994()
        {
return Entries[994] ?? DecodeString(994, 20567, 3);        }
        public static string LocalizedText995()
        {
return Entries[995] ?? DecodeString(995, 20570, 9);        }
        public static string LocalizedText996()
        {
return Entries[996] ?? DecodeString(996, 20579, 8);        }
        public static string LocalizedText997()
        {
// 20587 + 11 = 20598, where 998 starts.
return Entries[997] ?? DecodeString(997, 20587, 11);        }
        public static string LocalizedText998()
        {
return Entries[998] ?? DecodeString(998, 20598, 17);        }
        public static string LocalizedText999()
        {
return Entries[999] ?? DecodeString(999, 20615, 26);        }
        public static string LocalizedText1000()
        {
// 20641 + 61 = 20702, matching 1001.
return Entries[1000] ?? DecodeString(1000, 20641, 61);        }
        public static string LocalizedText1001()
        {
return Entries[1001] ?? DecodeString(1001, 20702, 15);        }
        public static string LocalizedText1002()
        {
return Entries[1002] ?? DecodeString(1002, 20717, 20);        }
        public static string LocalizedText1003()
        {
// 1003, 1004 and 1005 each pass 3, so their starts step 20737, 20740, 20743 and the run reaches
// 20746 for 1006.
return Entries[1003] ?? DecodeString(1003, 20737, 3);        }
        public static string LocalizedText1004()
        {
return Entries[1004] ?? DecodeString(1004, 20740, 3);        }
        public static string LocalizedText1005()
        {
return Entries[1005] ?? DecodeString(1005, 20743, 3);        }
        public static string LocalizedText1006()
        {
return Entries[1006] ?? DecodeString(1006, 20746, 4);        }
        public static string LocalizedText1007()
        {
// 20750 + 25 = 20775, the start of 1008.
return Entries[1007] ?? DecodeString(1007, 20750, 25);        }
        public static string LocalizedText1008()
        {
return Entries[1008] ?? DecodeString(1008, 20775, 19);        }
        public static string LocalizedText1009()
        {
return Entries[1009] ?? DecodeString(1009, 20794, 30);        }
        public static string LocalizedText1010()
        {
return Entries[1010] ?? DecodeString(1010, 20824, 14);        }
        public static string LocalizedText1011()
        {
return Entries[1011] ?? DecodeString(1011, 20838, 8);        }
        public static string LocalizedText1012()
        {
return Entries[1012] ?? DecodeString(1012, 20846, 6);        }
        public static string LocalizedText1013()
        {
return Entries[1013] ?? DecodeString(1013, 20852, 9);        }
        public static string LocalizedText1014()
        {
return Entries[1014] ?? DecodeString(1014, 20861, 6);        }
        public static string LocalizedText1015()
        {
// 20867 + 32 = 20899, where 1016 begins, and 1016 adds 30 to reach 20929.
return Entries[1015] ?? DecodeString(1015, 20867, 32);        }
        public static string LocalizedText1016()
        {
return Entries[1016] ?? DecodeString(1016, 20899, 30);        }
        public static string LocalizedText1017()
        {
// 20929 + 14 = 20943, which 1018 uses as its start.
return Entries[1017] ?? DecodeString(1017, 20929, 14);        }
        /// <summary>
        /// Last entry of the advancing run. Its range is the final piece before every later call in
        /// this file restarts from 20952.
        /// </summary>
        public static string LocalizedText1018()
        {
// The range this entry covers ends at 20943 + 9 = 20952.
return Entries[1018] ?? DecodeString(1018, 20943, 9);        }
        /// <summary>
        /// This accessor and every one after it keep the same shape. The slot index and
        /// DecodeString's first argument are still equal, but the second and third arguments no
        /// longer advance.
        /// </summary>
        public static string r()
        {
// The second argument 20952 is where 1018's range ends, and the third is 0, so this call adds
// nothing to the run. All calls from here on differ only in their first argument.
return Entries[1019] ?? DecodeString(1019, 20952, 0);        }
        public static string aB()
        {
// Same 20952 and 0 as 1019. Only the first argument, 1020, sets this call apart from its
// neighbours.
return Entries[1020] ?? DecodeString(1020, 20952, 0);        }
        public static string aV()
        {
return Entries[1021] ?? DecodeString(1021, 20952, 0);        }
        public static string av()
        {
return Entries[1022] ?? DecodeString(1022, 20952, 0);        }
        public static string SentinelOfflinePrefix()
        {
// Uses the same pattern as the other accessors from 1019 on: it returns Entries[1023] when
// non-null, otherwise DecodeString(1023, 20952, 0).
return Entries[1023] ?? DecodeString(1023, 20952, 0);        }
        public static string SentinelOfflineSuffix()
        {
return Entries[1024] ?? DecodeString(1024, 20952, 0);        }
        public static string NoticeSeparator()
        {
// The third argument is 0, as for every entry from 1019 to 1077. Its fallback therefore takes
// nothing from the run that 749–1018 use.
return Entries[1025] ?? DecodeString(1025, 20952, 0);        }
        public static string MissingConfigurationMessage()
        {
return Entries[1026] ?? DecodeString(1026, 20952, 0);        }
        public static string TitleWithConfigurationFormat()
        {
return Entries[1027] ?? DecodeString(1027, 20952, 0);        }
        public static string DefaultWindowTitle()
        {
// Slot 1028 and first argument 1028 stay paired, following the same rule as the rest of the file.
return Entries[1028] ?? DecodeString(1028, 20952, 0);        }
        public static string OpenFileQuestion()
        {
return Entries[1029] ?? DecodeString(1029, 20952, 0);        }
        public static string CancelLabel()
        {
return Entries[1030] ?? DecodeString(1030, 20952, 0);        }
        public static string OpenInNewWindowLabel()
        {
return Entries[1031] ?? DecodeString(1031, 20952, 0);        }
        public static string ReplaceSessionLabel()
        {
// Like its neighbours, this call passes 20952 and 0, so a non-null Entries[1032] is the only way
// it returns without calling DecodeString.
return Entries[1032] ?? DecodeString(1032, 20952, 0);        }
        public static string InvalidAddressMessage()
        {
return Entries[1033] ?? DecodeString(1033, 20952, 0);        }
        public static string CannotOpenFilePrefix()
        {
return Entries[1034] ?? DecodeString(1034, 20952, 0);        }
        public static string CannotOpenFileSuffix()
        {
return Entries[1035] ?? DecodeString(1035, 20952, 0);        }
        public static string CollectedDataFileName()
        {
// Entries 1036 to 1038 all call DecodeString with 20952 and 0. Their fallbacks are told apart only
// by 1036, 1037 and 1038.
return Entries[1036] ?? DecodeString(1036, 20952, 0);        }
        public static string SnapshotFileName()
        {
return Entries[1037] ?? DecodeString(1037, 20952, 0);        }
        public static string SessionFileExtension()
        {
return Entries[1038] ?? DecodeString(1038, 20952, 0);        }
        public static string SavingLabel()
        {
return Entries[1039] ?? DecodeString(1039, 20952, 0);        }
        public static string TextFileExtension()
        {
return Entries[1040] ?? DecodeString(1040, 20952, 0);        }
        public static string fk()
        {
// The first argument and slot are 1041. The other two arguments repeat the shared 20952 and 0.
return Entries[1041] ?? DecodeString(1041, 20952, 0);        }
        public static string Bg()
        {
return Entries[1042] ?? DecodeString(1042, 20952, 0);        }
        public static string fL()
        {
return Entries[1043] ?? DecodeString(1043, 20952, 0);        }
        public static string fl()
        {
return Entries[1044] ?? DecodeString(1044, 20952, 0);        }
        public static string q()
        {
return Entries[1045] ?? DecodeString(1045, 20952, 0);        }
        public static string fB()
        {
return Entries[1046] ?? DecodeString(1046, 20952, 0);        }
        public static string Fz()
        {
return Entries[1047] ?? DecodeString(1047, 20952, 0);        }
        public static string Q()
        {
// Index 1048 fills both the slot and the first argument. The remaining arguments are the shared
// 20952 and 0.
return Entries[1048] ?? DecodeString(1048, 20952, 0);        }
        public static string J()
        {
return Entries[1049] ?? DecodeString(1049, 20952, 0);        }
        public static string K()
        {
return Entries[1050] ?? DecodeString(1050, 20952, 0);        }
        public static string S()
        {
return Entries[1051] ?? DecodeString(1051, 20952, 0);        }
        public static string s()
        {
return Entries[1052] ?? DecodeString(1052, 20952, 0);        }
        public static string T()
        {
return Entries[1053] ?? DecodeString(1053, 20952, 0);        }
        public static string t()
        {
return Entries[1054] ?? DecodeString(1054, 20952, 0);        }
        public static string U()
        {
return Entries[1055] ?? DecodeString(1055, 20952, 0);        }
        public static string u()
        {
// Slot and first argument 1056 are paired as elsewhere. The fallback call is otherwise identical
// to those of 1019–1077.
return Entries[1056] ?? DecodeString(1056, 20952, 0);        }
        public static string V()
        {
return Entries[1057] ?? DecodeString(1057, 20952, 0);        }
        public static string v()
        {
return Entries[1058] ?? DecodeString(1058, 20952, 0);        }
        public static string W()
        {
return Entries[1059] ?? DecodeString(1059, 20952, 0);        }
        public static string w()
        {
return Entries[1060] ?? DecodeString(1060, 20952, 0);        }
        public static string X()
        {
return Entries[1061] ?? DecodeString(1061, 20952, 0);        }
        public static string x()
        {
return Entries[1062] ?? DecodeString(1062, 20952, 0);        }
        public static string Y()
        {
return Entries[1063] ?? DecodeString(1063, 20952, 0);        }
        public static string y()
        {
return Entries[1064] ?? DecodeString(1064, 20952, 0);        }
        public static string Z()
        {
// 1065 follows the same pattern: the slot is read first, and DecodeString(1065, 20952, 0) runs
// only when that slot is null.
return Entries[1065] ?? DecodeString(1065, 20952, 0);        }
        public static string z()
        {
return Entries[1066] ?? DecodeString(1066, 20952, 0);        }
        public static string aA()
        {
return Entries[1067] ?? DecodeString(1067, 20952, 0);        }
        public static string SentinelLinkTitle()
        {
// The slot index continues one past 1067 with no gaps, so indexes 749 to 1077 are each used
// exactly once in this file.
return Entries[1068] ?? DecodeString(1068, 20952, 0);        }
        public static string SentinelLinkMessage()
        {
return Entries[1069] ?? DecodeString(1069, 20952, 0);        }
        public static string CopyLinkButton()
        {
return Entries[1070] ?? DecodeString(1070, 20952, 0);        }
        public static string ExternalLinkPrefix()
        {
return Entries[1071] ?? DecodeString(1071, 20952, 0);        }
        public static string HostedControlMissingError()
        {
// Returns Entries[1072], or the DecodeString result for 1072 with 20952 and 0 when the slot is
// null.
return Entries[1072] ?? DecodeString(1072, 20952, 0);        }
        public static string TitleAttribute()
        {
return Entries[1073] ?? DecodeString(1073, 20952, 0);        }
        public static string TextInputType()
        {
return Entries[1074] ?? DecodeString(1074, 20952, 0);        }
        public static string ValueAttribute()
        {
return Entries[1075] ?? DecodeString(1075, 20952, 0);        }
        public static string ValueAttributeKey()
        {
// 1076 immediately follows 1075 in both the slot and the first argument. The second and third
// arguments stay at 20952 and 0.
return Entries[1076] ?? DecodeString(1076, 20952, 0);        }
        public static string CheckedAttribute()
        {
// Last accessor in the file. 1077 is the highest index used here, so this call reads the furthest
// Entries slot any method in the file touches.
return Entries[1077] ?? DecodeString(1077, 20952, 0);        }
    }
}
