// The scene: what the Unity editor's scene file would hold for the scripts to find. One table of objects (by path),
// the game's components on each, the fields that point at another object's component or at a prefab, and the data
// assigned to inspector fields. Engine-type fields left null, missing engine components and missing children are
// filled blank by the engine stand-in; art is blank.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    // An object at a path ("Canvas/Menu/Play"), made with its missing parents, with the given components added.
    public static GameObject Obj(string path, params Type[] components)
    {
        GameObject g = Engine.Find(path, true);
        if (g == null)
        {
            int cut = path.LastIndexOf('/');
            g = new GameObject(path.Substring(cut + 1));
            if (cut > 0) g.transform.SetParent(Obj(path.Substring(0, cut)).transform, false);
        }
        foreach (Type t in components) g.AddComponent(t);
        return g;
    }

    // A prefab: kept out of the scene until the scripts Instantiate it.
    public static GameObject Prefab(string name, params Type[] components)
    {
        GameObject g = Engine.MakeAsset(new GameObject(name));
        foreach (Type t in components) g.AddComponent(t);
        return g;
    }

    public static T Get<T>(string path) where T : Component { return Obj(path).GetComponent<T>(); }

    // A data file of src/Data (copied beside the program) as the TextAsset the inspector would hold.
    public static TextAsset Data(string file)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file))) { name = Path.GetFileNameWithoutExtension(file) };
    }

    public static Sprite Art(string name) { return new Sprite { name = name }; }

    public static void Build()
    {
    }
}
