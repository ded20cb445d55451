/*
 * Results window shared by the part, assembly and drawing checks. It shows a read-only
 * seven-column grid over AppState.Results with a count line below. RunAndLoad drops the given
 * stage's rows, runs the check that adds new ones, then rebuilds the grid from every stage's rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorvoRia.Core
{
    /// <summary>检查结果窗体: 零件/装配/工程图检查共用</summary>
    public class MainForm : Form
    {
        private DataGridView grid;
        private Label lblCount;

        public MainForm()
        {
            Text = "DorvoRia Res - 检查结果";
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(1000, 600);

            grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.BackgroundColor = Color.White;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.Columns.Add("Stage", "阶段");
            grid.Columns.Add("Obj", "检查对象");
            grid.Columns.Add("CheckID", "编号");
            grid.Columns.Add("Name", "检查项");
            grid.Columns.Add("Result", "结果");
            grid.Columns.Add("Note", "说明");
            grid.Columns.Add("Basis", "判定依据");
            // With Fill sizing, Note gets three times and Basis one and a half times the width of
            // a column at the default weight of 100.
            grid.Columns["Note"].FillWeight = 300;
            grid.Columns["Basis"].FillWeight = 150;
            Controls.Add(grid);

            lblCount = new Label();
            lblCount.Dock = DockStyle.Bottom;
            lblCount.AutoSize = false;
            lblCount.Height = 26;
            lblCount.TextAlign = ContentAlignment.MiddleLeft;
            lblCount.Padding = new Padding(6, 0, 0, 0);
            // The label, added last, is docked first, so it takes the bottom strip and the grid
            // fills the rest.
            Controls.Add(lblCount);
        }

        /// <summary>清除该阶段的旧结果, 执行检查, 再显示全部结果</summary>
        public void RunAndLoad(string stage, Action run)
        {
            // Only this stage's rows go, so a rerun does not duplicate them and other stages stay;
            // the new rows come after the kept ones.
            AppState.Results.RemoveAll(r => r.Stage == stage);
            run();
            grid.Rows.Clear();
            foreach (CheckResult r in AppState.Results)
            {
                int i = grid.Rows.Add(r.Stage, r.Obj, r.CheckID, r.Name, r.Result, r.Note, r.Basis);
                grid.Rows[i].Cells["Result"].Style.BackColor = ResultColor(r.Result);
            }
            int pass, warn, fail, info;
            AppState.Count(out pass, out warn, out fail, out info);
            lblCount.Text = "共 " + AppState.Results.Count + " 项: 通过 " + pass + ", 警告 " + warn + ", 未通过 " + fail + ", 信息 " + info;
        }

        // 与 Excel 报告的结果底色一致
        private static Color ResultColor(string result)
        {
            // Exact matches only: results such as 合理 or 可接受 from the KB judges, and info rows, get
            // the grey default.
            switch (result)
            {
                case "通过": return Color.FromArgb(200, 255, 200);
                case "警告": return Color.FromArgb(255, 255, 200);
                case "未通过": return Color.FromArgb(255, 200, 200);
                default: return Color.FromArgb(225, 225, 225);
            }
        }
    }
}
