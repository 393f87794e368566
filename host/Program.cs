// The example host: it does the engine's part around the game (main loop, input, clock). It loads
// the menu scene that Scenes builds and reads one command a line from standard input:
//   click PATH               tap the button at that object path, e.g. Canvas/MainMenu/BtnStore
//   call TYPE.METHOD ARGS    call a public method as the rest of the game would (a callback parameter prints its result)
//   ads fill|nofill|watch|skip   choose the ad network's next outcomes; "ads" alone prints the ads log
//   advance SECONDS          move the clock on
//   ingame | menu            load the in-game GUI or the menu scene
//   texts | analytics        print the visible texts, the analytics log
//   save [PATH]              print the save, or the part at a dotted path such as promo.packIds
//   set PATH VALUE           set a value of the save, e.g. set boughtDiamonds 1200
using System;
using System.Linq;
using System.Reflection;
using Firebase.Analytics;
using GoogleMobileAds.Api;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

static class Program {
    static void Main(string[] args) {
        if (args.Length > 0)
            Application.persistentDataPath = args[0];
        Engine.LoadScene(Scenes.Menu);
        Engine.Step(0f);
        string line;
        while ((line = Console.ReadLine()) != null) {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            try {
                Run(words);
                Engine.Step(0f);
            } catch (Exception ex) {
                Console.WriteLine("error: " + (ex is TargetInvocationException ? ex.InnerException : ex));
            }
        }
    }

    static void Run(string[] words) {
        switch (words[0]) {
            case "click":
                GameObject target = GameObject.Find(words[1]);
                Button button = target == null ? null : target.GetComponent<Button>();
                if (button == null || !button.isActiveAndEnabled)
                    Console.WriteLine("no active button at " + words[1]);
                else if (!button.interactable)
                    Console.WriteLine("button is not interactable");
                else
                    button.onClick.Invoke();
                break;
            case "call":
                Call(words[1], words.Skip(2).ToArray());
                break;
            case "ads":
                if (words.Length == 1)
                    Console.WriteLine(string.Join("\n", AdNetwork.log));
                else if (words[1] == "fill" || words[1] == "nofill")
                    AdNetwork.fill = words[1] == "fill";
                else
                    AdNetwork.watchToEnd = words[1] == "watch";
                break;
            case "advance":
                Engine.Advance(float.Parse(words[1]));
                break;
            case "ingame":
                Engine.LoadScene(Scenes.Ingame);
                break;
            case "menu":
                Engine.LoadScene(Scenes.Menu);
                break;
            case "texts":
                foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != string.Empty))
                    Console.WriteLine(PathOf(text.transform) + ": " + text.text.Replace("\n", "\\n"));
                break;
            case "analytics":
                Console.WriteLine(string.Join("\n", FirebaseAnalytics.log));
                break;
            case "save":
                Console.WriteLine(Node(words.Length > 1 ? words[1] : null).ToJsonFresh());
                break;
            case "set":
                int dot = words[1].LastIndexOf('.');
                long number;
                Node(dot < 0 ? null : words[1].Substring(0, dot))[words[1].Substring(dot + 1)] = long.TryParse(words[2], out number) ? new JsonData(number)
                    : words[2] == "true" || words[2] == "false" ? new JsonData(words[2] == "true") : new JsonData(words[2]);
                break;
            default:
                Console.WriteLine("unknown command " + words[0]);
                break;
        }
    }

    // A node of the save by its dotted path, e.g. promo.packIds; the whole save for null.
    static JsonData Node(string path) {
        JsonData node = ConfigManager.DATA_GAMESAVE;
        if (path != null)
            foreach (string key in path.Split('.'))
                node = node.IsArray ? node[int.Parse(key)] : node[key];
        return node;
    }

    static string PathOf(Transform t) {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    // TYPE.METHOD: a static method, or one of the type's scene instance (its instance or Instance).
    static void Call(string name, string[] args) {
        int dot = name.LastIndexOf('.');
        Type type = typeof(ConfigManager).Assembly.GetType(name.Substring(0, dot));
        MethodInfo method = type.GetMethods().First(m => m.Name == name.Substring(dot + 1) && m.GetParameters().Skip(args.Length)
            .All(p => p.IsOptional || typeof(Delegate).IsAssignableFrom(p.ParameterType)) && (m.GetParameters().Length >= args.Length
            || m.GetParameters().Last().ParameterType == typeof(string[])));
        object target = null;
        if (!method.IsStatic) {
            PropertyInfo instance = type.GetProperty("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                ?? type.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            target = instance != null ? instance.GetValue(null) : UnityEngine.Object.FindObjectsOfType<Component>().First(c => type.IsInstanceOfType(c));
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++) {
            Type p = parameters[i].ParameterType;
            if (p == typeof(Action<AdsCallback>))
                values[i] = new Action<AdsCallback>(r => Console.WriteLine("callback: " + r.result + (r.text != null ? " (" + r.text + ")" : string.Empty)));
            else if (i >= args.Length)
                values[i] = parameters[i].IsOptional ? parameters[i].DefaultValue : null;
            else if (p.IsEnum)
                values[i] = Enum.Parse(p, args[i]);
            else if (p == typeof(string[]))
                values[i] = args.Skip(i).ToArray();
            else
                values[i] = Convert.ChangeType(args[i], p, System.Globalization.CultureInfo.InvariantCulture);
        }
        object result = method.Invoke(target, values);
        if (method.ReturnType != typeof(void))
            Console.WriteLine("= " + result);
    }
}
