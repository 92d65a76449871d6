using System;
using System.Diagnostics;
using System.IO;
using Lantedor.Archiver.Common.Utilities;
using Xunit;

namespace Lantedor.Tests.ArchiverCommon
{
    /// <summary>
    /// Starting processes while other tests run threads makes Mono crash now and then, so these tests run alone.
    /// </summary>
    [CollectionDefinition("Child processes", DisableParallelization = true)]
    public class ChildProcessesCollection
    {
    }

    [Collection("Child processes")]
    public class ProcessInstanceCleanerTests
    {
        [Fact]
        public void DelayedCheckForDuplicate_KillsTheOtherCopy_AndSparesTheValidOne()
        {
            // A copy of sleep under a name of its own, so that no other process matches.
            string name = "dup" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string path = Path.Combine(Path.GetTempPath(), name);
            File.Copy("/bin/sleep", path);
            Process valid = Process.Start(path, "30");
            Process duplicate = Process.Start(path, "30");
            try
            {
                using (var cleaner = new ProcessInstanceCleaner("test"))
                {
                    cleaner.DelayedCheckForDuplicate(name, null, valid.Id, ProcessCleanerActions.Kill, TimeSpan.FromMilliseconds(10));

                    Assert.True(duplicate.WaitForExit(10000));
                    Assert.False(valid.HasExited);
                }
            }
            finally
            {
                if (!duplicate.HasExited)
                {
                    duplicate.Kill();
                }
                valid.Kill();
                valid.WaitForExit();
                File.Delete(path);
            }
        }
    }
}
