// Loads data/ into the inspector lists: name lists, and records written as "FIELD=value" lines,
// one blank line between records; arrays and lists as comma-separated values; a field holding a
// prefab, texture, clip or material names it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Data
{
    public static string Root = ".";
    /// <summary>Prefabs, textures, clips and materials by name, for record fields that name them.</summary>
    public static readonly Dictionary<string, UnityEngine.Object> Assets = new Dictionary<string, UnityEngine.Object>();

    /// <summary>The repository root: the working directory or a parent of it holding data/.</summary>
    public static string FindRoot()
    {
        // Walks up one parent at a time until a folder holds both data and Config.
        // GetDirectoryName gives null above the root, which ends the loop with the working
        // directory as the fallback.
        for (string dir = Directory.GetCurrentDirectory(); dir != null; dir = Path.GetDirectoryName(dir))
            if (Directory.Exists(Path.Combine(dir, "data")) && Directory.Exists(Path.Combine(dir, "Config"))) return dir;
        return Directory.GetCurrentDirectory();
    }

    public static string PathOf(string file) { return Path.Combine(Root, "data", file); }

    public static List<string> Lines(string file)
    {
        var list = new List<string>();
        // Only lines with '#' at column zero are skipped. Records trims first, so there an
        // indented '#' line is skipped too.
        foreach (string line in File.ReadAllLines(PathOf(file)))
            if (line.Trim().Length > 0 && !line.StartsWith("#")) list.Add(line.TrimEnd());
        return list;
    }

    public static TextAsset Text(string file) { return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllText(PathOf(file))); }

    /// <summary>
    /// Blank lines close the open record, and repeated blanks add no empty records. A comment line
    /// inside a record does not close it.
    /// </summary>
    public static List<T> Records<T>(string file) where T : new()
    {
        var list = new List<T>();
        T current = default(T);
        bool open = false;
        foreach (string raw in File.ReadAllLines(PathOf(file)))
        {
            string line = raw.Trim();
            if (line.StartsWith("#")) continue;
            if (line.Length == 0) { if (open) list.Add(current); open = false; continue; }
            if (!open) { current = new T(); open = true; }
            // Each field line needs '='; without one, eq is -1 and Substring throws. Only the
            // first '=' splits, so a value may contain more of them.
            int eq = line.IndexOf('=');
            string name = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
            FieldInfo f = typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f == null) throw new InvalidDataException(file + ": " + typeof(T).Name + " has no field " + name);
            // Boxing lets SetValue change a struct T: the boxed copy is set, then unboxed back
            // into current.
            object boxed = current;
            f.SetValue(boxed, Parse(value, f.FieldType));
            current = (T)boxed;
        }
        // The last record needs no trailing blank line.
        if (open) list.Add(current);
        return list;
    }

    static object Parse(string value, Type type)
    {
        // An empty value gives zero items, but "a,,b" gives three, the middle one parsed from an
        // empty string.
        if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
        {
            Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            string[] parts = value.Length == 0 ? new string[0] : value.Split(',');
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
            foreach (string p in parts) list.Add(Parse(p.Trim(), item));
            if (!type.IsArray) return list;
            Array a = Array.CreateInstance(item, list.Count);
            list.CopyTo(a, 0);
            return a;
        }
        if (type == typeof(string)) return value;
        // Parsing uses the current culture, which Program.Main sets to invariant, so decimals are
        // written with '.'.
        if (type == typeof(int)) return int.Parse(value);
        if (type == typeof(float)) return float.Parse(value);
        // Only exactly "true" or "1" is true; "True" gives false.
        if (type == typeof(bool)) return value == "true" || value == "1";
        if (type == typeof(Color))
        {
            // Components are separated by spaces and alpha defaults to 1: "1 0.5 0" gives (1, 0.5,
            // 0, 1).
            string[] c = value.Split(' ');
            return new Color(float.Parse(c[0]), float.Parse(c[1]), float.Parse(c[2]), c.Length > 3 ? float.Parse(c[3]) : 1f);
        }
        if (type.IsEnum) return Enum.Parse(type, value);
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            if (value.Length == 0) return null;
            UnityEngine.Object asset;
            // A registered asset is used only if it fits the field's type. Textures and clips
            // otherwise get a placeholder named after the value; other types throw.
            if (Assets.TryGetValue(value, out asset) && type.IsInstanceOfType(asset)) return asset;
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4) { name = value };
            if (type == typeof(AudioClip)) return new AudioClip(value);
            throw new InvalidDataException("no asset named " + value + " for a " + type.Name);
        }
        if (type.IsClass && type.GetConstructor(Type.EmptyTypes) != null)
        {
            // A record inside a record (a weapon's boosts): its fields in order, separated by ':'.
            object record = Activator.CreateInstance(type);
            // Values fill the public fields in GetFields order: with fields int then float,
            // "3:0.5" sets 3 and 0.5. Fewer values leave the remaining fields at their defaults,
            // and more values throw.
            string[] values = value.Split(':');
            FieldInfo[] fields = type.GetFields();
            for (int i = 0; i < values.Length; i++) fields[i].SetValue(record, Parse(values[i], fields[i].FieldType));
            return record;
        }
        throw new InvalidDataException("can't read a " + type.Name);
    }
}
