using System;

namespace quaravan.Core.App
{
    internal sealed class ProgrammVersion : IComparable<ProgrammVersion>, IEquatable<ProgrammVersion>
    {
        private System.Version version;
        private ProgrammVersion(System.Version version)
        {
            this.version = version;
        }
        public ProgrammVersion(string str)
            : this(new System.Version(str))
        { }
        public ProgrammVersion ExtractMinor
        {
            get { return new ProgrammVersion(new System.Version(version.Major, version.Minor, 0, 0)); }
        }
        public int CompareTo(ProgrammVersion other)
        {
            if (other == null) return 1;
            int m1 = (this.version.Major * 1000000) + (this.version.Minor * 1000) + this.version.Build;
            int m2 = (other.version.Major * 1000000) + (other.version.Minor * 1000) + other.version.Build;
            if (m1 == m2)
            {
                return 0;
            }
            else if (m1 < m2)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
        public override string ToString()
        {
            return String.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
        }
        public override int GetHashCode()
        {
            return (version.Major * 1000000) + (version.Minor * 1000) + version.Build;
        }
        public override bool Equals(object obj)
        {
            ProgrammVersion v = obj as ProgrammVersion;
            if (v == null) return false;
            return this.CompareTo(v) == 0;
        }
        public bool Equals(ProgrammVersion other)
        {
            if (other == null) return false;
            return this.CompareTo(other) == 0;
        }

        #region Operators

        public static bool operator <(ProgrammVersion v1, ProgrammVersion v2)
        {
            return (v1.CompareTo(v2) < 0);
        }
        public static bool operator >(ProgrammVersion v1, ProgrammVersion v2)
        {
            return (v1.CompareTo(v2) > 0);
        }
        public static bool operator >=(ProgrammVersion v1, ProgrammVersion v2)
        {
            return (v1.CompareTo(v2) >= 0);
        }
        public static bool operator <=(ProgrammVersion v1, ProgrammVersion v2)
        {
            return (v1.CompareTo(v2) <= 0);
        }
        public static bool operator ==(ProgrammVersion v1, ProgrammVersion v2)
        {
            if (Object.ReferenceEquals(v1, v2)) return true;
            if (Object.ReferenceEquals(v1, null)) return false;
            if (Object.ReferenceEquals(v2, null)) return false;
            return v1.Equals(v2);
        }
        public static bool operator !=(ProgrammVersion v1, ProgrammVersion v2)
        {
            return !(v1 == v2);
        }
        #endregion

    }
}
