/*
 * Launches the built program as a dotnet child with redirected stdin and stdout, and queues its
 * output lines for WaitForLine. The test requires a first copy to pick PcDr and wait, a second
 * copy started meanwhile to exit with code 0 without waiting, and a fresh copy to run once the
 * first has been closed through the DisposeHardwareAgent line on stdin.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Xunit;

namespace Torritix.SupportAssist.Client.Agent.HardwareDiags.Tests
{
    /// <summary>
    /// Tests that depend on the contents of the program's base folder.
    /// </summary>
    [CollectionDefinition(Name)]
    public class BaseFolderCollection
    {
        public const string Name = "Base folder";
    }

    [Collection(BaseFolderCollection.Name)]
    public class ProgramTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        private sealed class Run : IDisposable
        {
            public readonly Process Process;
            public readonly BlockingCollection<string> Lines = new();

            public Run()
            {
                var info = new ProcessStartInfo("dotnet", $"\"{typeof(Program).Assembly.Location}\"")
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                };
                Process = Process.Start(info);
                // A null Data marks the end of output, and CompleteAdding then makes TryTake
                // return false at once instead of waiting out the timeout.
                Process.OutputDataReceived += (_, e) => { if (e.Data is null) Lines.CompleteAdding(); else Lines.Add(e.Data); };
                Process.BeginOutputReadLine();
            }

            public void WaitForLine(string text)
            {
                // Lines are consumed as they are scanned, so each wait sees only output after the
                // previous match, and non-matching lines are dropped.
                while (Lines.TryTake(out var line, Wait))
                {
                    if (line.Contains(text)) return;
                }
                Assert.Fail($"no line with \"{text}\"");
            }

            public void WaitForExit()
            {
                Assert.True(Process.WaitForExit(Wait), "the program did not exit");
                // The parameterless overload also waits for redirected output to be fully read, so
                // Lines is complete before callers inspect it.
                Process.WaitForExit();
                Assert.Equal(0, Process.ExitCode);
            }

            public void Close()
            {
                Process.StandardInput.WriteLine("DisposeHardwareAgent");
                Process.StandardInput.Flush();
                WaitForLine("Exiting hardware diagnostics sub agent");
                WaitForExit();
            }

            public void Dispose()
            {
                if (!Process.HasExited) Process.Kill();
                Process.Dispose();
            }
        }

        [Fact]
        public void RunsOneInstanceUntilToldToClose()
        {
            using (var first = new Run())
            {
                first.WaitForLine("Selected hardware plugin : PcDr");
                first.WaitForLine("waiting for signal to exit");

                using (var second = new Run())
                {
                    second.WaitForExit();
                    // No WaitForLine ran on this copy, so Lines still holds all of its output.
                    Assert.DoesNotContain(second.Lines, line => line.Contains("waiting for signal to exit"));
                }

                first.Close();
            }

            // Starting after the first copy has exited shows that its single-instance hold is
            // released on exit.
            using var again = new Run();
            again.WaitForLine("waiting for signal to exit");
            again.Close();
        }
    }
}
