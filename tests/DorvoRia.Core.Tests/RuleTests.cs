/*
 * Unit tests of KB's rule tables and AppState's keyword helper by direct calls, plus one test of
 * MainForm's stage replacement.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DorvoRia.Core.Tests
{
    /// <summary>The rule tables in KB and AppState and the results window that the checks rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void FitJudge_GivesEachVerdictTierPerRoleAndLoad()
        {
            string rec, basis;
            // The 轴承-轴颈(旋转) load-2 row is k6, k5, m5, m6, js6: k6 is first, m5 comes later and h6
            // is absent, while rec stays k6 for all three.
            Assert.Equal("合理", KB.FitJudge("k6", "轴承-轴颈(旋转)", 2, out rec, out basis));
            Assert.Equal("可接受", KB.FitJudge("m5", "轴承-轴颈(旋转)", 2, out rec, out basis));
            Assert.Equal("未通过", KB.FitJudge("h6", "轴承-轴颈(旋转)", 2, out rec, out basis));
            Assert.Equal("k6", rec);
            Assert.Contains("GB/T 275", basis);
            Assert.Equal("合理", KB.FitJudge("p6", "轴承-轴颈(旋转)", 4, out rec, out basis));
            // The fixed-journal rows start with h6 at every load.
            Assert.Equal("合理", KB.FitJudge("h6", "轴承-轴颈(固定)", 3, out rec, out basis));
            // K7 is only in the load-4 row of 外圈固定, as its last code, so it is acceptable there
            // and fails at load 1.
            Assert.Equal("可接受", KB.FitJudge("K7", "轴承-座孔(外圈固定)", 4, out rec, out basis));
            Assert.Equal("未通过", KB.FitJudge("K7", "轴承-座孔(外圈固定)", 1, out rec, out basis));
            // Case counts: m7 matches neither M7 nor any other code of the load-1 row, and rec
            // still gives M7.
            Assert.Equal("未通过", KB.FitJudge("m7", "轴承-座孔(外圈旋转)", 1, out rec, out basis));
            Assert.Equal("M7", rec);
        }

        [Fact]
        public void GeneralFitJudge_GivesEachVerdictTierPerPurpose()
        {
            string rec, basis;
            Assert.Equal("合理", KB.GeneralFitJudge("H7/g6", 1, out rec, out basis));
            // H9/d9 is last in the 滑动 row; H7/p6 is missing from it but leads the 过盈连接 row.
            Assert.Equal("可接受", KB.GeneralFitJudge("H9/d9", 1, out rec, out basis));
            Assert.Equal("未通过", KB.GeneralFitJudge("H7/p6", 1, out rec, out basis));
            Assert.Equal("H7/g6", rec);
            Assert.Contains("GB/T 1801", basis);
            Assert.Equal("合理", KB.GeneralFitJudge("H7/p6", 4, out rec, out basis));
        }

        [Fact]
        public void GmpMaterialJudge_Gives316LThen304And316ThenOtherHygienicThenFail()
        {
            string detail, advice;
            // "不锈钢 S31603" lands in the 316L tier although it also holds 不锈钢, and mixed-case
            // grades match after upper-casing.
            foreach (string m in new[] { "316L", "不锈钢 S31603", "022Cr17Ni12Mo2" })
                Assert.Equal("合理", KB.GmpMaterialJudge(m, out detail, out advice));
            // "SUS304L" hits "304" in the second tier before SUS is reached.
            foreach (string m in new[] { "304", "SUS304L", "316", "06Cr19Ni10" })
            {
                Assert.Equal("可接受", KB.GmpMaterialJudge(m, out detail, out advice));
                Assert.Contains("316L", advice);
            }
            // Upper-casing and dropping spaces and hyphens turn these into STAINLESSSTEEL, PTFE,
            // UHMWPE and PEEK.
            foreach (string m in new[] { "Stainless Steel", "PTFE", "UHMW-PE", "peek" })
                Assert.Equal("警告", KB.GmpMaterialJudge(m, out detail, out advice));
            Assert.Equal("未通过", KB.GmpMaterialJudge("Q235 碳钢", out detail, out advice));
            // All five are expected to count as default material, which is judged before any
            // keyword.
            foreach (string m in new[] { "", null, "Default", "Generic", "未设置" })
            {
                Assert.Equal("未通过", KB.GmpMaterialJudge(m, out detail, out advice));
                Assert.Equal("材料未指定或为默认", detail);
            }
        }

        [Fact]
        public void HitKeywords_TrimsKeywordsListedWithSpaces()
        {
            string hits;
            var docs = new[] { new DocInfo { Name = "罐体.ipt", Props = new System.Collections.Generic.Dictionary<string, string> { { "Comments", "内壁可CIP清洗" } } } };
            // The space before CIP in the keyword list must be trimmed for the match, and a hit is
            // written as name[keyword] followed by "; ".
            Assert.True(AppState.HitKeywords(docs, "死角, CIP", out hits));
            Assert.Equal("罐体.ipt[CIP]; ", hits);
        }

        [Fact]
        public void SegIndex_CoversTheSizeRangesTo500()
        {
            // 3 is the last value of range 0 and 500 the last of range 12; anything above 500
            // gives -1.
            Assert.Equal(0, KB.SegIndex(3));
            Assert.Equal(1, KB.SegIndex(3.01));
            Assert.Equal(12, KB.SegIndex(500));
            Assert.Equal(-1, KB.SegIndex(500.1));
            Assert.Equal("≤3", KB.SegName(0));
            Assert.Equal(">400~500", KB.SegName(12));
            Assert.Equal(40, KB.ItTol(6, 12));
            Assert.Equal(10, KB.ItTol(7, 0));
        }

        [Fact]
        public void PartNames_AreSortedIntoSealsAndStandardParts()
        {
            // Hyphens are kept for names, so the upper-cased "O-RING 20X2" contains the O-RING
            // key.
            Assert.True(KB.IsSealPartName("o-ring 20x2"));
            Assert.True(KB.IsSealPartName("骨架油封"));
            Assert.False(KB.IsSealPartName("法兰:1"));
            // "gb/t" upper-cases to GB/T and hits GB.
            Assert.True(KB.IsStdPartName("gb/t 70.1 M6x20"));
            Assert.True(KB.IsStdPartName("圆柱销"));
            Assert.False(KB.IsStdPartName("罐体:1"));
        }

        [Fact]
        public void MainForm_RunAndLoad_ReplacesOneStageAndKeepsTheOthers()
        {
            Ui.Run(() =>
            {
                AppState.Results.Clear();
                // One 零件 row and one 装配 row are set up so that replacing a single stage can be
                // seen.
                AppState.Add("零件", "零件", "P01", "旧", "通过", "");
                AppState.Add("装配", "装配", "A01", "文档保存状态", "警告", "");
                using (MainForm form = new MainForm())
                {
                    form.RunAndLoad("零件", () => AppState.Add("零件", "零件", "P02", "零件代号", "未通过", "未填写"));
                    // P01 is gone, A01 stays and P02 is appended after it.
                    Assert.Equal(new[] { "A01", "P02" }, AppState.Results.Select(r => r.CheckID));
                    DataGridView grid = Ui.Find<DataGridView>(form, g => true);
                    Assert.Equal("未通过", grid.Rows[1].Cells["Result"].Value);
                    // The failed row's Result cell takes the light red used for 未通过.
                    Assert.Equal(System.Drawing.Color.FromArgb(255, 200, 200), grid.Rows[1].Cells["Result"].Style.BackColor);
                    // 警告 comes from A01 and 未通过 from P02.
                    Assert.Equal("共 2 项: 通过 0, 警告 1, 未通过 1, 信息 0", Ui.Find<Label>(form, l => true).Text);
                }
            });
        }
    }
}
