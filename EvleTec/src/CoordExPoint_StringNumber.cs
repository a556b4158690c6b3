/*
 * Holds one extracted point with its number, position, code, type and station, and defines
 * equality by position alone: two points are equal when they lie less than 0.0001 apart, whatever
 * their other fields hold. The operators go through EqualityComparer Default, so they reach the
 * same Equals and treat two nulls as equal.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;


namespace EvleTec
{
    public class CoordExPoint_StringNumber : IEquatable<CoordExPoint_StringNumber>
    {
        public string Number { get; set; }
        public Point3d Position { get; set; }
        public string Code { get; set; }
        public string Type { get; set; }
        public string Station { get; set; }

        public CoordExPoint_StringNumber(string number, Point3d position, string code, string type, string station)
        {
            this.Number = number;
            this.Position = position;
            this.Code = code;
            this.Type = type;
            this.Station = station;

        }

        public override bool Equals(object obj)
        {
            // A null or non-point argument becomes null through the as cast and so compares
            // unequal.
            return Equals(obj as CoordExPoint_StringNumber);
        }

        public bool Equals(CoordExPoint_StringNumber other)
        {
            if (other != null)
            {
                // Example: (0,0,0) and (0.00005,0,0) are equal, but (0,0,0) and (0.0001,0,0) are
                // not, because the comparison is strict.
                return this.Position.DistanceTo(other.Position) < 0.0001;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Equality is tolerance-based and not transitive, so only a constant hash stays
            // consistent with Equals for every pair of points.
            return -425505606;
        }
        public static bool operator ==(CoordExPoint_StringNumber left, CoordExPoint_StringNumber right)
        {
            return EqualityComparer<CoordExPoint_StringNumber>.Default.Equals(left, right);
        }

        public static bool operator !=(CoordExPoint_StringNumber left, CoordExPoint_StringNumber right)
        {
            return !(left == right);
        }
    }
}
