/*
 * Marker value for null whose equality is always true: any two instances are equal, and they are
 * equal to null too.
 */
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types
{
    public struct CNullType : IEquatable<CNullType>
    {
        public bool Equals(CNullType other)
        {
            return true;
        }
        /// <summary>
        /// Takes nullable operands, so comparing against a null literal also returns true; the
        /// constant 0 hash keeps this consistent with Equals.
        /// </summary>
        public static bool operator ==(CNullType? lhs, CNullType? rhs) => true;
        public static bool operator !=(CNullType? lhs, CNullType? rhs) => false;
        public override bool Equals(object? obj)
        {
            return obj == null || (obj is CNullType null_type && Equals(null_type));
        }
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
