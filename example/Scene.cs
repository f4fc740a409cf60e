// The scene the scripts expect, built as Unity would load it: the objects they find by name, the
// scripts on their objects with their inspector fields, cameras, overlay panels and prefabs.
// Art is blank. Scripts start in the order they are added (each reads the others' instance).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
    /// <summary>Builds the whole scene; also run by Application.LoadLevel.</summary>
    public static void Build()
    {
        // A first start plays music and sounds at their clips' volumes; the options set before are kept.
        if (!PlayerPrefs.HasKey("options_music")) PlayerPrefs.SetFloat("options_music", 1f);
        if (!PlayerPrefs.HasKey("options_sfx")) PlayerPrefs.SetFloat("options_sfx", 1f);
        Data.Assets.Clear();
        BuildPrefabs();
        BuildCameras();
        BuildUI();
        BuildScripts();
    }

    /// <summary>Finds an object by name or path, inactive ones too.</summary>
    public static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go != null) return go;
        foreach (GameObject g in Host.Objects())
            if (g.name == name) return g;
        return null;
    }

    public static GameObject Obj(string name, GameObject parent)
    {
        return Obj(name, parent, Vector3.zero);
    }

    public static GameObject Obj(string name, GameObject parent, Vector3 localPosition)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = localPosition;
        go.layer = parent != null ? parent.layer : 0;
        return go;
    }

    /// <summary>A prefab: an asset outside the scene, kept by name for the data records.</summary>
    public static GameObject Prefab(string name)
    {
        GameObject go = Host.Prefab(name);
        Data.Assets[name] = go;
        return go;
    }

    public static UILabel Label(string name, GameObject parent, string text)
    {
        UILabel l = Obj(name, parent).AddComponent<UILabel>();
        l.text = text;
        return l;
    }

    /// <summary>An NGUI button that sends its message to the target, with its own transform.</summary>
    public static UIButtonMessage Button(string name, GameObject parent, GameObject target, string function)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<BoxCollider>();
        UIButtonMessage b = go.AddComponent<UIButtonMessage>();
        b.target = target;
        b.functionName = function;
        return b;
    }

    /// <summary>A renderer with its own blank material.</summary>
    public static Renderer Render(GameObject go)
    {
        MeshRenderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(Shader.Find("Diffuse")) { mainTexture = new Texture2D(4, 4) };
        return r;
    }

    public static Texture2D Blank(string name)
    {
        return new Texture2D(4, 4) { name = name };
    }
}
