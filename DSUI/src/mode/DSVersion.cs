using System;

namespace DSUI.com.lanmeno.dsclient.ui.mode
{
    /// <summary>
    /// A client version "major.minor.build.revision" (as DSSetting's AgentVersion, "5.0.0.0001"),
    /// compared part by part. A text that does not parse gives major -1, which callers take as "no
    /// version".
    /// </summary>
    public class DSVersion : IComparable<DSVersion>
    {
        public String version;
        public int major = -1;
        public int minor = 0;
        public int build = 0;
        public int revision = 0;

        public DSVersion(String v)
        {
            this.version = v == null ? "" : v.Trim();
            try
            {
                String[] parts = this.version.Split('.');
                int[] nums = new int[4];
                for (int i = 0; i < parts.Length && i < 4; i++)
                {
                    nums[i] = Convert.ToInt32(parts[i]);
                }
                major = nums[0];
                minor = nums[1];
                build = nums[2];
                revision = nums[3];
            }
            catch (Exception)
            {
                major = -1;
                minor = build = revision = 0;
            }
        }

        public int CompareTo(DSVersion other)
        {
            if (other == null) return 1;
            if (major != other.major) return major.CompareTo(other.major);
            if (minor != other.minor) return minor.CompareTo(other.minor);
            if (build != other.build) return build.CompareTo(other.build);
            return revision.CompareTo(other.revision);
        }

        public override bool Equals(object obj)
        {
            DSVersion other = obj as DSVersion;
            return other != null && CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            return ((major * 397 ^ minor) * 397 ^ build) * 397 ^ revision;
        }

        public override string ToString()
        {
            return version;
        }

        public static bool operator ==(DSVersion a, DSVersion b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.CompareTo(b) == 0;
        }

        public static bool operator !=(DSVersion a, DSVersion b)
        {
            return !(a == b);
        }

        public static bool operator >(DSVersion a, DSVersion b)
        {
            return a.CompareTo(b) > 0;
        }

        public static bool operator <(DSVersion a, DSVersion b)
        {
            return a.CompareTo(b) < 0;
        }
    }
}
