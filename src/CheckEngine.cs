/*
 * Runs rule checks on a CAD document snapshot and reports each result through AppState.Add as a
 * row carrying category, object label, check ID, item name, verdict, detail and basis. There are
 * three public entry points, for parts, assemblies and drawings. Each one records the save state
 * first and then calls its private checks in a fixed order. Part checks read the snapshot's
 * properties, material and ModelInfo counts, where a negative count means the value could not be
 * read. They may also stop to ask the user through SimpleInput, FitForm or MessageBox. Assembly
 * checks walk the AssemblyInfo occurrences and the other open documents, while drawing checks run
 * per sheet and then scan the combined note text against the static Specs keyword groups.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DorvoRia.Core
{
    // ================================================================
    //  检查引擎(零件/装配/工程图)
    // ----------------------------------------------------------------
    //  规则与 GMP 检测逻辑.
    //  ID: P01..P17 / A01..A12 / D00..D39
    // ================================================================
    public static class CheckEngine
    {
        // ---------------- 零件 ----------------
        public static void RunPartChecks(DocSnapshot doc)
        {
            // Every part row uses the object label "零件" (part), except the rows from
            // FitAdjacentChecks, which add the face source in brackets.
            string obj = "零件";
            // A dirty document only produces a warning, and the remaining part checks still run.
            if (doc.Dirty) AppState.Add("零件", obj, "P01", "文档保存状态", "警告", "存在未保存的修改", "建议检查前保存");
            else AppState.Add("零件", obj, "P01", "文档保存状态", "通过", "已保存", "");

            CheckPartProps(doc, obj);
            CheckModelAnnotations(doc, obj);
            CheckThreads(doc, obj);
            // This call may stop for a dialog when no contact-class property exists, so the order
            // of these calls decides when the user is prompted.
            CheckMaterialContact(doc, obj);
            // P15 has no logic of its own and always records an info row that points to drawing
            // check D19.
            AppState.Add("零件", obj, "P15", "焊接标注检查", "信息", "模型焊接符号由工程图 D19 焊接技术要求关键词检查覆盖(双面焊/打磨/标准号)", "spec 文件");
            CheckSurfaceTreat(doc, obj);
            CheckStrength(doc, obj);
            // Runs last because it is an open-ended interactive loop, so every row it adds comes
            // after the automatic part results.
            FitCheckLoop(doc);
        }

        /// <summary>
        /// Checks the title-block properties P02 to P07. Each lookup tries several alternative
        /// English and Chinese key names and treats an empty result as not filled. A missing
        /// number, name, designer or checker fails, while a missing revision only warns.
        /// </summary>
        private static void CheckPartProps(DocSnapshot doc, string objName)
        {
            Dictionary<string, string> p = doc.Props;
            string v;

            v = AppState.GetProp(p, new string[] { "Part Number", "零件代号", "零件号", "图号" });
            if (v == "") AppState.Add("零件", objName, "P02", "零件代号", "未通过", "未填写", "标题栏必填项"); else AppState.Add("零件", objName, "P02", "零件代号", "通过", v, "");

            v = AppState.GetProp(p, new string[] { "Description", "描述", "名称", "部件名称" });
            if (v == "") AppState.Add("零件", objName, "P03", "名称", "未通过", "未填写", "标题栏必填项"); else AppState.Add("零件", objName, "P03", "名称", "通过", v, "");

            // The material assigned in the model takes priority, and the property fields are
            // consulted only when it is empty. CheckMaterialContact and CheckStrength repeat this
            // fallback, so all three judge the same string.
            string mat = doc.MaterialName;
            if (mat == "") mat = AppState.GetProp(p, new string[] { "Material", "材料", "材质" });
            // IsDefaultMaterial covers both an empty material and a placeholder one, and either
            // way P04 fails.
            if (AppState.IsDefaultMaterial(mat)) AppState.Add("零件", objName, "P04", "材料", "未通过", "材料未指定或为默认", "配合面/接触面必须明确材料");
            else AppState.Add("零件", objName, "P04", "材料", "通过", mat, "");

            v = AppState.GetProp(p, new string[] { "Designer", "设计者", "设计" });
            if (v == "") AppState.Add("零件", objName, "P05", "设计者", "未通过", "未填写", "");
            else AppState.Add("零件", objName, "P05", "设计者", "通过", v, "");

            v = AppState.GetProp(p, new string[] { "Checked By", "检查者", "审核者", "校核" });
            if (v == "") AppState.Add("零件", objName, "P06", "审核者", "未通过", "未填写", "");
            else AppState.Add("零件", objName, "P06", "审核者", "通过", v, "");

            v = AppState.GetProp(p, new string[] { "Revision Number", "修订号", "版本号" });
            if (v == "") AppState.Add("零件", objName, "P07", "修订号", "警告", "未填写修订号", "建议填写以追溯版本");
            else AppState.Add("零件", objName, "P07", "修订号", "通过", v, "");
        }

        /// <summary>
        /// Summarises the model annotations as P08 to P08d. A count below zero means unreadable and
        /// is shown as "?" in the summary. For example, dims 12 with fcfs -1 gives "模型尺寸 12 个; 形位公差
        /// ? 个 …".
        /// </summary>
        private static void CheckModelAnnotations(DocSnapshot doc, string objName)
        {
            // When Model is missing, a new ModelInfo takes its place, so the results follow that
            // object's default values instead of failing on null.
            ModelInfo m = doc.Model ?? new ModelInfo();
            int dims = m.DimCount, fcfs = m.FcfCount, texs = m.TexCount, datums = m.DatumCount, threads = m.ThreadNoteCount;

            // The order of branches matters. An unreadable dimension count gives an info row, zero
            // gives a warning, and only a positive count lists the other counters.
            if (dims < 0)
                AppState.Add("零件", objName, "P08", "模型标注统计", "信息", "无法读取模型标注", "");
            else if (dims == 0)
                AppState.Add("零件", objName, "P08", "模型标注统计", "警告", "模型上没有任何尺寸标注, 建议使用三维技术标注(PMI)", "设计标注要求");
            else
                AppState.Add("零件", objName, "P08", "模型标注统计", "通过",
                    "模型尺寸 " + dims + " 个; 形位公差 " + (fcfs < 0 ? "?" : fcfs.ToString()) + " 个; 粗糙度 " + (texs < 0 ? "?" : texs.ToString()) + " 个; 基准 " + (datums < 0 ? "?" : datums.ToString()) + " 个; 螺纹孔标注 " + (threads < 0 ? "?" : threads.ToString()) + " 个", "");

            // 尺寸公差覆盖
            if (dims > 0)
            {
                // P08b runs only when there is at least one dimension. An unreadable tolerance
                // state is checked before the count. Otherwise, for example, TolCount 4 with 10
                // dimensions is reported as "4/10".
                if (!m.TolReadable) AppState.Add("零件", objName, "P08b", "尺寸公差覆盖", "信息", "部分尺寸公差信息无法读取", "");
                else if (m.TolCount == 0) AppState.Add("零件", objName, "P08b", "尺寸公差覆盖", "警告", dims + " 个尺寸均未标注公差", "配合尺寸应标注公差");
                else AppState.Add("零件", objName, "P08b", "尺寸公差覆盖", "通过", m.TolCount + "/" + dims + " 个尺寸带公差", "");
            }

            // 形位公差数量
            if (fcfs < 0) AppState.Add("零件", objName, "P08c", "形位公差标注", "信息", "无法读取", "");
            else if (fcfs == 0) AppState.Add("零件", objName, "P08c", "形位公差标注", "警告", "模型未标注任何形位公差(如跳动/同轴度/垂直度/平面度)", "关键配合特征应标注形位公差");
            else AppState.Add("零件", objName, "P08c", "形位公差标注", "通过", "共 " + fcfs + " 个形位公差标注", "");

            // 粗糙度数量
            if (texs < 0) AppState.Add("零件", objName, "P08d", "粗糙度标注", "信息", "无法读取", "");
            else if (texs == 0) AppState.Add("零件", objName, "P08d", "粗糙度标注", "警告", "模型未标注表面粗糙度", "配合面/密封面应标注粗糙度");
            else AppState.Add("零件", objName, "P08d", "粗糙度标注", "通过", "共 " + texs + " 个粗糙度标注(首个: " + m.FirstTexText + ")", "");
        }

        /// <summary>
        /// Unlike CheckModelAnnotations, a null Model here maps to -1 and yields an info row. Both
        /// a zero count and a positive count pass. A positive count also adds the sample
        /// designation and a reminder that the drawing must carry full thread notes.
        /// </summary>
        private static void CheckThreads(DocSnapshot doc, string objName)
        {
            ModelInfo m = doc.Model;
            int threads = m == null ? -1 : m.ThreadFeatureCount;
            if (threads < 0) AppState.Add("零件", objName, "P13", "螺纹孔检查", "信息", "无法读取螺纹特征", "");
            else if (threads == 0) AppState.Add("零件", objName, "P13", "螺纹孔检查", "通过", "无螺纹特征", "");
            else AppState.Add("零件", objName, "P13", "螺纹孔检查", "通过", "共 " + threads + " 处螺纹特征(示例: " + m.ThreadDesignation + ")", "螺纹代号/深度/攻深需在工程图中完整标注");
        }

        /// <summary>
        /// Decides whether the part touches product (P14), and runs the GMP sub-checks P14b to P14d
        /// only for direct contact.
        /// </summary>
        private static void CheckMaterialContact(DocSnapshot doc, string objName)
        {
            // 物料接触类别: 优先读自定义属性, 无则交互提示
            string contact = AppState.GetProp(doc.Props, new string[] { "物料接触", "接触类别", "接触", "ContactClass", "MaterialContact" });
            // This flag is set only by a property containing "直接" (direct) or by the answer 1 in
            // the dialog. Every other value leaves the GMP sub-checks skipped.
            bool isDirect = false;
            if (contact != "")
            {
                // This is a substring test, so any property text containing "直接" counts as direct
                // contact. Any other non-empty text passes and is echoed unchanged.
                if (contact.Contains("直接")) isDirect = true;
                AppState.Add("零件", objName, "P14", "物料接触检查", "通过", isDirect ? "属性标注: 直接接触 (需满足 GMP 材料/粗糙度/无死角要求)" : "属性标注: " + contact, isDirect ? "GMP" : "");
            }
            else
            {
                // 默认选 1=直接接触
                SimpleInput dlg = new SimpleInput("物料接触", "该零件是否与物料接触?\r\n1=直接接触\r\n2=间接接触(外表/非接触面)\r\n3=非接触\r\n0=跳过", "1");
                // Cancelling the dialog records the same warning as an unrecognised answer.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // A failed parse leaves c at 0, so text such as "abc" falls through to the
                    // warning branch, the same as the explicit answer 0 (skip).
                    int c; int.TryParse(dlg.Value.Trim(), out c);
                    if (c == 1) { isDirect = true; AppState.Add("零件", objName, "P14", "物料接触检查", "通过", "人工确认: 直接接触", "建议在 iProperties 自定义属性中标注'物料接触=直接接触'以固化"); }
                    else if (c == 2) AppState.Add("零件", objName, "P14", "物料接触检查", "通过", "人工确认: 间接接触", "");
                    else if (c == 3) AppState.Add("零件", objName, "P14", "物料接触检查", "通过", "人工确认: 非接触", "");
                    else AppState.Add("零件", objName, "P14", "物料接触检查", "警告", "未声明物料接触类别, 无法执行 GMP 专项检查", "建议标注接触类别");
                }
                else AppState.Add("零件", objName, "P14", "物料接触检查", "警告", "未声明物料接触类别, 无法执行 GMP 专项检查", "建议标注接触类别");
            }

            // GMP 专项: 直接接触物料的零件
            if (isDirect)
            {
                // Repeats the model-then-property material fallback used by CheckPartProps.
                string mat = doc.MaterialName;
                if (mat == "") mat = AppState.GetProp(doc.Props, new string[] { "Material", "材料", "材质" });
                if (AppState.IsDefaultMaterial(mat))
                    AppState.Add("零件", objName, "P14b", "GMP 接触材料", "未通过", "材料未指定或为默认", "直接接触物料必须用卫生级不锈钢(316L)");
                else
                {
                    // GmpMaterialJudge returns the verdict string, which is recorded as is. It
                    // also returns detail and advice text through out parameters.
                    string det, adv; string verdict = KB.GmpMaterialJudge(mat, out det, out adv);
                    AppState.Add("零件", objName, "P14b", "GMP 接触材料", verdict, "材料: " + mat + "; " + det, adv);
                }
                // Without a Model the count is 0, so P14c fails instead of reporting unreadable.
                // Only the number of roughness symbols is checked; no Ra value is read.
                int texC = doc.Model == null ? 0 : doc.Model.TexCount;
                if (texC > 0) AppState.Add("零件", objName, "P14c", "GMP 接触面粗糙度", "通过", "已标注粗糙度(共 " + texC + " 个)", "接触面 Ra<=0.8");
                else AppState.Add("零件", objName, "P14c", "GMP 接触面粗糙度", "未通过", "接触面未标注粗糙度", "接触面 Ra<=0.8");

                // 无死角检查
                ModelInfo m = doc.Model;
                // Unreadable fillets give an info row. A radius above 0 and below 10 mm warns, for
                // example R6.0. R12.0 passes. A radius of 0 or less also passes, but with a
                // request to confirm by hand because no fillet was found.
                if (m == null || !m.MinFilletReadable)
                    AppState.Add("零件", objName, "P14d", "GMP 无死角检查", "信息", "无法读取圆角特征", "");
                else if (m.MinFilletRadiusMM > 0 && m.MinFilletRadiusMM < 10.0)
                    AppState.Add("零件", objName, "P14d", "GMP 无死角检查", "警告", "存在小于 R10 的圆角(最小 R" + m.MinFilletRadiusMM.ToString("0.0") + " mm), 夹角处易积料", "GMP: 夹角处圆角>=R10, 内夹角>=135度");
                else
                    AppState.Add("零件", objName, "P14d", "GMP 无死角检查", "通过", m.MinFilletRadiusMM > 0 ? "最小圆角 R" + m.MinFilletRadiusMM.ToString("0.0") + " mm >= R10" : "未发现圆角特征, 请人工确认", "GMP 无死角要求");
            }
        }

        /// <summary>
        /// Looks for a surface-treatment property and falls back to the comment fields only when
        /// that is empty. It passes only if the text contains one of the listed process words:
        /// plating, oxidation, polishing, rust prevention, blackening or sandblasting. A filled
        /// property without any of these words still warns.
        /// </summary>
        private static void CheckSurfaceTreat(DocSnapshot doc, string objName)
        {
            string treat = AppState.GetProp(doc.Props, new string[] { "表面处理", "表面", "Surfacing", "镀层", "防锈", "SurfaceTreatment" });
            if (treat == "") treat = AppState.GetProp(doc.Props, new string[] { "Comments", "备注", "注释" });
            if (treat != "" && (treat.Contains("镀") || treat.Contains("氧化") || treat.Contains("抛光") || treat.Contains("防锈") || treat.Contains("发黑") || treat.Contains("喷砂")))
                AppState.Add("零件", objName, "P16", "表面处理/防锈", "通过", treat, "");
            else
                AppState.Add("零件", objName, "P16", "表面处理/防锈", "警告", "未标注表面处理/防锈要求(如镀镍是否需磨削/抛光、防锈包装)", "请确认是否适用");
        }

        /// <summary>
        /// P17 never passes. It fails without a real material, and otherwise only records an info
        /// row naming the material for external stress analysis.
        /// </summary>
        private static void CheckStrength(DocSnapshot doc, string objName)
        {
            string mat = doc.MaterialName;
            if (mat == "") mat = AppState.GetProp(doc.Props, new string[] { "Material", "材料", "材质" });
            if (AppState.IsDefaultMaterial(mat))
                AppState.Add("零件", objName, "P17", "结构强度/仿真", "未通过", "材料未指定, 无法进行强度分析", "需先指定材料");
            else
                AppState.Add("零件", objName, "P17", "结构强度/仿真", "信息", "材料: " + mat + "; 建议使用 CAD 内置应力分析或导出模型进行有限元/仿真校核", "AI/CAE 校核指引");
        }

        /// <summary>
        /// Interactive fit check P09. After a yes, each round gets a diameter and lets the user
        /// edit fit items in FitForm. It then records one P09 row plus the adjacent P10 to P12 rows
        /// per item, and asks whether to continue.
        /// </summary>
        private static void FitCheckLoop(DocSnapshot doc)
        {
            SimpleInput dlgGo = new SimpleInput("公差配合检查", "是否进行公差配合检查?\r\n1=是\r\n0=否(跳过)", "1");
            // Cancelling this first dialog returns without any P09 row, whereas any answer other
            // than 1 records a skip row.
            if (dlgGo.ShowDialog() != DialogResult.OK) return;
            int go; int.TryParse(dlgGo.Value.Trim(), out go);
            if (go != 1) { AppState.Add("零件", "零件", "P09", "公差配合检查", "信息", "用户跳过配合检查", ""); return; }

            ICadHost host = AppState.Host;
            while (true)
            {
                double startDia = 0; string src = "手动输入";
                // A cylinder picked through the host supplies both the diameter and the source
                // name. A missing host, an exception or a non-positive result falls back to manual
                // entry, with src left as "手动输入".
                try { if (host != null) startDia = host.PickCylinderDiameterMM(out src); } catch { startDia = 0; }
                // Manual entry defaults to 30 mm. Cancelling, or a value that does not parse to a
                // positive number, ends the whole loop without a row.
                if (startDia <= 0) { SimpleInput dlgDia = new SimpleInput("公差配合检查", "请输入配合直径 (mm):", "30"); if (dlgDia.ShowDialog() != DialogResult.OK) return; double.TryParse(dlgDia.Value.Trim(), out startDia); if (startDia <= 0) return; }

                // 配合面列表窗体
                FitForm ff = new FitForm(startDia, src);
                // Cancelling FitForm ends the loop, and no items from that round are recorded.
                if (ff.ShowDialog() != DialogResult.OK) return;
                foreach (FitItem it in ff.Items)
                {
                    // SegIndex returns a negative index for diameters outside its table, and the
                    // detail then marks the value as over 500 mm. Otherwise the name of the size
                    // segment is shown.
                    int seg = KB.SegIndex(it.DiaMM);
                    string det = "配合面: " + src + "; 直径 " + it.DiaMM.ToString("0.0") + " mm" + (seg < 0 ? " (>500mm 超出表范围)" : " (尺寸段 " + KB.SegName(seg) + ")") + "; 实际代码 " + it.Code + "; 推荐 " + it.Recommend + "; " + it.Verdict;
                    // The verdict, detail and basis come straight from the FitItem, so this method
                    // records the fit judgement but does not compute it.
                    AppState.Add("零件", "零件", "P09", "公差配合检查(" + it.Role + ")", it.Verdict, det, it.Basis);

                    // 配合面周边检查
                    FitAdjacentChecks(doc, it.Role, it.DiaMM, src);
                }
                // Any answer other than Yes leaves the loop. Yes starts a new round with a fresh
                // pick.
                if (MessageBox.Show("配合检查结果已加入。是否继续检查其他配合面?", "公差配合检查", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            }
        }

        /// <summary>
        /// P10 and P11 use model-wide FCF and roughness counts, not data for the chosen face, so
        /// every fit surface in a run gets the same verdicts. Only the object label and the
        /// bearing-only P12 row differ between surfaces.
        /// </summary>
        private static void FitAdjacentChecks(DocSnapshot doc, string role, double diaMM, string faceName)
        {
            string obj = "零件(" + faceName + ")";
            // Roles starting with "轴承" (bearing) also get the P12 tolerance-grade row. RaSuggest
            // receives the role for every item.
            bool isBearing = role.StartsWith("轴承");
            ModelInfo m = doc.Model;
            // A null Model counts as zero here, which makes both P10 and P11 fail.
            int fcfs = m == null ? 0 : m.FcfCount, texs = m == null ? 0 : m.TexCount;
            if (fcfs > 0) AppState.Add("零件", obj, "P10", "配合面形位公差", "通过", "模型已标注形位公差(共 " + fcfs + " 个)", "轴承位建议标注径向跳动/同轴度, 等级 IT5~IT6");
            else AppState.Add("零件", obj, "P10", "配合面形位公差", "未通过", "配合面未标注形位公差", "轴承轴颈建议标注径向跳动/同轴度(IT5~IT6); 座孔标注同轴度/垂直度");
            if (texs > 0) AppState.Add("零件", obj, "P11", "配合面粗糙度", "通过", "已标注粗糙度(共 " + texs + " 个)", "推荐: " + KB.RaSuggest(role));
            else AppState.Add("零件", obj, "P11", "配合面粗糙度", "未通过", "配合面未标注表面粗糙度", "推荐: " + KB.RaSuggest(role));

            // 轴承公差等级
            if (isBearing)
            {
                int seg = KB.SegIndex(diaMM);
                string detail;
                // ItTol receives the IT grade and the segment index, and the IT6 and IT7 values
                // are shown side by side in micrometres.
                if (seg >= 0) detail = "尺寸段 " + KB.SegName(seg) + " 对应 IT6=" + KB.ItTol(6, seg) + "um, IT7=" + KB.ItTol(7, seg) + "um";
                else detail = "直径超过 500mm, 无内置数据";
                AppState.Add("零件", obj, "P12", "轴承位公差等级", "信息", detail, "轴承轴颈公差等级一般取 IT5~IT6, 座孔 IT7");
            }
        }

        // ---------------- 装配 ----------------
        public static void RunAssemblyChecks(DocSnapshot doc)
        {
            string obj = "装配";
            if (doc.Dirty) AppState.Add("装配", obj, "A01", "文档保存状态", "警告", "存在未保存的修改", ""); else AppState.Add("装配", obj, "A01", "文档保存状态", "通过", "已保存", "");
            // Assembly checks run in this fixed order. SealCheck may pause for a Yes/No question
            // partway through.
            GmpMaterialCheck(doc, obj);
            SealCheck(doc, obj);
            CleanCheck(doc, obj);
            GmpRoughnessCheck(doc, obj);
            InterferenceCheck(doc, obj);
            StandardPartsCheck(doc, obj);
            ElectricsCheck(doc, obj);
            UtilityCheck(doc, obj);
            // A08 is informational only, and no dynamic interference is computed.
            AppState.Add("装配", obj, "A08", "运动干涉(动态)", "信息", "建议使用 CAD 驱动约束/运动仿真验证运动干涉; 本工具提供静态干涉结果", "运动学检查需要仿真环境");
        }

        /// <summary>
        /// Judges each open document's material with the same GmpMaterialJudge used in P14b, then
        /// combines the results into A02. "合理" counts as a pass, "可接受" or "警告" as a warning, and
        /// any other verdict as a failure. A single failure makes A02 fail.
        /// </summary>
        private static void GmpMaterialCheck(DocSnapshot doc, string objName)
        {
            int checkedN = 0, pass = 0, warn = 0, fail = 0; string badList = "";
            foreach (DocInfo d in doc.OpenDocs)
            {
                // Null entries are skipped and not counted, so checkedN can be smaller than the
                // list length.
                if (d == null) continue;
                checkedN++;
                string det; string adv; string verdict = KB.GmpMaterialJudge(d.Material, out det, out adv);
                if (verdict == "合理") pass++; else if (verdict == "可接受" || verdict == "警告") warn++; else fail++;
                // Entries are appended only while the text is under 400 characters, so the last
                // one can push it past 400. Problem parts after that point are still counted but
                // not named.
                if (verdict != "合理" && badList.Length < 400) badList += d.Name + "(" + d.Material + "): " + det + " | ";
            }
            // Only documents that are already open are judged, so finding none yields an info row
            // rather than a pass.
            if (checkedN == 0) AppState.Add("装配", objName, "A02", "GMP 材料合规", "信息", "未发现已加载的零件文档(仅检查已打开文档)", "");
            else if (fail == 0 && warn == 0) AppState.Add("装配", objName, "A02", "GMP 材料合规", "通过", "全部 " + checkedN + " 个零件材料符合 GMP 要求", "GMP 设备设计规范");
            else if (fail == 0) AppState.Add("装配", objName, "A02", "GMP 材料合规", "警告", warn + "/" + checkedN + " 个零件材料需关注: " + badList, "GMP 设备设计规范");
            else AppState.Add("装配", objName, "A02", "GMP 材料合规", "未通过", fail + " 个零件材料不合格, " + warn + " 个需关注: " + badList, "GMP 设备设计规范");
        }

        /// <summary>
        /// Counts occurrences whose names KB.IsSealPartName accepts. The name list stops growing
        /// once it reaches about 300 characters.
        /// </summary>
        private static void SealCheck(DocSnapshot doc, string objName)
        {
            string names = ""; int seals = 0;
            AssemblyInfo asm = doc.Asm;
            if (asm != null)
            {
                foreach (string n in asm.OccurrenceNames)
                {
                    if (KB.IsSealPartName(n)) { seals++; if (names.Length < 300) names += n + "; "; }
                }
            }
            if (seals > 0)
            {
                AppState.Add("装配", objName, "A03", "密封件存在性", "通过", "发现 " + seals + " 个密封元件: " + names, "GMP 密封要求");
                AppState.Add("装配", objName, "A04", "密封设计提示", "信息", "请核对: 密封槽尺寸是否符合 GB/T 3452.3(O型圈槽); 密封材料需符合 FDA 要求; 动密封面 Ra<=0.8", "GB/T 3452.3");
            }
            else
            {
                // When no seal is found, the user decides. Yes (sealing needed) fails A03, No
                // records a user-confirmed pass, and in both cases A04 is not recorded.
                DialogResult r = MessageBox.Show("未在装配中发现密封元件(名称不含 密封圈/O型圈/垫片 等关键词)。\r\n该设备是否需要密封设计?", "密封检查", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (r == DialogResult.Yes) AppState.Add("装配", objName, "A03", "密封件存在性", "未通过", "未发现密封元件, 需补充密封设计或确认命名规范", "GMP 密封要求");
                else AppState.Add("装配", objName, "A03", "密封件存在性", "通过", "无密封要求(用户确认)", "");
            }
        }

        /// <summary>
        /// Passes A05 when HitKeywords finds any of the comma-separated cleaning keywords in the
        /// document list. The "where" text it returns becomes the detail.
        /// </summary>
        private static void CleanCheck(DocSnapshot doc, string objName)
        {
            string where;
            // The active document is wrapped as a DocInfo with its display name, properties and
            // material, and placed first, ahead of the open documents.
            List<DocInfo> docs = new List<DocInfo>(); docs.Add(new DocInfo { Name = doc.DisplayName, Props = doc.Props, Material = doc.MaterialName }); docs.AddRange(doc.OpenDocs);
            if (AppState.HitKeywords(docs, "清洁,清洗,CIP,SIP,死角,排空,卫生,可清洗", out where))
                AppState.Add("装配", objName, "A05", "清洁性设计要求", "通过", "已体现清洁性设计说明: " + where, "GMP 清洁性要求");
            else
                AppState.Add("装配", objName, "A05", "清洁性设计要求", "警告", "未在文档属性中发现清洁/清洗/CIP/死角等设计要求说明", "GMP 要求: 设备应可清洁、无死角、易排空");
        }

        /// <summary>
        /// A06 only checks that each open document has at least one roughness symbol (TexCount
        /// above 0). For example, 5 documents of which 3 have symbols gives "2/5 个零件未标注粗糙度".
        /// </summary>
        private static void GmpRoughnessCheck(DocSnapshot doc, string objName)
        {
            string bad = ""; int n = 0, passN = 0;
            foreach (DocInfo d in doc.OpenDocs)
            {
                if (d == null) continue; n++;
                if (d.TexCount > 0) passN++; else if (bad.Length < 300) bad += d.Name + "; ";
            }
            if (n == 0) AppState.Add("装配", objName, "A06", "GMP 粗糙度标注", "信息", "未发现已加载的零件文档", "");
            else if (passN == n) AppState.Add("装配", objName, "A06", "GMP 粗糙度标注", "通过", "所有 " + n + " 个零件均标注了粗糙度", "GMP 接触面 Ra<=0.8");
            else AppState.Add("装配", objName, "A06", "GMP 粗糙度标注", "警告", (n - passN) + "/" + n + " 个零件未标注粗糙度: " + bad, "GMP 接触面 Ra<=0.8; 建议物料接触面电解抛光");
        }

        private static void InterferenceCheck(DocSnapshot doc, string objName)
        {
            AssemblyInfo a = doc.Asm;
            // Without assembly data, A07 records an info row and the method returns early.
            if (a == null) { AppState.Add("装配", objName, "A07", "静态干涉", "信息", "无法读取装配信息", ""); return; }
            // InterferenceState 2 means the analysis failed and 0 means none were found. Any other
            // value is treated as interferences being present.
            if (a.InterferenceState == 2)
                AppState.Add("装配", objName, "A07", "静态干涉", "信息", "干涉分析执行失败(" + a.InterferenceError + "), 请使用 CAD 自带干涉检查验证", "");
            else if (a.InterferenceState == 0)
                AppState.Add("装配", objName, "A07", "静态干涉", "通过", "未发现静态干涉(共检查 " + a.TopLevelCount + " 个顶层零部件)", "干涉检查");
            else
            {
                // Pairs are listed only until the text reaches 300 characters, but the count in
                // the message covers every entry in Interferences.
                string det = ""; for (int i = 0; i < a.Interferences.Count && det.Length < 300; i++) { InterferencePair p = a.Interferences[i]; det += p.Name1 + " 与 " + p.Name2 + " 体积 " + p.VolumeCM3.ToString("0.00") + "cm3; "; }
                AppState.Add("装配", objName, "A07", "静态干涉", "未通过", "发现 " + a.Interferences.Count + " 处静态干涉: " + det, "干涉检查");
            }
        }

        /// <summary>
        /// A09 never warns or fails. With occurrences present it always passes and reports the
        /// share, for example 3 standard parts out of 12 is formatted as "3/12 (25%)".
        /// </summary>
        private static void StandardPartsCheck(DocSnapshot doc, string objName)
        {
            AssemblyInfo a = doc.Asm; string names = ""; int std = 0, total = 0;
            if (a != null) { total = a.OccurrenceNames.Count; foreach (string n in a.OccurrenceNames) { if (KB.IsStdPartName(n)) { std++; if (names.Length < 200) names += n + "; "; } } }
            if (total == 0) AppState.Add("装配", objName, "A09", "外购件优先", "信息", "未统计到零部件", "");
            else { double pct = (double)std / total; AppState.Add("装配", objName, "A09", "外购件优先", "通过", "标准/外购件 " + std + "/" + total + " (" + pct.ToString("0%") + "): " + names, "优先选用标准外购件"); }
        }

        /// <summary>
        /// Follows the same document-list and HitKeywords pattern as CleanCheck, here with
        /// electrical and networking keywords for A10.
        /// </summary>
        private static void ElectricsCheck(DocSnapshot doc, string objName)
        {
            string where;
            List<DocInfo> docs = new List<DocInfo>(); docs.Add(new DocInfo { Name = doc.DisplayName, Props = doc.Props, Material = doc.MaterialName }); docs.AddRange(doc.OpenDocs);
            if (AppState.HitKeywords(docs, "西门子,SIEMENS,联网,以太网,PROFINET,PLC,IP65,防爆,电气,变频器,伺服", out where))
                AppState.Add("装配", objName, "A10", "电气选型/西门子联网", "通过", where, "电气元件选型技术要求");
            else
                AppState.Add("装配", objName, "A10", "电气选型/西门子联网", "警告", "未发现电气选型/西门子联网相关说明", "如涉及电气元件, 需注明选型及联网(如西门子 PROFINET)要求");
        }

        /// <summary>
        /// Follows the same pattern again, with construction and utility keywords for A11.
        /// </summary>
        private static void UtilityCheck(DocSnapshot doc, string objName)
        {
            string where;
            List<DocInfo> docs = new List<DocInfo>(); docs.Add(new DocInfo { Name = doc.DisplayName, Props = doc.Props, Material = doc.MaterialName }); docs.AddRange(doc.OpenDocs);
            if (AppState.HitKeywords(docs, "施工,动力,公用工程,压缩空气,纯化水,蒸汽,排风,水电气,安装要求,配孔,吊顶", out where))
                AppState.Add("装配", objName, "A11", "施工/公共动力系统", "通过", where, "施工及公用动力安装技术要求");
            else
                AppState.Add("装配", objName, "A11", "施工/公共动力系统", "警告", "未发现施工/公共动力系统相关说明(压缩空气/纯化水/蒸汽/排风/配孔/吊顶等)", "如涉及需补充技术要求");
        }

        // ---------------- 工程图 ----------------
        public static void RunDrawingChecks(DocSnapshot doc)
        {
            string obj = "工程图";
            if (doc.Dirty) AppState.Add("工程图", obj, "D00", "文档保存状态", "警告", "存在未保存的修改", ""); else AppState.Add("工程图", obj, "D00", "文档保存状态", "通过", "已保存", "");
            // Sheet numbers start at 1 and are used only in object labels such as "图纸1(name)".
            int idx = 0;
            foreach (SheetInfo s in doc.Sheets) { idx++; CheckSheet(doc, s, idx); }
            // The spec keyword checks run once for the whole drawing, after all sheets, using the
            // notes gathered from every sheet.
            RunSpecChecks(doc);
        }

        /// <summary>
        /// Records D01 to D17 for one sheet. D02 reads document-level properties, so every sheet
        /// gets the same D02 result.
        /// </summary>
        private static void CheckSheet(DocSnapshot doc, SheetInfo sh, int idx)
        {
            string obj = "图纸" + idx + "(" + sh.Name + ")";

            // D01 图框
            if (!sh.HasBorder && !sh.HasTitleBlock) AppState.Add("工程图", obj, "D01", "图框", "未通过", "图纸没有图框/标题栏", "");
            else if (!sh.HasTitleBlock) AppState.Add("工程图", obj, "D01", "图框", "警告", "有图框但无标题栏", "");
            else AppState.Add("工程图", obj, "D01", "图框", "通过", "标题栏: " + sh.TitleBlockName, "");

            // D02 标题栏属性
            CheckTitleBlockProps(doc, obj);

            // D03 空白图纸
            int viewsN = sh.ViewCount; int annN = sh.DimCount + sh.FcfCount + sh.TexCount + sh.CenterlineCount + sh.BalloonCount + sh.NotesTexts.Count;
            // A sheet fails D03 only when it has neither views nor any annotation. annN adds up
            // dimensions, FCFs, roughness symbols, centre lines, balloons and notes.
            if (viewsN == 0 && annN == 0) AppState.Add("工程图", obj, "D03", "空白图纸", "未通过", "图纸无视图且无任何标注", "");
            else AppState.Add("工程图", obj, "D03", "空白图纸", "通过", "视图 " + viewsN + " 个, 标注 " + annN + " 个", "");

            // D04 视图更新状态
            if (sh.UpdateError > 0) AppState.Add("工程图", obj, "D04", "视图更新状态", "未通过", sh.UpdateError + " 个视图更新出错", "");
            else if (sh.UpdateNeeded > 0) AppState.Add("工程图", obj, "D04", "视图更新状态", "未通过", sh.UpdateNeeded + " 个视图需要更新", "出图前必须更新视图");
            else AppState.Add("工程图", obj, "D04", "视图更新状态", "通过", "所有视图已更新", "");

            // D05 剖视图统计
            AppState.Add("工程图", obj, "D05", "剖视图统计", "通过", "共 " + sh.SectionCount + " 个剖视图", "剖视图需带剖面线及剖切位置标注");

            // D06 视图越界
            if (sh.BorderRect != null)
            {
                int outN = 0;
                // Counts the views whose rectangle extends more than 0.5 past the border on any
                // side, as tested by RectOut.
                foreach (RectD r in sh.ViewRects) { if (RectOut(r, sh.BorderRect, 0.5)) outN++; }
                if (outN > 0) AppState.Add("工程图", obj, "D06", "视图越界", "未通过", outN + " 个视图超出图框", "");
                else AppState.Add("工程图", obj, "D06", "视图越界", "通过", "视图均在图框内", "");
            }
            else AppState.Add("工程图", obj, "D06", "视图越界", "信息", "无图框可参考, 跳过", "");

            // D07 尺寸数量
            AppState.Add("工程图", obj, "D07", "尺寸数量", "通过", "共 " + sh.DimCount + " 个尺寸", "");

            // D08 尺寸公差(定性: 统计带公差的尺寸)
            if (sh.DimCount == 0) AppState.Add("工程图", obj, "D08", "尺寸公差", "信息", "无尺寸可统计", "");
            else if (sh.DimTolCount == 0 && sh.DimCount >= 5) AppState.Add("工程图", obj, "D08", "尺寸公差", "警告", "共 " + sh.DimCount + " 个尺寸均未标注公差", "配合/关键尺寸必须标注公差");
            else AppState.Add("工程图", obj, "D08", "尺寸公差", "通过", sh.DimTolCount + "/" + sh.DimCount + " 个尺寸带公差", "");

            // D09 尺寸文本异常(? 号)
            if (sh.DimQuestionCount > 0) AppState.Add("工程图", obj, "D09", "尺寸文本异常", "未通过", sh.DimQuestionCount + " 个尺寸文本含\"?\"(测量失败或未更新)", "");
            else AppState.Add("工程图", obj, "D09", "尺寸文本异常", "通过", "尺寸文本正常", "");

            // D10 形位公差数量
            AppState.Add("工程图", obj, "D10", "形位公差", "通过", "共 " + sh.FcfCount + " 个", "");

            // D11 基准符号(API 不支持)
            AppState.Add("工程图", obj, "D11", "基准符号", "信息", "CAD API 不支持自动读取基准符号, 请人工核对", "");

            // D12 表面粗糙度数量
            AppState.Add("工程图", obj, "D12", "表面粗糙度", "通过", "共 " + sh.TexCount + " 个", "");

            // D13 焊接符号(API 不支持, 由 D19 关键词覆盖)
            AppState.Add("工程图", obj, "D13", "焊接符号", "信息", "CAD API 不支持自动读取焊接符号, 由 D19 焊接技术要求关键词检查覆盖", "spec 文件");
            // D14 孔标注(API 不支持, 由 D23 关键词覆盖)
            AppState.Add("工程图", obj, "D14", "孔标注", "信息", "CAD API 不支持自动读取孔标注, 由 D23 螺纹孔关键词检查覆盖", "spec 文件");

            // D15 中心线/件号
            AppState.Add("工程图", obj, "D15", "中心线/件号", "通过", "中心线 " + sh.CenterlineCount + " 个, 件号 " + sh.BalloonCount + " 个", "");

            // D16 标注越界
            if (sh.BorderRect != null)
            {
                int outN = 0; string outKind = "";
                // FCF and roughness rectangles use a tighter margin of 0.2. outKind keeps only the
                // first kind found, and FCFs are scanned first, so it names "形位公差" whenever any
                // FCF is out.
                foreach (RectD r in sh.FcfRects) { if (RectOut(r, sh.BorderRect, 0.2)) { outN++; if (outKind == "") outKind = "形位公差"; } }
                foreach (RectD r in sh.TexRects) { if (RectOut(r, sh.BorderRect, 0.2)) { outN++; if (outKind == "") outKind = "粗糙度"; } }
                if (outN > 0) AppState.Add("工程图", obj, "D16", "标注越界", "未通过", outN + " 个标注超出图框, 如: " + outKind, "");
                else AppState.Add("工程图", obj, "D16", "标注越界", "通过", "标注均在图框内", "");
            }
            else AppState.Add("工程图", obj, "D16", "标注越界", "信息", "无图框可参考, 跳过", "");

            // D17 图幅
            AppState.Add("工程图", obj, "D17", "图幅", "信息", sh.SheetWidth + " x " + sh.SheetHeight + " (cm)", "");
        }

        /// <summary>
        /// Returns true when r extends past b by more than margin on any side, treating L and T as
        /// lower bounds and R and B as upper bounds. For example, with border R at 42.0 and margin
        /// 0.5, a view with R at 42.4 counts as inside and one at 42.6 counts as out. A null
        /// rectangle counts as inside.
        /// </summary>
        private static bool RectOut(RectD r, RectD b, double margin)
        {
            if (r == null || b == null) return false;
            return r.L < b.L - margin || r.T < b.T - margin || r.R > b.R + margin || r.B > b.B + margin;
        }

        /// <summary>
        /// Lists every missing title-block field in a single D02 row. Unlike P04, it checks only
        /// the material property, not the material assigned in the model.
        /// </summary>
        private static void CheckTitleBlockProps(DocSnapshot doc, string objName)
        {
            string miss = "";
            Dictionary<string, string> p = doc.Props;
            string v;
            v = AppState.GetProp(p, new string[] { "Part Number", "零件代号", "零件号", "图号" }); if (v == "") miss += "零件代号/图号 ";
            v = AppState.GetProp(p, new string[] { "Description", "描述", "名称", "部件名称" }); if (v == "") miss += "名称 ";
            v = AppState.GetProp(p, new string[] { "Material", "材料", "材质" }); if (v == "") miss += "材料 ";
            v = AppState.GetProp(p, new string[] { "Designer", "设计者", "设计" }); if (v == "") miss += "设计者 ";
            v = AppState.GetProp(p, new string[] { "Checked By", "检查者", "审核者", "校核" }); if (v == "") miss += "审核者 ";
            v = AppState.GetProp(p, new string[] { "Revision Number", "修订号", "版本号" }); if (v == "") miss += "修订号 ";
            // Passes only when all six lookups returned non-empty text.
            if (miss == "") AppState.Add("工程图", objName, "D02", "标题栏属性", "通过", "图号/名称/材料/设计者/审核者/修订号 均已填写", "");
            else AppState.Add("工程图", objName, "D02", "标题栏属性", "未通过", "未填写: " + miss, "标题栏信息完整性");
        }

        /// <summary>
        /// Keyword groups for D18 to D39. A group passes when any of its comma-separated keys
        /// appears in the drawing text.
        /// </summary>
        private static readonly SpecGroup[] Specs = new SpecGroup[] {
            new SpecGroup { ID="D18", Name="物料接触类别声明", Keys="接触,物料接触,直接接触,间接接触,接触类别" },
            new SpecGroup { ID="D19", Name="焊接技术要求", Keys="焊接,双面焊,单面焊,打磨,焊缝,焊接标准" },
            new SpecGroup { ID="D20", Name="死角/夹角要求", Keys="死角,无死角,夹角,圆角,清洁,排空,R10,135" },
            new SpecGroup { ID="D21", Name="公差要求完整性", Keys="公差,配合,精度,未注公差" },
            new SpecGroup { ID="D22", Name="轴承位公差标注", Keys="轴承,跳动,同轴,旋转精度" },
            new SpecGroup { ID="D23", Name="螺纹孔标注", Keys="螺纹,螺孔,攻丝,丝锥,M6,M8,M10,M12,M16" },
            new SpecGroup { ID="D24", Name="表面处理/镀镍", Keys="镀镍,镀铬,镀锌,电镀,抛光,表面处理,磨床,磨削,防锈,发黑,阳极氧化" },
            new SpecGroup { ID="D25", Name="平面度/平行度", Keys="平面度,平行度,垂直度" },
            new SpecGroup { ID="D26", Name="特殊角度管加工", Keys="角度管,弯管,折弯,倾斜,特殊角度" },
            new SpecGroup { ID="D27", Name="装配治具与检验", Keys="治具,检具,检验,检测,夹具" },
            new SpecGroup { ID="D28", Name="加工辅助件要求", Keys="辅助件,工艺,毛坯,余量,加工基准" },
            new SpecGroup { ID="D29", Name="外购件优先", Keys="外购,标准件,优先采购" },
            new SpecGroup { ID="D30", Name="测试要求", Keys="测试,试验,试压,气密,检漏,出厂测试" },
            new SpecGroup { ID="D31", Name="装配要求", Keys="装配,安装,扭矩,紧固,间隙" },
            new SpecGroup { ID="D32", Name="防锈要求", Keys="防锈,防锈油,防锈剂,包装,海运,真空包装" },
            new SpecGroup { ID="D33", Name="施工/公共动力系统", Keys="施工,动力,公用工程,水电气,压缩空气,蒸汽,纯化水,排风" },
            new SpecGroup { ID="D34", Name="配孔技术要求", Keys="配孔,配钻,现场配,扩孔" },
            new SpecGroup { ID="D35", Name="吊顶配件要求", Keys="吊顶,吊架,吊装,悬挂" },
            new SpecGroup { ID="D36", Name="电气元件选型", Keys="电气,元件,选型,防爆,防护等级,IP65" },
            new SpecGroup { ID="D37", Name="西门子联网器件", Keys="西门子,SIEMENS,联网,以太网,PROFINET,总线" },
            new SpecGroup { ID="D38", Name="结构强度/仿真", Keys="强度,仿真,有限元,FEA,应力" },
            new SpecGroup { ID="D39", Name="夹角R10/135度确认", Keys="夹角,135,R10,圆角" }
        };

        /// <summary>
        /// Joins all sheet notes and one property lookup over comment, keyword and description
        /// names into a single string. It then tests each Specs group in array order and adds one
        /// pass or warning row per group.
        /// </summary>
        private static void RunSpecChecks(DocSnapshot doc)
        {
            // 合并所有图纸标注文本 + iProperties(自定义属性可能含技术要求说明)
            string all = "";
            foreach (SheetInfo s in doc.Sheets) foreach (string t in s.NotesTexts) all += " " + t;
            all += " " + AppState.GetProp(doc.Props, new string[] { "Comments", "备注", "注释", "Keywords", "关键词", "Description", "描述" });
            foreach (SpecGroup g in Specs)
            {
                string[] ks = g.Keys.Split(','); bool found = false; string hit = "";
                // Matching is a case-insensitive substring test, so a key matches anywhere in the
                // combined text. The first key in the group's order that matches is the one
                // reported.
                foreach (string k in ks) { if (all.ToUpper().Contains(k.ToUpper())) { found = true; hit = k; break; } }
                if (found) AppState.Add("工程图", "工程图", g.ID, g.Name, "通过", "图纸中已标注相关要求(关键词: " + hit + ")", "spec 文件");
                else AppState.Add("工程图", "工程图", g.ID, g.Name, "警告", "图纸技术要求中未发现[" + g.Name + "]相关要求, 如适用请补充标注或人工确认", "spec 文件");
            }
        }

        /// <summary>
        /// Holds one spec group: its check ID, its display name and its comma-separated keyword
        /// list.
        /// </summary>
        private class SpecGroup { public string ID; public string Name; public string Keys; }
    }
}
