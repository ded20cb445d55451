/*
 * Builds a three-sheet Excel workbook by driving Excel through COM late binding, saves it as .xlsx
 * and returns the saved path. If Excel is not registered, or any step throws, the same path goes
 * to WriteCsv and its result is returned instead. The summary sheet takes its counts from
 * AppState.Count. The detail sheet walks AppState.Results in order, and the list sheet copies the
 * first four columns of CheckList.
 */
using System;

namespace DorvoRia.Core
{
    public static partial class Report
    {
        // Excel 报告写入: 汇总 / 明细 / 检查项清单三个 Sheet + 结果颜色 + 列宽
        public static string WriteExcel(string path)
        {
            try
            {
                var xlType = Type.GetTypeFromProgID("Excel.Application");
                // Without a registered ProgID no COM object can be created, so CSV output is
                // produced at once.
                if (xlType == null) return WriteCsv(path);
                dynamic xl = Activator.CreateInstance(xlType);
                try
                {
                    xl.Visible = false;
                    // With alerts off, SaveAs overwrites an existing file instead of waiting on a
                    // prompt.
                    xl.DisplayAlerts = false;
                    var wb = xl.Workbooks.Add();
                    var sumSheet = wb.Worksheets[1]; sumSheet.Name = "汇总";
                    // Passing Type.Missing as Before and the previous sheet as After keeps the
                    // sheet order summary, detail, list.
                    var detailSheet = wb.Worksheets.Add(Type.Missing, sumSheet); detailSheet.Name = "明细";
                    var listSheet = wb.Worksheets.Add(Type.Missing, detailSheet); listSheet.Name = "检查项清单";

                    // 汇总
                    sumSheet.Cells[1, 1] = "设计标注检查报告";
                    sumSheet.Cells[2, 1] = "检查时间: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    sumSheet.Cells[3, 1] = "工具版本: 1.3.0";
                    int pass, warn, fail, info;
                    AppState.Count(out pass, out warn, out fail, out info);
                    sumSheet.Cells[5, 1] = "检查项总数"; sumSheet.Cells[5, 2] = AppState.Results.Count;
                    sumSheet.Cells[6, 1] = "通过"; sumSheet.Cells[6, 2] = pass;
                    sumSheet.Cells[7, 1] = "警告"; sumSheet.Cells[7, 2] = warn;
                    sumSheet.Cells[8, 1] = "未通过"; sumSheet.Cells[8, 2] = fail;
                    sumSheet.Cells[9, 1] = "信息"; sumSheet.Cells[9, 2] = info;
                    sumSheet.Cells[11, 1] = "按检查项统计:";
                    sumSheet.Cells[12, 1] = "编号"; sumSheet.Cells[12, 2] = "检查项"; sumSheet.Cells[12, 3] = "总数"; sumSheet.Cells[12, 4] = "通过";
                    sumSheet.Cells[12, 5] = "警告"; sumSheet.Cells[12, 6] = "未通过";
                    // Per-check rows start at row 13, directly under the header written on row 12.
                    BuildCheckStat(sumSheet, 13);
                    sumSheet.Columns["A:F"].AutoFit();

                    // 明细
                    string[] headers = { "序号","阶段","检查对象","编号","检查项","结果","说明","判定依据" };
                    for (int i = 0; i < headers.Length; i++) detailSheet.Cells[1, i + 1] = headers[i];
                    int r = 2;
                    foreach (var cr in AppState.Results)
                    {
                        // Data starts on row 2 under the header, so r - 1 numbers the rows from 1.
                        detailSheet.Cells[r, 1] = r - 1; detailSheet.Cells[r, 2] = cr.Stage; detailSheet.Cells[r, 3] = cr.Obj;
                        detailSheet.Cells[r, 4] = cr.CheckID; detailSheet.Cells[r, 5] = cr.Name; detailSheet.Cells[r, 6] = cr.Result;
                        detailSheet.Cells[r, 7] = cr.Note; detailSheet.Cells[r, 8] = cr.Basis;
                        var rng = detailSheet.Cells[r, 6];
                        // Only the result cell is coloured, and any result text other than the
                        // three listed values gets the default fill.
                        switch (cr.Result)
                        {
                            case "通过": rng.Interior.Color = 0xC8FFC8; break;
                            case "警告": rng.Interior.Color = 0xC8FFFF; break;
                            case "未通过": rng.Interior.Color = 0xC8C8FF; break;
                            default: rng.Interior.Color = 0xE1E1E1; break;
                        }
                        r++;
                    }
                    detailSheet.Columns["A:H"].AutoFit();

                    // 清单
                    listSheet.Cells[1, 1] = "编号"; listSheet.Cells[1, 2] = "检查项";
                    listSheet.Cells[1, 3] = "阶段"; listSheet.Cells[1, 4] = "说明";
                    for (int i = 0; i < CheckList.GetLength(0); i++)
                    {
                        listSheet.Cells[i + 2, 1] = CheckList[i, 0]; listSheet.Cells[i + 2, 2] = CheckList[i, 1];
                        listSheet.Cells[i + 2, 3] = CheckList[i, 2]; listSheet.Cells[i + 2, 4] = CheckList[i, 3];
                    }
                    listSheet.Columns["A:D"].AutoFit();

                    // The extension check ignores case, so "a.XLSX" stays unchanged while "a.xls"
                    // becomes "a.xls.xlsx".
                    string outp = path.ToLower().EndsWith(".xlsx") ? path : path + ".xlsx";
                    // Format 51 is the Open XML workbook format that matches the .xlsx extension.
                    wb.SaveAs(outp, 51);
                    wb.Close(false);
                    // Quit also runs in the finally block inside its own try/catch, so an error
                    // there cannot replace the returned path or the original exception.
                    xl.Quit();
                    return outp;
                }
                finally { try { xl.Quit(); } catch {} }
            }
            catch
            {
                // 无 Excel: 退回 CSV
                return WriteCsv(path);
            }
        }
    }
}
