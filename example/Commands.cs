/*
 * Turns each typed line into a call by reflection. Run handles pause and resume itself and passes
 * any other non-empty line to Call. In every case it then runs frames until the host is idle or
 * its time limit passes, so coroutines, scene loads and destroys the command set off finish before
 * the next line is read. Call uses Split to cut the line and resolves the name to one of three
 * targets, in this order: a live instance of that script type, an active object of that name, or
 * the type's static methods. Read converts each argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

/// The player's typed commands: `Name.Method args...` on the script of that type, the object of that name,
/// or the static method of that type; `pause` and `resume` leave and return to the app.
public static class Commands
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Run(string line)
    {
        line = line.Trim();
        if (line == "pause" || line == "resume")
        {
            Host.Pause(line == "pause");
        }
        else if (line.Length > 0)
        {
            Call(line);
        }
        Host.RunUntilIdle();
    }

    static void Call(string line)
    {
        int space = line.IndexOf(' ');
        string call = space < 0 ? line : line.Substring(0, space);
        List<string> args = Split(space < 0 ? string.Empty : line.Substring(space + 1));
        int dot = call.LastIndexOf('.');
        // No dot, or a dot in first place, leaves no name: "Foo" gives -1 and ".Go" gives 0, so
        // both print the usage line.
        if (dot < 1)
        {
            Console.WriteLine("[Start] write Name.Method args..., pause or resume");
            return;
        }
        string name = call.Substring(0, dot), method = call.Substring(dot + 1);

        // Every loaded assembly is searched, and the first type whose full or short name matches
        // wins.
        Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.FullName == name || t.Name == name);
        // Only component types are looked for on screen; for any other type target stays null, so
        // only static methods can run.
        object target = type != null && typeof(Component).IsAssignableFrom(type) ? Object.FindObjectOfType(type) : null;
        GameObject named = target == null ? GameObject.Find(name) : null;
        if (named != null)
        {
            // SendMessage reaches the object's scripts by method name and carries at most the
            // first argument, as raw text.
            if (args.Count == 0) named.SendMessage(method);
            else named.SendMessage(method, args[0]);
            return;
        }
        if (type == null)
        {
            Console.WriteLine("[Start] nothing called " + name + " is on screen");
            return;
        }

        foreach (MethodInfo m in type.GetMethods(Members).Where(m => m.Name == method && (target != null || m.IsStatic)))
        {
            ParameterInfo[] parameters = m.GetParameters();
            // Overloads are tried in turn. "Car.Drive 3" fits Drive(int speed, bool turbo =
            // false), because one argument lies between one required and two total parameters.
            if (args.Count > parameters.Length || args.Count < parameters.Count(p => !p.IsOptional)) continue;
            object[] values = new object[parameters.Length];
            try
            {
                // Given arguments are read as the parameter's type and the rest take their
                // declared defaults, so the call above gets [3, false].
                for (int i = 0; i < parameters.Length; i++)
                    values[i] = i < args.Count ? Read(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
            }
            catch (JsonException)
            {
                // An argument that cannot be read as this overload's type moves on to the next
                // overload.
                continue;
            }
            try
            {
                object result = m.Invoke(m.IsStatic ? null : target, values);
                // Unity objects print through ToString and anything else as JSON, so a returned 3
                // prints "= 3" and a list "= [1,2]".
                if (m.ReturnType != typeof(void)) Console.WriteLine("= " + (result is Object ? result.ToString() : JsonConvert.SerializeObject(result)));
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("[Error] " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
            // The first overload that got this far ends the search, even if it threw.
            return;
        }
        Console.WriteLine("[Start] " + type.Name + (target == null && typeof(Component).IsAssignableFrom(type) ? " is not on screen"
            : " has no " + method + " taking " + args.Count + " argument(s) like these"));
    }

    /// An argument is JSON for the parameter's type; a word that is not JSON is text.
    static object Read(string arg, Type type)
    {
        try
        {
            return JsonConvert.DeserializeObject(arg, type);
        }
        catch (JsonException)
        {
            // A bare word such as hello is not JSON. Quoting it with ToString and reading it again
            // lets a string parameter take it unquoted.
            return JsonConvert.DeserializeObject(JsonConvert.ToString(arg), type);
        }
    }

    /// Splits on spaces outside quotes and brackets.
    static List<string> Split(string text)
    {
        List<string> args = new List<string>();
        int depth = 0, start = 0;
        bool quoted = false;
        // One step past the end acts as a closing space, so the last token is added. 1 [2, 3] "a
        // b" gives 1, [2, 3] and "a b", with the quotes kept for Read.
        for (int i = 0; i <= text.Length; i++)
        {
            char c = i < text.Length ? text[i] : ' ';
            if (c == '"' && (i == 0 || text[i - 1] != '\\')) quoted = !quoted;
            else if (!quoted && (c == '[' || c == '{')) depth++;
            else if (!quoted && (c == ']' || c == '}')) depth--;
            else if (!quoted && depth == 0 && c == ' ')
            {
                // The length check drops the empty tokens that repeated spaces would make.
                if (i > start) args.Add(text.Substring(start, i - start));
                start = i + 1;
            }
        }
        return args;
    }
}
