// Stand-in for EdgeJs: instead of hosting Node.js in process, each call runs the function body in a
// `node` child process started in the program's folder. The body returns a function (data, callback);
// the call's input goes to it as JSON on stdin, and the value given to the callback comes back as JSON on stdout.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EdgeJs
{
    public static class Edge
    {
        // Requires resolve from <program folder>/edge/, where EdgeJs keeps its scripts, so "../x" is <program folder>/x.
        private const string Host = @"
const path = require('path');
const input = [];
process.stdin.on('data', c => input.push(c)).on('end', () => {
    const call = JSON.parse(Buffer.concat(input).toString('utf8'));
    const done = (error, result) => {
        if (error) {
            process.stderr.write(String((error && error.stack) || error), () => process.exit(1));
        } else {
            process.stdout.write(JSON.stringify(result === undefined ? null : result), () => process.exit(0));
        }
    };
    try {
        const edgeRequire = require('module').createRequire(path.join(process.cwd(), 'edge', 'edge.js'));
        new Function('require', call.code)(edgeRequire)(call.data, done);
    } catch (e) {
        done(e);
    }
});";

        public static Func<object, Task<object>> Func(string code)
        {
            return input => Task.Run(() => Run(code, input));
        }

        private static object Run(string code, object input)
        {
            var startInfo = new ProcessStartInfo("node", "-e \"" + Host.Replace("\r", string.Empty).Replace("\n", " ") + "\"")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8
            };
            using (var node = Process.Start(startInfo))
            {
                var error = node.StandardError.ReadToEndAsync();
                using (var stdin = new System.IO.StreamWriter(node.StandardInput.BaseStream, new UTF8Encoding(false)))
                {
                    stdin.Write(JsonConvert.SerializeObject(new { code, data = input }));
                }
                var output = node.StandardOutput.ReadToEnd();
                node.WaitForExit();
                if (node.ExitCode != 0)
                {
                    throw new InvalidOperationException(error.Result);
                }
                // Objects come back as ExpandoObject, as from EdgeJs.
                IDictionary<string, object> result = JsonConvert.DeserializeObject<ExpandoObject>("{\"value\":" + output + "}", new ExpandoObjectConverter());
                return result["value"];
            }
        }
    }
}
