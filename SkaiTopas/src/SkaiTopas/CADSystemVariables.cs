/*
 * Holds one set of current-entity and hatch default values in a single struct. Being a struct, it
 * is copied on assignment, so every variable holding it keeps its own independent set of values.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Data.Common;

namespace SkaiTopas
{
    /// <summary>
    /// Vlastnosti structu
    /// </summary>
    public struct CADSystemVariables
    {
        public ObjectId CLayer { get; set; }
        public ObjectId Celtype { get; set; }
        public double Celtscale { get; set; }
        public LineWeight Celweight { get; set; }
        public Autodesk.AutoCAD.Colors.Color Cecolor { get; set; }
        public Transparency Cetransparency { get; set; }
        public double Thickness { get; set; }

        /// <summary>
        /// The hatch settings keep name, transparency, layer and colours as strings, angle and
        /// scale as doubles, and the two flags as shorts.
        /// </summary>
        public string Hpname { get; set; }
        public double Hpang { get; set; }
        public short Hpassoc { get; set; }
        public double Hpscale { get; set; }
        public short Hpseparate { get; set; }
        public string Hptransparency { get; set; }
        public string Hplayer { get; set; }
        public string Hpcolor { get; set; }
        public string Hpbackgroundcolor { get; set; }

    }
}
