// Stand-ins for the client's utility libraries (part of the host program): strings, logging,
// reflection and background workers, doing the real work with plain .NET and
// Microsoft.Extensions.Logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace PELDEBEX.Client.Language
{
    /// <summary>Strings by key, from a key=value file that the host loads ("\n" in a value is a line break).</summary>
    public static class LanguageService
    {
        private static readonly Dictionary<string, string> s_strings = new Dictionary<string, string>();

        public static void Load(string path)
        {
            lock (s_strings)
            {
                s_strings.Clear();
                foreach (var line in File.ReadAllLines(path))
                {
                    var at = line.IndexOf('=');
                    if (at > 0 && !line.StartsWith("#"))
                        s_strings[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim().Replace("\\n", "\n");
                }
            }
        }

        /// <summary>The text of the key, or an empty string for an unknown key.</summary>
        public static string GetString(string key)
        {
            lock (s_strings)
                return key != null && s_strings.TryGetValue(key, out var text) ? text : string.Empty;
        }

        public static string GetString(string key, params object[] args)
        {
            return string.Format(GetString(key), args);
        }
    }

    /// <summary>String keys.</summary>
    public static class LanguageStrings
    {
        public const string DB_Not_Specified = "DB.NotSpecified";
    }
}

namespace PELDEBEX.Utils.Common
{
    public static class AppLogger
    {
        private static readonly ILoggerFactory s_factory = LoggerFactory.Create(builder => builder.AddSimpleConsole());

        public static ILogger CreateLogger(Type type)
        {
            return s_factory.CreateLogger(type?.FullName ?? "Gadget");
        }
    }

    public static class ReflectUtils
    {
        /// <summary>The value of the member that the expression names.</summary>
        public static string GetString(Expression<Func<string>> member)
        {
            return member.Compile()();
        }
    }
}

namespace PELDEBEX.Library.FormLibrary
{
    /// <summary>Runs _Run on a worker thread for a caller and passes on the progress it reports.</summary>
    public abstract class AsyncWorker<TParam, TResult>
    {
        public delegate void WorkerProgressHandler(long done, long total, string message);

        public event WorkerProgressHandler WorkerProgress;

        public Task<TResult> RunAsync(TParam param)
        {
            return Task.Run(() => _Run(param));
        }

        protected abstract TResult _Run(TParam param);

        protected void OnWorkerProgress(long done, long total, string message)
        {
            WorkerProgress?.Invoke(done, total, message);
        }
    }
}

namespace PELDEBEX.Client.Language
{
    /// <summary>String keys; each area of the gadgets adds its own in a file of its own.</summary>
    public static partial class LanguageID
    {
    }
}
