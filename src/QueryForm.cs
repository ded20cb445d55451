/*
 * Shows one reusable lookup window with a two-column header row, an input panel on the lower left
 * and a four-column result grid on the lower right, driven by an index into Modules. ShowQuery is
 * the static entry: it keeps one instance in mForm, creating a new one only when none exists or
 * the old one was disposed, then calls ApplyModule to switch its content in place. ApplyModule
 * sets the texts from Modules and rebuilds the input panel through BuildModuleUI. For the two
 * query kinds it checks, that panel gets a diameter box and a button wired to DoQuery, which
 * parses the diameter, calls DesignQuery.Query and copies each returned row into the grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DorvoRia.Core
{
    /// <summary>
    /// 四大查询模块的窗体:上=二级菜单,左下=输入参数,右下=查询结果
    /// </summary>
    public class QueryForm : Form
    {
        /// <summary>
        /// Instance shared by every ShowQuery call, so repeated calls switch one window between
        /// modules instead of opening new ones.
        /// </summary>
        private static QueryForm mForm;

        /// <summary>
        /// 模块信息
        /// </summary>
        private class ModuleDef
        {
            public string Title;
            public string SubTitle;
            public string Desc;
        }

        /// <summary>
        /// Position in this array is the module index: ShowQuery bounds-checks against its Length,
        /// and ApplyModule casts the same index to QueryKind, so the order here must follow the
        /// QueryKind values.
        /// </summary>
        private static readonly ModuleDef[] Modules = new ModuleDef[]
        {
            new ModuleDef
            {
                Title = "卡簧槽查询 (GB/T 894)",
                SubTitle = "轴用/孔用弹性挡圈槽尺寸查询",
                Desc = "输入轴径或孔径, 查询挡圈型号、槽径、槽宽、槽深等设计尺寸"
            },
            new ModuleDef
            {
                Title = "键槽查询 (GB/T 1095)",
                SubTitle = "平键键槽尺寸查询",
                Desc = "输入轴径, 查询键的公称尺寸(b×h×L)、轴槽深、轮毂槽深、键槽长度系列等"
            },
            new ModuleDef
            {
                Title = "O 型密封圈查询 (GB/T 3452.1)",
                SubTitle = "O 型密封圈设计",
                Desc = "输入密封轴径/孔径, 查询圈规格、沟槽尺寸(径向/轴向密封)、压缩量、挡圈配合等"
            },
            new ModuleDef
            {
                Title = "轴承挡圈查询",
                SubTitle = "轴承挡圈设计",
                Desc = "输入轴承外径/内径, 查询挡圈规格、挡边高度、安装槽尺寸、轴向定位设计等"
            }
        };

        private Label lblTitle;
        private Label lblDesc;
        private FlowLayoutPanel inFlow;
        private DataGridView grid;
        private Label outHint;

        /// <summary>
        /// The index is not range-checked here, so a value outside 0 to Modules.Length-1 throws
        /// when ApplyModule reads Modules.
        /// </summary>
        public QueryForm(int moduleIndex)
        {
            BuildUI(moduleIndex);
        }

        /// <summary>
        /// 从 0(卡簧槽) 到 3(轴承挡圈) 的静态入口
        /// </summary>
        public static void ShowQuery(int moduleIndex)
        {
            // Out-of-range indexes return silently; with four modules, 4 or -1 shows nothing.
            if (moduleIndex < 0 || moduleIndex >= Modules.Length) return;
            // Closing the window disposes it, so the next call builds a fresh form instead of
            // touching a disposed one.
            if (mForm == null || mForm.IsDisposed)
                mForm = new QueryForm(moduleIndex);
            // On a reused form this replaces the previous module's inputs and clears its results.
            mForm.ApplyModule(moduleIndex);
            mForm.Show();
            // Brings an already open window to the front.
            mForm.Activate();
        }

        private void BuildUI(int moduleIndex)
        {
            // ====== 窗体: 屏幕居中, 尺寸为最大化的一半 ======
            StartPosition = FormStartPosition.CenterScreen;
            WindowState = FormWindowState.Normal;
            Rectangle wa = Screen.PrimaryScreen.WorkingArea;
            // Half the primary screen's working area; for example, 1920x1040 gives 960x520.
            Size = new Size(wa.Width / 2, wa.Height / 2);
            // Set after Size, so a smaller half-size grows to this minimum: a 1280x720 area gives
            // 640x360, and the form opens at 700x460.
            MinimumSize = new Size(700, 460);

            // ====== 2x2 网格 ======
            TableLayoutPanel tlp = new TableLayoutPanel();
            tlp.Dock = DockStyle.Fill;
            tlp.ColumnCount = 2;
            tlp.RowCount = 2;
            // The left input column takes 35% of the width and the result column 65%.
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35f));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 65f));
            // The header row is only as tall as its labels; the second row takes all remaining
            // height.
            tlp.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tlp.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tlp.Margin = new Padding(0);
            tlp.Padding = new Padding(0);

            // ---- 顶部: 二级菜单(标题 + 说明) ----
            FlowLayoutPanel head = new FlowLayoutPanel();
            head.AutoSize = true;
            head.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            head.FlowDirection = FlowDirection.TopDown;
            head.WrapContents = false;
            head.Padding = new Padding(10, 8, 0, 2);
            head.Margin = new Padding(0);

            lblTitle = new Label();
            lblTitle.Font = new Font("Microsoft YaHei", 12.5f, FontStyle.Bold);
            lblTitle.AutoSize = true;
            lblTitle.Margin = new Padding(0, 0, 0, 2);
            head.Controls.Add(lblTitle);

            lblDesc = new Label();
            lblDesc.Font = new Font("Microsoft YaHei", 9f);
            lblDesc.ForeColor = Color.Gray;
            lblDesc.AutoSize = true;
            lblDesc.Margin = new Padding(0);
            head.Controls.Add(lblDesc);

            tlp.Controls.Add(head, 0, 0);
            // The header sits in column 0 but spans both columns, so it runs across the full
            // width.
            tlp.SetColumnSpan(head, 2);

            // ---- 左下: 输入参数 ----
            GroupBox inGroup = new GroupBox();
            inGroup.Dock = DockStyle.Fill;
            inGroup.Text = "输入参数";
            inGroup.Font = new Font("Microsoft YaHei", 10f);
            inGroup.Margin = new Padding(6, 3, 3, 6);

            inFlow = new FlowLayoutPanel();
            inFlow.Dock = DockStyle.Fill;
            inFlow.FlowDirection = FlowDirection.TopDown;
            inFlow.WrapContents = false;
            inFlow.Padding = new Padding(10, 8, 10, 8);
            inFlow.AutoScroll = true;
            inGroup.Controls.Add(inFlow);
            tlp.Controls.Add(inGroup, 0, 1);

            // ---- 右侧: 查询结果 ----
            GroupBox outGroup = new GroupBox();
            outGroup.Dock = DockStyle.Fill;
            outGroup.Text = "查询结果";
            outGroup.Font = new Font("Microsoft YaHei", 10f);
            outGroup.Margin = new Padding(3, 3, 6, 6);

            grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            // Columns share the grid width instead of keeping fixed widths.
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.RowHeadersVisible = false;
            grid.BackgroundColor = Color.White;
            grid.BorderStyle = BorderStyle.None;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            // Column order here matches the field order DoQuery passes to Rows.Add: Item, Value,
            // Std, Remark.
            grid.Columns.Add("Item", "项目");
            grid.Columns.Add("Value", "数值");
            grid.Columns.Add("Std", "标准");
            grid.Columns.Add("Remark", "备注");
            outGroup.Controls.Add(grid);

            outHint = new Label();
            outHint.Dock = DockStyle.Top;
            outHint.AutoSize = true;
            outHint.TextAlign = ContentAlignment.MiddleLeft;
            outHint.Padding = new Padding(6, 4, 0, 4);
            outHint.ForeColor = Color.Gray;
            outHint.Font = new Font("Microsoft YaHei", 9.5f);
            // Added after the grid, so WinForms docks this Top label first and the Fill grid takes
            // the space below it.
            outGroup.Controls.Add(outHint);

            tlp.Controls.Add(outGroup, 1, 1);

            Controls.Add(tlp);

            // Builds the first module's content; ShowQuery then applies the module again on the
            // same form.
            ApplyModule(moduleIndex);
        }

        /// <summary>
        /// 根据模块索引刷新标题 / 说明 / 输入区 / 结果表
        /// </summary>
        private void ApplyModule(int moduleIndex)
        {
            ModuleDef m = Modules[moduleIndex];
            Text = "DorvoRia Res - " + m.Title;
            lblTitle.Text = m.SubTitle;
            lblDesc.Text = m.Desc;
            // Converts the module index directly to the enum, which relies on Modules and
            // QueryKind sharing one order.
            BuildModuleUI((QueryKind)moduleIndex);
        }

        // ====== 按模块构建输入区 ======
        private void BuildModuleUI(QueryKind kind)
        {
            // Walks backwards because disposing a control removes it from the collection; a
            // forward loop would skip every other control.
            for (int i = inFlow.Controls.Count - 1; i >= 0; i--) inFlow.Controls[i].Dispose();

            // 卡簧槽 和 键槽 已接入查询, 其余模块先露出输入区
            if (kind == QueryKind.Keyway || kind == QueryKind.Circlip)
            {
                // --- 轴径输入 ---
                Label hint = new Label();
                hint.Text = "输入轴径, 点击查询获取设计尺寸";
                hint.Font = new Font("Microsoft YaHei", 9.5f);
                hint.ForeColor = Color.Gray;
                hint.AutoSize = true;
                hint.Margin = new Padding(0, 0, 0, 6);
                inFlow.Controls.Add(hint);

                TextBox txtDia = new TextBox();
                txtDia.Width = 110;
                txtDia.Font = new Font("Microsoft YaHei", 10f);
                // Prefilled so a query can run without typing.
                txtDia.Text = "30";

                Button btnQuery = new Button();
                btnQuery.Text = "查询";
                btnQuery.Width = 70;
                btnQuery.Height = 26;
                btnQuery.Font = new Font("Microsoft YaHei", 9.5f);

                // Added between the hint and the note, so the panel reads hint, input row, note
                // from top to bottom.
                AddInputRow("轴径 d (mm):", txtDia, btnQuery);

                Label note = new Label();
                note.Text = "数据为常用参考值, 正式设计请核对最新版标准";
                note.Font = new Font("Microsoft YaHei", 8.5f);
                note.ForeColor = Color.Gray;
                note.AutoSize = true;
                note.Margin = new Padding(0, 10, 0, 0);
                inFlow.Controls.Add(note);

                // The handler reads txtDia.Text when clicked, not when the handler is attached, so
                // it always uses the current input.
                btnQuery.Click += (s, e) => DoQuery(kind, txtDia.Text);
                txtDia.KeyDown += (s, e) =>
                {
                    // Pressing Enter in the box runs the same query as the button.
                    if (e.KeyCode == Keys.Return) DoQuery(kind, txtDia.Text);
                };
            }
            else
            {
                Label tip = new Label();
                tip.Text = "参数输入区(开发中)";
                tip.Font = new Font("Microsoft YaHei", 10f, FontStyle.Bold);
                tip.AutoSize = true;
                tip.Margin = new Padding(0, 0, 0, 6);
                inFlow.Controls.Add(tip);

                string[] placeholders = { "后续在此放置:", "直径/尺寸输入框", "标准选择(系列/等级)", "查询按钮" };
                for (int i = 0; i < placeholders.Length; i++)
                {
                    Label p = new Label();
                    p.Text = placeholders[i];
                    p.AutoSize = true;
                    p.ForeColor = Color.Gray;
                    p.Margin = new Padding(0, 0, 0, 2);
                    inFlow.Controls.Add(p);
                }
            }

            // Every module switch empties the grid, so results from another module never stay on
            // screen.
            grid.Rows.Clear();
            outHint.Text = "请输入参数后点击查询";
        }

        /// <summary>
        /// 增加一行 "标签 + 输入框 + 按钮"
        /// </summary>
        private void AddInputRow(string labelText, TextBox txt, Button btn)
        {
            FlowLayoutPanel row = new FlowLayoutPanel();
            row.AutoSize = true;
            row.WrapContents = false;
            row.FlowDirection = FlowDirection.LeftToRight;
            row.Margin = new Padding(0, 2, 0, 2);

            Label lbl = new Label();
            lbl.Text = labelText;
            lbl.AutoSize = true;
            lbl.Font = new Font("Microsoft YaHei", 10f);
            lbl.Margin = new Padding(0, 5, 6, 0);
            row.Controls.Add(lbl);

            // Either control may be null, which leaves a row with only the label.
            if (txt != null) row.Controls.Add(txt);
            if (btn != null) row.Controls.Add(btn);

            inFlow.Controls.Add(row);
        }

        /// <summary>
        /// 读取输入参数, 调用规则类查询, 结果写入右侧表格
        /// </summary>
        private void DoQuery(QueryKind kind, string diaText)
        {
            double dia;
            // Surrounding spaces are trimmed, and parsing follows the current culture; "abc", "0"
            // or "-5" show the warning and leave the grid as it was.
            if (!double.TryParse(diaText.Trim(), out dia) || dia <= 0)
            {
                MessageBox.Show("请输入有效直径(mm)", "DorvoRia Res", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Cleared before filling, so a second query replaces the earlier rows.
            grid.Rows.Clear();
            // An empty list leaves the grid empty, and the hint then reports 0 results.
            List<QueryRow> rows = DesignQuery.Query(kind, dia);
            foreach (QueryRow r in rows)
                grid.Rows.Add(r.Item, r.Value, r.Std, r.Remark);

            // The diameter is shown with one decimal: 30 prints as "30.0" and 12.34 as "12.3".
            outHint.Text = "查询完成: 共 " + rows.Count + " 项结果 (输入直径 d=" + dia.ToString("0.0") + " mm)";
        }
    }
}
