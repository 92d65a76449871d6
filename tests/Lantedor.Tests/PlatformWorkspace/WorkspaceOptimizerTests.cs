/*
 * Runs WorkspaceOptimizer.Start against an options file written next to the test binaries and
 * reads what it prints. Console.Out is swapped for a synchronized StringWriter because the work
 * reports from other threads. WaitForOutput polls that text until the expected lines appear or 30
 * seconds pass. Dispose restores the console and deletes the options file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Lantedor.Platform.Workspace;
using Xunit;

namespace Lantedor.Tests.PlatformWorkspace
{
    public sealed class WorkspaceOptimizerTests : IDisposable
    {
        readonly string m_options = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, WorkspaceOptimizer.OptionsFilename);
        readonly TextWriter m_console = Console.Out;
        readonly StringWriter m_output = new StringWriter();

        public WorkspaceOptimizerTests()
        {
            Console.SetOut(TextWriter.Synchronized(m_output));
        }

        public void Dispose()
        {
            Console.SetOut(m_console);
            File.Delete(m_options);
        }

        static string Options(bool isEnabled)
        {
            // Lists one assembly that is expected not to load and one real assembly with two
            // types, one of them marked IsList; the success test still expects no error line for
            // the absent assembly.
            return "<WorkspaceOptimizerOptions xmlns=\"Lantedor.Platform.Workspace\"><Assemblies>"
                + "<Assembly><Name>Lantedor.Missing.dll</Name><Types><Type><Name>Nothing</Name><Namespace>Lantedor</Namespace></Type></Types></Assembly>"
                + "<Assembly><Name>Lantedor.Platform.Workspace.dll</Name><Types>"
                + "<Type><Name>ModuleAssemblyDefinition</Name><Namespace>Lantedor.Platform.Workspace.Modules</Namespace></Type>"
                + "<Type><IsList>true</IsList><Name>AssemblyDefinition</Name><Namespace>Lantedor.Platform.Workspace.Modules</Namespace></Type>"
                + "</Types></Assembly></Assemblies><IsEnabled>" + (isEnabled ? "true" : "false") + "</IsEnabled></WorkspaceOptimizerOptions>";
        }

        string WaitForOutput(params string[] lines)
        {
            var timer = Stopwatch.StartNew();
            while (timer.Elapsed < TimeSpan.FromSeconds(30))
            {
                string output = m_output.ToString();
                // Every expected line must be present; on timeout the current text is returned, so
                // the assertions fail with that text visible.
                if (Array.TrueForAll(lines, output.Contains))
                {
                    return output;
                }
                Thread.Sleep(50);
            }
            return m_output.ToString();
        }

        [Fact]
        public void TheListedSerializersAndTypesAreWarmedUpOnTheirOwnThreads()
        {
            File.WriteAllText(m_options, Options(true));

            WorkspaceOptimizer.Start();

            string output = WaitForOutput("Optimizing workspace took", "Optimizing workspace v2 took");
            Assert.Contains("Optimizing workspace took", output);
            Assert.Contains("Optimizing workspace v2 took", output);
            Assert.DoesNotContain("Error while optimizing", output);
        }

        [Fact]
        public void ADisabledOrUnreadableFileDoesNothing()
        {
            File.WriteAllText(m_options, Options(false));
            WorkspaceOptimizer.Start();
            File.WriteAllText(m_options, "<WorkspaceOptimizerOptions");
            WorkspaceOptimizer.Start();

            // There is no line to wait for, so a fixed pause gives any background work time to
            // print before the test checks that nothing was written.
            Thread.Sleep(500);
            Assert.Equal(string.Empty, m_output.ToString());
        }
    }
}
