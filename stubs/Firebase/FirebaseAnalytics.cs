// Stand-in for the Firebase Analytics SDK (not Firebase's code): every event, screen and user
// property is kept in order in FirebaseAnalytics.log, where a run or a test reads it, and printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Analytics {

    public class Parameter {
        internal string name, value;

        public Parameter(string parameterName, string parameterValue) {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics {
        /// <summary>Lines such as "event VIP_Get VIPLevel=1", "screen Store", "property AccountLevel=1".</summary>
        public static readonly List<string> log = new List<string>();

        static void Add(string line) {
            log.Add(line);
            Console.WriteLine("[analytics] " + line);
        }

        public static void LogEvent(string name) { Add("event " + name); }

        public static void LogEvent(string name, Parameter parameter) { LogEvent(name, new[] { parameter }); }

        public static void LogEvent(string name, params Parameter[] parameters) {
            Add("event " + name + string.Concat((parameters ?? new Parameter[0]).Select(p => " " + p.name + "=" + p.value)));
        }

        public static void SetCurrentScreen(string screenName, string screenClass) { Add("screen " + screenName); }

        public static void SetUserProperty(string name, string property) { Add("property " + name + "=" + property); }
    }
}
