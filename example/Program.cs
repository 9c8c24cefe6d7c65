/*
 * Drives the game without the Unity editor: it resets the engine, registers the scenes built in
 * code, loads MainMenu, and then runs one command per line of standard input until input ends or
 * the application asks to quit. Most commands reach objects by name through Find and their
 * components by type name through reflection. call and set parse their text arguments into the
 * member's type; show prints fields. frames advances the engine and delivers pending Steam
 * callbacks after every frame, so a lobby requested during a frame is reported only once that
 * frame ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Mirror;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does Unity's part: builds the scenes, loads MainMenu, then turns each command read from standard
/// input into frames, clicks, typing, keys and mouse moves (see README).
/// </summary>
public static class Program
{
    /// <summary>
    /// Instance members of any visibility, so private serialized fields and methods can be reached
    /// as the inspector and button events reach them.
    /// </summary>
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Main()
    {
        Start();
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null) Command(line);
    }

    /// <summary>
    /// Scenes must be registered before LoadScene, because MainMenu is only known by name through
    /// Register.
    /// </summary>
    public static void Start()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
    }

    public static void Command(string line)
    {
        // The split keeps at most four words, so the last one keeps its spaces: "call Obj
        // Comp.Method a b" passes "a b" as one argument.
        string[] words = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            switch (words[0])
            {
                case "frames":
                    // The count is parsed again on every pass, and the loop stops early once a
                    // frame requests quitting.
                    for (int i = 0; i < int.Parse(words[1]) && !Application.QuitRequested; i++)
                    {
                        Engine.Frame();
                        SteamAPI.RunCallbacks();
                    }
                    break;
                case "call": Call(Find(words[1]).First(), words[2], words.Length > 3 ? words[3] : null); break;
                case "set": SetMember(Find(words[1]).First(), words[2], words[3]); break;
                case "axis": Input.SetAxis(words[1], Number(words[2])); break;
                case "key": Input.PressKey(Enum.Parse<KeyCode>(words[1])); break;
                case "mouse": Input.mousePosition = new Vector3(Number(words[1]), Number(words[2])); break;
                case "focus": Engine.Focus(bool.Parse(words[1])); break;
                // Adds a Steam user with the given persona name to the current lobby, then
                // connects a new client, which takes the next connection ID. If no lobby exists
                // yet, the lobby lookup throws and the catch below prints the message.
                case "join":
                    SteamMatchmaking.AddLobbyMember(new CSteamID(SteamLobby.Instance.CurrentLobbyID), words[1]);
                    NetworkManager.singleton.ConnectClient();
                    break;
                case "show": foreach (GameObject go in Find(words[1])) Console.WriteLine(Show(go)); break;
                default: Console.WriteLine("Unknown command: " + words[0]); break;
            }
        }
        catch (Exception e)
        {
            // Reflection wraps exceptions thrown inside invoked methods, so the inner message is
            // printed. Missing words show up here as index errors.
            Console.WriteLine($"{line}: {(e is TargetInvocationException t ? t.InnerException : e).Message}");
        }
    }

    // Objects by name or Parent/Child path, inactive ones too.
    public static List<GameObject> Find(string path)
    {
        // Only the first slash splits the path, so "Canvas/LoadPanel/LoadSlider" finds every root
        // object named Canvas and looks up "LoadPanel/LoadSlider" beneath each one.
        string[] parts = path.Split('/', 2);
        var found = Engine.All().Where(g => g.name == parts[0]).Select(g => parts.Length == 1 ? g : g.transform.Find(parts[1])?.gameObject)
            .Where(g => g != null).ToList();
        return found.Count > 0 ? found : throw new ArgumentException("No object " + path);
    }

    /// <summary>
    /// A base class name also matches, so "NetworkBehaviour" finds a PlayerObjectController. The
    /// first matching component wins.
    /// </summary>
    static Component Component(GameObject go, string typeName) =>
        go.GetComponents<Component>().FirstOrDefault(c => Hierarchy(c.GetType()).Any(t => t.Name == typeName)) ?? throw new ArgumentException($"No {typeName} on {go.name}");

    static void Call(GameObject go, string target, string arg)
    {
        string[] parts = target.Split('.');
        Component c = Component(go, parts[0]);
        // The most derived type is searched first, and the method is chosen by name and by whether
        // an argument was given, 0 or 1 parameters.
        MethodInfo method = Hierarchy(c.GetType()).SelectMany(t => t.GetMethods(Members | BindingFlags.DeclaredOnly))
            .First(m => m.Name == parts[1] && m.GetParameters().Length == (arg == null ? 0 : 1));
        object result = method.Invoke(c, arg == null ? null : new[] { Parse(arg, method.GetParameters()[0].ParameterType) });
        if (method.ReturnType != typeof(void)) Console.WriteLine(Format(result));
    }

    static void SetMember(GameObject go, string target, string value)
    {
        string[] parts = target.Split('.');
        Set(Component(go, parts[0]), parts[1], value);
    }

    // Sets fields or properties by name, private ones too, as the inspector does; text values are parsed.
    public static T Set<T>(T target, params object[] namesAndValues)
    {
        // Names and values alternate in pairs. Set returns the target, so a call can wrap
        // AddComponent.
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            string name = (string)namesAndValues[i];
            object value = namesAndValues[i + 1];
            MemberInfo member = Hierarchy(target.GetType()).SelectMany(t => t.GetMember(name, Members | BindingFlags.DeclaredOnly)).First();
            Type type = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
            // Non-string values are stored as they are; for example, Scenes passes an int and
            // Unity objects directly.
            if (value is string text && type != typeof(string)) value = Parse(text, type);
            if (member is FieldInfo field) field.SetValue(target, value); else ((PropertyInfo)member).SetValue(target, value);
        }
        return target;
    }

    static IEnumerable<Type> Hierarchy(Type type)
    {
        for (; type != null; type = type.BaseType) yield return type;
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static object Parse(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type == typeof(bool)) return bool.Parse(text);
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(Vector2) || type == typeof(Vector3))
        {
            float[] v = text.Split(',').Select(Number).ToArray();
            // "1,2" gives Vector3(1, 2, 0) when the target is a Vector3; a third number is
            // optional.
            return type == typeof(Vector2) ? new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
        }
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // The object's state, then each component's fields.
    static string Show(GameObject go)
    {
        var text = new System.Text.StringBuilder($"{go.name} active={go.activeSelf} position={go.transform.position}");
        foreach (Component c in go.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            // Fields are collected from the component's own class up to, but not including,
            // Component, so Unity's base classes are left out.
            var fields = Hierarchy(c.GetType()).TakeWhile(t => t != typeof(Component))
                .SelectMany(t => t.GetFields(Members | BindingFlags.DeclaredOnly))
                .Select(f => $"{f.Name.Replace("k__BackingField", "").Trim('<', '>')}={Format(f.GetValue(c))}");
            text.Append($"\n  {c.GetType().Name}: {string.Join(", ", fields)}");
        }
        return text.ToString();
    }

    /// <summary>
    /// Order matters: string is IEnumerable and must be matched first, and a destroyed Unity object
    /// compares equal to null.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "null",
        string s => s,
        UnityEngine.Object o => o == null ? "null" : o.name,
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        IEnumerable items => FormatItems(items.Cast<object>().ToList()),
        _ => value.ToString(),
    };

    /// <summary>
    /// At most eight items are shown; for example, ten items print as "[a, b, c, d, e, f, g, h, ...
    /// 10 in all]".
    /// </summary>
    static string FormatItems(List<object> items) =>
        $"[{string.Join(", ", items.Take(8).Select(Format))}{(items.Count > 8 ? $", ... {items.Count} in all" : "")}]";
}
