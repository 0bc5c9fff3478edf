// Stand-in for Windows PowerShell's System.Management.Automation: the statements are handed to
// real PowerShell (pwsh, or where the environment variable PWSH points), and each line that it
// prints comes back as one PSObject. Parameter values travel in the child's environment, so they
// are never part of a command line or of the printed output.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace System.Management.Automation
{
    public class PowerShell : IDisposable
    {
        private readonly List<Command> commands = new List<Command>();
        private bool statementEnded = true;

        public static PowerShell Create()
        {
            return new PowerShell();
        }

        public PowerShell AddScript(string script)
        {
            return Add(new Command("& {\n" + script + "\n}", statementEnded));
        }

        public PowerShell AddCommand(string command)
        {
            return Add(new Command(command, statementEnded));
        }

        /// <summary>
        /// Only ends the statement: a parameter added after it still goes to the last command.
        /// </summary>
        public PowerShell AddStatement()
        {
            statementEnded = true;
            return this;
        }

        public PowerShell AddParameter(string name, object value)
        {
            commands.Last().Values.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public PowerShell AddArgument(object value)
        {
            return AddParameter(null, value);
        }

        public Collection<PSObject> Invoke()
        {
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("PWSH") ?? "pwsh")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            // More CPUs than any machine has turn off the runtime's startup JIT profile, which pwsh
            // would read and rewrite at every start: two runs at once can corrupt it for good.
            start.EnvironmentVariables["DOTNET_MultiCoreJitMinNumCpus"] = "9999";
            var script = new StringBuilder();
            var valueIndex = 0;
            foreach (var command in commands)
            {
                script.Append(command.StartsStatement ? (script.Length == 0 ? "try { " : " } catch { }\ntry { ") : " | ").Append(command.Text);
                foreach (var value in command.Values)
                {
                    var variable = "PSOBJECT_VALUE_" + valueIndex++;
                    start.EnvironmentVariables[variable] = value.Value?.ToString() ?? string.Empty;
                    script.Append(value.Key == null ? " " : " -" + value.Key + ":").Append("$env:" + variable);
                }
            }
            script.Append(" } catch { }");
            start.Arguments = "-NoProfile -NonInteractive -EncodedCommand " + Convert.ToBase64String(Encoding.Unicode.GetBytes(script.ToString()));

            var output = new Collection<PSObject>();
            using (var pwsh = Process.Start(start))
            {
                pwsh.BeginErrorReadLine();
                string line;
                while ((line = pwsh.StandardOutput.ReadLine()) != null)
                {
                    output.Add(new PSObject(line));
                }
                pwsh.WaitForExit();
            }
            return output;
        }

        /// <summary>
        /// Nothing is left to release: each Invoke waits for its pwsh process and disposes it.
        /// </summary>
        public void Dispose()
        {
        }

        private PowerShell Add(Command command)
        {
            commands.Add(command);
            statementEnded = false;
            return this;
        }

        private class Command
        {
            public Command(string text, bool startsStatement)
            {
                Text = text;
                StartsStatement = startsStatement;
            }

            public string Text { get; }
            public bool StartsStatement { get; }
            public List<KeyValuePair<string, object>> Values { get; } = new List<KeyValuePair<string, object>>();
        }
    }

    public class PSObject
    {
        private readonly string line;

        internal PSObject(string line)
        {
            this.line = line;
        }

        public override string ToString()
        {
            return line;
        }
    }
}
