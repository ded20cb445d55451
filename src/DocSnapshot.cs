using System.Collections.Generic;

namespace DorvoRia.Core
{
    public static partial class Report
    {
    }

    /// <summary>
    /// Full snapshot of the open CAD document: everything the checks need, captured ONCE
    /// by the host on its API thread. The engine only reads this afterwards.
    /// </summary>
    public class DocSnapshot
    {
        /// <summary>
        /// Document contains unsaved (modified) changes.
        /// Never issue a verdict on unsaved numbers.
        /// </summary>
        public bool Dirty = false;

        /// <summary>Part documents only.</summary>
        public ModelInfo Model;

        /// <summary>Assembly documents only.</summary>
        public AssemblyInfo Asm;

        /// <summary>"part" | "asm" | "draw".</summary>
        public string Kind = "";

        /// <summary>File name without path (for reports and "scope" lines).</summary>
        public string DisplayName = "";

        /// <summary>Project folder tag.</summary>
        public string Folder = "";

        /// <summary>iProperties by name.</summary>
        public Dictionary<string, string> Props = new Dictionary<string, string>();

        /// <summary>iProperty Material NAME. "" if the host could not read it.</summary>
        public string MaterialName = "";

        /// <summary>Drawing sheets only.</summary>
        public List<SheetInfo> Sheets = new List<SheetInfo>();

        /// <summary>Every OTHER document open in the session.</summary>
        public List<DocInfo> OpenDocs = new List<DocInfo>();
    }

    /// <summary>One other open document (iProperty map, material).</summary>
    public class DocInfo
    {
        /// <summary>
        /// Key used to identify this document in cross-document checks; matches the file-name form
        /// used by DisplayName.
        /// </summary>
        public string Name = "";
        public Dictionary<string, string> Props = new Dictionary<string, string>();
        public string Material = "";
        /// <summary>
        /// Surface-roughness symbol count for this document; 0 when none were read.
        /// </summary>
        public int TexCount = 0;
    }

    /// <summary>
    /// Part data only; null in the snapshot for assemblies and drawings.
    /// </summary>
    public class ModelInfo
    {
        /// <summary>
        /// Any count left at -1 means the host could not read it, so the rules depending on it must
        /// be skipped, not passed or failed.
        /// </summary>
        public int DimCount = -1;          // -1 = host could not read (null); gates skipped, never faked
        public int FcfCount = -1;
        public int TexCount = -1;
        public int DatumCount = -1;        // datum feature symbols
        public int ThreadNoteCount = -1;   // thread-spec text, vs ThreadFeatureCount
        /// <summary>
        /// Starts at 0, not -1; whether it could be read is carried separately by TolReadable.
        /// </summary>
        public int TolCount = 0;           // tolerances pushed onto dimension values
        public bool TolReadable = true;
        public string FirstTexText = "";

        // --- feature data ---
        public int ThreadFeatureCount = -1;      // -1 = host could not read the part features
        public string ThreadDesignation = "";    // first thread feature's designation, e.g. "M8x1.25"
        /// <summary>
        /// MinFilletRadiusMM is only meaningful when this is true; -1 covers both unreadable and no
        /// fillet found.
        /// </summary>
        public bool MinFilletReadable = false;
        public double MinFilletRadiusMM = -1;    // -1 = not readable (or no fillet found)
    }

    /// <summary>
    /// Assembly data only; null in the snapshot for parts and drawings.
    /// </summary>
    public class AssemblyInfo
    {
        /// <summary>Names of the top-level occurrences.</summary>
        public List<string> OccurrenceNames = new List<string>();

        public List<InterferencePair> Interferences = new List<InterferencePair>();

        /// <summary>Which interference detection ran (a crashed API is Unverified, never a waiver).</summary>
        public int InterferenceState = 0;
        /// <summary>
        /// Empty unless InterferenceState marks the check as Unverified.
        /// </summary>
        public string InterferenceError = "";      // captured exception message when Unverified
        public int TopLevelCount = 0;
    }

    /// <summary>
    /// One overlapping pair; the order of Name1 and Name2 carries no meaning in this type.
    /// </summary>
    public class InterferencePair
    {
        public string Name1 = "";
        public string Name2 = "";
        public double VolumeCM3 = 0;
    }

    /// <summary>
    /// Left, top, right, bottom extents, in the same sheet units as the owning sheet.
    /// </summary>
    public class RectD
    {
        public double L, T, R, B;
    }

    public class SheetInfo
    {
        public string Name = "";
        public bool HasBorder = false;
        public bool HasTitleBlock = false;
        public string TitleBlockName = "";    // block definition name
        /// <summary>
        /// Width and height stay 0 when the host could not read the sheet size.
        /// </summary>
        public double SheetWidth = 0;   // current sheet dimensions (cm)
        public double SheetHeight = 0;
        public int ViewCount = 0;             // visible drawing views
        public int UpdateNeeded = 0;
        public int UpdateError = 0;
        public int SectionCount = 0;
        public List<RectD> ViewRects = new List<RectD>();  // drawing-view extents
        /// <summary>
        /// Overlap checks against the border must skip the sheet when this is null.
        /// </summary>
        public RectD BorderRect;              // sheet border extents; null if unavailable
        public int DimCount = 0;
        public int DimTolCount = 0;
        public int DimQuestionCount = 0;
        public int FcfCount = 0;
        public int TexCount = 0;
        public List<string> NotesTexts = new List<string>();
        public int CenterlineCount = 0;
        public int BalloonCount = 0;
        public List<RectD> FcfRects = new List<RectD>();
        public List<RectD> TexRects = new List<RectD>();
    }
}
