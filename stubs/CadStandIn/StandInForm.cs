// Stand-in for the CAD application that loads the add-in: it opens one document file (JSON with
// DocSnapshot's field names), shows the add-in's commands on a toolbar and plays ICadHost. It is
// not a CAD system.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using DorvoRia.Core;

namespace CadStandIn
{
    /// <summary>文档文件: DocSnapshot 字段 + 可拾取的圆柱面列表</summary>
    public class StandInDocument : DocSnapshot
    {
        public List<CylinderFace> Cylinders = new List<CylinderFace>();
    }

    public class CylinderFace
    {
        public string Name = "";
        public double DiaMM = 0;
    }

    public class StandInForm : Form, ICadHost
    {
        private readonly string docPath;
        private readonly string docKind = "";
        private int nextCylinder;
        private ToolStripStatusLabel status;

        public ToolStrip Toolbar { get; private set; }

        public StandInForm(string path)
        {
            docPath = path;
            try { if (path != null) docKind = Read(path).Kind; } catch { }
            Text = AppName + (path == null ? "" : " - " + Path.GetFileName(path));
            Size = new Size(1100, 160);

            ImageList icons = new ImageList();
            icons.ColorDepth = ColorDepth.Depth32Bit;
            icons.ImageSize = new Size(16, 16);
            icons.TransparentColor = Color.FromArgb(255, 0, 255);
            ToolIcon[] order = (ToolIcon[])Enum.GetValues(typeof(ToolIcon));
            string strip = Path.Combine(Path.GetTempPath(), "CadStandIn_icons.bmp");
            if (ToolIcons.CreateStripBmp(order, 16, strip) != "")
                using (Bitmap bmp = new Bitmap(strip)) icons.Images.AddStrip(new Bitmap(bmp));

            Toolbar = new ToolStrip();
            Toolbar.ImageList = icons;
            AddCommand("零件一键检查", Checks.PartCheck);
            AddCommand("装配一键检查", Checks.AssemblyCheck);
            AddCommand("工程图检查", Checks.DrawingCheck);
            AddCommand("导出检查报告", Checks.ExportReport);
            AddCommand("使用说明", Checks.Help);
            AddCommand("挡圈沟槽查询", Checks.CirclipQuery);
            AddCommand("键槽尺寸查询", Checks.KeywayQuery);
            AddCommand("O型圈沟槽查询", Checks.OringQuery);
            AddCommand("轴承挡圈安装查询", Checks.BearingRingQuery);

            StatusStrip bar = new StatusStrip();
            status = new ToolStripStatusLabel(path == null ? "未打开文档" : path);
            bar.Items.Add(status);
            Controls.Add(Toolbar);
            Controls.Add(bar);
        }

        private void AddCommand(string name, Action command)
        {
            ToolStripButton b = new ToolStripButton(name);
            b.ImageIndex = Toolbar.Items.Count;
            b.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            b.Click += (s, e) => command();
            Toolbar.Items.Add(b);
        }

        private static StandInDocument Read(string path)
        {
            DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings();
            settings.UseSimpleDictionaryFormat = true;
            using (FileStream fs = File.OpenRead(path))
                return (StandInDocument)new DataContractJsonSerializer(typeof(StandInDocument), settings).ReadObject(fs);
        }

        public string AppName { get { return "CAD 替身程序"; } }

        public object GetActiveDocument() { return docPath; }

        public string GetDocType(object doc)
        {
            return docKind == "part" || docKind == "asm" || docKind == "draw" ? docKind : "other";
        }

        DocSnapshot ICadHost.Capture(object doc) { return Read((string)doc); }

        public double PickCylinderDiameterMM(out string faceName)
        {
            faceName = "手动输入";
            List<CylinderFace> faces = Read(docPath).Cylinders;
            if (nextCylinder >= faces.Count) return 0;
            CylinderFace face = faces[nextCylinder++];
            faceName = face.Name;
            return face.DiaMM;
        }

        public void SetStatusText(string text) { status.Text = text; }
    }
}
