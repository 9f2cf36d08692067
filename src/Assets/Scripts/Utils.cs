using System;
using System.Linq;
using System.Text.RegularExpressions;
using Evmera.Native;

namespace Evmera
{
    internal static class Utils
    {
        #region Constants
        // The oldest supported release of each supported line; lines after the last one are all supported.
        private static readonly string[] SUPPORTED_UNITY_VERSIONS =
            { "5.6.6f2", "2017.1.4f1", "2017.2.3f1", "2017.4.3f1", "2018.1.0f2", "2018.2.0b2", "2018.3.0a1" };
        private const string UNITY_VERSION_PATTERN = @"^(\d+)\.(\d+)\.(\d+)([abfp])(\d+)";
        private const string RELEASE_TYPES = "abfp";
        #endregion

        #region Fields
        private static INativeUtils nativeUtils;
        #endregion

        #region Properties
        public static INativeUtils NativeUtils => nativeUtils ?? (nativeUtils = new NativeUtilsFactory().Create());
        #endregion

        #region Methods
        public static bool IsUnityVersionSupported(string unityVersion)
        {
            var version = ParseUnityVersion(unityVersion);
            var minimums = SUPPORTED_UNITY_VERSIONS.Select(ParseUnityVersion).ToArray();

            return version != null && (version >= minimums.Last() ||
                minimums.Any(m => m.Major == version.Major && m.Minor == version.Minor && version >= m));
        }

        private static Version ParseUnityVersion(string unityVersion)
        {
            var match = Regex.Match(unityVersion ?? string.Empty, UNITY_VERSION_PATTERN);
            if (!match.Success) return null;

            var groups = match.Groups;
            return new Version(
                int.Parse(groups[1].Value),
                int.Parse(groups[2].Value),
                int.Parse(groups[3].Value),
                RELEASE_TYPES.IndexOf(groups[4].Value[0]) * 1000 + int.Parse(groups[5].Value));
        }
        #endregion
    }
}
