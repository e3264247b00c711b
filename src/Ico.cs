/*
 * Holds WPF path-markup strings (M, L, H, V, A, C, Z commands) whose coordinates all fall between
 * 1.5 and 22.5, so the shapes share a common 24-unit square. Most shapes are open line work,
 * suited to drawing as outlines rather than fills. Several circles are written as two half-arcs,
 * since one arc cannot start and end on the same point.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vault
{
    /// <summary>
    /// Members are C# constants, so their text is copied into every assembly that uses them at
    /// compile time, and edits only take effect once those assemblies are rebuilt.
    /// </summary>
    public static class Ico
    {
        /// <summary>
        /// The lens is centred on (10,10) with radius 6.4, running from 3.6 to 16.4, and the handle
        /// starts near its lower-right edge at (14.6,14.6).
        /// </summary>
        public const string Search      = "M10,3.6 A6.4,6.4 0 1 0 10,16.4 A6.4,6.4 0 1 0 10,3.6 M14.6,14.6 L20.4,20.4";
        public const string Plus        = "M12,4.5 V19.5 M4.5,12 H19.5";
        public const string Close       = "M6,6 L18,18 M18,6 L6,18";
        public const string Minus       = "M5,12 H19";
        public const string Maxi        = "M5.5,5.5 H18.5 V18.5 H5.5 Z";
        /// <summary>
        /// A full front square is drawn, then only the visible top and left edges of a square
        /// behind it.
        /// </summary>
        public const string Restore     = "M8.5,8.5 H18.5 V18.5 H8.5 Z M5.5,15.5 V5.5 H15.5 V8.5";
        public const string ChevronDown = "M6,9 L12,15 L18,9";
        public const string ChevronUp   = "M6,15 L12,9 L18,15";
        public const string ChevronRight = "M9,6 L15,12 L9,18";
        /// <summary>
        /// A hub of radius 3.4 around (12,12), with eight spokes running outward from about 7 to 9
        /// units from the centre.
        /// </summary>
        public const string Gear        = "M12,8.6 A3.4,3.4 0 1 0 12,15.4 A3.4,3.4 0 1 0 12,8.6 M12,3 V5.2 M12,18.8 V21 M3,12 H5.2 M18.8,12 H21 M5.6,5.6 L7.2,7.2 M16.8,16.8 L18.4,18.4 M18.4,5.6 L16.8,7.2 M7.2,16.8 L5.6,18.4";
        public const string Note        = "M5,4 H19 V20 H5 Z M8.5,8.5 H15.5 M8.5,12 H15.5 M8.5,15.5 H12.5";
        public const string Calendar    = "M4,6 H20 V20 H4 Z M4,10.5 H20 M8.5,3.5 V6.5 M15.5,3.5 V6.5";
        public const string Cloud       = "M7,18 H17.5 A3.5,3.5 0 0 0 18.2,11.1 A5.2,5.2 0 0 0 8.1,9.2 A4.2,4.2 0 0 0 7,18 Z";
        public const string Lock        = "M8,10.5 V7.5 A4,4 0 0 1 16,7.5 V10.5 M6,10.5 H18 V20.5 H6 Z";
        /// <summary>
        /// Matches Lock except that the shackle arc stops at (15.7,6.3) instead of coming back down
        /// to (16,10.5), leaving it open.
        /// </summary>
        public const string Unlock      = "M8,10.5 V7.5 A4,4 0 0 1 15.7,6.3 M6,10.5 H18 V20.5 H6 Z";
        public const string Shield      = "M12,3 L19.5,6 V12 C19.5,16.8 16.2,19.6 12,21 C7.8,19.6 4.5,16.8 4.5,12 V6 Z";
        public const string Copy        = "M9,9 H19.5 V19.5 H9 Z M15,9 V4.5 H4.5 V15 H9";
        /// <summary>
        /// Two cubic curves form the upper and lower lids between x 2.5 and 21.5, and the pupil has
        /// radius 2.6.
        /// </summary>
        public const string Eye         = "M2.5,12 C6,6.8 18,6.8 21.5,12 C18,17.2 6,17.2 2.5,12 Z M12,9.4 A2.6,2.6 0 1 0 12,14.6 A2.6,2.6 0 1 0 12,9.4";
        public const string EyeOff      = "M3.5,3.5 L20.5,20.5 M9.6,5.4 C10.4,5.2 11.2,5.1 12,5.1 C16,5.1 19.3,7.4 21.2,10.3 M19.6,15.3 C18.4,16.7 16.6,17.9 14.7,18.6 M5.4,7.6 C4,8.8 3,10.3 2.5,12 C4.5,15.3 8,17.1 12,17.1";
        public const string External    = "M14,4 H20 V10 M20,4 L10.5,13.5 M18,14 V20 H4 V6 H10";
        public const string Edit        = "M4,20 H8 L20,8 L16,4 L4,16 Z M13.5,6.5 L17.5,10.5";
        public const string Trash       = "M4,7 H20 M9.5,7 V4 H14.5 V7 M6,7 V21 H18 V7 M10,11 V17 M14,11 V17";
        public const string Star        = "M12,3.2 L14.9,9.1 L21.5,10.1 L16.7,14.7 L17.9,21.2 L12,18.1 L6.1,21.2 L7.3,14.7 L2.5,10.1 L9.1,9.1 Z";
        public const string Sliders     = "M4,21 V14 M4,10 V3 M12,21 V12 M12,8 V3 M20,21 V16 M20,12 V3 M1.5,14 H6.5 M9.5,8 H14.5 M17.5,16 H22.5";
        public const string Folder      = "M3,6.5 H9.5 L11.5,9 H21 V19 H3 Z";
        public const string Download    = "M12,4 V15 M7.5,10.5 L12,15 L16.5,10.5 M4.5,20 H19.5";
        public const string Upload      = "M12,16 V5 M7.5,9.5 L12,5 L16.5,9.5 M4.5,20 H19.5";
        public const string Check       = "M5,12.5 L10,17.5 L19,7";
        /// <summary>
        /// The dot above the stem is a 0.2-unit segment, so it only shows through the stroke
        /// thickness.
        /// </summary>
        public const string Info        = "M12,3.6 A8.4,8.4 0 1 0 12,20.4 A8.4,8.4 0 1 0 12,3.6 M12,11 V16 M12,7.9 V8.1";
        /// <summary>
        /// The exclamation dot is likewise a 0.1-unit segment at y 17.
        /// </summary>
        public const string Warning     = "M12,3.5 L22,20.5 H2 Z M12,9.5 V14 M12,17 V17.1";
        public const string Clock       = "M12,3.6 A8.4,8.4 0 1 0 12,20.4 A8.4,8.4 0 1 0 12,3.6 M12,7.5 V12 L15.5,14";
        public const string Key         = "M12.2,11.8 L20.5,3.5 M17.4,6.6 L19.6,8.8 M15.2,8.8 L16.9,10.5 M3.5,16.5 A4.5,4.5 0 1 0 12.5,16.5 A4.5,4.5 0 1 0 3.5,16.5";
        /// <summary>
        /// The hole is a near-closed arc from (6.8,6.8) to (6.8,6.9), drawn as a small ring.
        /// </summary>
        public const string Tag         = "M3,3.5 H10.5 L20.5,13.5 L13.5,20.5 L3,10 Z M6.8,6.8 A0.7,0.7 0 1 0 6.8,6.9";
        public const string Globe       = "M12,3.6 A8.4,8.4 0 1 0 12,20.4 A8.4,8.4 0 1 0 12,3.6 M3.6,12 H20.4 M12,3.6 C15,6.5 15,17.5 12,20.4 M12,3.6 C9,6.5 9,17.5 12,20.4";
        public const string Mail        = "M3,6 H21 V18 H3 Z M3.5,6.5 L12,13 L20.5,6.5";
        public const string Link        = "M10,14 L14,10 M9,15 L7,17 A3.5,3.5 0 0 1 2,12 L5,9 M15,9 L17,7 A3.5,3.5 0 0 1 22,12 L19,15";
        public const string User        = "M12,11 A4,4 0 1 0 12,3 A4,4 0 1 0 12,11 M4,21 C4,16.5 7.5,14 12,14 C16.5,14 20,16.5 20,21";
        public const string Grid        = "M4,4 H10 V10 H4 Z M14,4 H20 V10 H14 Z M4,14 H10 V20 H4 Z M14,14 H20 V20 H14 Z";
        /// <summary>
        /// The large-arc and sweep flags of 1 make the radius-8 arc go most of the way round from
        /// (20,12) to (17,5.6), and the arrowhead corner sits at (20.5,8).
        /// </summary>
        public const string Refresh     = "M20,12 A8,8 0 1 1 17,5.6 M20.5,3.5 V8 H16";
        public const string ArrowLeft   = "M14,6 L8,12 L14,18";
        public const string Sparkle     = "M12,3 L13.4,9.2 L19.5,12 L13.4,14.8 L12,21 L10.6,14.8 L4.5,12 L10.6,9.2 Z";
    }
}
