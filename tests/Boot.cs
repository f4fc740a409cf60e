using System.IO;
using UnityEngine;

/// <summary>Starts the game as `dotnet run --project example` does, in the repository root, with PlayerPrefs and saves in a folder of the test's own.</summary>
public static class Boot
{
    public static ShipData Ship { get { return Engine.instance.OurShipDATA; } }
    public static Pirate Captain { get { return Ship.Crew[Engine.instance.selected_pirate]; } }

    public static void Start()
    {
        Data.Root = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "../../../.."));
        Directory.SetCurrentDirectory(Data.Root);
        Host.Reset();
        // One world for every test, so that each run plays the same game.
        Random.seed = 1;
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "pirates-tests-prefs.txt");
        PlayerPrefs.DeleteAll();
        Host.loadLevel = level => Scene.Build();
        Scene.Build();
        Frames(120);
        // As a game begun or continued from the slot panel, whose name a new random world's captain takes.
        STATE.instance.captain_name = STATE.instance.ui_captainname.text;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Host.Step();
    }
}
