/*
 * Thin wrappers over Unity's console that put a bracketed tag before each message.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Sollevik {

    public class Logger {

        public Logger() {
            
        }

        public static void Buzz() {
            StackTrace stackTrace = new StackTrace();
            // Frame 0 is Buzz itself, so frame 1 is its caller; the log shows that caller's class
            // and method name.
            StackFrame stackFrame = stackTrace.GetFrame(1);
            System.Reflection.MethodBase stackMethod = stackFrame.GetMethod();
            UnityEngine.Debug.Log("[" + stackMethod.DeclaringType.Name + "] " + stackMethod.Name);
        }
        public static void Log(string tag, string msg) {
            UnityEngine.Debug.Log("[" + tag + "] " + msg);
        }

        public static void Request(string path, Dictionary<string, object> parameters) {
            // Path and parameters are logged as separate lines, and each is skipped when null.
            if (path != null) {
                Log("Request", path);
            }
            if (parameters != null) {
                Log("Request", JsonFx.JsonWriter.Serialize(parameters));
            }
        }
    }
}
