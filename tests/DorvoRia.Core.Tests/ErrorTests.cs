/*
 * Tests for operations the code refuses: each must show exactly one message and add no result row.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static DorvoRia.Core.Tests.Dialogs;

namespace DorvoRia.Core.Tests
{
    /// <summary>The mistakes the code checks itself, each showing its message and adding no result.</summary>
    public class ErrorTests
    {
        /// <summary>
        /// Runs a command inside a Dialogs scope and returns its single message; Single throws
        /// unless exactly one was seen, and the emptiness check also fails if rows remain from
        /// earlier.
        /// </summary>
        private static string Shown(System.Action command)
        {
            using (Dialogs d = new Dialogs())
            {
                command();
                Assert.Empty(AppState.Results);
                return d.Seen.Single();
            }
        }

        [Fact]
        public void Checks_RefuseNoDocumentWrongKindAndUnreadableDocument()
        {
            Ui.Run(() =>
            {
                Ui.Open(null);
                Assert.Equal("请先打开文档", Shown(Checks.PartCheck));
                Ui.Open(Ui.Sample("drawing.json"));
                Assert.Equal("当前文档类型不支持该检查", Shown(Checks.PartCheck));
                Assert.Equal("当前文档类型不支持该检查", Shown(Checks.AssemblyCheck));
                Ui.Open(Ui.Sample("part.json"));
                Assert.Equal("当前文档类型不支持该检查", Shown(Checks.DrawingCheck));

                // The copy is valid when opened, so its kind is taken as a drawing; overwriting it
                // with cut-off JSON then makes the later read for the check fail.
                string path = Path.GetTempFileName();
                File.Copy(Ui.Sample("drawing.json"), path, true);
                Ui.Open(path);
                File.WriteAllText(path, "{ \"Kind\": ");
                Assert.StartsWith("读取文档失败: ", Shown(Checks.DrawingCheck));
            });
        }

        [Fact]
        public void ExportReport_WithNoResults_AsksForACheckFirst()
        {
            Ui.Run(() =>
            {
                AppState.Results.Clear();
                Assert.Equal("暂无检查结果, 请先执行检查", Shown(Checks.ExportReport));
            });
        }

        [Fact]
        public void QueryPage_BadDiameter_WarnsAndKeepsTheRows()
        {
            Ui.Run(() =>
            {
                Checks.CirclipQuery();
                QueryForm page = Application.OpenForms.OfType<QueryForm>().Single();
                TextBox dia = Ui.Find<TextBox>(page, t => true);
                DataGridView grid = Ui.Find<DataGridView>(page, g => true);
                dia.Text = "20";
                Ui.Click(page, "查询");
                // Each bad value (not a number, zero, negative) must warn and leave the six rows
                // from the earlier query for 20 in the grid.
                foreach (string bad in new[] { "abc", "0", "-5" })
                {
                    dia.Text = bad;
                    using (Dialogs d = new Dialogs())
                    {
                        Ui.Click(page, "查询");
                        Assert.Equal("请输入有效直径(mm)", d.Seen.Single());
                    }
                    Assert.Equal(6, grid.Rows.Count);
                }
            });
        }
    }
}
