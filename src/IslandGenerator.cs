/*
 * Builds side-view islands and towns from tile prefabs and stores each place as a list of strings
 * in RawIslandData, so the place can be rebuilt later. GenerateIsland creates a fresh record
 * through GenerateIslandTrunk and lays out ground, plants, rocks, houses and shops. It writes one
 * row per tile through AddToRawData and appends inhabitant blueprints to the record's entry 3.
 * SailToArea tears the scene down, finds the record by its "x_y" key and replays its rows through
 * GenerateIslandMemory. Update flattens records into OptimizedIslandData, while Interact,
 * OpenChest and UpdateMusic act on the loaded tiles and the record at index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IslandGenerator : MonoBehaviour {
    /// <summary>
    /// Position of the current record in RawIslandData. AddToRawData, OpenChest, the Spawn methods
    /// and RemovePirateFromIslandRegistery all read and write RawIslandData[index], so index must
    /// point at the right record before any of them runs. GenerateIsland sets it for fresh maps,
    /// and GenerateIslandMemory and SailToArea set it for revisits.
    /// </summary>
    internal int index;

    /// <summary>
    /// When set and no RESTART key is stored, Start builds a showcase island and arms the
    /// scene-reload timer.
    /// </summary>
    public bool showcaseStatus;

    /// <summary>
    /// Marks the main-menu showcase. It changes the showcase layout, stretches the reload timer,
    /// turns off UpdateMusic and skips the inhabitant roll in GenerateIsland, because every branch
    /// of that roll tests !menu.
    /// </summary>
    public bool menu;

    public static IslandGenerator instance;

    /// <summary>
    /// Drawn in Start as 1 or 2, because integer Random.Range excludes its upper bound.
    /// </summary>
    internal int MENU_STYLE;

    /// <summary>
    /// Time.time at which Update reloads the scene. A value of 0 means no reload is armed.
    /// </summary>
    float showcase;

    /// <summary>
    /// Next Time.time at which Update may flatten another record into OptimizedIslandData.
    /// </summary>
    float sweetsavedelay;

    float sailbuttondelay;

    /// <summary>
    /// Throttle for UpdateMusic, which re-evaluates the track at most once every 0.2 seconds.
    /// </summary>
    float UpdateMusicDelay;

    /// <summary>
    /// Clip names drawn by GenerateIslandTrunk for types 1 and 999 and stored in entry 2 of the
    /// record. UpdateMusic later plays the stored name.
    /// </summary>
    internal string[] music_town = new string[] {
          "happy_island",
     };

    /// <summary>
    /// Clip pool for type 0 places, used the same way as music_town.
    /// </summary>
    internal string[] music_island = new string[] {
         "jungle"
     };

    /// <summary>
    /// Live tile objects of the current place, added by AddToRawData and GenerateIslandMemory.
    /// Interact and OpenChest search it by position and name. ClearSceneFromEnemies destroys every
    /// object in it and empties it.
    /// </summary>
    internal BetterList<GameObject> LoadedTiles = new BetterList<GameObject>();
    /// <summary>
    /// One record per generated place. GenerateIslandTrunk writes entries 0–7: name, "x_y" grid
    /// key, music clip, inhabitant blueprints ("empty" when none), "unexplored" or "explored",
    /// type, a built-shop list that grows by appending ",weapons" and similar to "empty", and a
    /// spare "empty". Every entry from 8 on is a tile row from AddToRawData. Record 0 is the
    /// no-island case: DestinationIndex falls back to it, and SailToArea builds nothing for it.
    /// </summary>
    internal BetterList<BetterList<string>> RawIslandData = new BetterList<BetterList<string>>();
    /// <summary>
    /// Flat text per record, built by Update: the string at position k is record k's entries, each
    /// followed by "/". An empty string marks a record still waiting to be flattened.
    /// </summary>
    internal BetterList <string> OptimizedIslandData = new BetterList<string>();

    /// <summary>
    /// Tile groups, each with a TAG and a Prefab list. GenerateIsland chooses what to build by TAG.
    /// Saved rows store the group position, so GenerateIslandMemory can instantiate
    /// IslandTile[group].Prefab[prefab] again. Reordering this list changes what old rows rebuild.
    /// </summary>
    public List<IslandTile> IslandTile = new List<IslandTile>();

    /// <summary>
    /// Fixed positions in IslandTile for the village, walkable ground, decor and shop-action
    /// groups. GenerateIsland and GenerateHouse instantiate from these positions directly instead
    /// of looking groups up by TAG.
    /// </summary>
    int village = 5;
    int walkable = 6;
    int decor = 7;
    int actions = 8;

    /// <summary>
    /// Ground offset used by every ground row. With 7, the walkable strip sits at y = -6.5 and the
    /// sand edge at -7.3.
    /// </summary>
    float he = 7;

    /// <summary>
    /// Local positions of the first and last sand tiles from the latest GenerateIsland.
    /// GenerateShowcase scatters its crew between their x values.
    /// </summary>
    Vector3 start = Vector3.zero;
    Vector3 end = Vector3.zero;

    /// <summary>
    /// Per-house lists (type, left edge, right edge). GenerateHouse adds one entry to each list per
    /// call, so position k in all three describes the same house. SpawnIslandPirates(false) reads
    /// them. They are cleared before each build.
    /// </summary>
    internal HouseHelper househelper = new HouseHelper();

    /// <summary>
    /// Registers the singleton, then either resumes a saved slot or builds a showcase. A stored
    /// RESTART key wins: the menu tween is parked, the fader is shown fully opaque, and STATE
    /// continues the game in that slot.
    /// </summary>
    void Start() {
        MENU_STYLE = UnityEngine.Random.Range(1, 3);
        Time.timeScale = 1f;
        IslandGenerator.instance = this;
        showcase = 0f;
        
        // RESTART holds the slot number to resume, and its presence skips the showcase entirely.
        if (PlayerPrefs.HasKey("RESTART")) {
            GameObject.Find("main_menu").GetComponent<TweenPosition>().enabled = false;
            // The tween is disabled first, so the menu is snapped to the tween's from position by
            // hand.
            GameObject.Find("main_menu").GetComponent<TweenPosition>().position = GameObject.Find("main_menu").GetComponent<TweenPosition>().from;
            GameObject.Find("FADER3").GetComponent<TweenAlpha>().enabled = true;
            GameObject.Find("FADER3").GetComponent<UISprite>().alpha = 1f;
            int slot = PlayerPrefs.GetInt("RESTART");
            showcaseStatus = false;
            STATE.instance.SLOT = slot;
            STATE.instance.ContinueGame();
        }
        else if (showcaseStatus) {
            // The menu showcase gets a reload time of 11125 seconds, far beyond a normal session.
            // The plain showcase reloads after 25 seconds. Update compares this value against
            // Time.time.
            if (menu) {
                showcase = Time.time + 11125;
            } else {
                showcase = Time.time + 25;
            }
            GenerateShowcase();
        }
    }

    /// <summary>
    /// Builds a throwaway island with id -1, so a fresh record is created. Outside the menu the
    /// island is random (type 0–2, width 5–69) and gets five crew. In the menu it is a fixed type 0
    /// island of width 60, shown at hour 24 with the camera moved 20 units right.
    /// </summary>
    void GenerateShowcase()
    {
        if (!menu)
        {
            GenerateIsland(UnityEngine.Random.Range(0, 3), UnityEngine.Random.Range(5, 70), 0, 0, -1);
        }
        else
        {
            GenerateIsland(0, 60, 0, 0, -1);
            Simulation.instance.hour = 24;
            Engine.instance.CAMERA_HOLDER.transform.position += new Vector3(20, 0, 0);
        }
        if (!menu) {
            float m = 0f;
            for (int crw = 0; crw < 5; crw++) {
                // z is -2 plus the crew count divided by 1000, so each added body sits slightly
                // deeper than the one before. With 40 crew, m = -1.96.
                m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
                Pirate pirate = Engine.instance.OurShipDATA.AddCrew("Ally", 0, 0, new Vector3(UnityEngine.Random.Range(start.x, end.x), start.y - 2.1f, m), true);
                // Parenting under the generator means ClearSceneFromEnemies and
                // CleanGameStateForNewGame destroy these crew together with the tiles.
                pirate.prefab.transform.parent = this.transform;
                pirate.SetGroup(2);
            }
            // Rescans the A* pathfinding graphs after the tiles and crew exist, so the graphs
            // reflect the new ground.
            AstarPath.active.Scan();
        }
    }

    /// <summary>
    /// Runs three jobs each frame: the showcase reload, the music check and the step-by-step
    /// flattening of RawIslandData.
    /// </summary>
    void Update() {

        // The showcase != 0 test stops normal play from reloading the level, because Start leaves
        // showcase at 0 there.
        if (showcase < Time.time && showcase != 0f) {
            Application.LoadLevel(Application.loadedLevel);
        }
        UpdateMusic();
        // Any change in the record count discards every flattened string and starts over with one
        // empty slot per record. A record is therefore only flattened again after the count
        // changes.
        if (OptimizedIslandData.size != RawIslandData.size)
        {
            OptimizedIslandData.Clear();
            for (int x = 0; x < RawIslandData.size; x++)
            {
                OptimizedIslandData.Add(string.Empty);
            }
        }
        else if(sweetsavedelay<Time.time)
        {
            // Flattens at most one record per pass. It fills the first empty slot with each row
            // followed by "/", then waits 0.02 s before the next pass. With rows "A" and "B" the
            // slot becomes "A/B/".
            bool break_it = false;
            for (int x = 0; x < OptimizedIslandData.size; x++) {
                if (OptimizedIslandData[x] == string.Empty)
                {
                    for(int y=0;y<instance.RawIslandData[x].size;y++)
                    {
                        OptimizedIslandData[x] += instance.RawIslandData[x][y] + "/";
                    }
                    break_it = true;
                    sweetsavedelay = Time.time+0.02f;
                    break;
                }
            }
            if(!break_it)
            {
                // Nothing is left to flatten, so the check backs off to once every 2 seconds.
                sweetsavedelay = Time.time + 2;
            }
        }
    }

    /// <summary>
    /// Handles a use action at pos against every loaded tile within 3 units in x and 16 in y. The
    /// first tile whose name matches a usable kind, and whose STATE event check passes, gives its
    /// reward and ends the call. A tile that fails its check falls through to the other name tests,
    /// and the scan continues with later tiles.
    /// </summary>
    public void Interact(Vector3 pos)
    {
        for (int x = 0; x < instance.LoadedTiles.size; x++) {
            if (Mathf.Abs(instance.LoadedTiles[x].transform.position.x - pos.x) < 3) {
                if (Mathf.Abs(instance.LoadedTiles[x].transform.position.y - pos.y) < 16) {
                        if (instance.LoadedTiles[x].name.Contains("BANANA_TREE")) {
                        // STATE.EventCan and EventSet gate each one-shot reward under the named
                        // event key.
                        if (STATE.instance.EventCan("banana"))
                        {
                            // Fruit drops start two units above the tree's position; the berry
                            // bush uses one unit.
                            Vector3 banana_pos = instance.LoadedTiles[x].transform.position + new Vector3(0, 2, 0);
                            Engine.instance.OtherEffect((banana_pos) + new Vector3(0, 0, -1), 13);
                            SFX.instance.PlaySound2("chest", false, Vector3.zero, UnityEngine.Random.Range(2.4f, 2.7f));
                            // The loop bound is drawn again on every pass, so the loop stops at
                            // the first draw of 1 to 3 that is not above n. At least one item
                            // always drops, and at most three.
                            for (int n = 0; n < UnityEngine.Random.Range(1, 4); n++)
                            {
                                SpawnItem(18, banana_pos, true, "[FFFFFF]");
                            }
                            STATE.instance.EventSet("banana");
                            return;
                        }
                    }
                    if (instance.LoadedTiles[x].name.Contains("COCONUT_TREE"))
                    {
                        if (STATE.instance.EventCan("coconut"))
                        {
                            Vector3 banana_pos = instance.LoadedTiles[x].transform.position + new Vector3(0, 2, 0);
                            Engine.instance.OtherEffect((banana_pos) + new Vector3(0, 0, -1), 13);
                            SFX.instance.PlaySound2("chest", false, Vector3.zero, UnityEngine.Random.Range(2.4f, 2.7f));
                            for (int n = 0; n < UnityEngine.Random.Range(1, 4); n++)
                            {
                                SpawnItem(19, banana_pos, true, "[FFFFFF]");
                            }
                            STATE.instance.EventSet("coconut");
                            return;
                        }
                    }

                    if (instance.LoadedTiles[x].name.Contains("BERRY_BUSH"))
                    {
                        if (STATE.instance.EventCan("berryblue"))
                        {
                            Vector3 banana_pos = instance.LoadedTiles[x].transform.position + new Vector3(0, 1, 0);
                            Engine.instance.OtherEffect((banana_pos) + new Vector3(0, 0, -1), 13);
                            SFX.instance.PlaySound2("chest", false, Vector3.zero, UnityEngine.Random.Range(2.4f, 2.7f));
                            for (int n = 0; n < UnityEngine.Random.Range(1, 4); n++)
                            {
                                SpawnItem(95, banana_pos, true, "[FFFFFF]");
                            }
                            STATE.instance.EventSet("berryblue");
                            return;
                        }
                    }

                    if (instance.LoadedTiles[x].name.Contains("TRIBAL_STATUE2"))
                    {
                        if (STATE.instance.EventCan("statue2"))
                        {
                            Vector3 banana_pos = instance.LoadedTiles[x].transform.position;
                            SFX.instance.PlaySound2("fantasy", false, Vector3.zero, UnityEngine.Random.Range(1.4f, 1.7f));
                            Simulation.instance.AddAccuire("+Tribal XP Blessing!");
                            // Only crew on team 0 get the 300 XP and the effect.
                            for (int c = 0; c < Engine.instance.OurShipDATA.Crew.size; c++)
                            {
                                if (Engine.instance.OurShipDATA.Crew[c].STATS.TEAM == 0)
                                {
                                    Engine.instance.OurShipDATA.Crew[c].STATS.XP += 300;
                                    Engine.instance.OtherEffect(Engine.instance.OurShipDATA.Crew[c].prefab.transform.position + new Vector3(0, 0, -1), 53);
                                }
                            }
                            // Summons one to three crew of AddCrew kind 14. banana_pos climbs 0.5
                            // per spawn, so the third one appears 1.5 units above the statue. Each
                            // also gets a random x offset of up to ±6.
                            for (int n = 0; n < UnityEngine.Random.Range(1, 4); n++)
                            {
                                float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
                                banana_pos = new Vector3(banana_pos.x, banana_pos.y + 0.5f, m);
                                // The spawned name carries x, which is the tile's position in
                                // LoadedTiles, not the spawn count.
                                Pirate pirate = Engine.instance.OurShipDATA.AddCrew("Klamath Tribe " + x, 14, 2, banana_pos + new Vector3(UnityEngine.Random.Range(-3f, 3f) * 2f, 0, 0), true);
                                Engine.instance.OtherEffect(pirate.prefab.transform.position + new Vector3(0, 0, -1), 54);
                            }
                            STATE.instance.EventSet("statue2");
                            return;
                        }
                    }

                    // Checks and sets the same statue2 key as TRIBAL_STATUE2. It summons two to
                    // six crew of kind 21 with the same rising placement, and gives no blessing.
                    if (instance.LoadedTiles[x].name.Contains("TRIBAL_HOOK"))
                    {
                        if (STATE.instance.EventCan("statue2"))
                        {
                            Vector3 banana_pos = instance.LoadedTiles[x].transform.position;
                            SFX.instance.PlaySound2("fantasy", false, Vector3.zero, UnityEngine.Random.Range(1.4f, 1.7f));
                            for (int n = 0; n < UnityEngine.Random.Range(2, 7); n++)
                            {
                                float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
                                banana_pos = new Vector3(banana_pos.x, banana_pos.y + 0.5f, m);
                                Pirate pirate = Engine.instance.OurShipDATA.AddCrew("Butchers Tribe " + x, 21, 2, banana_pos + new Vector3(UnityEngine.Random.Range(-3f, 3f) * 2f, 0, 0), true);
                                Engine.instance.OtherEffect(pirate.prefab.transform.position + new Vector3(0, 0, -1), 54);
                            }
                            STATE.instance.EventSet("statue2");
                            return;
                        }
                    }

					if (instance.LoadedTiles[x].name.Contains("TRIBAL_STATUE1"))
					{
						if (STATE.instance.EventCan("statue1"))
						{
							Vector3 banana_pos = instance.LoadedTiles[x].transform.position;
							SFX.instance.PlaySound2("fantasy", false, Vector3.zero, UnityEngine.Random.Range(1.4f, 1.7f));
							Simulation.instance.AddAccuire("+Tribal TP Blessing!");
							for (int c = 0; c < Engine.instance.OurShipDATA.Crew.size; c++)
							{
								if (Engine.instance.OurShipDATA.Crew[c].STATS.TEAM == 0)
								{
									// Adds one TP to each team-0 crew member.
									Engine.instance.OurShipDATA.Crew[c].STATS.TP++;
									Engine.instance.OtherEffect(Engine.instance.OurShipDATA.Crew[c].prefab.transform.position + new Vector3(0, 0, -1), 53);
								}
							}
							STATE.instance.EventSet("statue1");
							return;
						}
                    }

					// The campfire has no event gate. Every use restores the selected crew
					// member's morale to its maximum.
					if (instance.LoadedTiles[x].name.Contains("CAMPFIRE"))
					{
						Vector3 banana_pos = instance.LoadedTiles[x].transform.position;
						SFX.instance.PlaySound2("fantasy", false, Vector3.zero, UnityEngine.Random.Range(1.4f, 1.7f));
						Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.MORALE = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.MORALE_MAX;
						SFX.instance.PlaySound2("burn", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.1f));
						Simulation.instance.AddAccuire("+Hero Morale Restored!");
						return;
					}

				}
            }
        }

    }

    /// <summary>
    /// Opens the chest nearest pos, in the saved record and in the scene. A row containing "chest"
    /// within 2.2 in x and 3 in y has every "chest" in its text replaced by "empty". That sets
    /// field 6 to "empty", so GenerateIslandMemory will not redraw the chest. The reward is paid
    /// and the matching CHEST tile is destroyed.
    /// </summary>
    public void OpenChest(Vector3 pos)
    {
        for (int x = 0; x < RawIslandData[index].size; x++) {
            if (RawIslandData[index][x].Contains("chest")) {
                // Field 2 of a row is the tile position, written as "x_y_z".
                string[] data = RawIslandData[index][x].Split(',');
                Vector3 conv = STATE.instance.ConvertStringToV3(data[2]);
                if (Mathf.Abs(pos.x - conv.x) < 2.2f) {
                    if (Mathf.Abs(pos.y - conv.y) < 3f) {
                        RawIslandData[index][x] = RawIslandData[index][x].Replace("chest", "empty");
                        GA.API.Design.NewEvent("GAME:STATS:CHESTS");
                        ChestReward(conv);
                        // Every CHEST-named tile inside the same window around pos is destroyed
                        // and removed from LoadedTiles.
                        for (int j = 0; j < instance.LoadedTiles.size; j++)
                        {
                            if (instance.LoadedTiles[j].name.Contains("CHEST"))
                            {
                                if (Mathf.Abs(pos.x - instance.LoadedTiles[j].transform.position.x) < 2.2f)
                                {
                                    if (Mathf.Abs(pos.y - instance.LoadedTiles[j].transform.position.y) < 3f)
                                    {
                                        // Untagged, so the tag search below does not reward it again.
                                        instance.LoadedTiles[j].tag = "Untagged";
                                        GameObject.Destroy(instance.LoadedTiles[j]);
                                        instance.LoadedTiles.RemoveAt(j);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Finds chests by tag alone, so it also pays tagged objects within 1.5 units that have no
        // matching row. Each such object pays once and is destroyed.
        GameObject[] gObject = GameObject.FindGameObjectsWithTag("chest");
        for (int i = 0; i < gObject.Length; i++)
        {
            if (Mathf.Abs(pos.x - gObject[i].transform.position.x) < 1.5f)
            {
                if (Mathf.Abs(pos.y - gObject[i].transform.position.y) < 1.5f)
                {
                    ChestReward(gObject[i].transform.position);
                    GameObject.Destroy(gObject[i]);
                }
            }
        }
    }

    /// <summary>
    /// Pays out a chest at conv: two effects and a sound, then coins, then independent item rolls.
    /// Every drop goes into Engine.DroppedItems with a matching timestamp in DroppedItemsCD: now +
    /// 1 s for coins and now + 2 s for items.
    /// </summary>
    void ChestReward(Vector3 conv)
    {
        Engine.instance.OtherEffect((conv) + new Vector3(0, 0, -1), 13);
        Engine.instance.OtherEffect((conv) + new Vector3(0, 0, -1), 13);
        SFX.instance.PlaySound2("chest", false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.3f));
        // Integer Random.Range excludes the upper bound, so Range(0, 1) is always 0 and the coin
        // block always runs.
        int r = UnityEngine.Random.Range(0, 1);
        if (r == 0)
        {
            // The bound is drawn again on each pass, giving at least two coin drops and at most
            // seven.
            for (int j = 0; j < UnityEngine.Random.Range(2, 8); j++)
            {
                // Base value is 10 to 50 in steps of 10. It then rises by 5% per TREASURE COINS
                // level of each team-0 member in turn, compounding and truncating each time.
                // Example: 30 with one member at level 2 gives 30 + (int)(0.1 × 30) = 33. A second
                // member at level 2 adds (int)(0.1 × 33) = 3, for 36.
                int coin = UnityEngine.Random.Range(1, 6) * 10;
                for (int c = 0; c < Engine.instance.OurShipDATA.Crew.size; c++)
                {
                    if (Engine.instance.OurShipDATA.Crew[c].STATS.TEAM == 0)
                    {
                        coin += (int)((Engine.instance.OurShipDATA.Crew[c].STATS.GetSkillLV("TREASURE COINS") * 5f) / 100f * coin);
                        // Each team-0 member gets 100 skill XP per coin drop, not per chest.
                        Engine.instance.OurShipDATA.Crew[c].STATS.AddSkillXP("TREASURE COINS", 100);
                    }
                }
                // Coins are copies of Engine.Coin. Each gets an impulse of (±2, 1–3) scaled by
                // 2–3.
                GameObject coinprefab = (GameObject)UnityEngine.GameObject.Instantiate(Engine.instance.Coin);
                // The coin's value travels in its name, for example "Coin_33".
                coinprefab.name = "Coin_" + coin;
                coinprefab.transform.position = conv + new Vector3(0, 0, -1);
                coinprefab.rigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(1f, 3f), 0) * UnityEngine.Random.Range(2f, 3f), ForceMode.Impulse);
                coinprefab.AddComponent<RaycastParent>();
                // DroppedItems and DroppedItemsCD are filled together, so position k in one list
                // matches position k in the other.
                Engine.instance.DroppedItems.Add(coinprefab);
                Engine.instance.DroppedItemsCD.Add(Time.time + 1f);
            }
        }
        r = UnityEngine.Random.Range(0, 2);

			// Bounds are drawn again on each pass. Item 2 drops zero to four times, and item 64
			// below drops zero or one time.
			for (int j = 0; j < UnityEngine.Random.Range(0, 5); j++)
			{
				int id = 2;

				SpawnItem(id, conv, true, "[FFFFFF]");
			}
            for (int j = 0; j < UnityEngine.Random.Range(0, 2); j++)
			{
				int id = 64;

				SpawnItem(id, conv, true, "[FFFFFF]");
			}

			// Four tiers of extra drops follow, each rolled on its own r in 0..100, which has 101
			// values. r <= 60 hits 61 in 101, r <= 30 hits 31 in 101, r <= 10 hits 11 in 101, and
			// r <= 1 hits 2 in 101. A hit picks one id with Random.Range(1, Length), that is, from
			// entries 1 through Length - 1.
			int[] weaponlist = new int[] { 3, 4, 5, 7, 12, 13, 60 };
			r = UnityEngine.Random.Range(0, 101);
			if (r <= 60)
			{
				for (int j = 0; j < 1; j++)
				{
					int id = weaponlist[UnityEngine.Random.Range(1, weaponlist.Length)];

					SpawnItem(id, conv, true, "[88FF88]");
				}
			}

			int[] rweaponlist = new int[] { 6, 8, 9, 10, 26, 19, 39, 41, 42, 43, 74, 89, 99, 100, 101 };
			r = UnityEngine.Random.Range(0, 101);
			if (r <= 30)
			{
				for (int j = 0; j < 1; j++)
				{
					int id = rweaponlist[UnityEngine.Random.Range(1, rweaponlist.Length)];

					SpawnItem(id, conv, true, "[77FF77]");
				}
			}

			int[] legendweaponlist = new int[] { 29, 28, 27, 30, 31, 1, 78, 104, 105 };
			r = UnityEngine.Random.Range(0, 101);
			if (r <= 10)
			{
				for (int j = 0; j < 1; j++)
				{
					int id = legendweaponlist[UnityEngine.Random.Range(1, legendweaponlist.Length)];

					SpawnItem(id, conv, true, "[66FF66]");
				}
			}

			int[] sweaponlist = new int[] { 91, 92, 93, 94, 106, 107, 108, 109, 120, 121, 125 };
			r = UnityEngine.Random.Range(0, 101);
			if (r <= 1)
			{
				for (int j = 0; j < 1; j++)
				{
					int id = sweaponlist[UnityEngine.Random.Range(1, sweaponlist.Length)];

					SpawnItem(id, conv, true, "[66FF66]");
				}
			}
    }

    /// <summary>
    /// Drops one item as a copy of the coin prefab, reskinned and named "passive_&lt;id&gt;". It is
    /// doubled in size and placed one unit lower on z than pos. With gravity it gets the same
    /// random impulse as coins. It is registered in DroppedItems with a time two seconds ahead in
    /// DroppedItemsCD, and the object is returned.
    /// </summary>
    public GameObject SpawnItem(int id, Vector3 pos, bool gravity, string color) {
        int item = id;
        GameObject weapon = (GameObject)UnityEngine.GameObject.Instantiate(Engine.instance.Coin);
        // The item id indexes PassiveItems, whose texture field in turn indexes PassiveItemSkins.
        weapon.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.PassiveItemSkins[Engine.instance.Equips.PassiveItems[item].texture]);
        weapon.name ="passive_"+item;
        weapon.transform.localScale *= 2;
        weapon.transform.position = pos + new Vector3(0, 0, -1);
        if (gravity)
        {
            weapon.rigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(1f, 3f), 0) * UnityEngine.Random.Range(2f, 3f), ForceMode.Impulse);
        }
        weapon.AddComponent<RaycastParent>();
        Engine.instance.DroppedItems.Add(weapon);
        Engine.instance.DroppedItemsCD.Add(Time.time + 2f);
        return weapon;
    }

    /// <summary>
    /// Adds a new tile to LoadedTiles and appends its row to the current record,
    /// RawIslandData[index]. Comma-separated fields are: 0 group, 1 prefab, 2 position, 3 local
    /// euler angles, 4 local scale (vectors as "x_y_z"), 5–9 data1 to data5. Then come the rotation
    /// tween and the position tween, each as from, to, duration. An absent tween leaves one empty
    /// field. The scale written is the tile's own localScale.
    /// </summary>
    public void AddToRawData(int tile_index, int _index, Vector3 pos,Vector3 _scale, GameObject tile, string data1, string data2, string data3, string data4, string data5)
    {
        instance.LoadedTiles.Add(tile);
        string rot_tween = string.Empty;
        string pos_tween = string.Empty;
        TweenRotation tt = tile.GetComponent<TweenRotation>();
        if (tt != null)
        {
            // Tween vectors are written as "x_y_z" as well, and the duration as a plain number.
            rot_tween =tt.from.x + "_" + tt.from.y + "_" + tt.from.z + "," + tt.to.x + "_" + tt.to.y + "_" + tt.to.z + "," + tt.duration.ToString() + "";

        }
        TweenPosition pp = tile.GetComponent<TweenPosition>();
        if (pp != null)
        {
            pos_tween = pp.from.x + "_" + pp.from.y + "_" + pp.from.z + "," + pp.to.x + "_" + pp.to.y + "_" + pp.to.z + "," + pp.duration.ToString() + "";
        }

        // With a rotation tween present, its from, to and duration land in fields 10–12 and a
        // position tween in 13–15. These are the positions GenerateIslandMemory reads. For a
        // walkable tile at column 3, the row begins "6,0,3_-6.5_2,".
        RawIslandData[index].Add(tile_index.ToString() + "," + _index.ToString() + "," + pos.x + "_" + pos.y + "_" + pos.z + "," + tile.transform.localEulerAngles.x + "_" + tile.transform.localEulerAngles.y + "_" + tile.transform.localEulerAngles.z + "," + tile.transform.localScale.x + "_" + tile.transform.localScale.y + "_" + tile.transform.localScale.z + "," + data1 + "," + data2 + "," + data3 + "," + data4 + "," + data5 + ","+rot_tween+","+pos_tween+",");
    }

    /// <summary>
    /// Rebuilds a revisited place from its record, but only when (X, Y) equals the Simulation's
    /// current position. It sets index to the first record whose key is "X_Y". A record with fewer
    /// than 10 entries (eight trunk entries plus at most one row) is generated anew into that same
    /// record, using its saved type and a width of 47–99. Otherwise every row from entry 8 is
    /// instantiated and the saved inhabitants are reloaded.
    /// </summary>
    public void GenerateIslandMemory(int X,int Y)
    {
        if(X!=Simulation.instance.X || Y!=Simulation.instance.Y)
        {
            return;
        }
        // Cleared so the house lists describe only this place.
        househelper.Clear();
        for (int x = 0; x < RawIslandData.size; x++)
        {
            if(RawIslandData[x][1] == X+"_"+Y)
            {
                index = x;
                if(RawIslandData[x].size < 10)
                {
                    UnityEngine.Debug.Log("[Island Generator] - Loading Defined map without trunk");
                    // id 0 makes GenerateIsland reuse index instead of creating a new trunk. Entry
                    // 5 is the saved type.
                    GenerateIsland(int.Parse(RawIslandData[index][5]), UnityEngine.Random.Range(47, 100), 0, 0, 0);
                }
                else
                {
                    UnityEngine.Debug.Log("[Island Generator] - Loading Defined map from memory");
                    // Entries 0–7 are the trunk, so tile rows start at 8.
                    for (int y = 8; y < RawIslandData[x].size; y++)
                    {
                        string[] data = RawIslandData[x][y].Split(',');
                        // A row whose first field is empty is skipped.
                        if (data[0] != string.Empty)
                        {
                            bool draw = true;
                            // Field 6 is data2. OpenChest turns a chest row's "chest" into
                            // "empty", so opened chests are not rebuilt.
                            if (data[6].Length >0 && data[6] == "empty")
                            {
                                draw = false;
                            }
                            if (draw)
                            {
                                // Group and prefab indices come from fields 0 and 1, so IslandTile
                                // must keep the order it had when the row was written.
                                GameObject tile = (GameObject)GameObject.Instantiate(this.IslandTile[int.Parse(data[0])].Prefab[int.Parse(data[1])]);
                                tile.transform.parent = this.transform;
                                tile.transform.position = STATE.instance.ConvertStringToV3(data[2]);
                                tile.transform.localEulerAngles = STATE.instance.ConvertStringToV3(data[3]);
                                tile.transform.localScale = STATE.instance.ConvertStringToV3(data[4]);
                                // Field 5 is data1, the shop descriptor saved for action tiles. It
                                // is only restored when non-empty, and the tile must then carry a
                                // ShopActivator.
                                if (data[5].Length > 0)
                                {
                                    tile.GetComponent<ShopActivator>().data = data[5];
                                }

                                // Tween values are read only when the prefab itself carries the
                                // tween, using the field positions set by AddToRawData.
                                if (tile.GetComponent<TweenRotation>() != null)
                                {
                                    TweenRotation r = tile.GetComponent<TweenRotation>();
                                    r.from = STATE.instance.ConvertStringToV3(data[10]);
                                    r.to = STATE.instance.ConvertStringToV3(data[11]);
                                    r.duration = float.Parse(data[12]);
                                }

                                if (tile.GetComponent<TweenPosition>() != null)
                                {
                                    TweenPosition r = tile.GetComponent<TweenPosition>();
                                    r.from = STATE.instance.ConvertStringToV3(data[13]);
                                    r.to = STATE.instance.ConvertStringToV3(data[14]);
                                    r.duration = float.Parse(data[15]);
                                }
                                
                                instance.LoadedTiles.Add(tile);
                            }
                        }
                    }
                    // Any entry 3 other than "empty" holds inhabitant blueprints, which are
                    // reloaded from it.
                    if(RawIslandData[x][3] != "empty")
                    {
                        SpawnIslandPirates(true);
                    }

                }
                    // Stops at the first record with this key, whichever branch ran.
                    return;
            }
        }
    }

    /// <summary>
    /// Returns the first record whose "x_y" key equals (x, y). The 0.1 tolerance on integer
    /// differences amounts to an exact match. With no match it returns 0, which SailToArea treats
    /// as no island.
    /// </summary>
    public int DestinationIndex(int x,int y)
    {
        for (int i = 0; i < RawIslandData.size; i++)
        {
            string[] pos = RawIslandData[i][1].Split('_');
            if (Mathf.Abs(x - int.Parse(pos[0])) <= 0.1f && Mathf.Abs(y - int.Parse(pos[1])) <= 0.1f)
            {
                UnityEngine.Debug.Log(i + " " + Mathf.Abs(x - int.Parse(pos[0])) + " / " + Mathf.Abs(y - int.Parse(pos[1])));
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Resets every crew member's talk timer to now and sets the last talk target and its delay to
    /// -1.
    /// </summary>
    public void ResetFriendTalk()
    {
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            Engine.instance.OurShipDATA.Crew[i].STATS.talk_ready_delay = Time.time;
            Engine.instance.OurShipDATA.Crew[i].STATS.old_talk_target = -1;
            Engine.instance.OurShipDATA.Crew[i].STATS.old_talk_target_delay= -1;
        }
    }

    /// <summary>
    /// Tears the current place down before moving. Dropped items are destroyed unless they are
    /// parented to our ship. All tiles and child objects are destroyed. Non-team-0 crew that are
    /// neither shackled nor aboard our ship are flagged for removal.
    /// </summary>
    public void ClearSceneFromEnemies()
    {
        ResetFriendTalk();
        // i steps back after each RemoveAt, so the element that shifts into slot i is examined
        // too. Null entries are removed the same way.
        for (int i = 0; i < Engine.instance.DroppedItems.Count; i++)
        {
            if (Engine.instance.DroppedItems[i] == null)
            {
                Engine.instance.DroppedItems.RemoveAt(i);
                i--;
                continue;
            }
            if (Engine.instance.DroppedItems[i].transform.parent != Engine.instance.OurShipDATA.transform)
            {
                GameObject.Destroy(Engine.instance.DroppedItems[i]);
                Engine.instance.DroppedItems.RemoveAt(i);
                i--;
            }
        }
        // Destroys every child of the generator, including tiles and anything else parented here,
        // such as showcase crew.
        foreach (Transform child in instance.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        for (int n = 0; n < instance.LoadedTiles.size; n++)
        {
            GameObject.Destroy(instance.LoadedTiles[n]);
        }
        instance.LoadedTiles.Clear();
        for (int c = 0; c < Engine.instance.OurShipDATA.Crew.size; c++)
        {
            Pirate pirate = Engine.instance.OurShipDATA.Crew[c];
            // Team-0 crew, crew with a shackle position set, and crew parented to our ship are
            // kept. For the others, only the _remove flag is set; the objects are not destroyed in
            // this method.
            if (pirate.STATS.TEAM != 0 && pirate.STATS.shacklepos == Vector3.zero && pirate.prefab.transform.parent != Engine.instance.OurShipDATA.transform)
            {
                pirate._remove = true;
            }
        }
    }

    /// <summary>
    /// Moves to grid cell (x, y). While Simulation.SAILING is below 2, the index is forced to 0. A
    /// nonzero index rebuilds the saved place and calls Wild.SpawnNewDistant(true). Index 0 calls
    /// SpawnNewDistant(false) instead. If SAILING is above 1 and the crew has more than one member,
    /// it also has a 1 in 4 chance of starting STATE.PirateStory(-1).
    /// </summary>
    public void SailToArea(int x, int y)
    {
        // The scene is cleared before anything is built, so the tiles and drops of the previous
        // place do not carry over.
        ClearSceneFromEnemies();
        int next_index = DestinationIndex(x, y);
        index = next_index;
        if (Simulation.instance.SAILING < 2)
        {
            next_index = 0;
            index = 0;
        }
        UnityEngine.Debug.Log("Sail index -> " + next_index + " sailing;" + Simulation.instance.SAILING);
        if (next_index != 0)
        {
            Light2D sun = Simulation.instance.SunLight;
            sun.ShadowLayer = sun.ShadowLayer - Engine.instance.villagelayermask;
            // GenerateIslandMemory compares against Simulation X and Y, so it builds nothing
            // unless those already equal (x, y).
            IslandGenerator.instance.GenerateIslandMemory(x, y);
			Wild.instance.SpawnNewDistant(true);
		}
        else
        {
            Wild.instance.SpawnNewDistant(false);
            if (Simulation.instance.SAILING > 1 && UnityEngine.Random.Range(0, 4) == 1 && Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize()>1)
            {
                STATE.instance.PirateStory(-1);
            }
        }
    }

    /// <summary>
    /// Appends a new record with its eight header entries and returns its position. Type 0 gets an
    /// island name and a music_island clip. Every other type gets a town name; types 1 and 999 draw
    /// a music_town clip, and any other type stores "empty" for music. Entry 3 starts as "empty",
    /// entry 4 as "unexplored", entry 5 holds the type, and entries 6 and 7 start as "empty".
    /// </summary>
    public int GenerateIslandTrunk(int type, int width, int _x, int _y)
    {
        string generate_name = string.Empty;
        if (type == 0)
        {
            generate_name = Engine.instance.LIBRARY.GenerateRandomIslandName();
        }
        else
        {
            generate_name = Engine.instance.LIBRARY.GenerateRandomTownName();
        }
        // dindex stays valid because records are only appended, or cleared all at once in
        // CleanGameStateForNewGame.
        RawIslandData.Add(new BetterList<string>());
        int dindex = RawIslandData.size - 1;
        RawIslandData[dindex].Add(generate_name);
        RawIslandData[dindex].Add(_x + "_" + _y);
        if (type == 1||type==999)
        {
            RawIslandData[dindex].Add(music_town[UnityEngine.Random.Range(0, music_town.Length)]);
        }
        else if(type==0)
        {
            RawIslandData[dindex].Add(music_island[UnityEngine.Random.Range(0, music_island.Length)]);
        }
        else
        {
            RawIslandData[dindex].Add("empty");
        }
        
        RawIslandData[dindex].Add("empty");
        RawIslandData[dindex].Add("unexplored");
        RawIslandData[dindex].Add(type.ToString());
        RawIslandData[dindex].Add("empty");
        RawIslandData[dindex].Add("empty");
        return dindex;
    }

    /// <summary>
    /// Lays out a whole place into the current record. The arena host forces type 2. Type 1 widths
    /// become 45–79 and type 999 widths 120–129. With id -1 a new trunk is made and index points at
    /// it; otherwise index must already point at the record to fill. Each IslandTile group is
    /// handled by its TAG, every tile goes through AddToRawData, and inhabitants follow outside
    /// menus and the arena.
    /// </summary>
    public void GenerateIsland(int type, int width, int _x, int _y, int id) {
        if (STATE.instance.HOST_ADRESS == "arena")
        {
            type = 2;
        }
        // The house lists restart so their entries refer only to houses of this place.
        househelper.Clear();
        if (type == 1) {
            width = UnityEngine.Random.Range(45, 80);
        }
        if (type == 999)
        {
            width = UnityEngine.Random.Range(120, 130);
        }
        // id -1 means a fresh place. Any other id leaves index as the caller set it.
        if (id == -1) {
            UnityEngine.Debug.Log("[Island Generator] - Generating fresh map");
            index = GenerateIslandTrunk(type, width, _x, _y);
        }
        // Entry 4 is marked "explored" before building, also for records rebuilt from a bare
        // trunk.
        RawIslandData[index][4] = "explored";
        UnityEngine.Debug.Log("Generating New Island (" + type + ")");
        // v counts down band columns until another house may start. r holds the latest prefab
        // choice.
        int v = 0;
        int r = 0;
        for (int u = 0; u < this.IslandTile.Count; u++) {
            if (this.IslandTile[u].TAG == "sand") {
                // One column per unit of width: a walkable tile at y = -he + 0.5, with a sand tile
                // below it at -he - 0.3 whose prefab depends on the column.
                for (int i = 0; i < width; i++) {
                    GameObject tile = (GameObject)GameObject.Instantiate(this.IslandTile[walkable].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i, -he + 0.5f, 2f);
                    AddToRawData(walkable, 0, tile.transform.position, tile.transform.localScale, tile,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
                    // The two end columns use prefab 0 and record their positions in start and
                    // end.
                    if (i == 0) {
                        tile = (GameObject)GameObject.Instantiate(this.IslandTile[u].Prefab[0]);
                        tile.transform.parent = this.transform;
                        tile.transform.position = new Vector3(1 * i, -he - 0.3f, 2f);
                        start = tile.transform.localPosition;
                        AddToRawData(u, 0, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                    else if ((i + 1) == width) {
                        tile = (GameObject)GameObject.Instantiate(this.IslandTile[u].Prefab[0]);
                        tile.transform.rotation = new Quaternion(0, 0, 0, 0);
                        tile.transform.parent = this.transform;
                        tile.transform.position = new Vector3(1 * i, -he - 0.3f, 2f);
                        end = tile.transform.localPosition;
                        AddToRawData(u, 0, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                    else if (type > 0 && Mathf.Abs(width / 2f - i) < width / 5f) {
                        // Band for types above 0: columns closer to the middle than a fifth of the
                        // width. Width 60 gives |30 - i| < 12, which is columns 19 to 41. Integer
                        // Range(3, 4) is always 3, so the band uses sand prefab 3.
                        r = UnityEngine.Random.Range(3, 4);
                        tile = (GameObject)GameObject.Instantiate(this.IslandTile[u].Prefab[r]);
                        tile.transform.parent = this.transform;
                        tile.transform.position = new Vector3(1 * i, -he - 0.3f, 2f);
                        AddToRawData(u, r, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                        // Half the band columns try a house, and only once v has counted down to
                        // zero or below.
                        if (UnityEngine.Random.Range(1, 3) == 2 && v <= 0) {
                            if (type != 2)
                            {
                                // Village prefabs 6 and 7 go one and two units above the ground at
                                // z 4.55. They are placed on every band column of non-type-2
                                // places, whether or not a house starts there.
                                tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[6]);
                                tile.transform.parent = this.transform;
                                tile.transform.position = new Vector3(1 * i, -he + 1f - 0.37f, 4.55f);
                                AddToRawData(village, 6, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                                tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[7]);
                                tile.transform.parent = this.transform;
                                tile.transform.position = new Vector3(1 * i, -he + 2f - 0.37f, 4.55f);
                                AddToRawData(village, 7, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                            }
                            int width2 = UnityEngine.Random.Range(7, 10);
                            int height = UnityEngine.Random.Range(5, 7);
                            // In the arena, a type 2 house is 6 high and i + 15 wide.
                            if (type == 2 && STATE.instance.HOST_ADRESS == "arena")
                            {
                                height = 6;
                                width2 = i + 15;
                            }
                                // A house is built only if it ends before the last column. v
                                // becomes the returned width plus 2. At width 60 with i = 20 and
                                // width2 = 8, the house fits (28 < 60). If GenerateHouse returns
                                // 8, v = 10, and the next try can come no earlier than column 30.
                                if ((width2 + i) < width) {
                                    v = GenerateHouse(i, width2, height, type, index) + 2;
                                }
                        }
                        else
                        {
                            if (type != 2)
                            {
                                tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[6]);
                                tile.transform.parent = this.transform;
                                tile.transform.position = new Vector3(1 * i, -he + 1f - 0.37f, 4.55f);
                                AddToRawData(village, 6, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                                tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[7]);
                                tile.transform.parent = this.transform;
                                tile.transform.position = new Vector3(1 * i, -he + 2f - 0.37f, 4.55f);
                                AddToRawData(village, 7, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                            }
                        }
                        // v drops by one on every band column, whether a house started there or
                        // not.
                        v = v - 1;
                    }
                    else {
                        // Ordinary sand outside the band uses prefab 1 or 2.
                        r = UnityEngine.Random.Range(1, 3);
                        tile = (GameObject)GameObject.Instantiate(this.IslandTile[u].Prefab[r]);
                        tile.transform.parent = this.transform;
                        tile.transform.position = new Vector3(1 * i, -he - 0.3f, 2f);
                        AddToRawData(u, r, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                }
            }
            if (this.IslandTile[u].TAG == "palm") {
                // Two or three palms per unit of width, each scaled 3.5–6.5. Each is placed at z =
                // s + 6, so larger palms get a larger z. These prefabs must carry a TweenRotation.
                int v2 = UnityEngine.Random.Range(2, 4) * width;
                for (int i = 0; i < v2; i++) {
                    float s = UnityEngine.Random.Range(3.5f, 6.5f);
                    r = UnityEngine.Random.Range(0, this.IslandTile[u].Prefab.Count);
                    GameObject tile = (GameObject)GameObject.Instantiate(this.IslandTile[u].Prefab[r]);
                    tile.transform.parent = this.transform;
                    if (UnityEngine.Random.Range(1, 3) == 2) {
                        // Adding 180 to the y of both tween ends turns the palm around for its
                        // whole sway.
                        tile.GetComponent<TweenRotation>().from += new Vector3(0, 180, 0);
                        tile.GetComponent<TweenRotation>().to += new Vector3(0, 180, 0);
                        tile.transform.position = new Vector3(1f * UnityEngine.Random.Range(1f, width - 2f), -he, s + 6);
                    }
                    else {
                        tile.transform.position = new Vector3(1f * UnityEngine.Random.Range(1f, width - 2f), -he, s + 6);
                    }
                    tile.transform.localScale = new Vector3(s, s, 1f);
                    // Sway durations are random between 3 and 15 seconds, so palms do not share
                    // one period.
                    tile.GetComponent<TweenRotation>().duration = UnityEngine.Random.Range(3f, 15f);
                    AddToRawData(u, r, tile.transform.position, tile.transform.localScale, tile,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
                }
            }
            if (this.IslandTile[u].TAG == "flower")
            {
                // Integer math runs first: Range(2, 4) × width / 3 is truncated before × 1.5.
                // Width 50 with a draw of 2 gives 100 / 3 = 33, then 49.5, stored as 49 flowers.
                int v2 = (int)(UnityEngine.Random.Range(2, 4) * width / 3 * 1.5f);
                for (int i = 0; i < v2; i++)
                {
                    float s = UnityEngine.Random.Range(1.5f, 4);
                    r = UnityEngine.Random.Range(0, this.IslandTile[u].Prefab.Count);
                    GameObject tile = (GameObject)GameObject.Instantiate(this.IslandTile[u].Prefab[r]);
                    tile.transform.parent = this.transform;
                    tile.transform.localScale = new Vector3(s, s, 1f);
                    if (UnityEngine.Random.Range(1, 3) == 2)
                    {
                        tile.GetComponent<TweenRotation>().from += new Vector3(0, 180, 0);
                        tile.GetComponent<TweenRotation>().to += new Vector3(0, 180, 0);
                        tile.transform.position = new Vector3(1f * UnityEngine.Random.Range(1f, width - 2f), -he, s + 4.6f);
                    }
                    else
                    {
                        tile.transform.position = new Vector3(1f * UnityEngine.Random.Range(1f, width - 2f), -he, s + 4.6f);
                    }
                    tile.GetComponent<TweenRotation>().duration = UnityEngine.Random.Range(1f, 10f);
                    AddToRawData(u, r, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                }
            }
            if (this.IslandTile[u].TAG == "rock") {
                // Width 50 gives 33 or 50 rocks, all at z = 14 with random width and height. Half
                // of them are turned 180° about y.
                int v2 = UnityEngine.Random.Range(2, 4) * width / 3;
                for (int i = 0; i < v2; i++) {
                    float s = UnityEngine.Random.Range(4.5f, 12f);
                    r = UnityEngine.Random.Range(0, this.IslandTile[u].Prefab.Count);
                    GameObject tile = (GameObject)GameObject.Instantiate(this.IslandTile[u].Prefab[r]);
                    tile.transform.parent = this.transform;
                    tile.transform.localScale = new Vector3(UnityEngine.Random.Range(4f, 8f), s, UnityEngine.Random.Range(1f, 2f));
                    tile.transform.position = new Vector3(1f * UnityEngine.Random.Range(1f, width - 2f), -he - 0.2f, 14);
                    if (UnityEngine.Random.Range(1, 3) == 2) {
                        tile.transform.Rotate(new Vector3(0, 1, 0), 180, Space.Self);
                    }
					AddToRawData(u, r, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
				}
            }

            // Only type 0 places get a chest: one, at 60–80% of the width. It is tagged chest and
            // saved with data2 = "chest", so OpenChest can find and retire it.
            if (this.IslandTile[u].TAG == "chest" && type == 0) {
                int v2 = 1;
                for (int i = 0; i < v2; i++) {
                    float s = 2.5f;
                    GameObject tile;
                    r = UnityEngine.Random.Range(0, IslandTile[u].Prefab.Count);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[u].Prefab[r]);
                    tile.transform.parent = this.transform;
                    tile.transform.localScale = new Vector3(s, s, UnityEngine.Random.Range(1f, 2f));
                    tile.transform.position = new Vector3(width * UnityEngine.Random.Range(0.6f, 0.8f), -he + 0.15f, -2);
                    tile.tag = "chest";
                    AddToRawData(u, r, tile.transform.position, tile.transform.localScale, tile,string.Empty, "chest",string.Empty,string.Empty,string.Empty);
                }
            }

            // Integer Range(1, 10) gives 1–9, so a type 0 place has a 1 in 9 chance of a volcano,
            // centred at z = 17.
            if (this.IslandTile[u].TAG == "volcano" && type == 0 && UnityEngine.Random.Range(1, 10) == 5)
            {
                int v2 = 1;
                for (int i = 0; i < v2; i++)
                {
                    float s = 6f;
                    GameObject tile;
                    r = UnityEngine.Random.Range(0, this.IslandTile[u].Prefab.Count);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[u].Prefab[r]);
                    tile.transform.parent = this.transform;
                    tile.transform.localScale = new Vector3(s, s, UnityEngine.Random.Range(1f, 2f));
                    tile.transform.position = new Vector3(width / 2f, -he + 0.15f, 17);
                    AddToRawData(u, r, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                }
            }
        }

        // Inhabitants come from one seed in 0..1000. For a type 0 place whose entry 3 is still
        // "empty", the cumulative thresholds give, out of 1001 draws: parrots 10, skeletons 50,
        // SpawnWilKalamath 40, tribals 350, spiders, boars, monkeys and dogs 50 each, and wild
        // pirates 351.
        if (!Simulation.instance.menu && STATE.instance.HOST_ADRESS != "arena") {
            int seed = UnityEngine.Random.Range(0, 1001);
            // Only type 0 places reach the animal and raider branches, because every one of them
            // requires type 0.
            if (!menu && type == 0 && RawIslandData[index][3] == "empty" && seed < 10)
            {
                // Entry 3 is blanked before each spawn because the Spawn methods append their
                // blueprints with +=. Appending to "empty" would leave that word stuck to the
                // first blueprint.
                RawIslandData[index][3] = string.Empty;
                SpawnParrots();
            } 
            else if(!menu && type == 0 && RawIslandData[index][3] == "empty" && seed < 60)
            {
                RawIslandData[index][3] = string.Empty;
                    SpawnSkeletons();
            }else if (!menu && type == 0 && RawIslandData[index][3] == "empty" && seed < 100)
            {
                RawIslandData[index][3] = string.Empty;
                SpawnWilKalamath();
            }
            else if (!menu && type == 0 && RawIslandData[index][3] == "empty" && seed < 450)
            {
                RawIslandData[index][3] = string.Empty;
                SpawnWilTribals();
            }
            else if (!menu && type == 0 && RawIslandData[index][3] == "empty" && seed < 500)
            {
                RawIslandData[index][3] = string.Empty;
                SpawnSpiders();
            }
            else if (!menu && type == 0 && RawIslandData[index][3] == "empty" && seed < 550)
            {
                RawIslandData[index][3] = string.Empty;
                SpawnWildBoars();
            }
            else if (!menu && type == 0 && RawIslandData[index][3] == "empty" && seed < 600)
            {
                RawIslandData[index][3] = string.Empty;
                SpawnWildMonkeys();
            }
            else if (!menu && type == 0 && RawIslandData[index][3] == "empty" && seed < 650)
            {
                RawIslandData[index][3] = string.Empty;
                SpawnDogs();
            }
            else if (!menu && type == 0 && RawIslandData[index][3] == "empty" && seed < 1001)
            {
                RawIslandData[index][3] = string.Empty;
                SpawnWildPirates();
            }
            else if (!menu && RawIslandData[index][3] == "empty") {
                RawIslandData[index][3] = string.Empty;
                SpawnIslandPirates(false);
            }
            else if (!menu) {
                RawIslandData[index][3] = string.Empty;
                SpawnIslandPirates(true);
            }

            // Extra wildlife is rolled independently and also appends to entry 3. Crabs and
            // oysters come at 1 in 3, tortoises 1 in 5, and cats 1 in 3 on places at least 60
            // wide. Type 0 rolls crates at 1 in 4, other types chickens at 1 in 3, and type 0 also
            // rolls hobos at 1 in 9.
            if (UnityEngine.Random.Range(1, 4) == 2) {
                SpawnCrabs();
            }
            if (UnityEngine.Random.Range(1, 4) == 2) {
                SpawnOysters();
            }
            if (UnityEngine.Random.Range(1, 6) == 2) {
                SpawnTortoise();
            }
            if (UnityEngine.Random.Range(1, 4) == 2 && width >= 60)
            {
                SpawnCats();
            }
            if (type == 0)
            {
                if (UnityEngine.Random.Range(1, 5) == 2)
                {
                    SpawnCrates();
                }
            }
            else
            {
                if (UnityEngine.Random.Range(1, 4) == 2)
                {
                    SpawnChicken();
                }
            }
            if (type == 0)
            {
                if (UnityEngine.Random.Range(1, 10) == 2)
                {
                    SpawnHobo();
                }
            }
            // On type 0: a 1 in 6 chance of one to three ranged weapons of id 3. Failing that, a 1
            // in 49 chance of one of id 35. All drop at a random island spot.
            if (type == 0) {
                if (UnityEngine.Random.Range(1, 7) == 2) {
                    SpawnWeapons(3, UnityEngine.Random.Range(1, 4), true, Vector3.zero);
                }else if(UnityEngine.Random.Range(1, 50) == 2)
                {
                    SpawnWeapons(35, 1, true, Vector3.zero);
                }
            }
            // Every type 0 place gets one prefab from group 10 near the middle. Width 60 divided
            // by 1.8–2.2 puts it between x 27.3 and 33.3.
            if (type == 0) {
               GameObject  tile;
                r = UnityEngine.Random.Range(0, this.IslandTile[10].Prefab.Count);
                tile = (GameObject)GameObject.Instantiate(this.IslandTile[10].Prefab[r]);
                tile.transform.parent = this.transform;
                tile.transform.position = new Vector3(1 * (width / UnityEngine.Random.Range(1.8f, 2.2f)), -he + 0.15f, -1);
                AddToRawData(10, r, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            }

            // Puts the "empty" marker back when nothing was spawned, so later visits see a place
            // with no inhabitants.
            if (RawIslandData[index][3] == string.Empty) {
                RawIslandData[index][3] = "empty";
            }
        }
    }

    /// <summary>
    /// Creates amount weapon drops of equipment id index; this parameter hides the field of the
    /// same name. Each drop takes the tier returned by Equips.GenerateWeapon into its name
    /// ("rweapon_" or "weapon_" plus the tier), and its texture from the first skin of that weapon.
    /// A custom_position of Vector3.zero picks a spot 30–70% along the island, so a drop cannot be
    /// placed exactly at the origin.
    /// </summary>
    internal void SpawnWeapons(int index, int amount, bool ranged, Vector3 custom_position) {

        for (int x = 0; x < amount; x++)
        {
            int tier=0;
            if (ranged)
            {
                tier = Engine.instance.Equips.GenerateWeapon(false, 1, 0, index);
            }
            else
            {
                tier = Engine.instance.Equips.GenerateWeapon(true, 1, 0, index);
            }
            GameObject weapon = (GameObject)UnityEngine.GameObject.Instantiate(Engine.instance.Coin);
            if (ranged)
            {
                weapon.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[Engine.instance.Equips.RangedWeapons[index].textures[0]]);
                weapon.name = "rweapon_" + tier;
            }
            else
            {
                weapon.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[Engine.instance.Equips.Weapons[index].textures[0]]);
                weapon.name = "weapon_" + tier;
            }
            weapon.transform.localScale *= 2;
            if (custom_position == Vector3.zero)
            {
                weapon.transform.position = Engine.instance.OurShipDATA.IslandCenter(UnityEngine.Random.Range(0.3f, 0.7f)) + new Vector3(0, 0, -1);
            }
            else
            {
                weapon.transform.position = custom_position;
            }
            weapon.AddComponent<RaycastParent>();
            Engine.instance.DroppedItems.Add(weapon);
            Engine.instance.DroppedItemsCD.Add(Time.time + 2f);
        }
    }

    /// <summary>
    /// The Spawn methods share one pattern. Each picks a span between two IslandCenter fractions
    /// and drops bodies at random x inside it. Each body's blueprint plus "?" is appended to entry
    /// 3 of the current record, which SpawnIslandPirates(true) and RemovePirateFromIslandRegistery
    /// split on "?". Here a single parrot spawns between 10% and 90%, at y = 1, with no equipment,
    /// group 11 and ANIMAL 1.
    /// </summary>
    internal void SpawnParrots()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        for (int i = 0; i < 1; i++)
        {
            // Each body's z comes from the crew count at the moment it is added, as in
            // GenerateShowcase.
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), 1f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Parrot", 2, 1, pos, true);
            p.STATS.GROUP = 11;
            p.SetGroup(11);
            p.STATS.EQUIP1 = -1;
            p.STATS.EQUIP2 = -1;
            p.prefab.rigidbody.useGravity = false;
            p.STATS.ANIMAL = 1;
            // Blueprint fields are joined with "&", the same separator later passed to
            // STATE.LoadPirate.
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// One or two more dogs than our allies, with the bound drawn again each pass. With 3 allies
    /// the loop runs while i &lt; 3 + Range(1, 3), so 4 or 5 dogs spawn.
    /// </summary>
    internal void SpawnDogs()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        for (int i = 0; i < Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(1, 3); i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Dog " + i, 3, 2, pos, true);
            p.STATS.GROUP = 13;
            p.SetGroup(13);
            p.STATS.EQUIP2 = -1;
            p.prefab.rigidbody.useGravity = false;
            p.STATS.ANIMAL = 2;
            data_block += STATE.instance.GeneratePirateBlueprint(p,"&")+"?";
        }
        RawIslandData[index][3] += data_block;
    }

	/// <summary>
	/// Two to four crabs near one end, between 10% and 30% of the island.
	/// </summary>
	internal void SpawnCrabs()
	{
		string data_block = string.Empty;
		Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.10f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.30f);
		for (int i = 0; i < UnityEngine.Random.Range(2,5); i++)
		{
			float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
			Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
			p = Engine.instance.OurShipDATA.AddCrew("Crab " + i, 9, 2, pos, true);
			p.STATS.GROUP = 13;
			p.STATS.EQUIP2 = -1;
			p.SetGroup(13);
			p.prefab.rigidbody.useGravity = false;
			p.STATS.ANIMAL = 2;
			data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
		}
		RawIslandData[index][3] += data_block;
	}

	/// <summary>
	/// One to four oysters at the far end, between 85% and 99%.
	/// </summary>
	internal void SpawnOysters()
	{
		string data_block = string.Empty;
		Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.85f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.99f);
		for (int i = 0; i < UnityEngine.Random.Range(1, 5); i++)
		{
			float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
			Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
			p = Engine.instance.OurShipDATA.AddCrew("Oyster " + i, 10, 2, pos, true);
			p.STATS.GROUP = 13;
			p.SetGroup(13);
			p.prefab.rigidbody.useGravity = false;
			p.STATS.ANIMAL = 2;
			data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
		}
		RawIslandData[index][3] += data_block;
	}

    /// <summary>
    /// One cat between 85% and 97%, in group 17.
    /// </summary>
    internal void SpawnCats()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.85f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.97f);
        for (int i = 0; i < 1; i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Cat " + i, 13, 2, pos, true);
            p.STATS.GROUP = 17;
            p.SetGroup(17);
            p.prefab.rigidbody.useGravity = false;
            p.STATS.ANIMAL = 2;
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// One tortoise between 15% and 37%, in group 17.
    /// </summary>
    internal void SpawnTortoise()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.15f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.37f);
        for (int i = 0; i < 1; i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Tortoise " + i, 18, 2, pos, true);
            p.STATS.GROUP = 17;
            p.SetGroup(17);
            p.prefab.rigidbody.useGravity = false;
            p.STATS.ANIMAL = 2;
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// Three to five chickens across 20%–80%. GenerateIsland only calls this for places other than
    /// type 0.
    /// </summary>
    internal void SpawnChicken()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.2f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.8f);
        for (int i = 0; i < UnityEngine.Random.Range(3,6); i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Chicken " + i, 15, 2, pos, true);
            p.STATS.GROUP = 17;
            p.SetGroup(17);
            p.prefab.rigidbody.useGravity = false;
            p.STATS.ANIMAL = 2;
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// Two to six hobos across 20%–80%, in group 13.
    /// </summary>
    internal void SpawnHobo()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.2f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.8f);
        for (int i = 0; i < UnityEngine.Random.Range(2,7); i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Hobo " + i, 19, 2, pos, true);
            p.STATS.GROUP = 13;
            p.SetGroup(13);
            p.prefab.rigidbody.useGravity = false;
            p.STATS.ANIMAL = 2;
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// One to four crates between 75% and 89%. They are added as crew bodies like the animals.
    /// </summary>
    internal void SpawnCrates()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.75f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.89f);
        for (int i = 0; i < UnityEngine.Random.Range(1, 5); i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Crate", 11, 2, pos, true);
            p.STATS.GROUP = 13;
            p.SetGroup(13);
            p.prefab.rigidbody.useGravity = false;
            p.STATS.ANIMAL = 2;
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// Exactly allies - 1 boars in the middle span (40%–60%). With one ally or fewer, none spawn.
    /// The bound is fixed, so the count has no random part.
    /// </summary>
    internal void SpawnWildBoars()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.4f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.6f);
        for (int i = 0; i < Engine.instance.OurShipDATA.allies-1; i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Wild Boar", 8, 2, pos, true);
            p.STATS.GROUP = 13;
            p.SetGroup(13);
            p.STATS.EQUIP2=-1;
            p.prefab.rigidbody.useGravity = false;
            p.STATS.ANIMAL = 2;
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// Two to six monkeys in the middle span. Each gets a generated EQUIP2 and is switched to its
    /// pistol.
    /// </summary>
    internal void SpawnWildMonkeys()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.4f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.6f);
        for (int i = 0; i < UnityEngine.Random.Range(2,7); i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Monkey " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 20, 2, pos, true);
            p.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, 0, 20, 11);
            Engine.instance.OurShipDATA.SwitchToPistol(p);
            
            p.STATS.GROUP = 13;
            p.SetGroup(13);
            p.prefab.rigidbody.useGravity = false;
            p.STATS.ANIMAL = 2;
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// The bound allies + Range(-1, 1) is allies - 1 or allies on each pass, so the count is one of
    /// those two. Each spider is the big kind with chance 1 in 3, since Range(1, 4) == 1.
    /// </summary>
    internal void SpawnSpiders()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.4f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.6f);
        for (int i = 0; i < Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(-1, 1); i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            if (UnityEngine.Random.Range(1, 4) == 1)
            {
                p = Engine.instance.OurShipDATA.AddCrew("Big Spider " + i, 7, 2, pos, true);
                p.STATS.GROUP = 13;
                p.SetGroup(13);
                p.STATS.EQUIP2 = -1;
                p.prefab.rigidbody.useGravity = false;
                p.STATS.ANIMAL = 2;
            }
            else
            {
                p = Engine.instance.OurShipDATA.AddCrew("Spider " + i, 6, 2, pos, true);
                p.STATS.GROUP = 13;
                p.SetGroup(13);
                p.STATS.EQUIP2 = -1;
                p.prefab.rigidbody.useGravity = false;
                p.STATS.ANIMAL = 2;
            }
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// Between allies - 1 and allies + 3 skeletons, with the bound drawn again each time. Unlike
    /// the animals, they keep their default group, gravity and gear.
    /// </summary>
    internal void SpawnSkeletons()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        for (int i = 0; i < Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(-1,4); i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Skeleton " + i.ToString(), 4, 2, pos, true);
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// Between allies - 3 and allies + 1 pirates with random single names. With 2 allies the bound
    /// can fall to -1, in which case none spawn.
    /// </summary>
    internal void SpawnWildPirates()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        for (int i = 0; i < Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(-3,2); i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Pirate " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 0, 2, pos, true);
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }
    /// <summary>
    /// Between allies - 2 and allies tribals. One in four gets an EQUIP2 from
    /// Equips.GenerateWeapon.
    /// </summary>
    internal void SpawnWilTribals()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        for (int i = 0; i < Engine.instance.OurShipDATA.allies + UnityEngine.Random.Range(-2, 1); i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Tribal " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 1, 2, pos, true);
            if(UnityEngine.Random.Range(1,5) == 3)
            {
                p.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, 0, 0, 5);
            }
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// Two or three crew of AddCrew kind 14, the same kind TRIBAL_STATUE2 summons. One in three
    /// gets a generated EQUIP2.
    /// </summary>
    internal void SpawnWilKalamath()
    {
        string data_block = string.Empty;
        Pirate p;
        Vector3 s_start = Vector3.zero;
        Vector3 s_end = Vector3.zero;
        s_start = Engine.instance.OurShipDATA.IslandCenter(0.1f);
        s_end = Engine.instance.OurShipDATA.IslandCenter(0.9f);
        for (int i = 0; i < UnityEngine.Random.Range(2, 4); i++)
        {
            float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
            Vector3 pos = new Vector3(Mathf.Lerp(s_start.x, s_end.x, UnityEngine.Random.Range(0f, 1f)), -4f, m);
            p = Engine.instance.OurShipDATA.AddCrew("Klamath Tribe " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 14, 2, pos, true);
            if (UnityEngine.Random.Range(1, 4) == 3)
            {
                p.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, 0, 0, 9);
            }
            data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
        }
        RawIslandData[index][3] += data_block;
    }

    /// <summary>
    /// The tavern descriptor carries no stock list. SpawnIslandPirates fills taverns with recruits
    /// instead.
    /// </summary>
    internal string GenerateTavernData()
    {
        return "tavern_shop<";
    }

    /// <summary>
    /// Builds "weapon_shop&lt;id&lt;id&lt;...". The pool is every WeaponProgression entry unlocked
    /// by the crew's combined level. Nine random picks are made and duplicates dropped, leaving one
    /// to nine ids. Ranged entries get 1000 added, so WEAPON_ID 12 tagged ranged is listed as 1012.
    /// The pool needs at least one unlocked entry.
    /// </summary>
    internal string GenerateWeaponShopData()
    {
        //0<10<29<
        string extra_data = string.Empty;
        List<int> Weapons = new List<int>();
        List<int> Weapons2 = new List<int>();
        // An entry is unlocked when its COMBINED_LV_REQUIRED is at most the crew's combined
        // levels.
        int lv = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
        for (int y = 0; y < Engine.instance.Equips.WeaponProgression.Count; y++)
        {
            if (Engine.instance.Equips.WeaponProgression[y].COMBINED_LV_REQUIRED <= lv)
            {
                Weapons2.Add(y);
            }
        }
        for (int x = 0; x < 9; x++)
        {
            int id = Weapons2[UnityEngine.Random.Range(0, Weapons2.Count)];
            int final_id = Engine.instance.Equips.WeaponProgression[id].WEAPON_ID;
            if (Engine.instance.Equips.WeaponProgression[id].TAG == "ranged")
            {
                final_id += 1000;
            }
            if (!Weapons.Contains(final_id))
            {
                Weapons.Add(final_id);
            }
        }
        for (int x = 0; x < Weapons.Count; x++)
        {
            // Each id is followed by "<", so "weapon_shop<3<1012<" lists ids 3 and 1012.
            extra_data += Weapons[x] + "<";
        }
        return "weapon_shop<" + extra_data;
    }

    /// <summary>
    /// Every pass of the outer loop scans the same list and skips ids already taken. The result is
    /// every unlocked TileProgression entry tagged "food", in list order, as
    /// "food_shop&lt;id&lt;id&lt;...".
    /// </summary>
    internal string GenerateFoodShopData()
    {
        //0<10<29<
        string shop_type = "food";
        string extra_data = string.Empty;
        List<int> Weapons = new List<int>();
        int lv = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
        for (int i = 0; i < 7 + UnityEngine.Random.Range(0, 10); i++)
        {
            for (int y = 0; y < Engine.instance.Equips.TileProgression.Count; y++)
            {
                if (Engine.instance.Equips.TileProgression[y].COMBINED_LV_REQUIRED <= lv && Engine.instance.Equips.TileProgression[y].TAG == shop_type)
                {
                    if (!Weapons.Contains(Engine.instance.Equips.TileProgression[y].WEAPON_ID))
                    {
                        Weapons.Add(Engine.instance.Equips.TileProgression[y].WEAPON_ID);
                    }
                }
            }
        }
        for (int x = 0; x < Weapons.Count; x++)
        {
            extra_data += Weapons[x] + "<";
        }
        return "food_shop<" + extra_data;
    }

    /// <summary>
    /// Same scan as the food shop, for the "ship" tag, under the "ships_shop&lt;" prefix.
    /// </summary>
    internal string GenerateShipShopData()
    {
        //0<10<29<
        string shop_type = "ship";
        string extra_data = string.Empty;
        List<int> Weapons = new List<int>();
        int lv = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
        for (int i = 0; i < 7 + UnityEngine.Random.Range(0, 10); i++)
        {
            for (int y = 0; y < Engine.instance.Equips.TileProgression.Count; y++)
            {
                if (Engine.instance.Equips.TileProgression[y].COMBINED_LV_REQUIRED <= lv && Engine.instance.Equips.TileProgression[y].TAG == shop_type)
                {
                    if (!Weapons.Contains(Engine.instance.Equips.TileProgression[y].WEAPON_ID))
                    {
                        Weapons.Add(Engine.instance.Equips.TileProgression[y].WEAPON_ID);
                    }
                }
            }
        }
        for (int x = 0; x < Weapons.Count; x++)
        {
            extra_data += Weapons[x] + "<";
        }
        return "ships_shop<" + extra_data;
    }

    /// <summary>
    /// Same scan for the "goods" tag, under the "goods_shop&lt;" prefix.
    /// </summary>
    internal string GenerateGoodsShopData()
    {
        //0<10<29<
        string shop_type = "goods";
        string extra_data = string.Empty;
        List<int> Weapons = new List<int>();
        int lv = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
        for (int i = 0; i < 7 + UnityEngine.Random.Range(0, 10); i++)
        {
            for (int y = 0; y < Engine.instance.Equips.TileProgression.Count; y++)
            {
                if (Engine.instance.Equips.TileProgression[y].COMBINED_LV_REQUIRED <= lv && Engine.instance.Equips.TileProgression[y].TAG == shop_type)
                {
                    if (!Weapons.Contains(Engine.instance.Equips.TileProgression[y].WEAPON_ID))
                    {
                        Weapons.Add(Engine.instance.Equips.TileProgression[y].WEAPON_ID);
                    }
                }
            }
        }
        for (int x = 0; x < Weapons.Count; x++)
        {
            extra_data += Weapons[x] + "<";
        }
        return "goods_shop<" + extra_data;
    }

    /// <summary>
    /// Same scan over PassiveProgression with no tag test, under the "mayor_shop&lt;" prefix. The
    /// mayor house calls this.
    /// </summary>
    internal string GeneratePassivesShopData()
    {
        //0<10<29<
        string shop_type = "passives";
        string extra_data = string.Empty;
        List<int> Weapons = new List<int>();
        int lv = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
        for (int i = 0; i < 7 + UnityEngine.Random.Range(0, 10); i++)
        {
            for (int y = 0; y < Engine.instance.Equips.PassiveProgression.Count; y++)
            {
                if (Engine.instance.Equips.PassiveProgression[y].COMBINED_LV_REQUIRED <= lv)
                {
                    if (!Weapons.Contains(Engine.instance.Equips.PassiveProgression[y].WEAPON_ID))
                    {
                        Weapons.Add(Engine.instance.Equips.PassiveProgression[y].WEAPON_ID);
                    }
                }
            }
        }
        for (int x = 0; x < Weapons.Count; x++)
        {
            extra_data += Weapons[x] + "<";
        }
        return "mayor_shop<" + extra_data;
    }

    /// <summary>
    /// Builds one house from column i with width w and height h, records its span in househelper,
    /// and returns the final width. GenerateIsland turns that width into its house spacing. Towns
    /// (types 1 and 999) first try to place one shop kind not yet listed in entry 6 of record
    /// _index.
    /// </summary>
    internal int GenerateHouse(int i, int w, int h, int type,int _index)
    {
        int ot = type;
        int n = 0;
        // Types 1 and 999 map to wall offset 0 and type 2 to offset 3, selecting village prefabs
        // 0–2 or 3–5. ot keeps the original type for the later tests.
        if (type == 999)
        {
            type = 0;
        }else
        {
            type = (type - 1) * 3;
        }
        GameObject tile;
        // Every house starts as "Basic". A placed shop overwrites this last entry with its kind.
        househelper.HouseType.Add("Basic");
        // MAX_HOUSE caps the placement attempts. It is 0 in the arena, which skips shops
        // altogether.
        int MAX_HOUSE = 10; 
        if (STATE.instance.HOST_ADRESS == "arena")
        {
            MAX_HOUSE = 0;
        }
        if (ot == 1 || ot==999) {
            // Random shop kind 8–13. Type 999 instead takes the first kind its record lacks, in
            // the order tavern 9, weapons 8, food 10, mayor 13, ships 11. When all five exist, the
            // random pick stands.
            n = UnityEngine.Random.Range(8, 14);
            if(ot==999)
            {
                if (!RawIslandData[_index][6].Contains("tavern"))
                {
                    n = 9;
                }
                else if (!RawIslandData[_index][6].Contains("weapons"))
                {
                    n = 8;
                }
                else if (!RawIslandData[_index][6].Contains("food"))
                {
                    n = 10;
                }
                else if (!RawIslandData[_index][6].Contains("mayor"))
                {
                    n = 13;
                }
                else if (!RawIslandData[_index][6].Contains("ships"))
                {
                    n = 11;
                }
            }
            // Setting q to 50 ends the loop once a shop is placed. A kind already present sets w
            // to 0 instead, which leaves a house with no walls and a zero-width span.
            for (int q = 0; q < MAX_HOUSE; q++)
            {
                // The name appended to entry 6, such as ",weapons", is what stops this kind from
                // being placed again in the same record.
                if (
                 n == 8 && !RawIslandData[_index][6].Contains("weapons")
                    )
                {
                    RawIslandData[_index][6] += ",weapons";
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[n]);
                    tile.transform.parent = this.transform;
                    // The sign goes one column left of the house, at height h - 1 above the ground
                    // offset.
                    tile.transform.position = new Vector3(1 * i - 1, -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, n, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[1]);
                    tile.transform.parent = this.transform;
                    // Decor goes at the house's middle, w / 2 - 0.5, near the ground. The action
                    // tile with the ShopActivator sits about 4 units up at the middle, at z -10.
                    tile.transform.position = new Vector3(1 * i + w / 2f - 0.5f, -he + 0.57f - 0.37f, 0f);
                    AddToRawData(decor, 1, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 0.57f - 0.37f, -10f);
                    AddToRawData(decor, 0, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[actions].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 3.82f + 0.17f, -10f);
                    // The descriptor is set on the live ShopActivator and also saved as data1 (row
                    // field 5) for GenerateIslandMemory.
                    string data = GenerateWeaponShopData();
                    tile.GetComponent<ShopActivator>().data = data;
                    AddToRawData(actions, 0, tile.transform.position, tile.transform.localScale, tile, data, string.Empty, string.Empty, string.Empty, string.Empty);
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Weapon";
                    q = 50;
                }
                else if (n == 9 && !RawIslandData[_index][6].Contains("tavern"))
                {
                    // The tavern is seven columns wider than requested, which also moves its decor
                    // and action tile to the new middle.
                    w = w + 7;
                    RawIslandData[_index][6] += ",tavern";
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[n]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i - 1, -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, n, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    // n is reused as the decor prefab index once the sign is placed.
                    n = 4;
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[n]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f - 0.5f, -he + 0.57f - 0.37f, 0f);
                    AddToRawData(decor, n, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 0.57f - 0.37f, -10f);
                    AddToRawData(decor, 0, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[actions].Prefab[1]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 3.82f + 0.17f, -10f);
                    string data = GenerateTavernData();
                    tile.GetComponent<ShopActivator>().data = data;
                    AddToRawData(actions, 1, tile.transform.position, tile.transform.localScale, tile, data, string.Empty, string.Empty, string.Empty, string.Empty);
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Tavern";
                    q = 50;
                }
                else if (n == 10 && !RawIslandData[_index][6].Contains("food"))
                {
                    RawIslandData[_index][6] += ",food";
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[n]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i - 1, -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, n, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    n = 8;
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[n]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f - 0.5f, -he + 0.57f - 0.37f, 0f);
                    AddToRawData(decor, n, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 0.57f - 0.37f, -10f);
                    AddToRawData(decor, 0, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[actions].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 3.82f + 0.17f, -10f);
                    string data = GenerateFoodShopData();
                    tile.GetComponent<ShopActivator>().data = data;
                    AddToRawData(actions, 0, tile.transform.position, tile.transform.localScale, tile, data, string.Empty, string.Empty, string.Empty, string.Empty);
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Food";
                    q = 50;
                }
                else if (n == 11 && !RawIslandData[_index][6].Contains("ships"))
                {
                    RawIslandData[_index][6] += ",ships";
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[n]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i - 1, -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, n, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    n = 3;
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[n]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f - 0.5f, -he + 0.57f - 0.37f, 0f);
                    AddToRawData(decor, n, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 0.57f - 0.37f, -10f);
                    AddToRawData(decor, 0, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[actions].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 3.82f + 0.17f, -10f);
                    string data = GenerateShipShopData();
                    tile.GetComponent<ShopActivator>().data = data;
                    AddToRawData(actions, 0, tile.transform.position, tile.transform.localScale, tile, data, string.Empty, string.Empty, string.Empty, string.Empty);
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Ship";
                    q = 50;
                }
                else if (n == 12 && !RawIslandData[_index][6].Contains("goods"))
                {
                    RawIslandData[_index][6] += ",goods";
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[n]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i - 1, -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, n, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    n = 2;
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[n]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f - 0.5f, -he + 0.57f - 0.37f, 0f);
                    AddToRawData(decor, n, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 0.57f - 0.37f, -10f);
                    AddToRawData(decor, 0, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[actions].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 3.82f + 0.17f, -10f);
                    string data = GenerateGoodsShopData();
                    tile.GetComponent<ShopActivator>().data = data;
                    AddToRawData(actions, 0, tile.transform.position, tile.transform.localScale, tile, data, string.Empty, string.Empty, string.Empty, string.Empty);
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Goods";
                    q = 50;
                }
                else if (n == 13 && !RawIslandData[_index][6].Contains("mayor"))
                {
                    RawIslandData[_index][6] += ",mayor";
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[n]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i - 1, -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, n, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    n = 5;
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[n]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f - 0.5f, -he + 0.57f - 0.37f, 0f);
                    AddToRawData(decor, n, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 0.57f - 0.37f, -10f);
                    AddToRawData(decor, 0, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[actions].Prefab[0]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f, -he + 3.82f + 0.17f, -10f);
                    string data = GeneratePassivesShopData();
                    tile.GetComponent<ShopActivator>().data = data;
                    AddToRawData(actions, 0, tile.transform.position, tile.transform.localScale, tile, data, string.Empty, string.Empty, string.Empty, string.Empty);
                    househelper.HouseType[househelper.HouseType.Count - 1] = "Mayor";
                    q = 50;
                }
                else if (n == 15 && !RawIslandData[_index][6].Contains("wanted"))
                {
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[7]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f - 0.5f, -he + 0.57f - 0.37f, 0f);
                    AddToRawData(decor, 7, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    w = 0;
                    q = 50;
                }
                else if (n == 16 && !RawIslandData[_index][6].Contains("garrison"))
                {
                    RawIslandData[_index][6] += ",garrison";
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[14]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i - 1, -he + (h - 1) - 0.37f, 4.5f);
                    AddToRawData(village, 14, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[9]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f - 0.5f, -he + 0.57f - 0.37f, 0f);
                    AddToRawData(decor, 9, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    q = 5;
                }
                else if (n == 14 && !RawIslandData[_index][6].Contains("papers"))
                {
                    tile = (GameObject)GameObject.Instantiate(this.IslandTile[decor].Prefab[6]);
                    tile.transform.parent = this.transform;
                    tile.transform.position = new Vector3(1 * i + w / 2f - 0.5f, -he + 0.57f - 0.37f, 0f);
                    AddToRawData(decor, 6, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    w = 0;
                    q = 50;
                }
                else
                {
                    w = 0;
                }
                
            }
        }
        // The span is recorded after w is final, so a house whose w was zeroed has equal edges.
        // SpawnIslandPirates places its merchant at the middle of the span either way.
        househelper.Location_A.Add(new Vector3(1 * i, -he + 1f - 0.37f,0f));
        househelper.Location_B.Add(new Vector3(1 * i + w,  -he + 1f - 0.37f, 0f));
        // Fills the w × h wall grid for towns. Interior columns below the top row use prefab 1 +
        // offset. The two side columns in the bottom two rows use the narrow prefab 2 + offset at
        // 0.25 x-scale; the left one is turned 180°, and both are shifted 0.25 inward. Every other
        // cell uses prefab 0 + offset. For w = 8 and h = 5 that is 24, 4 and 12 tiles.
        for (int ix = 0; ix < w; ix++) {
            for (int h2 = 0; h2 < h; h2++) {
                if (ot == 1 || ot == 999) {
                    if ((h2 == 0 && (ix != 0 && (ix + 1) != w)) || (ix != 0 && (ix + 1) != w && ((h2 + 1) != h))) {
                        tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[1 + type]);
                        tile.transform.parent = this.transform;
                        tile.transform.position = new Vector3(1 * i + ix, -he + (h2 + 1) - 0.37f, 4.5f);
                        tile.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        AddToRawData(village, 1 + type, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                    else if ((
                        (ix == 0) && ((h2 == 1))
                        || ((ix + 1) == w) && ((h2 == 1))
                        || (ix == 0) && ((h2 == 0))
                        || ((ix + 1) == w) && ((h2 == 0))
                        )
                       ) {
                        tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[2 + type]);
                        tile.transform.parent = this.transform;
                        tile.transform.position = new Vector3(1 * i + ix, -he + (h2 + 1) - 0.37f, 4.5f);
                        if (ix == 0) {
                            tile.transform.Rotate(new Vector3(0, 1, 0), 180, Space.Self);
                            tile.transform.position += new Vector3(0.25f, 0, 0);
                        }
                        else {
                            tile.transform.position -= new Vector3(0.25f, 0, 0);
                        }
                        tile.transform.localScale = new Vector3(0.25f, 0.5f, 0.5f);
                        AddToRawData(village, 2 + type, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                    else {
                        tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[0 + type]);
                        tile.transform.parent = this.transform;
                        tile.transform.position = new Vector3(1 * i + ix, -he + (h2 + 1) - 0.37f, 4.5f);
                        tile.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        AddToRawData(village, 0 + type, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                }
                else if (ot == 2) {
                    if ((h2 == 0 && (ix != 0 && (ix + 1) != w)) || (ix != 0 && (ix + 1) != w && ((h2 + 1) != h))) {
                        tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[1 + type]);
                        tile.transform.parent = this.transform;
                        tile.transform.position = new Vector3(1 * i + ix, -he + (h2 + 1) - 0.37f, 4.5f);
                        tile.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        AddToRawData(village, 1 + type, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                    else if ((
                        (ix == 0) && ((h2 == 1))
                        || ((ix + 1) == w) && ((h2 == 1))
                        || (ix == 0) && ((h2 == 0))
                        || ((ix + 1) == w) && ((h2 == 0))
                        )
                       ) {
                        tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[2 + type]);
                        tile.transform.parent = this.transform;
                        tile.transform.position = new Vector3(1 * i + ix, -he + (h2 + 1) - 0.37f, 4.5f);
                        if (ix == 0) {
                            tile.transform.Rotate(new Vector3(0, 1, 0), 180, Space.Self);
                            tile.transform.position += new Vector3(0.25f, 0, 0);
                        }
                        else {
                            tile.transform.position -= new Vector3(0.25f, 0, 0);
                        }
                        tile.transform.localScale = new Vector3(0.25f, 0.5f, 0.5f);
                        AddToRawData(village, 2 + type, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                    else if (((h2 + 1) != h && ix != 0) ||
                        (((h2 + 1) != h && (ix + 1) != w) ||
                        (ix != 0 && (ix + 1) != w))) {
                        tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[0 + type]);
                        tile.transform.parent = this.transform;
                        tile.transform.position = new Vector3(1 * i + ix, -he + (h2 + 1) - 0.37f, 4.5f);
                        tile.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        AddToRawData(village, 0 + type, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }

                    if (((h2 + 1) != h) && ix == 1 && (h2 + 2) == h ||
                        ((h2 + 1) != h) && (h2 + 2) == h && ix == (w - 2)) {
                        tile = (GameObject)GameObject.Instantiate(this.IslandTile[village].Prefab[0 + type]);
                        tile.transform.parent = this.transform;
                        tile.transform.position = new Vector3(1 * i + ix, -he + (h2 + 1) - 0.37f, 4.4f);
                        tile.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        AddToRawData(village, 0 + type, tile.transform.position, tile.transform.localScale, tile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                }
            }
        }
        // Returns the final width: 0 when a town house got no shop, and w + 7 for a tavern.
        return (w);
    }

    /// <summary>
    /// Drops every blueprint in entry 3 of the current record whose text contains _name anywhere,
    /// then rebuilds the "?"-terminated list. "A?B?" without A becomes "B?". When fewer than two
    /// characters remain, entry 3 goes back to "empty".
    /// </summary>
    internal void RemovePirateFromIslandRegistery(string _name)
    {
        string modified = string.Empty;
        string[] new_data = RawIslandData[index][3].Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < new_data.Length; i++)
        {
            if (!new_data[i].Contains(_name))
            {
                modified += new_data[i] + "?";
            }
        }
        if (modified.Length < 2)
        {
            modified = "empty";
        }
        RawIslandData[index][3] = modified;
    }

    /// <summary>
    /// With memory, each "?"-separated blueprint in entry 3 is handed to STATE.LoadPirate. Without
    /// memory, outside the arena, every house in househelper gets a merchant bound to its middle
    /// with range 1. Taverns add 8–14 recruits and weapon shops 0–2 citizens.
    /// </summary>
    internal void SpawnIslandPirates(bool memory)
    {
        string data_block = string.Empty;
        Pirate p;
        if (memory)
        {
           string[] new_data = RawIslandData[index][3].Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries);
           for(int i=0;i<new_data.Length;i++)
           {
                STATE.instance.LoadPirate(new_data[i], "&");
           }
            
        }
        else {
            if (STATE.instance.HOST_ADRESS == "arena")
            {
                return;
            }
            for (int i = 0; i < househelper.HouseType.Count; i++) {
                float m = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
                // Middle of the house span is A.x + (B.x - A.x) / 2, so a house from x 20 to 28
                // gets its merchant at 24, one unit above its base.
                Vector3 pos = new Vector3((househelper.Location_A[i].x + (househelper.Location_B[i].x - househelper.Location_A[i].x) / 2), househelper.Location_A[i].y + 1, m);
                p = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 1, pos, true);
                p.prefab.rigidbody.useGravity = false;
                p.STATS.BOUNDTO = pos;
                p.STATS.BOUNDTO_RANGE = 1;
                p.STATS.ABILITY1 = "Merchant";
                p.STATS.ABILITY2 = househelper.HouseType[i];
                data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
                if (househelper.HouseType[i] == "Tavern") {
                    // Range(8, 15) is drawn once, before the loop. The first TavernClass.Count
                    // recruits take the listed classes in order, and random classes fill the rest.
                    int maxx = UnityEngine.Random.Range(8, 15);
                    for (int x = 0; x < maxx; x++)
                    {
                        int Class = 0;
                        if (x < Engine.instance.TavernClass.Count) {
                            Class =  Engine.instance.TavernClass[x];
                        }
                        else
                        {
                            Class =Engine.instance.TavernClass[UnityEngine.Random.Range(0, Engine.instance.TavernClass.Count)];
                        }

                        // One recruit in ten uses the female name list and AddCrew kind 12.
                        if (UnityEngine.Random.Range(0, 10) == 1)
                        {
                            p = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomNameFemale(), 12, 3, pos + new Vector3(UnityEngine.Random.Range(-1f*7, 1f * 7), 0, 0), true);
                        } else
                        {
                            p = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 3, pos + new Vector3(UnityEngine.Random.Range(-1f*7, 1f * 7), 0, 0), true);
                        }
                        p.prefab.rigidbody.useGravity = false;
                        p.STATS.BOUNDTO_RANGE =15;
                        p.STATS.BOUNDTO = pos;
                        p.STATS.BASE_GROUP = Class;
                        // Hire cost is twice EXP() plus 100 per ability. An EXP() of 150 with two
                        // abilities gives 500.
                        p.STATS.SALARY = (int)(p.STATS.EXP() *2)+p.STATS.ABILITIES.Count*100;
                        data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
                    }
                }else if (househelper.HouseType[i] == "Weapon")
                {
                    // Range(0, 3) is drawn once, giving zero to two citizens.
                    int maxx = UnityEngine.Random.Range(0, 3);
                    for (int x = 0; x < maxx; x++)
                    {
                        int Class = 2;
                        p = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 1, pos + new Vector3(UnityEngine.Random.Range(-1f*7, 1f * 7), 0, 0), true);
                        p.prefab.rigidbody.useGravity = false;
                        p.STATS.BOUNDTO_RANGE = 1;
                        p.STATS.BOUNDTO = pos;
                        p.STATS.BASE_GROUP = Class;
                        p.STATS.ABILITY1 = "Citizen";
                        p.STATS.ABILITY2 = "Weapon";
                        data_block += STATE.instance.GeneratePirateBlueprint(p, "&") + "?";
                    }
                }
            }
            // Only this path writes to entry 3. Reloading from memory leaves entry 3 unchanged.
            RawIslandData[index][3] += data_block;
        }
    }

    /// <summary>
    /// Wipes every saved place, destroys all children and loaded tiles, and clears Equips.ITEMS
    /// before a new game starts.
    /// </summary>
    public void CleanGameStateForNewGame()
    {
        RawIslandData.Clear();
        foreach (Transform child in this.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        for (int i = 0; i < instance.LoadedTiles.size; i++)
        {
            GameObject.Destroy(instance.LoadedTiles[i]);
        }
        instance.LoadedTiles.Clear();
        Engine.instance.Equips.ITEMS.Clear();
    }

    /// <summary>
    /// Picks the looping track at most every 0.2 seconds, only outside the menu and while the fader
    /// is fully transparent. The order is: battle_1 while both our ship and the enemy have hp above
    /// 0 outside the arena; island_night at night; then sail and gulls at index 0; otherwise the
    /// clip named in entry 2. Each branch restarts its track only when it is not already playing.
    /// </summary>
    public void UpdateMusic() {
        if(!menu && UpdateMusicDelay<Time.time && STATE.instance.FaderTweener.alpha == 0)
        {
            UpdateMusicDelay = Time.time + 0.2f;
            if (Engine.instance.OurShipDATA.enhp > 0f && Engine.instance.OurShipDATA.ourhp > 0f && STATE.instance.HOST_ADRESS != "arena")
            {
                if (!SFX.instance.IsPlaying("battle_1"))
                {
                    SFX.instance.StopClipLoop();
                    SFX.instance.PlaySound("battle_1", true, Vector3.zero);
                }
            }
            else if (Simulation.instance.night && index != 0)
            {
                // The night branch requires index != 0, so nights at index 0 fall through to the
                // sail and gulls branch.
                if (!SFX.instance.IsPlaying("island_night"))
                {
                    SFX.instance.StopClipLoop();
                    SFX.instance.PlaySound("island_night", true, Vector3.zero);
                }
            }
            else if (instance.RawIslandData.size > index)
            {
                if (index == 0)
                {
                    // The size check guards the entry reads below. At index 0 it only gates
                    // starting the gulls loop.
                    if (instance.RawIslandData[index].size > 2 && !SFX.instance.IsPlaying("gulls"))
                    {
                        SFX.instance.StopClipLoop();
                        SFX.instance.PlaySound2("sail", true, Vector3.zero, UnityEngine.Random.Range(0.7f, 1f));
                        SFX.instance.PlaySound("gulls", true, Vector3.zero);
                    }
                }
                else if (instance.RawIslandData[index].size > 2 && !SFX.instance.IsPlaying(instance.RawIslandData[index][2]))
                {
                    SFX.instance.StopClipLoop();
                    SFX.instance.PlaySound2(instance.RawIslandData[index][2], true, Vector3.zero, UnityEngine.Random.Range(0.7f, 1f));
                }
            }
        }
        
    }

}
