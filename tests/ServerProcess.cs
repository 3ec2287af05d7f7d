// A dedicated server started as a user starts it (the Launcher's `server` in a terminal, through `script`),
// in another process, with the host settings written to its data folder first; its console is read from
// its output and typed into its terminal.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public sealed class ServerProcess : IDisposable
{
    readonly Process _process;
    readonly StringBuilder _output = new StringBuilder();

    public ServerProcess(int port, string password = "")
    {
        // The server reads its host settings from this folder next to the test binaries.
        string folder = Path.Combine(AppContext.BaseDirectory, "ATLYSS_Data", "profileCollections");
        Directory.CreateDirectory(folder);
        // Written before the server starts, so it starts with this name, password and port.
        File.WriteAllText(Path.Combine(folder, "atl_hostSettingsProfile"), JsonUtility.ToJson(new ServerHostSettings_Profile
        {
            _serverName = "Test Realm", _serverPassword = password, _serverPort = port, _maxAllowedConnections = 4,
        }));
        // script runs the server in a pseudo terminal, as a user's terminal does: -q quiet, -f
        // flush output at once, -e pass the exit code through, -c the command. The typescript goes
        // to /dev/null.
        var start = new ProcessStartInfo("script", $"-qfec \"dotnet {Path.Combine(AppContext.BaseDirectory, "Launcher.dll")} server\" /dev/null")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
        };
        _process = Process.Start(start);
        // Output lines arrive on another thread, so the buffer is locked for both writing and
        // reading.
        _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.BeginOutputReadLine();
        // A server that does not start within 30 seconds fails the test with what it printed.
        if (!WaitFor($"Server (Test Realm) Initialized. Port: {port}.", 30)) throw new TimeoutException("The server did not start:\n" + Output);
    }

    public string Output { get { lock (_output) return _output.ToString(); } }

    // Waits in real time, stepping the test's own game meanwhile, until the server's output holds the text.
    public bool WaitFor(string text, float seconds) => TestGame.RealtimeUntil(() => Output.Contains(text), seconds);

    public void Type(string line)
    {
        // A carriage return is the Enter key in a terminal.
        _process.StandardInput.Write(line + "\r");
        _process.StandardInput.Flush();
    }

    public void Dispose()
    {
        // Kill(true) ends the whole tree, both script and the server under it. It throws
        // InvalidOperationException once the process has gone, which is ignored.
        try { _process.Kill(true); } catch (InvalidOperationException) { }
        _process.Dispose();
    }
}
