/*
 * Serializable per-tile record of public flags, numbers, strings and one GameObject reference,
 * with no methods. CATEGORY starts as an empty string, while NAME, INFO, FUNNY and SPECIAL start
 * as null.
 */
using UnityEngine;

#region Tile & Block Classes  

[System.Serializable]
public class Tile {
    public int INDEX;  
    public int COST;  
    public string CATEGORY = string.Empty;
    public string NAME; 
	public bool EDITOR_SIDES;
	public bool EDITOR_TOPS;
    public string INFO;
    public string FUNNY;
	public int LAYER;
	public bool BLOCK;
    /// <summary>
    /// This is the only field holding an object reference rather than a plain value.
    /// </summary>
    public GameObject LightEmit;
	public bool WALKABLE;
	public bool LADDER;
	public bool TABLE;
	public bool GRAVITY;
	public bool DESTROYD;
	public bool CRAP;
	public bool WEB;
	public bool SHACKLE;     
	public bool FISHING;   
	public bool CARDS;
    public bool AUTOPREPARE;
    public bool CANNON;
    public bool MORALE;
	public bool BARREL;
	public bool MEAL;  
	public int FIGTER_TRAINING;  
	public float SLEEP_RECOVER;            
	public float HP;
	public float FOOD; 
	public int CANNONS;
	public string SPECIAL;
}

#endregion
