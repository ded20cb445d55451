/*
 * Keeps a fixed table of check definitions and turns the collected check results into report
 * output: a per-check tally written into a worksheet and a CSV file. The table is parsed once from
 * comma-separated rows when the class's static state is set up. The tally and the CSV export both
 * read AppState.Results in its stored order. The tally groups results by CheckID in first-seen
 * order, while the CSV gets one line per result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DorvoRia.Core
{
    public static partial class Report
    {
        /// <summary>
        /// Each row holds, in order, the check ID, check name, object kind (part, assembly or
        /// drawing) and the criterion text.
        /// </summary>
        static string[,] CheckList = BuildCheckList();

        static string[,] BuildCheckList()
        {
            // The row count of 75 matches the entries below: 23 part, 12 assembly and 40 drawing
            // checks. Adding an entry without raising 75 makes table[i, j] throw
            // IndexOutOfRangeException, and removing one leaves a trailing row of nulls.
            string[,] table = new string[75, 4];
            string[] rows = {
                "P01,文档保存状态,零件,是否有未保存修改",
                "P02,零件代号,零件,标题栏必填",
                "P03,名称,零件,标题栏必填",
                "P04,材料,零件,必填且非默认",
                "P05,设计者,零件,标题栏必填",
                "P06,审核者,零件,标题栏必填",
                "P07,修订号,零件,版本追溯",
                "P08,模型标注统计,零件,PMI 三维标注完整性",
                "P08b,尺寸公差覆盖,零件,配合尺寸必须带公差",
                "P08c,形位公差标注,零件,跳动/同轴度/平面度等",
                "P08d,粗糙度标注,零件,配合/密封面必须标注",
                "P09,公差配合检查,零件,轴承配合按 GB/T 275, 一般配合按 GB/T 1801",
                "P10,配合面形位公差,零件,轴承位跳动/同轴度 IT5~IT6",
                "P11,配合面粗糙度,零件,轴颈 0.4~0.8, 座孔 0.8~1.6",
                "P12,轴承位公差等级,零件,轴颈 IT5~IT6, 座孔 IT7",
                "P13,螺纹孔检查,零件,螺纹特征及标注齐全",
                "P14,物料接触检查,零件,直接/间接/非接触分类",
                "P14b,GMP 接触材料,零件,直接接触须用 316L 级",
                "P14c,GMP 接触面粗糙度,零件,Ra<=0.8",
                "P14d,GMP 无死角检查,零件,圆角>=R10, 内夹角>=135度",
                "P15,焊接标注检查,零件,双面焊/打磨要求",
                "P16,表面处理/防锈,零件,镀镍/磨床/抛光/防锈包装",
                "P17,结构强度/仿真,零件,材料指定+CAE 校核指引",
                "A01,文档保存状态,装配,是否有未保存修改",
                "A02,GMP 材料合规,装配,全部零件材料合规",
                "A03,密封件存在性,装配,密封圈/O型圈/垫片识别",
                "A04,密封设计提示,装配,GB/T 3452.3 密封槽/FDA",
                "A05,清洁性设计要求,装配,清洁/CIP/死角/排空",
                "A06,GMP 粗糙度标注,装配,接触面 Ra<=0.8",
                "A07,静态干涉,装配,干涉分析",
                "A08,运动干涉(动态),装配,驱动约束/运动仿真",
                "A09,外购件优先,装配,标准/外购件比例",
                "A10,电气选型/西门子联网,装配,西门子/PROFINET/防爆/IP等级",
                "A11,施工/公共动力系统,装配,压缩空气/纯化水/蒸汽/排风/配孔/吊顶",
                "A12,整机强度/仿真指引,装配,建议应力分析/有限元校核",
                "D00,文档保存状态,工程图,是否有未保存修改",
                "D01,图框/标题栏,工程图,每张图纸必须有图框",
                "D02,标题栏属性,工程图,图号/名称/材料/设计/审核/修订号",
                "D03,空白图纸,工程图,无视图无标注",
                "D04,视图更新状态,工程图,出图前必须更新视图",
                "D05,剖视图统计,工程图,剖面线/剖切位置标注",
                "D06,视图越界,工程图,视图超出图框",
                "D07,尺寸数量,工程图,信息项",
                "D08,尺寸公差,工程图,配合/关键尺寸必须带公差",
                "D09,尺寸文本异常,工程图,含?的尺寸(测量失败)",
                "D10,形位公差,工程图,信息项",
                "D11,基准符号,工程图,API 不支持自动读取",
                "D12,表面粗糙度,工程图,信息项",
                "D13,焊接符号,工程图,API 不支持自动读取, 由 D19 覆盖",
                "D14,孔标注,工程图,API 不支持自动读取, 由 D23 覆盖",
                "D15,中心线/件号,工程图,信息项",
                "D16,标注越界,工程图,标注超出图框",
                "D17,图幅信息,工程图,信息项",
                "D18,物料接触类别声明,工程图,直接/间接接触标注",
                "D19,焊接技术要求,工程图,双面焊/打磨/焊接标准",
                "D20,死角/夹角要求,工程图,无死角/夹角>=135度",
                "D21,公差要求完整性,工程图,未注公差说明",
                "D22,轴承位公差标注,工程图,跳动/同轴/旋转精度",
                "D23,螺纹孔标注,工程图,螺纹代号/深度/攻深",
                "D24,表面处理/镀镍,工程图,镀镍后是否磨床/抛光",
                "D25,平面度/平行度,工程图,关键面平面度要求",
                "D26,特殊角度管加工,工程图,角度管/弯管要求",
                "D27,装配治具与检验,工程图,治具/检具/检验要求",
                "D28,加工辅助件要求,工程图,工艺/毛坯/余量",
                "D29,外购件优先,工程图,标准件优先采购",
                "D30,测试要求,工程图,试压/气密/出厂测试",
                "D31,装配要求,工程图,安装/扭矩/间隙",
                "D32,防锈要求,工程图,防锈/包装/海运",
                "D33,施工/公共动力系统,工程图,压缩空气/纯化水/蒸汽/排风",
                "D34,配孔技术要求,工程图,配孔/配钻/现场配",
                "D35,吊顶配件要求,工程图,吊顶/吊架/吊装",
                "D36,电气元件选型,工程图,防爆/IP等级/选型",
                "D37,西门子联网器件,工程图,西门子/PROFINET/联网",
                "D38,结构强度/仿真,工程图,强度校核/仿真说明",
                "D39,夹角R10/135度确认,工程图,死角夹角要求确认"
            };
            for (int i = 0; i < rows.Length; i++)
            {
                string[] p = rows[i].Split(new[] { ',' }, 4);
                // A row with fewer than four fields leaves the remaining cells null. The fourth
                // field keeps the rest of the row, commas included.
                for (int j = 0; j < 4; j++) if (j < p.Length) table[i, j] = p[j];
            }
            return table;
        }

        /// <summary>
        /// ws is dynamic, so Cells[row, column] is resolved at run time. Each distinct CheckID gets
        /// one row of six columns: ID, name, total, pass, warning and fail counts. No header row is
        /// written here.
        /// </summary>
        static void BuildCheckStat(dynamic ws, int startRow)
        {
            // ids and names are parallel lists: names[i] is the Name of the first result carrying
            // ids[i]. Later results with the same ID but a different name are ignored.
            List<string> ids = new List<string>();
            List<string> names = new List<string>();
            foreach (var r in AppState.Results)
            {
                if (!ids.Contains(r.CheckID)) { ids.Add(r.CheckID); names.Add(r.Name); }
            }
            // Rows run consecutively from startRow, one per distinct ID, so the caller must leave
            // room for ids.Count rows.
            int row = startRow;
            for (int i = 0; i < ids.Count; i++)
            {
                // A result string other than the three matched here counts only toward total. For
                // example, results 通过, 警告 and an empty string give total 3, pass 1, warn 1, bad 0.
                int total = 0, pass = 0, warn = 0, bad = 0;
                foreach (var r in AppState.Results)
                {
                    if (r.CheckID != ids[i]) continue;
                    total++;
                    if (r.Result == "通过") pass++;
                    else if (r.Result == "警告") warn++;
                    else if (r.Result == "未通过") bad++;
                }
                ws.Cells[row, 1] = ids[i];
                ws.Cells[row, 2] = names[i];
                ws.Cells[row, 3] = total;
                ws.Cells[row, 4] = pass;
                ws.Cells[row, 5] = warn;
                ws.Cells[row, 6] = bad;
                row++;
            }
        }

        public static string WriteCsv(string path)
        {
            // The extension check ignores case, so "out.CSV" is kept as given, while "out" becomes
            // "out.csv".
            string p = path.ToLower().EndsWith(".csv") ? path : path + ".csv";
            StringBuilder sb = new StringBuilder();
            // Obj, Note and Basis are wrapped in quotes with inner quotes doubled. For example, a note
            // containing ab"c is written as "ab""c", so its commas and quotes stay in one column.
            sb.AppendLine("序号,阶段,检查对象,编号,检查项,结果,说明,判定依据");
            int n = 1;
            foreach (CheckResult r in AppState.Results)
            {
                // n is a 1-based serial number that follows the result order.
                sb.Append(n).Append(',').Append(r.Stage).Append(',')
                  .Append("\"").Append(r.Obj.Replace("\"", "\"\"")).Append("\",").Append(r.CheckID).Append(',')
                  .Append(r.Name).Append(',').Append(r.Result).Append(',')
                  .Append("\"").Append(r.Note.Replace("\"", "\"\"")).Append("\",\"")
                  .Append(r.Basis.Replace("\"", "\"\"")).AppendLine("\"");
                n++;
            }
            // UTF8Encoding(true) writes a byte-order mark before the text, so readers that look
            // for one detect UTF-8 for the Chinese headers. Any existing file at p is overwritten.
            File.WriteAllText(p, sb.ToString(), new UTF8Encoding(true));
            // Returns the path that was actually written, which may carry the appended extension,
            // so callers should use it rather than their original argument.
            return p;
        }
    }
}
