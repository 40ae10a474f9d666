/*
 * Drives the example server as a separate process for tests. Each Server owns a fresh temporary
 * folder, which is the process's working folder and is deleted on Dispose. A Session starts
 * "dotnet EcoServer.dll" from the test output folder, writes lines to its standard input and
 * collects its standard output and error in one shared buffer. Run types all the lines and then
 * ends the session, while TypeAndWait waits for an echoed marker so a test can check progress
 * mid-run.
 */
using System.Diagnostics;
using System.Text;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Welbeto.Tests
{
    /// <summary>
    /// Runs the example server in a temporary folder of its own, types the given lines and returns what it printed.
    /// </summary>
    public sealed class Server : IDisposable
    {
        /// <summary>
        /// Created once per Server instance, with a "welbeto-" prefix.
        /// </summary>
        public string Dir { get; } = Directory.CreateTempSubdirectory("welbeto-").FullName;

        /// <summary>
        /// Only builds the path; no folder is created here.
        /// </summary>
        public string ConfigPath(string name) => Path.Combine(Dir, "Configs", "WelbetoToolbox", name);

        public string Run(params string[] lines)
        {
            using var session = Start();
            session.Type(lines);
            return session.End();
        }

        /// <summary>Starts the example; lines are typed while it runs.</summary>
        public Session Start() => new(Dir);

        public sealed class Session : IDisposable
        {
            private readonly Process process;
            private readonly StringBuilder output = new();

            internal Session(string dir)
            {
                var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "EcoServer.dll"))
                {
                    WorkingDirectory = dir,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                process = Process.Start(start);
                // Both streams append to the same builder from event threads, so every append and
                // every Output read lock it. e.Data is null at end of stream, which adds an empty
                // line.
                process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
                process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            public string Output { get { lock (output) return output.ToString(); } }

            public void Type(params string[] lines)
            {
                foreach (var line in lines) process.StandardInput.WriteLine(line);
                // Flushing makes the lines reach the server now rather than when the writer's
                // buffer fills.
                process.StandardInput.Flush();
            }

            /// <summary>Types the lines, then waits until the server has run them.</summary>
            public void TypeAndWait(params string[] lines)
            {
                // The marker is unique per call, so finding it in Output means this echo has run,
                // and with it every earlier line.
                var mark = "mark " + Guid.NewGuid();
                Type([.. lines, "echo " + mark]);
                // After two minutes the loop gives up silently, without throwing.
                var until = DateTime.UtcNow.AddMinutes(2);
                while (!Output.Contains(mark) && DateTime.UtcNow < until) Thread.Sleep(50);
            }

            /// <summary>Ends the input and returns all the server printed.</summary>
            public string End()
            {
                // Closing standard input marks the end of input so the server can exit.
                process.StandardInput.Close();
                // If the server hasn't exited after three minutes, it is killed along with its
                // child processes.
                if (!process.WaitForExit(TimeSpan.FromMinutes(3))) process.Kill(true);
                // The wait without a timeout also waits for the redirected output handlers to
                // finish, so Output is complete.
                process.WaitForExit();
                return Output;
            }

            public void Dispose() => process.Dispose();
        }

        /// <summary>
        /// Deletes the folder recursively, with everything in it.
        /// </summary>
        public void Dispose() => Directory.Delete(Dir, true);
    }
}
