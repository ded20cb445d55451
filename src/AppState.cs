/*
 * Keeps check results in a shared static list that Add appends to and Count tallies by result
 * text; nothing here clears it. Add also pushes a status line to Host when one is set. The
 * remaining helpers read document properties and material names.
 */
using System;
using System.Collections.Generic;
using DorvoRia.Core;
namespace DorvoRia.Core {
    public class CheckResult { public string Stage, Obj, CheckID, Name, Result, Note, Basis; }
    public static class AppState {
        public static List<CheckResult> Results = new List<CheckResult>();
        public static ICadHost Host;
        public static void Add(string stage,string obj,string id,string name,string result,string note,string basis="") {
            Results.Add(new CheckResult{Stage=stage,Obj=obj,CheckID=id,Name=name,Result=result,Note=note,Basis=basis});
            // Host errors are swallowed; the record is already stored before this runs.
            try { if (Host != null) Host.SetStatusText("[" + stage + "] " + obj + " - " + name); } catch {}
        }
        /// <summary>
        /// Only three exact result strings are counted; anything else, null included, is info. E.g.
        /// 通过, 警告, x gives pass 1, warn 1, info 1.
        /// </summary>
        public static void Count(out int pass,out int warn,out int fail,out int info){ pass=0;warn=0;fail=0;info=0; foreach(var r in Results){ switch(r.Result){case "通过":pass++;break;case "警告":warn++;break;case "未通过":fail++;break;default:info++;break;}}}
        /// <summary>
        /// Names are tried in argument order, so the first listed name present wins; null props or
        /// a null value give empty.
        /// </summary>
        public static string GetProp(Dictionary<string,string> props, params string[] names)
        { if(props==null) return ""; foreach(var n in names) foreach(var kv in props) if(string.Equals(kv.Key,n,StringComparison.OrdinalIgnoreCase)) return kv.Value??""; return ""; }
        /* 材料“未设置/默认/Default/Generic/空”一律视为未正确设置 */
        public static bool IsDefaultMaterial(string s){ s=(s??"").Trim(); return s==""||s=="未设置"||s.Equals("默认",StringComparison.OrdinalIgnoreCase)||s.Equals("Default",StringComparison.OrdinalIgnoreCase)||s.Equals("Generic",StringComparison.OrdinalIgnoreCase); }
        /* 敏感词：区分“无命中(合规)”与“未检查(未检索)”，后者由调用方自行判定 */
        public static bool HitKeywords(IEnumerable<DocInfo> docs, string keys, out string hits)
        { hits=""; string[] arr=keys.Split(','); foreach(var d in docs){ if(d==null) continue; string txt=GetProp(d.Props,"Comments","备注","注释","Keywords","关键词","Description","描述","名称","Title","标题"); foreach(var k in arr){ if(k.Trim()=="") continue; if((txt+d.Name).ToUpper().Contains(k.Trim().ToUpper())){ if(hits.Length<300) hits+=d.Name+"["+k.Trim()+"]; "; break; } } } return hits!=""; }
    }
}
