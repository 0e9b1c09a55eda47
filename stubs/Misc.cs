// Stand-in for Unity's small pieces (attributes, Debug, Application, Resources, VectorImage, ShadowCastingMode, and the UnityEngine.UI and Unity.Mathematics namespaces; the engine can't be had here).
using System;
using System.IO;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }

    // Writes each message as a line to standard output.
    public static class Debug {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
    }

    public static class Application {
        public static bool isPlaying => true;
    }

    public class VectorImage : Object { }

    public static class Resources {
        // A new T named after the path when a file Resources/<path>.* lies beside the program, else null.
        public static T Load<T>(string path) where T : Object {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir) || Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Length == 0) return null;
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path;
            return asset;
        }
    }
}

namespace UnityEngine.Rendering {
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.Serialization {
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.UI {
    // Placeholder so that `using UnityEngine.UI;` compiles; nothing of it is used.
    public static class UIModuleStandIn { }
}

namespace Unity.Mathematics {
    // Placeholder so that `using Unity.Mathematics;` compiles; nothing of it is used.
    public static class MathematicsStandIn { }
}
