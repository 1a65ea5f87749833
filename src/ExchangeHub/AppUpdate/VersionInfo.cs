using System;
using System.Collections.Generic;
using Tools;

namespace ExchangeHub.AppUpdate
{

    /// <summary>
    /// Provides version checking and comparison methods.
    /// </summary>
public class VersionInfo
{
    /// <summary>
    /// version number
    /// </summary>
    public string TextSource;

    private string _version;
    private List<int> _versionNumbers = new List<int>();

    /// <param name="version">
    /// version number [ ex: '1.2.34' ]
    /// </param>
    public VersionInfo(string version) 
    {
        this.TextSource = version;

        // Null and empty both become "0", so ToString and comparisons never see an empty string,
        // while TextSource keeps the value as passed.
        if (version == null || version == string.Empty)
            this._version = "0";
        else
            this._version = version;

        this.parseVersion(_version);
    }

    /// <summary>Returns the version number as a string.</summary>
    /// <returns>a string instance with the version.</returns>
    public override string ToString() 
    {    
        return _version;
    }

    /// <summary>
    /// Compares a this VersionInfo instance against another.
    /// </summary>
    /// <param name="v">Another VersionInfo instance for comparison.</param>
    /// <returns>Returns either -1, 0, or 1 if this object is less than, equal to, or greater than the
    /// other instance of VersionInfo.</returns>
    public int ComapareTo(VersionInfo v)
    {
        // determine the version with the fewest entries, this will
        // be used when comparing values within a version
        int min = Math.Min(v._versionNumbers.Count, this._versionNumbers.Count);

        // iterate through each version and compare each digit
        for (int i = 0; i < min; ++i)
        {
            // Segments are compared left to right and the first difference decides, so 1.10 is
            // greater than 1.9.
            int result = this._versionNumbers[i].CompareTo(v._versionNumbers[i]);
            if (result != 0)
                return result;
        }

        // ------------------------------------------------
        // compare versions with a different number of digits
        // such as 2.0.0 against 1.9.9.9
        // ------------------------------------------------

        // loop through and check if the more specific version is greater than zero
        for (int i = min; i < this._versionNumbers.Count; ++i)
            if (this._versionNumbers[i] > 0)
                return 1;

        // loop through and check if the more specific version is greater than zero
        for (int i = min; i < v._versionNumbers.Count; ++i)
            if (v._versionNumbers[i] > 0)
                return -1;

        // all tests passed, return zero
        return 0; 
    } 

    /// <summary>
    /// Compares a this VersionInfo instance of another to determine if this instance is equal to 
    /// the other.
    /// </summary>
    /// <param name="first">this VersionInfo instance.</param>
    /// <param name="second">the other VersionInfo instance.</param>
    /// <returns>Returns true if this object is equal to the other, false otherwise.</returns>
    public static bool IsEqual(VersionInfo first, VersionInfo second)
    {
        // Equality is based on numeric comparison, not text, so "1.2" and "1.2.0" count as equal
        // here.
        return first.ComapareTo(second) == 0;
    }

        /// <summary>
        /// Compares a this VersionInfo instance of another to determine if this instance is greater than 
        /// the other.
        /// </summary>
        /// <param name="first">this VersionInfo instance.</param>
        /// <param name="second">the other VersionInfo instance.</param>
        /// <returns>Returns true if this object is greater than, false otherwise.</returns>
    public static bool operator > (VersionInfo first, VersionInfo second)
    {
        // Both operands are dereferenced, so a null VersionInfo on either side throws.
        return first.ComapareTo(second) > 0;
    }

        /// <summary>
        /// Compares a this VersionInfo instance of another to determine if this instance is less than 
        /// the other.
        /// </summary>
        /// <param name="first">this VersionInfo instance.</param>
        /// <param name="second">the other VersionInfo instance.</param>
        /// <returns>Returns true if this object is less than, false otherwise.</returns>
    public static bool operator < (VersionInfo first, VersionInfo second)
    {
        return first.ComapareTo(second) < 0;
    }

    private void parseVersion(string version) 
    {
        if (version.Length > 0)
        {
            char VersionLastChar = char.ToLower(version[version.Length - 1]);
            if (VersionLastChar >= 'a' && VersionLastChar <= 'z')
            {
                // The letter is cut off before splitting, so it never reaches the integer
                // conversion as part of the last segment.
                version = version.Substring(0, version.Length - 1);
                int posOfDots = 0;
                foreach (char c in version)
                {
                    if (c == '.')
                        posOfDots += 1;
                }

                // A trailing letter becomes one extra number, 'a' as 1, 'b' as 2, so "1.2b" is
                // parsed as 1.2.2. Letters past 'i' map to characters beyond '9'.
                char copyChar = (char)(VersionLastChar - 'a' + '1');
                version = version + "." + copyChar;
            }
        }


        // Each dot-separated segment becomes one number; segments that SafeToInt cannot read still
        // take a slot, so positions stay aligned.
        string[] _versions = version.Split('.');

        foreach (string _v in _versions)
        {
            int _n = _v.SafeToInt();
            _versionNumbers.Add(_n);
        }
    }
    }
}
