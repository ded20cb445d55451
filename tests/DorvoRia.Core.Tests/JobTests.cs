/*
 * End-to-end tests of the nine toolbar commands run against sample documents. They assert on
 * AppState.Results rows, window titles, status text and exported files. Tests that raise dialogs
 * hand Dialogs a list of answers built from Input, Press, JudgeFit and SaveAs. Query tests drive
 * the single open QueryForm through QueryPage and Query.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CadStandIn;
using Xunit;
using static DorvoRia.Core.Tests.Dialogs;

namespace DorvoRia.Core.Tests
{
    /// <summary>One test a job of shared/jobs.md, started as the stand-in's toolbar starts it.</summary>
    public class JobTests
    {
        /// <summary>
        /// Builds an answer for the fit dialog: it looks for the text box holding k6, replaces that
        /// text with code, adds the entry and finishes.
        /// </summary>
        private static Action<Form> JudgeFit(string code)
        {
            return f =>
            {
                Ui.Find<TextBox>(f, t => t.Text == "k6").Text = code;
                Ui.Click(f, "检查并加入列表");
                Ui.Click(f, "完成 (生成报告)");
            };
        }

        [Fact]
        public void PartCheck_AsksContact_RunsGmpRows_AndJudgesPickedAndTypedFits()
        {
            Ui.Run(() =>
            {
                string path = Path.GetTempFileName();
                // Removing the 物料接触 entry from part.json leaves the contact unknown, so PartCheck
                // has to ask; Replace only changes the file if it holds that exact text with its
                // trailing comma.
                File.WriteAllText(path, File.ReadAllText(Ui.Sample("part.json")).Replace("\"物料接触\": \"直接接触\",", ""));
                StandInForm host = Ui.Open(path);
                // The answers, in the order listed: 1, 1, a fit of k6, Yes, a typed diameter of
                // 25, a fit of m6, then No.
                using (Dialogs d = new Dialogs(Input("1"), Input("1"), JudgeFit("k6"), Press(DialogResult.Yes),
                                               Input("25"), JudgeFit("m6"), Press(DialogResult.No)))
                    Checks.PartCheck();

                // Each listed ID must have at least one row; P06, P09, P12 and P14 are checked in
                // more detail below.
                foreach (string id in new[] { "P01", "P02", "P07", "P08", "P13", "P14b", "P14c", "P14d", "P15", "P16", "P17", "P10", "P11", "P12" })
                    Assert.NotEmpty(Ui.Rows(id));
                Assert.Equal("人工确认: 直接接触", Ui.Rows("P14")[0].Note);
                Assert.Equal("可接受", Ui.Rows("P14b")[0].Result);
                Assert.Equal("未通过", Ui.Rows("P06")[0].Result);
                var fits = Ui.Rows("P09");
                // The two P09 rows follow the two fits entered: k6 judged 合理 and m6 可接受.
                Assert.Equal(new[] { "合理", "可接受" }, fits.Select(r => r.Result));
                // 40 mm gives SegIndex 4, named ">30~50"; 25 mm gives index 3, named ">18~30".
                Assert.Contains("配合面: 轴承位 Φ40; 直径 40.0 mm (尺寸段 >30~50)", fits[0].Note);
                Assert.Contains("直径 25.0 mm (尺寸段 >18~30)", fits[1].Note);
                // P12 uses range 4 as well: ItTol(6, 4) is 16 and ItTol(7, 4) is 25.
                Assert.Equal("尺寸段 >30~50 对应 IT6=16um, IT7=25um", Ui.Rows("P12")[0].Note);
                // 手动输入 is the face name StandInForm.PickCylinderDiameterMM gives once the file's
                // cylinder list is used up; the test expects it in the status line after the typed
                // 25 mm diameter.
                Assert.Equal("[零件] 零件(手动输入) - 轴承位公差等级", host.Controls.OfType<StatusStrip>().Single().Items[0].Text);
            });
        }

        [Fact]
        public void AssemblyCheck_JudgesMaterialsSealsInterferenceAndStandardParts()
        {
            Ui.Run(() =>
            {
                Ui.Open(Ui.Sample("asm.json"));
                Checks.AssemblyCheck();
                // The order is exact, with A08 after A11, so any change in the order the checks
                // run fails here.
                Assert.Equal(new[] { "A01", "A02", "A03", "A04", "A05", "A06", "A07", "A09", "A10", "A11", "A08" },
                    AppState.Results.Select(r => r.CheckID));
                Assert.Equal("警告", Ui.Rows("A01")[0].Result);
                Assert.Equal("未通过", Ui.Rows("A02")[0].Result);
                Assert.StartsWith("1 个零件材料不合格, 1 个需关注", Ui.Rows("A02")[0].Note);
                Assert.Equal("发现 1 个密封元件: O型圈 50x3:1; ", Ui.Rows("A03")[0].Note);
                Assert.Equal("通过", Ui.Rows("A05")[0].Result);
                Assert.StartsWith("发现 1 处静态干涉: 法兰:1 与 支架:1 体积 0.35cm3", Ui.Rows("A07")[0].Note);
                // 1 of 5 parts is standard, shown as 20%.
                Assert.StartsWith("标准/外购件 1/5 (20%)", Ui.Rows("A09")[0].Note);
                Assert.Equal("通过", Ui.Rows("A10")[0].Result);
                Assert.Equal("警告", Ui.Rows("A11")[0].Result);
            });
        }

        [Fact]
        public void DrawingCheck_ChecksEachSheetThenTheSpecGroups()
        {
            Ui.Run(() =>
            {
                Ui.Open(Ui.Sample("drawing.json"));
                Checks.DrawingCheck();
                // 57 rows in all, counted as one row plus 17 for each of two sheets plus 22
                // spec-group rows; D01, D03 and D06 each give one row per sheet.
                Assert.Equal(1 + 2 * 17 + 22, AppState.Results.Count);
                Assert.Equal(new[] { "通过", "未通过" }, Ui.Rows("D01").Select(r => r.Result));
                Assert.Equal("未填写: 修订号 ", Ui.Rows("D02")[0].Note);
                Assert.Equal(new[] { "通过", "未通过" }, Ui.Rows("D03").Select(r => r.Result));
                // The second sheet's view check is skipped for lack of a frame rather than failed.
                Assert.Equal(new[] { "1 个视图超出图框", "无图框可参考, 跳过" }, Ui.Rows("D06").Select(r => r.Note));
                Assert.Equal("1 个标注超出图框, 如: 粗糙度", Ui.Rows("D16")[0].Note);
                Assert.Equal("未通过", Ui.Rows("D09")[0].Result);
                Assert.Equal("图纸中已标注相关要求(关键词: 双面焊)", Ui.Rows("D19")[0].Note);
                Assert.Equal("通过", Ui.Rows("D21")[0].Result);
                Assert.Equal("警告", Ui.Rows("D37")[0].Result);
            });
        }

        [Fact]
        public void ExportReport_WritesCsvWithBom_AndXlsxFallsBackToCsv()
        {
            Ui.Run(() =>
            {
                Ui.Open(Ui.Sample("asm.json"));
                Checks.AssemblyCheck();
                // A fresh folder per run keeps earlier reports from being read back.
                string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(dir);
                // The .xlsx name is expected to fall back to CSV, written at the full name plus
                // ".csv".
                foreach (string name in new[] { "报告.csv", "报告.xlsx" })
                {
                    string path = Path.Combine(dir, name);
                    using (Dialogs d = new Dialogs(SaveAs(path), Press(DialogResult.OK)))
                    {
                        Checks.ExportReport();
                        // The report message is expected as the second entry of Seen, and its path
                        // carries the fallback suffix.
                        Assert.Equal("报告已生成: " + (name.EndsWith(".csv") ? path : path + ".csv"), d.Seen[1]);
                    }
                }
                foreach (string file in new[] { "报告.csv", "报告.xlsx.csv" })
                {
                    byte[] bytes = File.ReadAllBytes(Path.Combine(dir, file));
                    // EF BB BF is the UTF-8 byte order mark.
                    Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes.Take(3));
                    string[] lines = File.ReadAllLines(Path.Combine(dir, file), Encoding.UTF8);
                    Assert.Equal("序号,阶段,检查对象,编号,检查项,结果,说明,判定依据", lines[0]);
                    // Text fields are quoted while the number, stage, ID and result are not; the
                    // first data row is A01 with 序号 1.
                    Assert.StartsWith("1,装配,\"装配\",A01,文档保存状态,警告,\"存在未保存的修改\",\"\"", lines[1]);
                    // One header line plus the eleven assembly rows A01 to A11.
                    Assert.Equal(12, lines.Length);
                }
            });
        }

        /// <summary>
        /// Finds the file-name combo box by its .xlsx suffix, puts path in its place and presses
        /// the dialog's accept button.
        /// </summary>
        private static Action<Form> SaveAs(string path)
        {
            return f =>
            {
                Ui.Find<ComboBox>(f, c => c.Text.EndsWith(".xlsx")).Text = path;
                ((Button)f.AcceptButton).PerformClick();
            };
        }

        [Fact]
        public void Help_ShowsTheHelpMessage()
        {
            Ui.Run(() =>
            {
                using (Dialogs d = new Dialogs())
                {
                    Checks.Help();
                    Assert.StartsWith("DorvoRia Res v1.3.0", d.Seen.Single());
                    Assert.Contains("工程图检查: 图框/标题栏", d.Seen[0]);
                }
            });
        }

        private static QueryForm QueryPage()
        {
            return Application.OpenForms.OfType<QueryForm>().Single();
        }

        /// <summary>
        /// Types dia into the page's first text box, presses 查询 and returns every grid row as its
        /// cell strings; the cast needs each cell to hold a string or null.
        /// </summary>
        private static string[][] Query(string dia)
        {
            QueryForm page = QueryPage();
            Ui.Find<TextBox>(page, t => true).Text = dia;
            Ui.Click(page, "查询");
            return Ui.Find<DataGridView>(page, g => true).Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => (string)c.Value).ToArray()).ToArray();
        }

        [Fact]
        public void CirclipQuery_GivesExactOrNearestRows()
        {
            Ui.Run(() =>
            {
                Checks.CirclipQuery();
                Assert.Equal("DorvoRia Res - 卡簧槽查询 (GB/T 894)", QueryPage().Text);
                string[][] rows = Query("20");
                Assert.Equal(6, rows.Length);
                // d1 = d - 2t with d 20 and d1 17.8 gives a groove depth t of 1.1 mm.
                Assert.Equal(new[] { "沟槽直径 d1", "17.8", "GB/T 894.1", "槽底直径 = d - 2t" }, rows[2]);
                // 23 mm is not a listed size, so the nearest smaller (22) and larger (24) rows are
                // offered.
                rows = Query("23");
                Assert.Equal("非标准轴径, 请就近选用", rows[0][1]);
                Assert.Equal("d=22 外径D=38 槽深t=1.1 槽宽m=1.5", rows[1][1]);
                Assert.Equal("d=24 外径D=41 槽深t=1.2 槽宽m=1.5", rows[2][1]);
            });
        }

        [Fact]
        public void KeywayQuery_GivesTheKeyRowsOrOutOfRange()
        {
            Ui.Run(() =>
            {
                Checks.KeywayQuery();
                Assert.Equal("DorvoRia Res - 键槽查询 (GB/T 1095)", QueryPage().Text);
                string[][] rows = Query("30");
                // 30 mm falls in the >22~30 range, whose key is 8×7.
                Assert.Equal(new[] { ">22~30", "8×7", "4.0", "3.3", "18~90" }, rows.Take(5).Select(r => r[1]));
                Assert.Equal("18, 20, 22, 25, 28, 32, 36, 40, 45, 50, 56, 63, 70, 80, 90", rows[5][1]);
                // 600 mm is past the 500 mm limit and gives one out-of-range row.
                rows = Query("600");
                Assert.Equal(new[] { "查询结果", "超出数据范围", "GB/T 1095", "支持轴径 6~500mm" }, rows.Single());
            });
        }

        [Fact]
        public void QueryPage_SwitchingPages_ClearsTheResultRows()
        {
            Ui.Run(() =>
            {
                Checks.CirclipQuery();
                Assert.Equal(6, Query("20").Length);
                // The same QueryForm is reused, and switching to the key page must leave no rows.
                Checks.KeywayQuery();
                Assert.Equal(0, Ui.Find<DataGridView>(QueryPage(), g => true).Rows.Count);
            });
        }

        [Fact]
        public void OringAndBearingRingQuery_OpenTheirPagesInDevelopment()
        {
            Ui.Run(() =>
            {
                Checks.OringQuery();
                Assert.Equal("DorvoRia Res - O 型密封圈查询 (GB/T 3452.1)", QueryPage().Text);
                Assert.NotNull(Ui.Find<Label>(QueryPage(), l => l.Text == "参数输入区(开发中)"));
                Checks.BearingRingQuery();
                Assert.Equal("DorvoRia Res - 轴承挡圈查询", QueryPage().Text);
                Assert.NotNull(Ui.Find<Label>(QueryPage(), l => l.Text == "轴承挡圈设计"));
                Assert.NotNull(Ui.Find<Label>(QueryPage(), l => l.Text == "参数输入区(开发中)"));
            });
        }

        [Fact]
        public void ToolIcons_DrawTheNineCommandIconsOnTheToolbar()
        {
            Ui.Run(() =>
            {
                StandInForm host = Ui.Open(Ui.Sample("part.json"));
                // Nine AddCommand calls give nine buttons, and each button's ImageIndex is its
                // position, so icon i belongs to button i only while the ToolIcon order matches
                // the AddCommand order.
                Assert.Equal(9, host.Toolbar.Items.Count);
                Assert.Equal("零件一键检查", host.Toolbar.Items[0].Text);
                ToolIcon[] icons = (ToolIcon[])Enum.GetValues(typeof(ToolIcon));
                for (int i = 0; i < icons.Length; i++)
                {
                    Bitmap img = (Bitmap)host.Toolbar.Items[i].Image;
                    Color bg = ToolIcons.IconColor(icons[i]);
                    int n = 0;
                    // Counts pixels equal to the icon's backdrop colour; more than 40 of the 256
                    // must match.
                    for (int x = 0; x < 16; x++) for (int y = 0; y < 16; y++) if (img.GetPixel(x, y).ToArgb() == bg.ToArgb()) n++;
                    Assert.True(n > 40, icons[i] + " has " + n + " backdrop pixels");
                }
                Assert.Equal("", ToolIcons.CreateIco(ToolIcon.Part, 16, Path.GetTempFileName()));
                Assert.Equal(Type.Missing, ToolIcons.CreatePictureDisp(ToolIcon.Part, 16));
            });
        }
    }
}
