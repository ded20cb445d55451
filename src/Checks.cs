/*
 * Provides the static entry points for the check, report, help and lookup commands. Each check
 * command first calls Prepare. Prepare needs an active host document of an allowed kind and
 * captures it into a snapshot. The command then reuses one shared result window and hands it a
 * deferred call that runs the matching CheckEngine method on that snapshot. ExportReport only
 * proceeds once AppState.Results holds entries, so a check has to run first. The four lookup
 * commands pass a QueryKind value, cast to int, to QueryForm.ShowQuery.
 */
using System;
using System.Windows.Forms;

namespace DorvoRia.Core
{
    /// <summary>零件/装配/工程图 一键检查 入口。参考 COMSOL LiveLink: 一套引擎, 多 CAD 复用。</summary>
    public static class Checks
    {
        /// <summary>
        /// One result window is shared by all three check commands and kept between calls, so
        /// repeated checks reuse it.
        /// </summary>
        private static MainForm mForm;

        private static void EnsureForm()
        {
            // A modeless form that the user closes is disposed, so a disposed reference is
            // replaced, not reused.
            if (mForm == null || mForm.IsDisposed) mForm = new MainForm();
        }

        private static bool Prepare(out DocSnapshot snap, params string[] allowKinds)
        {
            // Returns true only with a non-null snapshot, and every failure path leaves snap null.
            // A missing host returns false without any message. A missing document, an unlisted
            // kind or a throwing Capture each show a message first.
            snap = null;
            ICadHost host = AppState.Host;
            if (host == null) return false;
            object doc = host.GetActiveDocument();
            if (doc == null)
            {
                MessageBox.Show("请先打开文档", "DorvoRia Res", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            string kind = host.GetDocType(doc);
            bool ok = false;
            // Exact, case-sensitive match of the host's kind string against each allowed value.
            foreach (string k in allowKinds) if (kind == k) ok = true;
            if (!ok)
            {
                MessageBox.Show("当前文档类型不支持该检查", "DorvoRia Res", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            try { snap = host.Capture(doc); }
            catch (Exception ex)
            {
                MessageBox.Show("读取文档失败: " + ex.Message, "DorvoRia Res", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return snap != null;
        }

        /// <summary>零件一键检查</summary>
        public static void PartCheck()
        {
            DocSnapshot snap;
            // Part checks accept assembly documents as well as part documents.
            if (!Prepare(out snap, "part", "asm")) return;
            EnsureForm();
            mForm.Show(); mForm.Activate();
            // The lambda captures snap, so the engine runs on the snapshot taken above whenever
            // RunAndLoad invokes it.
            mForm.RunAndLoad("零件", () => CheckEngine.RunPartChecks(snap));
        }

        /// <summary>装配一键检查</summary>
        public static void AssemblyCheck()
        {
            DocSnapshot snap;
            if (!Prepare(out snap, "asm")) return;
            EnsureForm();
            mForm.Show(); mForm.Activate();
            mForm.RunAndLoad("装配", () => CheckEngine.RunAssemblyChecks(snap));
        }

        /// <summary>工程图检查</summary>
        public static void DrawingCheck()
        {
            DocSnapshot snap;
            if (!Prepare(out snap, "draw")) return;
            EnsureForm();
            mForm.Show(); mForm.Activate();
            mForm.RunAndLoad("工程图", () => CheckEngine.RunDrawingChecks(snap));
        }

        /// <summary>导出检查报告</summary>
        public static void ExportReport()
        {
            if (AppState.Results.Count == 0)
            {
                MessageBox.Show("暂无检查结果, 请先执行检查", "DorvoRia Res", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Title = "保存检查报告";
                sfd.Filter = "Excel 报告 (*.xlsx)|*.xlsx|CSV 报告 (*.csv)|*.csv";
                // The default name is stamped with the current time in yyyyMMdd_HHmmss form and
                // ends in .xlsx, matching the first filter.
                sfd.FileName = "检查报告_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // The writer is picked from the lower-cased name: only names ending in .csv
                    // get the CSV writer, and anything else goes to the Excel writer. The message
                    // shows the path the writer returns.
                    string outPath = sfd.FileName.ToLower().EndsWith(".csv")
                        ? Report.WriteCsv(sfd.FileName) : Report.WriteExcel(sfd.FileName);
                    MessageBox.Show("报告已生成: " + outPath, "DorvoRia Res", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>使用说明</summary>
        public static void Help()
        {
            string msg =
                "DorvoRia Res v1.3.0\r\n\r\n"
              + "零件检查: 标注统计、公差配合(GB/T 275)、形位公差、粗糙度、螺纹孔、物料接触 GMP、表面处理、强度指引\r\n"
              + "装配检查: GMP 材料、密封件、清洁性、粗糙度、静态干涉、外购件、电气/西门子、动力系统\r\n"
              + "工程图检查: 图框/标题栏、视图更新、尺寸公差、标注统计、22 项 spec 技术要求关键词检查\r\n\r\n"
              + "架构: Core 独立核心库 + 各 CAD Link 适配层(Inventor/Creo/SolidWorks), 类似 COMSOL LiveLink。\r\n"
              + "报告输出为 Excel(汇总/明细/检查项清单), Excel 不可用时输出 CSV。";
            MessageBox.Show(msg, "使用说明", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>挡圈沟槽查询</summary>
        public static void CirclipQuery()
        {
            QueryForm.ShowQuery((int)QueryKind.Circlip);
        }

        /// <summary>键槽尺寸查询</summary>
        public static void KeywayQuery()
        {
            QueryForm.ShowQuery((int)QueryKind.Keyway);
        }

        /// <summary>O型圈沟槽查询</summary>
        public static void OringQuery()
        {
            QueryForm.ShowQuery((int)QueryKind.Oring);
        }

        /// <summary>轴承挡圈安装查询</summary>
        public static void BearingRingQuery()
        {
            QueryForm.ShowQuery((int)QueryKind.BearingRing);
        }
    }
}
