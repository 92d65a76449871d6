/*
 * Checks the PathHelper string functions on paths built with the platform's separator, so the
 * expected values hold on any operating system.
 */
using System.IO;
using Lantedor.Platform.Windows.Controls.RemoteBrowser;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.RemoteBrowser
{
    public class PathHelperTests
    {
        static readonly string S = Path.DirectorySeparatorChar.ToString();

        [Fact]
        public void APath_IsEndedBySeparator_SplitIntoItsFolders_AndMadeRelative()
        {
            string folder = "C:" + S + "Archives" + S + "Video";

            // A trailing separator is added only when missing, so both forms give the same result.
            Assert.Equal(folder + S, PathHelper.GetPath(folder));
            Assert.Equal(folder + S, PathHelper.GetPath(folder + S));
            // Doubled separators yield no empty folder names.
            Assert.Equal(new[] { "C:", "Archives", "Video" }, PathHelper.GetPathAsList(folder + S + S));
            // The base path prefix is removed, and the rest keeps its trailing separator.
            Assert.Equal("Video" + S, PathHelper.GetRelativePath(folder + S, "C:" + S + "Archives" + S));
            Assert.Equal("C:", PathHelper.GetDriveName("C:" + S));
        }

        [Fact]
        public void AnEmptyPath_GivesNoResult()
        {
            // Null or empty input gives null, not an empty result.
            Assert.Null(PathHelper.GetPath(string.Empty));
            Assert.Null(PathHelper.GetPathAsList(null));
            Assert.Null(PathHelper.GetDriveName(string.Empty));
            Assert.Null(PathHelper.GetRelativePath(null, "C:"));
        }
    }
}
