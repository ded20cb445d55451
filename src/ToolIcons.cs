/*
 * Renders the add-in's toolbar icons with GDI+ and hands them out in three forms: an OLE picture
 * object for command bars, a single .ico file, or a horizontal BMP strip. Every export path
 * creates a bitmap, draws into it through DrawIcon, and then converts or saves it. DrawIcon paints
 * a shared rounded-square backdrop in the icon's color and a white glyph chosen by the ToolIcon
 * value. Every public creator catches all exceptions and returns a neutral value (Type.Missing or
 * "") instead of throwing, so a failed icon never stops the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;

namespace DorvoRia.Core
{
    /// <summary>
    /// The numeric order of these members is also the index into BgColors.
    /// </summary>
    public enum ToolIcon { Part, Asm, Drw, Export, Help, Circlip, Keyway, Oring, Bearing }

    public static class ToolIcons
    {
        /// <summary>
        /// Sequential layout so the struct matches the native PICTDESC that
        /// OleCreatePictureIndirect reads field by field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PICTDESC { public int cbSizeofstruct; public int picType; public IntPtr hbitmap; public IntPtr hpal; }

        [DllImport("oleaut32.dll")]
        private static extern int OleCreatePictureIndirect(ref PICTDESC pDesc, ref Guid riid, bool fOwn, out object ppvObj);

        [DllImport("user32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Indexed by (int)ToolIcon, so entry order must follow the enum; a new enum member without
        /// a matching color makes every lookup for it throw IndexOutOfRangeException.
        /// </summary>
        private static readonly Color[] BgColors = {
            Color.FromArgb(46, 117, 182),   // Part - blue
            Color.FromArgb(51, 138, 78),    // Asm - green
            Color.FromArgb(230, 138, 0),    // Drw - amber
            Color.FromArgb(123, 79, 176),   // Export - purple
            Color.FromArgb(95, 95, 95),     // Help - grey
            Color.FromArgb(31, 138, 138),   // Circlip - teal
            Color.FromArgb(138, 90, 46),    // Keyway - brown
            Color.FromArgb(192, 58, 43),    // Oring - red
            Color.FromArgb(210, 94, 138)    // Bearing - pink
        };

        /// <summary>
        /// Exposes the backdrop color so other UI can match an icon's color.
        /// </summary>
        public static Color IconColor(ToolIcon icon)
        {
            return BgColors[(int)icon];
        }

        /// <summary>
        /// The arcs' bounding squares are r by r, so the visible corner radius is r/2; DrawIcon
        /// passes 6, which gives 3-pixel corners.
        /// </summary>
        private static GraphicsPath RoundedRect(int x, int y, int w, int h, int r)
        {
            GraphicsPath path = new GraphicsPath();
            // The four quarter-arcs run clockwise from the top-left corner; CloseFigure adds the
            // last straight edge back to the start.
            path.AddArc(x, y, r, r, 180, 90);
            path.AddArc(x + w - r, y, r, r, 270, 90);
            path.AddArc(x + w - r, y + h - r, r, r, 0, 90);
            path.AddArc(x, y + h - r, r, r, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Draws one toolbar icon: a rounded square in the given color with a white glyph.
        /// </summary>
        private static void DrawIcon(Graphics g, int ox, int oy, int size, ToolIcon icon, Color bg)
        {
            // shared rounded-square backdrop
            using (GraphicsPath backdrop = RoundedRect(ox + 1, oy + 1, size - 2, size - 2, 6))
                using (SolidBrush backdropBrush = new SolidBrush(bg)) g.FillPath(backdropBrush, backdrop);

            // One white brush and one 2-pixel white pen serve every glyph and are disposed once
            // after the switch.
            using (SolidBrush whiteBrush = new SolidBrush(Color.White))
            using (Pen whitePen = new Pen(Color.White, 2))
            {
                // For size 16 this gives cx = 8 and cy = 6, so a glyph spanning cy-6..cy+6 covers
                // rows 0..12.
                int cx = ox + size / 2;
                int cy = oy + size / 2 - 2;          // glyph sits in the upper portion

                switch (icon)
                {
                    case ToolIcon.Part:
                        {
                            // axis cross with hub and corner squares
                            g.FillEllipse(whiteBrush, cx - 4, cy - 4, 8, 8);            // hub
                            // The axis bars sit on half-pixel offsets so that, with anti-aliasing,
                            // a 3-pixel bar is centred on the integer cx/cy.
                            g.FillRectangle(whiteBrush, cx - 6.5f, cy - 1.5f, 13, 3);   // X axis
                            g.FillRectangle(whiteBrush, cx - 1.5f, cy - 6.5f, 3, 13);   // Y axis
                            g.FillRectangle(whiteBrush, cx - 5.5f, cy - 5.5f, 3, 3);    // corner squares
                            g.FillRectangle(whiteBrush, cx + 2.5f, cy - 5.5f, 3, 3);
                            g.FillRectangle(whiteBrush, cx - 5.5f, cy + 2.5f, 3, 3);
                            g.FillRectangle(whiteBrush, cx + 2.5f, cy + 2.5f, 3, 3);
                            break;
                        }
                    case ToolIcon.Asm:
                        {
                            // Two blocks on top and one below form the assembly glyph.
                            g.FillRectangle(whiteBrush, cx - 8, cy - 5, 6, 6);
                            g.FillRectangle(whiteBrush, cx + 2, cy - 5, 6, 6);
                            g.FillRectangle(whiteBrush, cx - 3, cy + 2, 6, 6);
                            break;
                        }
                    case ToolIcon.Drw:
                        {
                            // Outlined sheet with two text lines and a diagonal stroke.
                            g.DrawRectangle(whitePen, cx - 6, cy - 6, 12, 12);
                            g.DrawLine(whitePen, cx - 6, cy - 2, cx, cy - 2);
                            g.DrawLine(whitePen, cx - 6, cy + 2, cx + 2, cy + 2);
                            g.DrawLine(whitePen, cx - 2, cy + 6, cx + 3, cy + 1);
                            break;
                        }
                    case ToolIcon.Export:
                        {
                            // Solid white page; the bars below are then painted in the backdrop
                            // color so they look cut out of it.
                            g.FillRectangle(whiteBrush, cx - 6, cy - 6, 12, 12);
                            using (SolidBrush bgBrush = new SolidBrush(bg))
                            {
                                g.FillRectangle(bgBrush, cx - 4, cy - 3, 8, 2);
                                g.FillRectangle(bgBrush, cx - 4, cy, 8, 2);
                                g.FillRectangle(bgBrush, cx - 4, cy + 3, 5, 2);
                            }
                            break;
                        }
                    case ToolIcon.Help:
                        {
                            // Pixel units keep the glyph 13 px high whatever the screen DPI, and
                            // the offsets centre the character on cx, cy.
                            using (Font font = new Font("Arial", 13, FontStyle.Bold, GraphicsUnit.Pixel))
                                g.DrawString("?", font, whiteBrush, cx - 4, cy - 9);
                            break;
                        }

                    case ToolIcon.Circlip:          // circlip ring with open ends
                        {
                            // Starts at 40 degrees and sweeps 280, leaving an 80-degree gap that
                            // reads as the ring's open ends.
                            g.DrawArc(whitePen, cx - 6, cy - 5.5f, 12, 11, 40, 280);
                            break;
                        }
                    case ToolIcon.Keyway:           // bore with keyway notch
                        {
                            g.DrawEllipse(whitePen, cx - 6.5f, cy - 5, 13, 10);
                            // Filled block on the top of the ellipse marks the keyway slot.
                            g.FillRectangle(whiteBrush, cx - 3, cy - 5, 6, 5);
                            break;
                        }
                    case ToolIcon.Oring:            // gland with seal ring
                        {
                            g.DrawEllipse(whitePen, cx - 6.5f, cy - 5, 13, 10);
                            g.DrawEllipse(whitePen, cx - 3.5f, cy - 2, 7, 4);
                            break;
                        }
                    case ToolIcon.Bearing:          // ring with five balls
                        {
                            g.DrawEllipse(whitePen, cx - 6.5f, cy - 5, 13, 10);
                            // A centre dot plus four corner dots make the five balls.
                            g.FillEllipse(whiteBrush, cx - 1.5f, cy - 0.5f, 3, 3);
                            g.FillEllipse(whiteBrush, cx - 5, cy - 4, 2, 2);
                            g.FillEllipse(whiteBrush, cx + 3, cy - 4, 2, 2);
                            g.FillEllipse(whiteBrush, cx - 5, cy + 3, 2, 2);
                            g.FillEllipse(whiteBrush, cx + 3, cy + 3, 2, 2);
                            break;
                        }
                    // Unknown values leave only the backdrop.
                    default:
                        break;
                }
            }
        }


        /// <summary>Creates a command-bar icon picture (OLE IPictureDisp). Returns Type.Missing on failure.</summary>
        public static object CreatePictureDisp(ToolIcon icon, int size)
        {
            try
            {
                // The background here is not cleared to the magenta key used by the file exports,
                // so the corners stay at the new bitmap's initial pixels.
                using (Bitmap bmp = new Bitmap(size, size))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        // Passing BgColors[(int)icon] means an out-of-range icon throws, which the
                        // catch turns into Type.Missing.
                        DrawIcon(g, 0, 0, size, icon, BgColors[(int)icon]);
                    }

                    // GetHbitmap creates a separate GDI bitmap, so the handle outlives the using
                    // block that disposes bmp.
                    IntPtr hBitmap = bmp.GetHbitmap();
                    const int PICTYPE_BITMAP = 1;
                    PICTDESC desc;
                    desc.cbSizeofstruct = Marshal.SizeOf(typeof(PICTDESC));
                    desc.picType = PICTYPE_BITMAP;
                    desc.hbitmap = hBitmap;
                    desc.hpal = IntPtr.Zero;

                    Guid iid = new Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB");  // IPictureDisp
                    object picture;
                    // fOwn = true hands the bitmap handle to the picture object, which releases it
                    // when the picture itself is released.
                    int hr = OleCreatePictureIndirect(ref desc, ref iid, true, out picture);
                    // A non-zero HRESULT or a null object is reported the same way as an
                    // exception.
                    if (hr != 0 || picture == null) return Type.Missing;
                    return picture;
                }
            }
            catch
            {
                // Type.Missing is the value COM callers accept as an omitted optional argument.
                return Type.Missing;   // icon is optional -- never break UI build
            }
        }

        /// <summary>
        /// Writes the icon to <paramref name="file"/> as an .ico file (key-color background).
        /// Returns the file path, or "" on failure (never crash).
        /// </summary>
        public static string CreateIco(ToolIcon icon, int size, string file)
        {
            try
            {
                using (var bmp = new Bitmap(size, size))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        // Magenta is the key color that the consumer treats as transparent, so the
                        // backdrop's rounded corners show through.
                        g.Clear(Color.FromArgb(255, 0, 255));
                        DrawIcon(g, 0, 0, size, icon, BgColors[(int)icon]);
                    }
                    // GetHicon creates an unmanaged icon handle that the code here must destroy.
                    IntPtr hIcon = bmp.GetHicon();
                    try
                    {
                        using (var fs = new FileStream(file, FileMode.Create))
                        {
                            // Icon.FromHandle does not take ownership of the handle, so the
                            // finally block below frees it even when saving throws.
                            Icon.FromHandle(hIcon).Save(fs);
                        }
                    }
                    finally
                    {
                        DestroyIcon(hIcon);
                    }
                }
                // Returns the same path it was given so callers can pass the result straight on; a
                // failure anywhere yields "".
                return file;
            }
            catch { return ""; }
        }

        /// <summary>
        /// Writes an icon strip to <paramref name="file"/> as a BMP (key-color background),
        /// one size-square frame per icon, frame i at strip x offset i*size.
        /// Returns the file path, or "" on failure (never crash).
        /// </summary>
        public static string CreateStripBmp(ToolIcon[] icons, int size, string file)
        {
            try
            {
                // An empty array gives a zero-width bitmap, which the Bitmap constructor rejects,
                // so the result is ""; a null array also lands in the catch.
                int n = icons.Length;
                using (var bmp = new Bitmap(size * n, size))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.Clear(Color.FromArgb(255, 0, 255));
                        // Each frame is offset by i*size; with three 16-pixel icons the strip is
                        // 48x16 and icon 2 starts at x = 32.
                        for (int i = 0; i < n; i++) DrawIcon(g, i * size, 0, size, icons[i], BgColors[(int)icons[i]]);
                    }
                    // Saved as BMP, which keeps the magenta key pixels as opaque color, so
                    // transparency depends on the reader honoring the key.
                    bmp.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                return file;
            }
            catch { return ""; }
        }
    }
}
