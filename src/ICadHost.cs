namespace DorvoRia.Core
{
    /// <summary>
    /// Boundary between the add-in and one specific CAD application. Document objects pass through
    /// as object so this library never refers to host types.
    /// </summary>
    public interface ICadHost
    {
        /// <summary>Product display name for user-facing messages: dialog titles, menu names, footer lines.</summary>
        string AppName { get; }

        /// <summary>Current open document, or null.</summary>
        object GetActiveDocument();

        /// <summary>"part" | "asm" | "draw" | "other".</summary>
        string GetDocType(object doc);

        /// <summary>Read everything needed for the requested checks (null members when not applicable).</summary>
        DocSnapshot Capture(object doc);

        /// <summary>Interactive cylindrical-face pick; returns the picked diameter.</summary>
        double PickCylinderDiameterMM(out string faceName);

        /// <summary>Status-bar text.</summary>
        void SetStatusText(string text);
    }

    /// <summary>
    /// One value per picker-style command; it parallels the last four ToolIcon members.
    /// </summary>
    public enum QueryKind { Circlip, Keyway, Oring, BearingRing }
}
