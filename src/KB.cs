/*
 * Static rule tables for the design checks. A nominal diameter maps to one of 13 size ranges up to
 * 500 mm, and that range gives a name and an IT6/IT7 tolerance in um. A fit code is graded against
 * a row chosen by bearing role and load, or by general purpose, and the first code in the row is
 * the recommendation. A contact material is graded by keyword tiers, and part names are sorted
 * into seals and standard parts by keyword. SegIndex feeds SegName and ItTol, both fit judges
 * share Judge, and the material and name checks share ContainsAny; all data is read-only, so calls
 * need no order.
 */
using System;
using System.Collections.Generic;

namespace DorvoRia.Core
{
    /// <summary>检查规则表: 尺寸段/标准公差(GB/T 1800.1)、轴承配合(GB/T 275)、优先配合(GB/T 1801)、GMP 材料、零件名称识别</summary>
    public static class KB
    {
        // ---------------- 尺寸段与标准公差 ----------------
        private static readonly double[] SegUpper = { 3, 6, 10, 18, 30, 50, 80, 120, 180, 250, 315, 400, 500 };
        /// <summary>
        /// Index-aligned with SegUpper: entry i is the IT6 tolerance in um for range i, e.g. range
        /// 4 (&gt;30~50) gives 16.
        /// </summary>
        private static readonly int[] IT6 = { 6, 8, 9, 11, 13, 16, 19, 22, 25, 29, 32, 36, 40 };
        /// <summary>
        /// Same layout for IT7: range 4 gives 25 and range 0 (≤3) gives 10.
        /// </summary>
        private static readonly int[] IT7 = { 10, 12, 15, 18, 21, 25, 30, 35, 40, 46, 52, 57, 63 };

        /// <summary>公称尺寸所在尺寸段, 超过 500mm 返回 -1</summary>
        public static int SegIndex(double diaMM)
        {
            // Upper bounds are inclusive: 3 gives 0, 3.01 gives 1 and 500 gives 12; zero and
            // negative values fall into range 0, and NaN, failing every comparison, gives -1.
            for (int i = 0; i < SegUpper.Length; i++) if (diaMM <= SegUpper[i]) return i;
            return -1;
        }

        /// <summary>
        /// Builds the name from the previous and current upper bounds, so 4 gives "&gt;30~50" and
        /// 12 gives "&gt;400~500"; seg must be 0 to 12, as -1 from SegIndex would read SegUpper[-2]
        /// and throw.
        /// </summary>
        public static string SegName(int seg)
        {
            return seg == 0 ? "≤3" : ">" + SegUpper[seg - 1] + "~" + SegUpper[seg];
        }

        /// <summary>标准公差 um (IT6/IT7), 其他等级返回 -1</summary>
        public static int ItTol(int grade, int seg)
        {
            // Grades other than 6 and 7 return -1 before seg is used; for 6 and 7 a seg outside 0
            // to 12 throws.
            int[] t = grade == 6 ? IT6 : grade == 7 ? IT7 : null;
            return t == null ? -1 : t[seg];
        }

        public static string RaSuggest(string role)
        {
            // 轴颈 is tested first, so a role naming both parts gets the journal value; a null role
            // throws.
            if (role.Contains("轴颈")) return "轴颈 Ra0.4~0.8";
            if (role.Contains("座孔")) return "座孔 Ra0.8~1.6";
            return "一般配合面 Ra1.6";
        }

        // ---------------- 配合判定 ----------------
        private static readonly string[] LoadNames = { "轻载", "中载", "重载", "特重/冲击载荷" };
        private static readonly string[] PurposeNames = { "滑动", "定位", "传动", "过盈连接" };

        // 每项: 推荐代码 + 可接受代码
        private static readonly Dictionary<string, string[][]> BearingFits = new Dictionary<string, string[][]>
        {
            { "轴承-轴颈(旋转)", new[] { new[] { "js6", "j6", "k6" }, new[] { "k6", "k5", "m5", "m6", "js6" }, new[] { "n6", "m6", "p6" }, new[] { "p6", "n6", "r6" } } },
            { "轴承-轴颈(固定)", new[] { new[] { "h6", "g6", "js6", "j6" }, new[] { "h6", "g6", "js6", "j6" }, new[] { "h6", "g6", "js6", "j6" }, new[] { "h6", "g6", "js6", "j6" } } },
            { "轴承-座孔(外圈固定)", new[] { new[] { "H7", "G7", "J7", "JS7" }, new[] { "H7", "G7", "J7", "JS7" }, new[] { "H7", "G7", "J7", "JS7" }, new[] { "J7", "JS7", "H7", "K7" } } },
            { "轴承-座孔(外圈旋转)", new[] { new[] { "M7", "K7", "N7" }, new[] { "N7", "M7", "P7" }, new[] { "P7", "N7" }, new[] { "P7", "N7" } } }
        };

        /// <summary>
        /// Row purpose-1 lists the recommended fit first and the acceptable ones after it; a code
        /// can sit in more than one row, e.g. H7/k6 is acceptable for 定位 and recommended for 传动.
        /// </summary>
        private static readonly string[][] GeneralFits =
        {
            new[] { "H7/g6", "H8/f7", "H7/f7", "H9/d9" },
            new[] { "H7/h6", "H7/js6", "H7/k6", "H8/h7" },
            new[] { "H7/k6", "H7/m6", "H7/n6", "H7/js6" },
            new[] { "H7/p6", "H7/r6", "H7/s6", "H7/u6" }
        };

        /// <summary>轴承配合判定 (GB/T 275), load 1~4: 合理 / 可接受 / 未通过</summary>
        public static string FitJudge(string code, string role, int load, out string recommend, out string basis)
        {
            // An unknown role throws KeyNotFoundException and a load outside 1 to 4 throws
            // IndexOutOfRangeException.
            string[] fits = BearingFits[role][load - 1];
            // For 轴承-轴颈(旋转) at load 2 this ends "中载推荐 k6, 可选 k5/m5/m6/js6"; the join starts at
            // index 1 to leave out the recommended code.
            basis = "GB/T 275 滚动轴承配合: " + role + ", " + LoadNames[load - 1] + "推荐 " + fits[0] + ", 可选 " + string.Join("/", fits, 1, fits.Length - 1);
            return Judge(code, fits, out recommend);
        }

        /// <summary>一般孔轴配合判定 (GB/T 1801 优先配合), purpose 1~4: 合理 / 可接受 / 未通过</summary>
        public static string GeneralFitJudge(string code, int purpose, out string recommend, out string basis)
        {
            // A purpose outside 1 to 4 throws IndexOutOfRangeException.
            string[] fits = GeneralFits[purpose - 1];
            basis = "GB/T 1801 优先配合: " + PurposeNames[purpose - 1] + "推荐 " + fits[0] + ", 可选 " + string.Join("/", fits, 1, fits.Length - 1);
            return Judge(code, fits, out recommend);
        }

        private static string Judge(string code, string[] fits, out string recommend)
        {
            // recommend is fits[0] whatever the verdict, so callers get it even on a pass.
            recommend = fits[0];
            // Only outer whitespace and inner ASCII spaces are removed; case is kept, so "H7 / g6"
            // matches H7/g6 but "K6" never matches k6.
            code = code.Trim().Replace(" ", "");
            if (code == fits[0]) return "合理";
            // Index 0 was handled above, so any later position gives 可接受 and a miss (-1) gives
            // 未通过.
            return Array.IndexOf(fits, code) > 0 ? "可接受" : "未通过";
        }

        // ---------------- GMP 材料 ----------------
        private static readonly string[] Grade316L = { "316L", "S31603", "022CR17NI12MO2" };
        private static readonly string[] Grade304316 = { "304", "S30408", "S30403", "06CR19NI10", "022CR19NI10", "316", "S31608", "06CR17NI12MO2" };
        private static readonly string[] OtherHygienic = { "不锈钢", "STAINLESS", "SUS", "PTFE", "PEEK", "UHMW" };

        /// <summary>物料接触材料判定: 合理 / 可接受 / 警告 / 未通过</summary>
        public static string GmpMaterialJudge(string material, out string detail, out string advice)
        {
            // Null becomes empty, and spaces and hyphens are dropped, so "UHMW-PE" becomes
            // "UHMWPE" and still contains UHMW.
            string m = (material ?? "").ToUpper().Replace(" ", "").Replace("-", "");
            // The default test takes the raw argument, not m, and runs before any keyword tier.
            if (AppState.IsDefaultMaterial(material))
            {
                detail = "材料未指定或为默认"; advice = "直接接触物料必须用卫生级不锈钢(316L)";
                return "未通过";
            }
            // Tier order matters: "316L" also contains "316", so it must be tested before
            // Grade304316, and "不锈钢 S31603" lands here despite also holding 不锈钢.
            if (ContainsAny(m, Grade316L))
            {
                detail = "316L 卫生级不锈钢, 符合 GMP 接触要求"; advice = "";
                return "合理";
            }
            // "SUS304L" stops here on "304" before SUS in the next tier is reached.
            if (ContainsAny(m, Grade304316))
            {
                detail = "304/316 系不锈钢, 可用于一般接触"; advice = "直接接触物料建议选用 316L";
                return "可接受";
            }
            if (ContainsAny(m, OtherHygienic))
            {
                detail = "其他不锈钢或食品级塑料, 需确认牌号及材质证明"; advice = "直接接触物料建议选用 316L, 塑料件需提供 FDA/食品级证明";
                return "警告";
            }
            detail = "非卫生级材料"; advice = "直接接触物料必须用卫生级不锈钢(316L)";
            return "未通过";
        }

        // ---------------- 零件名称识别 ----------------
        private static readonly string[] SealKeys = { "密封", "O型圈", "O形圈", "O-RING", "垫片", "油封" };
        /// <summary>
        /// Keys are matched as substrings of the upper-cased name, so "gb/t 70.1 M6x20" hits GB and
        /// "圆柱销" hits 销.
        /// </summary>
        private static readonly string[] StdKeys = { "GB", "ISO", "DIN", "螺栓", "螺钉", "螺母", "垫圈", "挡圈", "销", "轴承", "标准件", "外购" };

        public static bool IsSealPartName(string name) { return ContainsAny((name ?? "").ToUpper(), SealKeys); }

        public static bool IsStdPartName(string name) { return ContainsAny((name ?? "").ToUpper(), StdKeys); }

        private static bool ContainsAny(string text, string[] keys)
        {
            // Returns on the first key found; an empty key list gives false.
            foreach (string k in keys) if (text.Contains(k)) return true;
            return false;
        }
    }
}
