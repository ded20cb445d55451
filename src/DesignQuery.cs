/*
 * Answers dimension lookups from two built-in tables: flat-key sizes by shaft-diameter band, and
 * shaft circlip grooves by exact shaft diameter. Query dispatches on the kind to QueryKeyway or
 * QueryCirclip. Each returns a list of item/value/standard/remark rows meant for display, not raw
 * numbers. Misses are reported as rows too, never as exceptions. The keyway path also filters the
 * standard key-length series by the matched band's length range.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DorvoRia.Core
{
    /// <summary>查询结果行</summary>
    public class QueryRow
    {
        /// <summary>项目名称</summary>
        public string Item;
        /// <summary>参数值</summary>
        public string Value;
        /// <summary>引用标准</summary>
        public string Std;
        /// <summary>备注</summary>
        public string Remark;
    }

    /// <summary>设计查询静态类</summary>
    public static class DesignQuery
    {
        /// <summary>
        /// Remark placed on the last row of a successful lookup and on the nearest-size header row.
        /// </summary>
        private const string DISCLAIMER = "参考值, 以最新标准为准";

        // ── 键槽数据 (GB/T 1095 平键规范) ──
        private class KeywayRow
        {
            /// <summary>轴径下限(不含)</summary>
            public double Dmin;
            /// <summary>轴径上限(含)</summary>
            public double Dmax;
            /// <summary>键尺寸 b×h</summary>
            public string KeySize;
            /// <summary>轴槽深 t1</summary>
            public double T1;
            /// <summary>轮毂槽深 t2</summary>
            public double T2;
            /// <summary>键长范围</summary>
            public string LRange;
        }

        /// <summary>
        /// Bands are ascending and contiguous, since each Dmin equals the previous Dmax, so a
        /// diameter falls in at most one band (Dmin exclusive, Dmax inclusive). LRange must stay in
        /// the form "min~max" because QueryKeyway splits it on '~' and parses both halves.
        /// </summary>
        private static readonly KeywayRow[] Keyways = new KeywayRow[]
        {
            new KeywayRow { Dmin = 6, Dmax = 8, KeySize = "2×2", T1 = 1.2, T2 = 1.0, LRange = "6~20" },
            new KeywayRow { Dmin = 8, Dmax = 10, KeySize = "3×3", T1 = 1.8, T2 = 1.4, LRange = "6~36" },
            new KeywayRow { Dmin = 10, Dmax = 12, KeySize = "4×4", T1 = 2.5, T2 = 1.8, LRange = "8~45" },
            new KeywayRow { Dmin = 12, Dmax = 17, KeySize = "5×5", T1 = 3.0, T2 = 2.3, LRange = "10~56" },
            new KeywayRow { Dmin = 17, Dmax = 22, KeySize = "6×6", T1 = 3.5, T2 = 2.8, LRange = "14~70" },
            new KeywayRow { Dmin = 22, Dmax = 30, KeySize = "8×7", T1 = 4.0, T2 = 3.3, LRange = "18~90" },
            new KeywayRow { Dmin = 30, Dmax = 38, KeySize = "10×8", T1 = 5.0, T2 = 3.3, LRange = "22~110" },
            new KeywayRow { Dmin = 38, Dmax = 44, KeySize = "12×8", T1 = 5.0, T2 = 3.3, LRange = "28~140" },
            new KeywayRow { Dmin = 44, Dmax = 50, KeySize = "14×9", T1 = 5.5, T2 = 3.8, LRange = "36~160" },
            new KeywayRow { Dmin = 50, Dmax = 58, KeySize = "16×10", T1 = 6.0, T2 = 4.3, LRange = "45~180" },
            new KeywayRow { Dmin = 58, Dmax = 65, KeySize = "18×11", T1 = 7.0, T2 = 4.4, LRange = "50~200" },
            new KeywayRow { Dmin = 65, Dmax = 75, KeySize = "20×12", T1 = 7.5, T2 = 4.9, LRange = "56~220" },
            new KeywayRow { Dmin = 75, Dmax = 85, KeySize = "22×14", T1 = 9.0, T2 = 5.4, LRange = "63~250" },
            new KeywayRow { Dmin = 85, Dmax = 95, KeySize = "25×14", T1 = 9.0, T2 = 5.4, LRange = "70~280" },
            new KeywayRow { Dmin = 95, Dmax = 110, KeySize = "28×16", T1 = 10.0, T2 = 6.4, LRange = "80~320" },
            new KeywayRow { Dmin = 110, Dmax = 130, KeySize = "32×18", T1 = 11.0, T2 = 7.4, LRange = "90~360" },
            new KeywayRow { Dmin = 130, Dmax = 150, KeySize = "36×20", T1 = 12.0, T2 = 8.4, LRange = "100~400" },
            new KeywayRow { Dmin = 150, Dmax = 170, KeySize = "40×22", T1 = 13.0, T2 = 9.4, LRange = "100~400" },
            new KeywayRow { Dmin = 170, Dmax = 200, KeySize = "45×25", T1 = 15.0, T2 = 10.4, LRange = "110~450" },
            new KeywayRow { Dmin = 200, Dmax = 230, KeySize = "50×28", T1 = 17.0, T2 = 11.4, LRange = "125~500" },
            new KeywayRow { Dmin = 230, Dmax = 260, KeySize = "56×32", T1 = 20.0, T2 = 12.4, LRange = "140~500" },
            new KeywayRow { Dmin = 260, Dmax = 290, KeySize = "63×32", T1 = 20.0, T2 = 12.4, LRange = "160~500" },
            new KeywayRow { Dmin = 290, Dmax = 330, KeySize = "70×36", T1 = 22.0, T2 = 14.4, LRange = "180~500" },
            new KeywayRow { Dmin = 330, Dmax = 380, KeySize = "80×40", T1 = 25.0, T2 = 15.4, LRange = "200~500" },
            new KeywayRow { Dmin = 380, Dmax = 440, KeySize = "90×45", T1 = 28.0, T2 = 17.4, LRange = "220~500" },
            new KeywayRow { Dmin = 440, Dmax = 500, KeySize = "100×50", T1 = 31.0, T2 = 19.5, LRange = "250~500" }
        };

        // ── 键长系列 ──
        private static readonly double[] KeyLenSeries = new double[]
            { 6, 8, 10, 12, 14, 16, 18, 20, 22, 25, 28, 32, 36, 40, 45, 50, 56, 63, 70, 80, 90, 100, 110, 125, 140, 160, 180, 200, 220, 250, 280, 320, 360, 400, 450, 500 };

        // ── 挡圈数据 (GB/T 894.1 A型轴用弹性挡圈) ──
        // D=轴径, OD=挡圈外径, Depth=槽深, SlotW=槽宽 mm
        private class CirclipRow
        {
            /// <summary>轴径 mm</summary>
            public double D;
            /// <summary>挡圈外径 mm</summary>
            public double OD;
            /// <summary>槽深 t mm</summary>
            public double Depth;
            /// <summary>槽宽 m mm</summary>
            public double SlotW;
        }

        /// <summary>
        /// Sorted ascending by D, with gaps such as 23, 27 and 29. Diameters between entries are
        /// not interpolated; they are answered with the nearest smaller and larger rows.
        /// </summary>
        private static readonly CirclipRow[] Circlips = new CirclipRow[]
        {
            new CirclipRow { D = 3, OD = 8.2, Depth = 0.4, SlotW = 0.6 },
            new CirclipRow { D = 4, OD = 9.6, Depth = 0.4, SlotW = 0.6 },
            new CirclipRow { D = 5, OD = 11.0, Depth = 0.5, SlotW = 0.7 },
            new CirclipRow { D = 6, OD = 13.0, Depth = 0.7, SlotW = 0.9 },
            new CirclipRow { D = 7, OD = 14.5, Depth = 0.7, SlotW = 0.9 },
            new CirclipRow { D = 8, OD = 16.0, Depth = 0.7, SlotW = 0.9 },
            new CirclipRow { D = 9, OD = 17.5, Depth = 0.8, SlotW = 1.0 },
            new CirclipRow { D = 10, OD = 19.0, Depth = 0.8, SlotW = 1.0 },
            new CirclipRow { D = 11, OD = 21.0, Depth = 0.8, SlotW = 1.0 },
            new CirclipRow { D = 12, OD = 22.5, Depth = 0.9, SlotW = 1.2 },
            new CirclipRow { D = 13, OD = 24.0, Depth = 0.9, SlotW = 1.2 },
            new CirclipRow { D = 14, OD = 25.5, Depth = 0.9, SlotW = 1.2 },
            new CirclipRow { D = 15, OD = 27.0, Depth = 0.9, SlotW = 1.2 },
            new CirclipRow { D = 16, OD = 28.5, Depth = 1.0, SlotW = 1.2 },
            new CirclipRow { D = 17, OD = 30.0, Depth = 1.0, SlotW = 1.2 },
            new CirclipRow { D = 18, OD = 32.0, Depth = 1.1, SlotW = 1.5 },
            new CirclipRow { D = 19, OD = 33.5, Depth = 1.1, SlotW = 1.5 },
            new CirclipRow { D = 20, OD = 35.0, Depth = 1.1, SlotW = 1.5 },
            new CirclipRow { D = 21, OD = 36.5, Depth = 1.1, SlotW = 1.5 },
            new CirclipRow { D = 22, OD = 38.0, Depth = 1.1, SlotW = 1.5 },
            new CirclipRow { D = 24, OD = 41.0, Depth = 1.2, SlotW = 1.5 },
            new CirclipRow { D = 25, OD = 42.5, Depth = 1.2, SlotW = 1.5 },
            new CirclipRow { D = 26, OD = 44.0, Depth = 1.2, SlotW = 1.5 },
            new CirclipRow { D = 28, OD = 47.0, Depth = 1.3, SlotW = 1.8 },
            new CirclipRow { D = 30, OD = 50.0, Depth = 1.3, SlotW = 1.8 },
            new CirclipRow { D = 32, OD = 53.0, Depth = 1.4, SlotW = 1.8 },
            new CirclipRow { D = 34, OD = 56.0, Depth = 1.4, SlotW = 1.8 },
            new CirclipRow { D = 35, OD = 57.5, Depth = 1.4, SlotW = 1.8 },
            new CirclipRow { D = 36, OD = 59.0, Depth = 1.5, SlotW = 2.0 },
            new CirclipRow { D = 38, OD = 62.0, Depth = 1.5, SlotW = 2.0 },
            new CirclipRow { D = 40, OD = 65.0, Depth = 1.5, SlotW = 2.0 },
            new CirclipRow { D = 42, OD = 68.0, Depth = 1.6, SlotW = 2.0 },
            new CirclipRow { D = 45, OD = 72.0, Depth = 1.6, SlotW = 2.0 },
            new CirclipRow { D = 48, OD = 76.0, Depth = 1.6, SlotW = 2.0 },
            new CirclipRow { D = 50, OD = 79.0, Depth = 1.7, SlotW = 2.5 }
        };

        /// <summary>键槽查询 (内部方法)</summary>
        private static List<QueryRow> QueryKeyway(double d)
        {
            List<QueryRow> rows = new List<QueryRow>();
            KeywayRow match = null;
            // A linear scan takes the first band containing d, which is the only one since the
            // bands are contiguous. Example: d=22 lands in >17~22 (6×6), not >22~30, because the
            // upper bound is inclusive.
            foreach (KeywayRow kw in Keyways)
            {
                if (d > kw.Dmin && d <= kw.Dmax)
                {
                    match = kw;
                    break;
                }
            }
            // No band matched: d is at most 6, above 500 or NaN, and a single explanatory row is
            // returned.
            if (match == null)
            {
                rows.Add(new QueryRow
                {
                    Item = "查询结果", Value = "超出数据范围",
                    Std = "GB/T 1095", Remark = "支持轴径 6~500mm"
                });
                return rows;
            }

            // The band is shown with default double formatting, e.g. ">22~30".
            rows.Add(new QueryRow { Item = "适用轴径 d", Value = ">" + match.Dmin + "~" + match.Dmax, Std = "GB/T 1095", Remark = "" });
            rows.Add(new QueryRow { Item = "键公称尺寸 b×h", Value = match.KeySize, Std = "GB/T 1095", Remark = "" });
            // The remarks give how the depths are used, e.g. d=25 with t1=4.0 puts the shaft
            // groove bottom at 25 - 4.0 = 21.0.
            rows.Add(new QueryRow { Item = "轴槽深 t1", Value = match.T1.ToString("0.0"), Std = "GB/T 1095", Remark = "轴直径 - t1 = 槽底直径" });
            rows.Add(new QueryRow { Item = "轮毂槽深 t2", Value = match.T2.ToString("0.0"), Std = "GB/T 1095", Remark = "孔直径 + t2 = 槽底直径" });
            rows.Add(new QueryRow { Item = "键长范围 L", Value = match.LRange, Std = "GB/T 1095", Remark = "从标准长度系列选取" });

            // 计算可用键长 (从标准长度系列中匹配范围内的值)
            double lMin = 0, lMax = 0;
            // Worked example d=25: band >22~30 gives 8×7, t1 4.0, t2 3.3 and LRange "18~90", so
            // lMin=18 and lMax=90. The filter below then keeps 18, 20, 22, 25, 28, 32, 36, 40, 45,
            // 50, 56, 63, 70, 80, 90.
            string[] parts = match.LRange.Split('~');
            // A parse failure would leave the bound at 0. Every LRange in the table is numeric on
            // both sides, so this only matters if the table is edited.
            double.TryParse(parts[0], out lMin);
            double.TryParse(parts[1], out lMax);
            List<string> lens = new List<string>();
            foreach (double len in KeyLenSeries)
            {
                // Inclusive on both ends, so the range limits appear when they are in the series;
                // values print with no decimals.
                if (len >= lMin && len <= lMax) lens.Add(len.ToString("0"));
            }
            // All allowed lengths are joined with ", " into one Value cell, and this row carries
            // the disclaimer.
            rows.Add(new QueryRow { Item = "可用键长", Value = string.Join(", ", lens.ToArray()), Std = "GB/T 1095", Remark = DISCLAIMER });
            return rows;
        }

        /// <summary>挡圈查询 (内部方法)</summary>
        private static List<QueryRow> QueryCirclip(double d)
        {
            List<QueryRow> rows = new List<QueryRow>();
            CirclipRow match = null;
            foreach (CirclipRow row in Circlips)
            {
                // Exact match within 0.001 mm absorbs tiny floating-point differences, so 20.0004
                // matches 20 but 20.01 does not.
                if (Math.Abs(row.D - d) < 1e-3)
                {
                    match = row;
                    break;
                }
            }

            // With no exact row, the method falls back to neighbouring sizes instead of returning
            // an empty list.
            if (match == null)
            {
                // 找最近轴径
                CirclipRow below = null, above = null;
                // One pass finds the largest D below d and the smallest D above d, independent of
                // table order. Example: d=23 gives below=22 and above=24; d=2 gives only above=3;
                // d=60 gives only below=50.
                foreach (CirclipRow row in Circlips)
                {
                    if (row.D < d && (below == null || row.D > below.D)) below = row;
                    if (row.D > d && (above == null || row.D < above.D)) above = row;
                }
                // Both neighbours stay null when d is NaN, since every comparison with NaN is
                // false; any other numeric d has at least one neighbour.
                if (below == null && above == null)
                {
                    rows.Add(new QueryRow { Item = "查询结果", Value = "超出数据范围", Std = "GB/T 894.1", Remark = "支持轴径 3~50mm" });
                    return rows;
                }
                // A non-matching d yields this header row plus one or two neighbour rows, each
                // packing d, outer diameter, groove depth and groove width into one string.
                rows.Add(new QueryRow { Item = "查询结果", Value = "非标准轴径, 请就近选用", Std = "GB/T 894.1", Remark = DISCLAIMER });
                if (below != null)
                    rows.Add(new QueryRow { Item = "小于轴径的挡圈", Value = "d=" + below.D + " 外径D=" + below.OD + " 槽深t=" + below.Depth + " 槽宽m=" + below.SlotW, Std = "GB/T 894.1", Remark = "" });
                if (above != null)
                    rows.Add(new QueryRow { Item = "大于轴径的挡圈", Value = "d=" + above.D + " 外径D=" + above.OD + " 槽深t=" + above.Depth + " 槽宽m=" + above.SlotW, Std = "GB/T 894.1", Remark = "" });
                return rows;
            }

            // d prints with no decimals and the other sizes with one, e.g. OD 35.0.
            rows.Add(new QueryRow { Item = "轴径 d", Value = match.D.ToString("0"), Std = "GB/T 894.1", Remark = "A 型轴用弹性挡圈" });
            rows.Add(new QueryRow { Item = "挡圈外径 D", Value = match.OD.ToString("0.0"), Std = "GB/T 894.1", Remark = "" });
            // The groove bottom diameter is derived, not stored: d=20, t=1.1 gives 20 - 2.2 =
            // 17.8.
            rows.Add(new QueryRow { Item = "沟槽直径 d1", Value = (match.D - 2 * match.Depth).ToString("0.0"), Std = "GB/T 894.1", Remark = "槽底直径 = d - 2t" });
            rows.Add(new QueryRow { Item = "沟槽深度 t", Value = match.Depth.ToString("0.0"), Std = "GB/T 894.1", Remark = "" });
            rows.Add(new QueryRow { Item = "沟槽宽度 m", Value = match.SlotW.ToString("0.0"), Std = "GB/T 894.1", Remark = "" });
            rows.Add(new QueryRow { Item = "安装说明", Value = "挡圈装入沟槽后应贴合槽底", Std = "GB/T 894.1", Remark = DISCLAIMER });
            return rows;
        }

        /// <summary>统一查询入口</summary>
        /// <param name="kind">查询类型</param>
        /// <param name="d">直径 mm</param>
        /// <returns>查询结果行列表</returns>
        public static List<QueryRow> Query(QueryKind kind, double d)
        {
            // Only Keyway and Circlip reach a table; d is passed through unchanged, so it must
            // already be in millimetres.
            switch (kind)
            {
                case QueryKind.Keyway:
                    return QueryKeyway(d);
                case QueryKind.Circlip:
                    return QueryCirclip(d);
                default:
                    return new List<QueryRow> { new QueryRow { Item = "查询结果", Value = "模块开发中", Std = "GB/T 3452.1", Remark = "" } };
            }
        }
    }
}
