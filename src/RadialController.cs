/*
 * Drives a radial command menu and carries out the chosen crew commands. Menu groups are hidden by
 * moving their local position far away and shown by moving them back to the origin, with their
 * TweenColor children restarted. OPEN looks at the pressed button's name and either runs a command
 * method or shows the command category with the same name. The commands read and change shared
 * state on Engine.instance (crew, selected pirate, mouse position, layer masks),
 * PauseMenu.instance, ShipLibrary.instance, STATE.instance and Simulation.instance. Moves and
 * grapples are handed to per-crew coroutines, which wait a short random delay and check morale
 * before acting.
 */
using System.Collections.Generic;
using UnityEngine;

public class RadialController : MonoBehaviour
{
    public GameObject MainCategory; // the gameobject that contains the different options
    public List<GameObject> CommandsCategories; // the gameobjects that belong to different categories
    /// <summary>
    /// Time.time before which COMMAND_SAIL does nothing beyond its pause and camera pan; it is set
    /// 2 seconds ahead when the checks pass and 10 seconds ahead when sailing starts.
    /// </summary>
    private float sail_delay = 0f;

    internal float shout_distance = 15f;

    private void Start()
    {
    }

    /// <summary>
    /// Puts the menu back in its closed state: every command category is parked far off-screen and
    /// the main category returns to the origin. Unlike MAIN, it replays no tweens.
    /// </summary>
    public void CloseRadial()
    {
        for (var index = 0; index < CommandsCategories.Count; index++)
        {
            CommandsCategories[index].transform.localPosition = new Vector3(100000f, 100000f, 100000f);
        }

        MainCategory.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    /// <summary>
    /// Shows the main category as the starting menu, with every command category parked off-screen
    /// first so only one group is visible.
    /// </summary>
    public void MAIN(Transform caller)
    {
        // Close all commands categories
        for (var index = 0; index < CommandsCategories.Count; index++)
        {
            CommandsCategories[index].transform.localPosition = new Vector3(100000f, 100000f, 100000f);
        }

        // Open the main category
        MainCategory.transform.localPosition = new Vector3(0f, 0f, 0f);

        // Play animation on all tweens from the main category
        var tweens = MainCategory.GetComponentsInChildren<TweenColor>();

        // Each tween is enabled and reset before Play, so the colour animation starts over each
        // time the menu opens instead of going on from where it last stopped.
        for (var i = 0; i < tweens.Length; i++)
        {
            tweens[i].enabled = true;
            tweens[i].Reset();
            tweens[i].Play(true);
        }
    }

    /// <summary>
    /// Handles a radial button press. The main category is hidden in every case, then the button's
    /// name picks either a command to run now or a sub-category to show.
    /// </summary>
    public void OPEN(Transform caller)
    {
        Debug.Log("open:" + caller.name);

        switch (caller.name)
        {
            case "GRAPPLE":
                MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f); // hide the main category
                // Index -1 makes COMMAND_GRAPPLE order every friendly except the selected pirate,
                // rather than one given crew member.
                COMMAND_GRAPPLE(Engine.instance.mouseposition, -1); // call the function to grapple
                break;

            case "SAIL":
                MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f); // hide the main category
                COMMAND_SAIL(); // call the function to set sail
                break;

            case "俘虏":
                MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f); // hide the main category
                COMMAND_CAPTURE(); // call the function to capture the enemy ship
                break;

            case "掠夺":
                MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f); // hide the main category
                COMMAND_PLUNDER(); // call the function to plunder the enemy ship
                break;

            // This button only hides the main category and starts no command.
            case "CHEST":
                MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f); // hide the main category
                break;

            case "训诫":
                MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f); // hide the main category
                COMMAND_REPRIMAND(); // call the function to reprimand
                break;

            case "敌对":
                MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f); // hide the main category
                COMMAND_ATTACK(); // call the function to make a unit hostile
                break;

            // Any other name is treated as a category name. Every CommandsCategories entry whose
            // transform name equals the button name is shown and animated; if none matches, the
            // menu is left fully hidden.
            default:
                MainCategory.transform.localPosition = new Vector3(10000f, 10000f, 10000f); // hide the main category

                // show the relevant command category and play its animation
                for (var i = 0; i < CommandsCategories.Count; i++)
                {
                    if (CommandsCategories[i].transform.name == caller.name)
                    {
                        CommandsCategories[i].transform.localPosition = new Vector3(0f, 0f, 0f); // show the category
                        var tweens = CommandsCategories[i].GetComponentsInChildren<TweenColor>();

                        for (var j = 0; j < tweens.Length; j++)
                        {
                            tweens[j].enabled = true;
                            tweens[j].Reset();
                            tweens[j].Play(true);
                        }
                    }
                }

                break;
        }
    }

    #region COMMANDS

    /// <summary>
    /// Captures the encountered ship only when no crew member is on another team, the enemies
    /// counter is zero and ShipLibrary still holds items. The selected pirate then speaks a random
    /// capture line and STATE.instance does the capture.
    /// </summary>
    public void COMMAND_CAPTURE()
    {
        for (var index = 0; index < Engine.instance.OurShipDATA.Crew.size; index++)
        {
            if (Engine.instance.OurShipDATA.Crew[index].STATS.TEAM != 0) return; // check if there are any enemies left on the ship, if so, do nothing
        }

        // stop if a pirate is selected but has no transform
        if (Engine.instance.selected_pirate != -1
            && Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform == null)
        { return; }

        if (Engine.instance.OurShipDATA.enemies == 0
            && ShipLibrary.instance.ITEMS.Count > 0)
        {
            Debug.Log("占领敌方船只");
            var pirate = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
            // Random.Range with int bounds excludes the upper bound, so the index covers every
            // message from 0 to Count - 1; the other message picks below work the same way.
            pirate.Talk(Engine.instance.LIBRARY.CaptureMessages[Random.Range(0, Engine.instance.LIBRARY.CaptureMessages.Count)], 15f, 30f);
            STATE.instance.CaptureShip();
        }
    }

    /// <summary>
    /// Sends friendlies to grapple toward the point pos. With indexer -1 (radial use), every
    /// friendly except the selected pirate is considered, and each can refuse because of its
    /// tactic. With indexer set to a crew index, only that friendly is considered and the tactic
    /// check is skipped.
    /// </summary>
    public void COMMAND_GRAPPLE(Vector3 pos, int indexer)
    {
        // The point is kept on PauseMenu.instance.initial_radial, which COMMAND_ATTACK and
        // COMMAND_REPRIMAND also use for their effect position.
        PauseMenu.instance.initial_radial = pos;
        var hit = new RaycastHit();
        // Casts straight down from 100 units above the point at z 0, first against the block layer
        // and, if that misses, against the village layer.
        Physics.Raycast(new Vector3(PauseMenu.instance.initial_radial.x, PauseMenu.instance.initial_radial.y + 100f, 0f), -Vector3.up, out hit, Mathf.Infinity, Engine.instance.blocklayermask);

        if (hit.collider == null)
        {
            Physics.Raycast(new Vector3(PauseMenu.instance.initial_radial.x, PauseMenu.instance.initial_radial.y + 100f, 0f), -Vector3.up, out hit, Mathf.Infinity, Engine.instance.villagelayermask);
        }

        if (hit.collider == null) return; // return if nothing is hit

        var islandFound = false;
        // i holds the parent of the hit object. It is set to null when that parent is the
        // IslandGenerator transform or a direct child of it, so a non-null i means the hit object
        // sits in some other hierarchy.
        var i = hit.collider.transform.parent;

        if (i == IslandGenerator.instance.transform)
        {
            i = null;
        }
        else if (i.transform.parent == IslandGenerator.instance.transform)
        {
            i = null;
        }

        for (var index = 0; index < Engine.instance.OurShipDATA.Crew.size; index++)
        {
            // && binds tighter than ||, so a crew member is kept either when it is a friendly
            // other than the selected pirate under radial use, or when it is the friendly whose
            // index equals indexer. Example: indexer 2 keeps only crew 2, and only if its TEAM is
            // 0.
            if (!(index != Engine.instance.selected_pirate
                    && Engine.instance.OurShipDATA.Crew[index].STATS.TEAM == 0
                    && indexer == -1 // command use through the radials: every other friendly
                || indexer == index && Engine.instance.OurShipDATA.Crew[index].STATS.TEAM == 0)) // command use through the context: the given friendly
            {
                continue;
            }

            var instancePosition = new Vector3(
                Engine.instance.OurShipDATA.Crew[index].prefab.transform.position.x,
                Engine.instance.OurShipDATA.Crew[index].prefab.transform.position.y,
                PauseMenu.instance.initial_radial.z);

            if (i == Engine.instance.OurShipDATA.Crew[index].prefab.transform.parent
                || i == Engine.instance.OurShipDATA.Crew[index].prefab.transform.parent)
            {
                // if the hit collider's parent is the parent of the instance skip the command execution
                continue;
            }

            // Reads as (AI_GRAPPLE 0, radial use and i null) or (AI_GRAPPLE 0, radial use and an
            // encounter active). A friendly matching either case says it refuses instead of
            // grappling.
            if (Engine.instance.OurShipDATA.Crew[index].STATS.AI_GRAPPLE == 0 &&
                indexer == -1
                && i == null || Engine.instance.OurShipDATA.Crew[index].STATS.AI_GRAPPLE == 0
                && indexer == -1 && ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1)
            {
                Engine.instance.OurShipDATA.Crew[index].Talk("[FF5555]战术[-] 不使用抓钩", 15f, 30f);
                continue;
            }

            // Each chosen friendly gets its own coroutine, with the morale check turned on.
            StartCoroutine(GrappleInitiator(index, false));
        }
    }

    /// <summary>
    /// Targets whoever stands within 1 unit in both x and y of the mouse point. The first
    /// non-friendly found is made hostile with true and becomes the target; only if none is found
    /// is a friendly outside group 10 made hostile with false.
    /// </summary>
    public void COMMAND_ATTACK()
    {
        PauseMenu.instance.initial_radial = Engine.instance.mouseposition;
        var pirate = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
        pirate.Talk(Engine.instance.LIBRARY.CombatMessages[Random.Range(0, Engine.instance.LIBRARY.CombatMessages.Count)], 15f, 30f); // make him speak

        Engine.instance.OtherEffect(PauseMenu.instance.initial_radial + new Vector3(0f, 0f, -3f), 18); // do a visual effect for the command

        // Clears the press timer and parks the radial overlay off-screen, which closes the radial
        // after the command.
        PauseMenu.instance.pressed = 0f;
        Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f);
        var islandFound = false;
        Pirate targetPirate = null;

        if (!islandFound)
        {
            for (var i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
            {
                if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
                {
                    continue; // skip if the crew member is a friendly
                }

                // Distance is tested per axis, not as a radius. Example: point (5, 3) and crew at
                // (5.4, 2.2) give 0.4 and 0.8, both under 1, so this crew member matches; the
                // first match in crew order wins.
                if (Mathf.Abs(PauseMenu.instance.initial_radial.x - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x) < 1f
                    && Mathf.Abs(PauseMenu.instance.initial_radial.y - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y) < 1f)
                {
                    Engine.instance.OurShipDATA.Crew[i].MakeHostile(true); // make them hostile

                    targetPirate = Engine.instance.OurShipDATA.Crew[i];

                    break; // end the loop if the target is found
                }
            }
        }

        // When the target has ANIMAL 2, every friendly outside group 10 gets it as TARGET;
        // otherwise no targets are assigned here.
        if (targetPirate != null
            && targetPirate.STATS.ANIMAL == 2) // if the target's ANIMAL value is 2
        {
            for (var i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
            {
                // check all allies and set their target
                if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0
                    && Engine.instance.OurShipDATA.Crew[i].STATS.GROUP != 10)
                {
                    Engine.instance.OurShipDATA.Crew[i].STATS.TARGET = targetPirate;
                }
            }
        }

        if (targetPirate != null) return; // an enemy target was found, so no friendly is made hostile

        for (var i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0
                && Engine.instance.OurShipDATA.Crew[i].STATS.GROUP != 10)
            {
                if (Mathf.Abs(PauseMenu.instance.initial_radial.x - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x) < 1f
                    && Mathf.Abs(PauseMenu.instance.initial_radial.y - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y) < 1f)
                {
                    Engine.instance.OurShipDATA.Crew[i].MakeHostile(false); // make them hostile
                    islandFound = true;

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Plays a random reprimand line and the effect at the last stored radial point, then closes
    /// the radial overlay; no crew state is changed.
    /// </summary>
    public void COMMAND_REPRIMAND()
    {
        var pirate = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
        pirate.Talk(Engine.instance.LIBRARY.ReprimandMessages[Random.Range(0, Engine.instance.LIBRARY.ReprimandMessages.Count)], 15f, 30f); // make him speak

        Engine.instance.OtherEffect(PauseMenu.instance.initial_radial + new Vector3(0f, 0f, -3f), 18); // do a visual effect for the command

        PauseMenu.instance.pressed = 0f;
        Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f);
    }

    /// <summary>
    /// Orders every friendly except the selected pirate toward pos, after snapping the point first
    /// to the ground and then to a walkable pathfinding node.
    /// </summary>
    public void COMMAND_MOVE(Vector3 pos)
    {
        var pirate = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
        pirate.Talk(Engine.instance.LIBRARY.OrderMessages[Random.Range(0, Engine.instance.LIBRARY.OrderMessages.Count)], 15f, 30f); // make him speak

        var newPos = new Vector3(pos.x, pos.y, 0f);
        RaycastHit hit;

        // Casts down 200 units from 0.5 above the point, village layer first and then block layer.
        // A hit lifts the target to 1 unit above the surface; a miss keeps the raw point.
        if (Physics.Raycast(newPos + new Vector3(0f, 0.5f, 0f), -Vector3.up, out hit, 200f, Engine.instance.villagelayermask))
        {
            newPos = hit.point + new Vector3(0f, 1f, 0f);
        }
        else if (Physics.Raycast(newPos + new Vector3(0f, 0.5f, 0f), -Vector3.up, out hit, 200f, Engine.instance.blocklayermask))
        {
            newPos = hit.point + new Vector3(0f, 1f, 0f);
        }

        newPos = new Vector3(newPos.x, newPos.y, 0f);

        // Probes vertical offsets i / 4 for i from -5 to 4, that is -1.25 to 1.0 in steps of 0.25,
        // and moves to the first walkable one. If none is walkable, or the selected pirate is
        // taking damage, the point stays unchanged.
        for (var i = -5; i < 5; i++)
        {
            if (AstarPath.active.GetNearest(newPos + new Vector3(0f, i / 4f, 0f)).node.walkable
                && !pirate.STATS.TakingDamage)
            {
                newPos += new Vector3(0f, i / 4f, 0f); // shift the new position to the first walkable offset
                break;
            }
        }

        for (var j = 0; j < Engine.instance.OurShipDATA.Crew.size; j++)
        {
            if (j == Engine.instance.selected_pirate
                || Engine.instance.OurShipDATA.Crew[j].STATS.TEAM != 0)
            {
                continue;
            }

            // A friendly with AI_MOVE 0 refuses and says so. The others have their simulation
            // blocked for 60 seconds and their simulation target cleared before their move
            // coroutine starts.
            if (Engine.instance.OurShipDATA.Crew[j].STATS.AI_MOVE == 0)
            {
                Engine.instance.OurShipDATA.Crew[j].Talk("[FF5555]战术[-] 不移动", 15f, 30f);
            }
            else
            {
                Engine.instance.OurShipDATA.Crew[j].blocksimulation = Time.time + 60f;
                Engine.instance.OurShipDATA.Crew[j].SimulationTarget = null;

                StartCoroutine(MoveInitiator(j, newPos));
            }
        }
    }

    /// <summary>
    /// Loots the encountered ship: gold and random tile items go to our ship, the ship's item
    /// objects are loosened with physics or destroyed, and chests are removed.
    /// </summary>
    public void COMMAND_PLUNDER()
    {
        // The int Random.Range excludes 12, so the base is 90, 100 or 110 gold.
        var totalPlunder = Random.Range(9, 12) * 10;

        foreach (var i in Engine.instance.OurShipDATA.Crew)
        {
            // Any crew member whose prefab is not parented to our ship stops the plunder.
            if (i.prefab.transform.parent != Engine.instance.OurShipDATA.transform)
            {
                Debug.Log("ship still has hostiles");

                return;
            }
        }

        var itemCount = 0; // initialize item count

        // ShipLibrary.ITEMS is cleared at the end, so a second plunder of the same ship finds it
        // empty and does nothing.
        if (Engine.instance.OurShipDATA.enemies == 0
            && ShipLibrary.instance.ITEMS.Count > 0)
        {
            foreach (var i in Engine.instance.OurShipDATA.Crew)
            {
                if (i.STATS.TEAM != 0)
                {
                    continue; // skip if the crew member is an enemy
                }

                // The bonus is taken from the running total, so friendlies compound. Example: base
                // 100 and two friendlies at level 2. The first adds (int)(2 * 5 / 100 * 100) = 10,
                // giving 110; the second adds 11, giving 121.
                totalPlunder += (int)(i.STATS.GetSkillLV("船只掠夺") * 5f / 100f * totalPlunder);

                i.STATS.AddSkillXP("船只掠夺", 100);
            }

            // Adds 40 or 50 renown.
            STATE.instance.Renown += Random.Range(4, 6) * 10;

            var pirate = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
            pirate.Talk(Engine.instance.LIBRARY.PlunderMessages[Random.Range(0, Engine.instance.LIBRARY.PlunderMessages.Count)], 15f, 30f); // make him speak

            var loot = new List<Vector3>();

            for (var i = 0; i < ShipLibrary.instance.ITEMS.Count; i++)
            {
                // Values run from 0 to 2, so each item has a one in three chance to be taken.
                if (Random.Range(0, 3) == 1)
                {
                    itemCount++; // increment item count for each item with 33% chance

                    var itemFound = false;

                    // A matching tile stack already in our inventory gains one; otherwise a new
                    // stack of one is added below.
                    for (var j = 0; j < Engine.instance.OurShipDATA.ITEMS.size; j++)
                    {
                        if (Engine.instance.OurShipDATA.ITEMS[j].index == ShipLibrary.instance.ITEMS[i].TILE_INDEX
                            && Engine.instance.OurShipDATA.ITEMS[j].category == "tiles")
                        {
                            Simulation.instance.AddAccuire(string.Concat(new object[]{"+[ff7777]", 1, "[-] ", Engine.instance.Tiles[Engine.instance.OurShipDATA.ITEMS[j].index].NAME, string.Empty})); // add item to simulation accumulator

                            Engine.instance.OurShipDATA.ITEMS[j].amount++; // increment amount of the item in possession

                            itemFound = true;

                            break;
                        }
                    }

                    if (!itemFound)
                    {
                        Simulation.instance.AddAccuire(string.Concat(new object[]{"+[ff7777]", 1, "[-] ", Engine.instance.Tiles[ShipLibrary.instance.ITEMS[i].TILE_INDEX].NAME, string.Empty})); // add new item to simulation accumulator

                        var itemToAdd = new Item();
                        itemToAdd.index = ShipLibrary.instance.ITEMS[i].TILE_INDEX; // set the index of the item
                        itemToAdd.category = "tiles"; // set the category of the item
                        itemToAdd.amount = 1; // initialize amount to 1

                        Engine.instance.OurShipDATA.ITEMS.Add(itemToAdd);
                    }
                }

                // Values run from 1 to 4, so there is a one in four chance to keep this item's
                // position for a spawn after the loop.
                if (Random.Range(1, 5) == 3)
                {
                    var lootPosition = ShipLibrary.instance.ITEMS[i].gameObject.transform.position;
                    loot.Add(lootPosition);
                }

                // Every item gets a heavily damped Rigidbody and IfAboveThenSlow, whether or not
                // it was taken.
                ShipLibrary.instance.ITEMS[i].gameObject.AddComponent<Rigidbody>();
                ShipLibrary.instance.ITEMS[i].gameObject.GetComponent<Rigidbody>().drag = 20f;
                ShipLibrary.instance.ITEMS[i].gameObject.AddComponent<IfAboveThenSlow>();

                // Values run from 1 to 3, so one item in three is pushed and destroyed. Unity's
                // Destroy takes effect at the end of the frame, and the position read above is
                // already stored.
                if (Random.Range(1, 4) == 3)
                {
                    ShipLibrary.instance.ITEMS[i].GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0f) * Random.Range(2f, 3f), ForceMode.Impulse); // add force to the item
                    Destroy(ShipLibrary.instance.ITEMS[i].gameObject); // destroy the item after application of force
                }
                else if (ShipLibrary.instance.ITEMS[i].gameObject.GetComponent<Collider>().isTrigger)
                {
                    Destroy(ShipLibrary.instance.ITEMS[i].gameObject.GetComponent<Collider>()); // destroy the collider of the item if it's a trigger
                }
            }

            Simulation.instance.AddAccuire("+[FFFF77]" + totalPlunder + "[-] 金币"); // add gold to simulation accumulator

            // The clear comes after the loop because the loop indexes this list.
            ShipLibrary.instance.ITEMS.Clear(); // clear the list of items

            // Spawns at the positions recorded before the items were destroyed.
            for (var i = 0; i < loot.Count; i++)
            {
                Engine.instance.OurShipDATA.SpawnCannon(loot[i], Vector3.zero, false, 1, 4.5f); // spawn at each loot location
            }

            Engine.instance.OurShipDATA.GOLD += totalPlunder; // add gold to the ship's gold

            Simulation.instance.WriteQuarter("INFO", "PLUNDER1", "+[FFFF55]" + totalPlunder + "[-]金币已获得！"); // write a message that the gold has been acquired
            Simulation.instance.WriteQuarter("INFO", "PLUNDER2", "+[FFFF55]" + itemCount + "[-]部件已获得！"); // write a message that the items have been acquired

            var chestObjects = GameObject.FindGameObjectsWithTag("chest");

            for (var i = 0; i < chestObjects.Length; i++)
            {
                Destroy(chestObjects[i]); // destroy all chest objects
            }
        }
    }

    /// <summary>
    /// Pauses the simulation and pans the camera on every call, then tries to start sailing.
    /// </summary>
    private void COMMAND_SAIL()
    {
        Simulation.instance.PauseManual();
        STATE.instance.PanCamera(true);
        var hit = new RaycastHit();
        var pirate = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];

        // check if the cooldown and other requirements are met for setting sail
        if (sail_delay < Time.time
            && !STATE.instance.story.writing
            && ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1
            && Simulation.instance.SAILING == 0 ||
            sail_delay < Time.time
            && !STATE.instance.story.writing
            && ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1
            && IslandGenerator.instance.index != 0)
        {
            // Reached only after the cooldown has passed, with no story text being written, no
            // ship encounter, and either SAILING 0 or an island index other than 0. This 2 second
            // delay holds even if the checks below fail.
            this.sail_delay = Time.time + 2f; // set cooldown time for next sail command

            // check the ground below the selected pirate
            if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position
                + new Vector3(0f, 100f, 0f), -Vector3.up, out hit, 200f, Engine.instance.blocklayermask))
            {
                // Sailing needs both sail values to be at least 1 and the ship not to be sinking;
                // otherwise the pirate says ActionInfos[0]. If no block surface lies under the
                // pirate, nothing is said.
                if (Simulation.instance.SAIL_x >= 1f
                    && Simulation.instance.SAIL_y >= 1f
                    && !Engine.instance.OurShipDATA.ship_sink)
                {
                    // A successful start lengthens the cooldown to 10 seconds.
                    this.sail_delay = Time.time + 10f; // set cooldown time for next sail command

                    STATE.instance.StartSailBegin(); // start setting sail
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate]
                        .Talk(Engine.instance.LIBRARY.SailMessages[Random.Range(0,
                            Engine.instance.LIBRARY.SailMessages.Count)], 15f, 30f);
                }
                else
                {
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate]
                        .Talk(Engine.instance.LIBRARY.ActionInfos[0], 15f, 30f);
                }
            }
        }
    }

    /// <summary>
    /// Carries out one crew member's move after a short random delay, so the crew do not all react
    /// in the same frame.
    /// </summary>
    private System.Collections.IEnumerator MoveInitiator(int sel, Vector3 pos)
    {
        var failed = false;

        Engine.instance.OurShipDATA.Crew[sel].STATS.talk_target = -1;
        Engine.instance.OtherEffect(Engine.instance.OurShipDATA.Crew[sel].prefab.transform.position + new Vector3(0f, 2f, 0f), 45);
        yield return new WaitForSeconds(Random.Range(0.3f, 0.8f));

        // Morale must be above 30 percent of its maximum. Example: MORALE_MAX 100 and MORALE 30
        // give 30 < 30, which is false, so the order fails and a negative line is spoken.
        if (Engine.instance.OurShipDATA.Crew[sel].STATS.MORALE_MAX * 0.3 < Engine.instance.OurShipDATA.Crew[sel].STATS.MORALE)
        {
        }
        else
        {
            failed = true;
            Engine.instance.OurShipDATA.Crew[sel].Talk(Engine.instance.LIBRARY.NegativeMessages[Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count)], 15f, 30f);
        }

        if (!failed)
        {
            Debug.Log("前往 -> " + new Vector3(pos.x, pos.y, Engine.instance.OurShipDATA.Crew[sel].prefab.transform.position.z));
            // A short grace period, 5 seconds without attacking and 60 seconds of blocked
            // simulation keep the crew member on the ordered path.
            Engine.instance.OurShipDATA.Crew[sel].graceperiod = Time.time + 1f;
            Engine.instance.OurShipDATA.Crew[sel].dontattack = Time.time + 5f;
            Engine.instance.OurShipDATA.Crew[sel].blocksimulation = Time.time + 60f;
            Engine.instance.OurShipDATA.Crew[sel].SimulationTarget = null;
            // The crew member keeps its own z, so only x and y come from pos.
            Engine.instance.OurShipDATA.Crew[sel].GOTO(
                new Vector3(pos.x, pos.y, Engine.instance.OurShipDATA.Crew[sel].prefab.transform.position.z));
        }
    }

    /// <summary>
    /// Starts one crew member's grapple after 0.1 to 0.2 seconds. It fails if a grapple in
    /// Engine.instance.Grapples already drags this member's prefab, or if morale is at or below 30
    /// percent of its maximum, unless ignore_morale is true.
    /// </summary>
    internal System.Collections.IEnumerator GrappleInitiator(int sel, bool ignore_morale)
    {
        yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
        var failed = false;

        for (var i = 0; i < Engine.instance.Grapples.Count; i++)
        {
            if (Engine.instance.Grapples[i].dragwith == Engine.instance.OurShipDATA.Crew[sel].prefab)
            {
                failed = true;
            }
        }

        if (Engine.instance.OurShipDATA.Crew[sel].STATS.MORALE_MAX * 0.3 < Engine.instance.OurShipDATA.Crew[sel].STATS.MORALE || ignore_morale)
        {
        }
        else
        {
            failed = true;
        }

        if (!failed)
        {
            Engine.instance.OurShipDATA.Crew[sel].STATS.talk_target = -1;
            RaycastHit hit;

            // The layer under the crew member picks the direction: over the village layer the
            // member heads to an IslandCenter point, and over the block layer to a ShipCenter
            // point.
            if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[sel].prefab.transform.position + new Vector3(0f, 100f, 0f), -Vector3.up, out hit, Mathf.Infinity, Engine.instance.villagelayermask))
            {
                var ship_center = Engine.instance.OurShipDATA.ShipCenter(0.5f);

                // Vector3.zero serves as the no-result value for these center calls.
                if (ship_center != Vector3.zero)
                {
                    var v = Engine.instance.OurShipDATA.IslandCenter(0.01f);
                    var ship_center2 = Engine.instance.OurShipDATA.IslandCenter(0f);

                    if (ship_center2 != Vector3.zero)
                    {
                        // Tries parameters 0, 0.02 and so on up to 0.28, and moves to the first
                        // point that CanTravelTo accepts.
                        for (var i = 0; i < 15; i++)
                        {
                            ship_center = Engine.instance.OurShipDATA.IslandCenter(0f + i / 50f);

                            if (Engine.instance.OurShipDATA.CanTravelTo(
                                Engine.instance.OurShipDATA.Crew[sel].prefab.transform.position, ship_center))
                            {
                                Engine.instance.OurShipDATA.Crew[sel].blocksimulation = Time.time + 60f;
                                Engine.instance.OurShipDATA.Crew[sel].SimulationTarget = null;
                                Engine.instance.OurShipDATA.Crew[sel].GOTO(ship_center);
                                Engine.instance.OurShipDATA.Crew[sel].goingto = ship_center;
                                Engine.instance.OurShipDATA.Crew[sel].GRAPPLESHOOTLOCATION = ship_center;

                                break;
                            }
                        }
                    }

                    // Set even when none of the tried points was reachable.
                    Engine.instance.OurShipDATA.Crew[sel].GrappleToIsland = Time.time + 60f;
                }
            }
            else if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[sel].prefab.transform.position + new Vector3(0f, 100f, 0f), -Vector3.up, out hit, Mathf.Infinity, Engine.instance.blocklayermask))
            {
                var ship_center2 = Engine.instance.OurShipDATA.IslandCenter(0.0f);
                Debug.Log(ship_center2 + " enemy ship");
                Debug.Log(Engine.instance.OurShipDATA.IslandCenter(0.1f) + " enemy ship");

                if (ship_center2 != Vector3.zero)
                {
                    // Tries ShipCenter from 1.0 down to 0.72 in steps of 0.02; in this branch
                    // GrappleToIsland is set only when a reachable point is found.
                    for (var i = 0; i < 15; i++)
                    {
                        var ship_center = Engine.instance.OurShipDATA.ShipCenter(1f - i / 50f);

                        if (Engine.instance.OurShipDATA.CanTravelTo(
                            Engine.instance.OurShipDATA.Crew[sel].prefab.transform.position, ship_center))
                        {
                            Engine.instance.OurShipDATA.Crew[sel].blocksimulation = Time.time + 60f;
                            Engine.instance.OurShipDATA.Crew[sel].SimulationTarget = null;
                            Engine.instance.OurShipDATA.Crew[sel].GOTO(ship_center);
                            Engine.instance.OurShipDATA.Crew[sel].goingto = ship_center;
                            Engine.instance.OurShipDATA.Crew[sel].GRAPPLESHOOTLOCATION = ship_center;
                            Engine.instance.OurShipDATA.Crew[sel].GrappleToIsland = Time.time + 60f;

                            break;
                        }
                    }
                }
            }
        }
    }

    #endregion
}
