// The game's MapShip class: a ship on the world map.
using UnityEngine;

public class MapShip
{
    public Vector2 location;
    public int dificulty;
    public string crew_name = string.Empty;
}
