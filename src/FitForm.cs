/*
 * Collects fit checks one at a time in a fixed-size dialog and keeps every checked entry in the
 * public Items list. The constructor stores the face name and diameter, then builds all controls
 * in code, top to bottom, with a running y offset. The first four roles enable the load selector
 * and use KB.FitJudge; the fifth enables the purpose selector and uses KB.GeneralFitJudge. Each
 * check appends a FitItem, shows a coloured verdict and adds a summary line to the list, and the
 * done button closes with DialogResult.OK.
 */
using System;
using System.Collections.Generic;

namespace DorvoRia.Core
{
    /// <summary>单条配合检查结果记录</summary>
    public class FitItem
    {
        /// <summary>角色名称</summary>
        public string Role;
        /// <summary>配合代码</summary>
        public string Code;
        /// <summary>直径 mm</summary>
        public double DiaMM;
        /// <summary>载荷 1/2/3</summary>
        public int Load;
        /// <summary>用途 1/2/3/4</summary>
        public int Purpose;
        /// <summary>判定结果</summary>
        public string Verdict;
        /// <summary>推荐选用</summary>
        public string Recommend;
        /// <summary>依据标准</summary>
        public string Basis;
    }

    /// <summary>公差配合检查对话框</summary>
    public class FitForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// All controls are created in BuildUI, which the constructor calls, so they are non-null
        /// once the form exists.
        /// </summary>
        private System.Windows.Forms.ComboBox cboRole;
        private System.Windows.Forms.ComboBox cboLoad;
        private System.Windows.Forms.ComboBox cboPurpose;
        private System.Windows.Forms.TextBox txtDia;
        private System.Windows.Forms.TextBox txtCode;
        private System.Windows.Forms.Label lblResult;
        private System.Windows.Forms.ListBox lst;
        private System.Windows.Forms.Button btnCheck;
        private System.Windows.Forms.Button btnDone;

        /// <summary>已检查的配合记录列表</summary>
        public List<FitItem> Items = new List<FitItem>();
        /// <summary>
        /// _diaMM only seeds the header label and the diameter box. DoCheck reads the box, so an
        /// edited diameter is what gets recorded.
        /// </summary>
        private double _diaMM;
        private string _faceName;

        /// <summary>构造函数</summary>
        public FitForm(double diaMM, string faceName)
        {
            _diaMM = diaMM;
            _faceName = faceName;
            BuildUI();
        }

        private void BuildUI()
        {
            this.Text = "公差配合检查 - 设计标注检查工具";
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ClientSize = new System.Drawing.Size(640, 480);

            // Each control row advances y by about 30 px, so inserting a row means shifting every
            // later control. Nothing is anchored, and the dialog is fixed at 640×480.
            int y = 12;

            // 配合面信息
            System.Windows.Forms.Label lblInfo = new System.Windows.Forms.Label();
            lblInfo.Text = "配合面: " + _faceName + "  直径: " + _diaMM.ToString("0.0") + " mm";
            lblInfo.Location = new System.Drawing.Point(12, y);
            lblInfo.AutoSize = true;
            lblInfo.Font = new System.Drawing.Font(lblInfo.Font, System.Drawing.FontStyle.Bold);
            this.Controls.Add(lblInfo);
            y += 28;

            // 角色
            System.Windows.Forms.Label lblR = new System.Windows.Forms.Label();
            lblR.Text = "角色:";
            lblR.Location = new System.Drawing.Point(12, y + 3);
            lblR.AutoSize = true;
            this.Controls.Add(lblR);
            cboRole = new System.Windows.Forms.ComboBox();
            cboRole.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // Order matters: indices 0 to 3 are bearing roles and index 4 is the general fit,
            // because RoleChanged and DoCheck test by index.
            cboRole.Items.AddRange(new object[] {
                "轴承-轴颈(旋转)", "轴承-轴颈(固定)",
                "轴承-座孔(外圈固定)", "轴承-座孔(外圈旋转)",
                "一般孔轴配合" });
            // The index is set before the handler is attached below, so no change event fires
            // while cboLoad, cboPurpose and txtCode do not exist yet.
            cboRole.SelectedIndex = 0;
            cboRole.Location = new System.Drawing.Point(90, y);
            cboRole.Width = 220;
            this.Controls.Add(cboRole);
            cboRole.SelectedIndexChanged += (s, e) => RoleChanged();
            y += 30;

            // 载荷
            System.Windows.Forms.Label lblL = new System.Windows.Forms.Label();
            lblL.Text = "载荷:";
            lblL.Location = new System.Drawing.Point(12, y + 3);
            lblL.AutoSize = true;
            this.Controls.Add(lblL);
            cboLoad = new System.Windows.Forms.ComboBox();
            cboLoad.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // DoCheck stores SelectedIndex + 1, so these four entries map to load values 1 to 4;
            // the default index 1 gives 2. The purpose list below maps the same way.
            cboLoad.Items.AddRange(new object[] {
                "轻载 (P<=0.07C)", "中载 (0.07C<P<=0.15C)",
                "重载 (P>0.15C)", "特重/冲击载荷" });
            cboLoad.SelectedIndex = 1;
            cboLoad.Location = new System.Drawing.Point(90, y);
            cboLoad.Width = 220;
            this.Controls.Add(cboLoad);
            y += 30;

            // 用途
            System.Windows.Forms.Label lblP = new System.Windows.Forms.Label();
            lblP.Text = "用途:";
            lblP.Location = new System.Drawing.Point(12, y + 3);
            lblP.AutoSize = true;
            this.Controls.Add(lblP);
            cboPurpose = new System.Windows.Forms.ComboBox();
            cboPurpose.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cboPurpose.Items.AddRange(new object[] {
                "滑动(有相对运动)", "定位(固定位置, 可拆)",
                "传动(传递扭矩)", "过盈连接(不拆卸)" });
            cboPurpose.SelectedIndex = 1;
            cboPurpose.Location = new System.Drawing.Point(90, y);
            cboPurpose.Width = 220;
            this.Controls.Add(cboPurpose);
            y += 30;

            // 直径修改
            System.Windows.Forms.Label lblDia = new System.Windows.Forms.Label();
            lblDia.Text = "直径(mm):";
            lblDia.Location = new System.Drawing.Point(12, y + 3);
            lblDia.AutoSize = true;
            this.Controls.Add(lblDia);
            txtDia = new System.Windows.Forms.TextBox();
            txtDia.Text = _diaMM.ToString("0.0");
            txtDia.Location = new System.Drawing.Point(90, y);
            txtDia.Width = 100;
            this.Controls.Add(txtDia);
            y += 30;

            // 配合代码
            System.Windows.Forms.Label lblC = new System.Windows.Forms.Label();
            lblC.Text = "配合代码:";
            lblC.Location = new System.Drawing.Point(12, y + 3);
            lblC.AutoSize = true;
            this.Controls.Add(lblC);
            txtCode = new System.Windows.Forms.TextBox();
            // Placeholder only: RoleChanged at the end of BuildUI overwrites this text.
            txtCode.Text = "k6";
            txtCode.Location = new System.Drawing.Point(90, y);
            txtCode.Width = 140;
            this.Controls.Add(txtCode);
            System.Windows.Forms.Label lblHint = new System.Windows.Forms.Label();
            lblHint.Text = "轴承轴颈: 如 k6/js6/m6; 座孔: 如 H7/J7/K7; 一般配合: 如 H7/k6";
            lblHint.Location = new System.Drawing.Point(240, y + 3);
            lblHint.AutoSize = true;
            this.Controls.Add(lblHint);
            y += 34;

            // 按钮
            btnCheck = new System.Windows.Forms.Button();
            btnCheck.Text = "检查并加入列表";
            btnCheck.Location = new System.Drawing.Point(12, y);
            btnCheck.Width = 130;
            btnCheck.Click += (s, e) => { DoCheck(); };
            this.Controls.Add(btnCheck);
            btnDone = new System.Windows.Forms.Button();
            btnDone.Text = "完成 (生成报告)";
            btnDone.Location = new System.Drawing.Point(150, y);
            btnDone.Width = 130;
            // Sets DialogResult to OK before closing, so a modal caller can tell this exit apart
            // from closing via the title bar, which leaves it at Cancel.
            btnDone.Click += (s, e) => { DialogResult = System.Windows.Forms.DialogResult.OK; Close(); };
            this.Controls.Add(btnDone);
            y += 36;

            // 结果
            lblResult = new System.Windows.Forms.Label();
            lblResult.Text = "";
            lblResult.Location = new System.Drawing.Point(12, y);
            lblResult.AutoSize = true;
            // Height 0 leaves the height unlimited while the width is capped, so long basis text
            // wraps inside the 60 px reserved below.
            lblResult.MaximumSize = new System.Drawing.Size(610, 0);
            this.Controls.Add(lblResult);
            y += 60;

            // 列表
            lst = new System.Windows.Forms.ListBox();
            lst.Location = new System.Drawing.Point(12, y);
            lst.Width = 616;
            lst.Height = 140;
            this.Controls.Add(lst);

            // Called last because it touches cboLoad, cboPurpose and txtCode, which must all
            // exist. It sets the initial enabled state and example code.
            RoleChanged();
        }

        private void RoleChanged()
        {
            // Indices 0 to 3 count as bearing roles; 4 and the -1 no-selection case do not.
            bool isBearing = cboRole.SelectedIndex >= 0 && cboRole.SelectedIndex <= 3;
            cboLoad.Enabled = isBearing;
            cboPurpose.Enabled = !isBearing;
            // Changing the role replaces any typed code with that role's example code.
            txtCode.Text = isBearing ? "k6" : "H7/k6";
        }

        private void DoCheck()
        {
            double dia;
            // A failed parse leaves dia at 0, so text, empty input, zero and negatives are all
            // rejected by the next check.
            double.TryParse(txtDia.Text, out dia);
            if (dia <= 0) { System.Windows.Forms.MessageBox.Show("请输入有效直径"); return; }
            string code = txtCode.Text.Trim();
            if (code == "") { System.Windows.Forms.MessageBox.Show("请输入配合代码"); return; }

            // Load and purpose are recorded for every item, even when a selector is disabled for
            // the current role; both run 1 to 4.
            int load = cboLoad.SelectedIndex + 1;
            int purpose = cboPurpose.SelectedIndex + 1;
            string verdict, rec, basis;
            // Index 4 is judged by purpose; the bearing roles pass the role's display text and the
            // load instead.
            if (cboRole.SelectedIndex == 4)
                verdict = KB.GeneralFitJudge(code, purpose, out rec, out basis);
            else
                verdict = KB.FitJudge(code, (string)cboRole.SelectedItem, load, out rec, out basis);

            FitItem item = new FitItem();
            item.Role = (string)cboRole.SelectedItem;
            item.Code = code;
            item.DiaMM = dia;
            item.Load = load;
            item.Purpose = purpose;
            item.Verdict = verdict;
            item.Recommend = rec;
            item.Basis = basis;
            Items.Add(item);

            lblResult.Text = "判定: " + verdict + "    推荐: " + rec + "\r\n" + basis;
            // The colour follows the verdict string exactly: 合理 is green, 可接受 dark orange, and any
            // other verdict red.
            lblResult.ForeColor = verdict == "合理" ? System.Drawing.Color.Green
                : verdict == "可接受" ? System.Drawing.Color.DarkOrange
                : System.Drawing.Color.Red;
            lst.Items.Add(dia.ToString("0.0") + "mm  " + item.Role + "  代码 " + code + "  ->  " + verdict + " (推荐 " + rec + ")");
            // Only the code box is cleared after each entry, so the next check needs a new code
            // while role, load, purpose and diameter are kept.
            txtCode.Clear();
        }
    }
}
