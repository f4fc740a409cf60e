// The order the scripts are added in is the order they start in.
using UnityEngine;

public static partial class Scene
{
    static void BuildScripts()
    {
        BuildEngine();
        BuildMenu();
        BuildWorld();
        WireEngine();
        WireMenu();
        WireWorld();
    }
}
