/*
 * Runs the game clock and the crew simulation. A coroutine started in Start ticks every quarter
 * second of scaled time. Each tick advances the minute, derives lighting and the sun and moon
 * positions from the hour, and then walks the crew list to update hunger, morale, healing,
 * experience, combat pairing and ship-item jobs. GetSimulationTarget picks a job item for each
 * pirate in three priority passes, and the Simulation_* helpers carry the job out; the busywith*
 * flags they share are reset for each pirate. Sailing progress, arena waves, dropped-item pickup
 * and the shop pages hang off the same tick. Update restarts the coroutine if it stops stamping
 * its timestamp, ramps Time.timeScale for pause and kill-cam, and opens the shop or tactical
 * overlays through PauseManual.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

/// <summary>
/// A single scene component. Start stores it in the static instance field, which the rest of this
/// class and other code read through Simulation.instance.
/// </summary>
public class Simulation : MonoBehaviour
{
    // SAIL PATH
    internal List<string> SAIL_PATH = new List<string>();
    /// <summary>
    /// Destination coordinates of the voyage. They start at -1, and Sail only completes a leg once
    /// both are at least 1, so a leg can't finish before a destination is set.
    /// </summary>
    internal float SAIL_x = -1;
    internal float SAIL_y = -1;
    /// <summary>
    /// Sail minutes that one leg needs. MINUTES_SAIL_CURRENT counts up toward it each tick and
    /// drops back to 0 when the leg completes.
    /// </summary>
    internal int MINUTES_SAIL = 600;

    // TIME
    internal float gameover = 0f;
    /// <summary>
    /// The clock starts at 24:10 on day 1. Hour 24 matches no lighting band, so the light stays 0
    /// until the first rollover. At minute 60 the hour becomes 25, which is over 23, so it wraps to
    /// 0 and the day becomes 2. Months have 29 days because the day resets once it passes 29, and
    /// there are 12 months.
    /// </summary>
    internal int minute = 10;
    internal int hour = 24;
    internal int day = 1;
    internal int month = 1;
    internal int year = 1;
    /// <summary>
    /// Set in Start before the coroutine begins, because the first coroutine pass runs inside
    /// StartCoroutine and already reads instance (in Sail, for example).
    /// </summary>
    public static Simulation instance;
    /// <summary>
    /// True when this scene only serves as a backdrop. The crew loop, the arena, pause input and
    /// the camera reset are skipped, and comets are drawn far more often.
    /// </summary>
    public bool menu = false;
    public UILabel TIME_LABEL;
    public UILabel DATE_LABEL;

    // INDICATORS

    public GameObject OURCREW_HP;
    /// <summary>
    /// Health bars for the two sides. Each tick their x scale is set to ourhp/ourmaxhp*2000 and
    /// enhp/enmaxhp*2000. Those totals come from OurShipDATA, so the bars show the previous tick's
    /// sums.
    /// </summary>
    public GameObject ENEMYCREW_HP;

    // MAIN SIMULATOR
    internal float rescan = 0f;
    /// <summary>
    /// Reach for most item interactions: a pirate is close enough when within closeby (0.5) in x
    /// and closeby*1.3 (0.65) in y of the item. Some helpers scale it further, such as 0.7 for
    /// cards and training, and 2 and 4 for cleaning.
    /// </summary>
    internal float closeby = 0.5f;
    internal float closeby2 = 0.95f;
    /// <summary>
    /// The sailboost total from the last tick, after its cap of 2. Sail turns it into whole extra
    /// sail minutes.
    /// </summary>
    internal float sail_speed = 0f;
    /// <summary>
    /// The ship's current position in world-map coordinates. Sail updates it when a leg completes
    /// and looks it up against STATE ship locations to trigger encounters.
    /// </summary>
    internal float X = 0f;
    internal float Y = 0f;
    /// <summary>
    /// 0 when the ship is not sailing; otherwise the 1-based index of the current leg in SAIL_PATH.
    /// At sea it drives skill XP, sailing XP gains, wake particles and the progress percentage.
    /// </summary>
    internal int SAILING = 0;
    internal int MINUTES_SAIL_CURRENT = 0;
    /// <summary>
    /// The current ship item's position with the pirate's own z. InnerSimulator rewrites it before
    /// running a pirate's jobs, so it is only valid during that call.
    /// </summary>
    Vector3 item_at_pirate_depth = Vector3.zero;
    /// <summary>
    /// Set at the end of each tick: true when the hour is below 6 or above 20, so 21:00 to 05:59.
    /// </summary>
    internal bool night;
    /// <summary>
    /// Toggled only by PauseManual. While it is true, Update lowers Time.timeScale toward 0, and
    /// some crew logic, such as the shop notice and the char-sheet tween, is skipped.
    /// </summary>
    internal bool pause;

    // COMET
    public GameObject Comet;

    // LIGHT
    public Light2D Sun;
    /// <summary>
    /// Re-aimed every tick from the current local position to a point on an ellipse computed from
    /// the clock, so the motion stays continuous even if the previous tween hasn't finished.
    /// </summary>
    public TweenPosition SunTween;
    public TweenPosition MoonTween;
    public Light2D Moon;
    public Light2D SunLight;


    // CLOUDS
    public ParticleSystem Clouds;
    /// <summary>
    /// Their tint alpha is scaled each tick by the daylight value, starting from the base colours
    /// cached in Start.
    /// </summary>
    public ParticleSystem Stars;
    public GameObject Night;
    /// <summary>
    /// Base tint colours read once in Start. Each tick multiplies these originals rather than the
    /// live material colours, so the alpha scaling never compounds from tick to tick.
    /// </summary>
    private Color alphacloud;
    private Color alphaStars;
    private Color alphanight;

    /// <summary>
    /// The sun light's colour and radius as found at Start, kept for code that restores the default
    /// daylight look.
    /// </summary>
    internal Color defaultdaycolor;
    internal float defaultcolorradius;

    /// <summary>
    /// Per-pirate job locks, reset just before each pirate's simulation target is processed.
    /// Helpers that test busywithaction skip once an earlier helper in the same pass has set it. If
    /// busywithcombataction is set, the pirate drops its melee target and holds position for that
    /// tick.
    /// </summary>
    bool busywithaction = false;
    bool busywithcombataction = false;
    bool busywithfoodaction = false;

    // HELPERS
    private float simulationrunning = Time.time;
    /// <summary>
    /// Time.time cached by Update each frame. The coroutine copies it into simulationrunning at the
    /// top of every tick, and Update restarts the coroutine when that stamp falls more than one
    /// second behind.
    /// </summary>
    private float tim;
    /// <summary>
    /// Index of the crew member whose name heads tutorial hints. It is recomputed each tick from
    /// GetQuarterINDEX and passed to WriteQuarter.
    /// </summary>
    internal int quarter;
    /// <summary>
    /// Number of our ship items on CRAP tiles, recounted on every tick of the crew loop.
    /// </summary>
    internal int CRAP_COUNT;
    /// <summary>
    /// True only on the tick where the minute rolled over into a new hour. It is passed to each
    /// pirate's ConditionUpdate.
    /// </summary>
    private bool hour_changed;
    /// <summary>
    /// 0 while a captain exists. On the first tick without one it becomes a deadline 2 seconds
    /// ahead: a first mate is promoted after 1 second, and GameOverCheck runs once the deadline
    /// passes.
    /// </summary>
    internal float afterdeathdelay;
    /// <summary>
    /// Sum of the SAILING skill levels of the pirates that earn sailing XP this tick. Sail adds it
    /// to the boost as a percentage.
    /// </summary>
    private int sail_extra;
    /// <summary>
    /// Time.time at which the enemy count first reached zero. It is reset to 0 on any tick that
    /// still counts enemies.
    /// </summary>
    private float peacetime;
    /// <summary>
    /// Arena wave timer. A new wave can only be spawned after this time; it is pushed 20 seconds
    /// ahead on each check and 25 seconds ahead after a reward.
    /// </summary>
    private float delayarena;
    /// <summary>
    /// Arena reward timer. It is nonzero while a cleared wave's reward is pending, and blocks
    /// spawning until it is cleared.
    /// </summary>
    private float rewarddelay;
    /// <summary>
    /// Set 1 second after a wave spawns. Until then an empty enemy count is not treated as a
    /// cleared wave.
    /// </summary>
    private float endelay;
    /// <summary>
    /// Grayscale filter on the main camera. Update fetches it once the camera exists, and
    /// PauseManual switches it on at amount 0.65 and off again.
    /// </summary>
    private CC_Grayscale gray;
    /// <summary>
    /// The hour seen by the previous item pass. GrowWeb only works when this differs from the
    /// current hour, so webs spread once per game hour. The initial 0 against the starting hour 24
    /// lets the first tick grow webs.
    /// </summary>
    private int webhour;
    /// <summary>
    /// Time after which Tutorial shows its next stage. Each stage pushes it 8 seconds ahead.
    /// </summary>
    internal float tutdelay;
    /// <summary>
    /// '&lt;'-separated entry list copied from the matching ShopActivator. Its text decides the
    /// shop kind through Contains checks. Entry 0 is never listed as goods; the following entries
    /// are parsed as integer indexes.
    /// </summary>
    internal string shop_data;
    /// <summary>
    /// Index into the inventory where the sell page starts. SellPage and PrewPage move it, and
    /// ShopBuy resets it to 0.
    /// </summary>
    private int beginsell;
    /// <summary>
    /// Shop notice state. A merchant within reach sets 2 during the crew loop. At the start of the
    /// item pass any nonzero value drops to 1, and a value still at 1 after the loop clears the
    /// notice. The notice therefore stays only while some merchant renews it each tick.
    /// </summary>
    internal int showedshop;
    /// <summary>
    /// Kill-cam end time. While Time.time is below it, Update slows Time.timeScale and blocks the
    /// pause keys for half a second after it.
    /// </summary>
    internal float killcam;
    private float del;
    /// <summary>
    /// Latched by the first game-over key press, so Escape or R is acted on only once.
    /// </summary>
    internal bool onceesc;
    /// <summary>
    /// When the fader is fully black and no story text is showing, this is set 4 seconds ahead.
    /// Update then makes the fader transparent again.
    /// </summary>
    internal float timedelayblackoff;
    /// <summary>
    /// Name and ABILITY2 shop key of the merchant seen last, set by ShopNotifaction. An empty
    /// selected_shop makes OpenShop hide the shop panel and makes PauseManual show the tactical
    /// overlays.
    /// </summary>
    internal string merchant_name = string.Empty;
    internal string selected_shop = string.Empty;

    /// <summary>
    /// Caches the base tints and the sun light settings, then publishes the instance, then starts
    /// the tick loop and writes the starting clock. The caching must come first because the first
    /// tick runs inside StartCoroutine and already scales those colours.
    /// </summary>
    void Start()
    {
        selected_shop = string.Empty;
        // The "_TintColor" property is read once. Every tick derives new alphas from these copies.
        alphaStars = Stars.renderer.material.GetColor("_TintColor");
        alphacloud = Clouds.renderer.material.GetColor("_TintColor");
        alphanight = Night.renderer.material.GetColor("_TintColor");
        defaultdaycolor = SunLight.LightColor;
        defaultcolorradius = SunLight.LightRadius;
        instance = this;

        // The coroutine runs its first tick immediately, up to its first yield, before UpdateTime
        // below.
        StartCoroutine(UpdateSimulation());

        UpdateTime();
    }

    /// <summary>
    /// Called once per game hour, on the minute rollover. It calls Decay on every crew entry of any
    /// team and adds 1 to MAINTANANCED on every ship item, with no cap applied here.
    /// </summary>
    public void ApplyDecay()
    {
        // Crew is a list exposing size; every entry is assumed non-null here. ClearPirates, which
        // removes nulls, runs at the end of each tick.
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            Engine.instance.OurShipDATA.Crew[i].Decay();
        }

        // Every slot of ShipItems is dereferenced, so the array must not hold null entries at this
        // point.
        for (int i = 0; i < Engine.instance.OurShipDATA.ShipItems.Length; i++)
        {
            Engine.instance.OurShipDATA.ShipItems[i].MAINTANANCED++;
        }

    }

    /// <summary>
    /// Runs one pirate's jobs against one ship item. The item is only worked if it is unclaimed or
    /// already claimed by crew index i. Simulation_Crap always runs first. Awake pirates then get a
    /// job chain chosen by priority: 0 needs the item to be the pirate's preferred one, 1 allows
    /// only eating and cleaning, and 2 skips eating. Afterwards the item is claimed for i if it is
    /// the pirate's preferred item.
    /// </summary>
    private void InnerSimulator(Pirate pi, ShipItemData shipitem, int x, int i, int priority, int shackles)
    {

        // Proceeds when the item's team equals the pirate's team, or when the item belongs to team
        // 2 and the pirate to team 1.
        if (shipitem != null && shipitem.team == pi.STATS.TEAM || shipitem.team == 2 && pi.STATS.TEAM == 1)
        {
            int inuseby = shipitem.INUSEBY;
            item_at_pirate_depth = shipitem.transform.position;
            // The item position is kept at the pirate's own depth. Simulation_RepairHull and
            // Simulation_Sleep measure distance against it, so it must be set before they run.
            item_at_pirate_depth = new Vector3(item_at_pirate_depth.x, item_at_pirate_depth.y, pi.prefab.transform.position.z);

            // Claim check: -1 means free. An item claimed by a different crew index is left alone
            // for this pirate, apart from the claim takeover below.
            if (inuseby == -1 || inuseby == i)
            {


                // Runs even for sleeping pirates; Simulation_Crap tests SLEEPING itself.
                Simulation_Crap(pi, shipitem, x, i);

                if (!pi.STATS.SLEEPING)
                {

                    // Priority 0 also requires the pirate to be off any island grapple
                    // (GrappleToIsland 0) and unshackled. Taking a prisoner is tried before
                    // anything else, because it sets busywithaction and so blocks the helpers
                    // after it that test that flag.
                    if (priority == 0)
                    {
                        if (pi.STATS.PREFFERED_SHIPITEM == x && pi.GrappleToIsland == 0 && pi.STATS.shacklepos == Vector3.zero)
                        {
                            Simulation_TakePrisoner(pi, shipitem, x, i, shackles);

                            // Read with && binding tighter: there must be no combat target, and
                            // the pirate must either be parented to our ship or be on team 1 or 2.
                            // A team 0 pirate on land therefore runs none of these jobs.
                            if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform && pi.STATS.TARGET == null || (pi.STATS.TEAM == 2 && pi.STATS.TARGET == null || pi.STATS.TEAM == 1 && pi.STATS.TARGET == null))
                            {
                                // The order matters. Helpers that test busywithaction, such as
                                // cannon, ammo, repair, fishing, cards and doctor, skip once an
                                // earlier one claims the pirate. Cook and Training don't test it
                                // and can still run in the same pass.
                                Simulation_Eat(pi, shipitem, x, i);
                                Simulation_FireCannon(pi, shipitem, x, i);
                                Simulation_CannonAmmo(pi, shipitem, x, i);
                                Simulation_Cook(pi, shipitem, x, i);
                                Simulation_RepairHull(pi, shipitem, x, i);

                                Simulation_Training(pi, shipitem, x, i);
                                Simulation_Fishing(pi, shipitem, x, i);
                                Simulation_Cards(pi, shipitem, x, i);
                                Simulation_DoctorHeal(pi, shipitem, x, i);
                            }

                        }
                    }
                    else if (priority == 1 && pi.GrappleToIsland == 0 && pi.STATS.TARGET == null)
                    {
                        // Priority 1 skips the shackle test, and its gate reduces to being on our
                        // ship or on team 1 or 2, with no combat target.
                        if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform || pi.STATS.TEAM == 2 || pi.STATS.TEAM == 1)
                        {

                            Simulation_Eat(pi, shipitem, x, i);
                            Simulation_CleanSailor(pi, shipitem, x, i);
                        }
                    }
                    else if (priority == 2 && pi.GrappleToIsland == 0 && pi.STATS.shacklepos == Vector3.zero)
                    {

                        // Priority 2 is the priority 0 chain without eating and without the
                        // preferred-item match, so any item the pirate may work on is tried.
                        Simulation_TakePrisoner(pi, shipitem, x, i, shackles);
                        if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform && pi.STATS.TARGET == null || (pi.STATS.TEAM == 2 && pi.STATS.TARGET == null || pi.STATS.TEAM == 1 && pi.STATS.TARGET == null))
                        {

                            Simulation_FireCannon(pi, shipitem, x, i);
                            Simulation_CannonAmmo(pi, shipitem, x, i);
                            Simulation_Cook(pi, shipitem, x, i);
                            Simulation_RepairHull(pi, shipitem, x, i);
                            Simulation_Training(pi, shipitem, x, i);
                            Simulation_Fishing(pi, shipitem, x, i);
                            Simulation_Cards(pi, shipitem, x, i);
                            Simulation_DoctorHeal(pi, shipitem, x, i);
                        }
                    }
                }



            }

            // Runs outside the claim check. The preferred pirate takes the item over even when
            // another index held it, and the item-pass reset then keeps that claim while the
            // preference still matches.
            if (x == pi.STATS.PREFFERED_SHIPITEM)
            {
                shipitem.INUSEBY = i;
            }

        }
    }

    /// <summary>
    /// Picks the item a pirate should work on next, in three passes over dat: z 0 for eating,
    /// firing cannons and fetching ammo; z 1 for cooking and cleaning; z 2 for training, cards,
    /// fishing, grinding, books and weights. With simulate false it returns the first fitting item,
    /// which the caller stores as SimulationTarget. With simulate true, each pass evaluates the
    /// stored target instead and runs its Simulation_* step, setting actionDelay. The caller
    /// ignores the return value in that mode. Eating, ammo fetching, fishing and dirt checks act
    /// even while searching. Returns null when nothing fits.
    /// </summary>
    internal ShipItemData GetSimulationTarget(Pirate pi, ShipItemData[] dat, bool simulate)
    {



        // The skill level only gates BLOCK tiles: a pirate with no SHIP REPAIR level skips every
        // item standing on a BLOCK tile.
        int repairskill = pi.STATS.GetSkillLV("SHIP REPAIR");
        bool block = true;

        // Outer passes in priority order. The first return wins, so a hungry pirate eats before it
        // trains.
        for (int z = 0; z < 3; z++)
        {
            for (int i = 0; i < dat.Length; i++)
            {
                ShipItemData shipitem = dat[i];
                if (shipitem != null)
                {
                    block = true;
                    // block is reset for each item and cleared only by this rule, so it reads as
                    // "item allowed".
                    if (repairskill == 0 && Engine.instance.Tiles[shipitem.TILE_INDEX].BLOCK)
                    {
                        block = false;
                    }

                    // Runs for every scanned item, whichever pirate is searching. Any item on a
                    // MEAL tile is switched to tile index 54, the tile Simulation_Crap also
                    // builds, with food, HP and stock zeroed. The MEAL test below then sees the
                    // new tile.
                    if (Engine.instance.Tiles[shipitem.TILE_INDEX].MEAL)
                    {
                        shipitem.TILE_INDEX = 54;
                        shipitem.FOOD = 0;
                        shipitem.FOODMAX = 0;
                        shipitem.HP = 0;
                        shipitem.MAXHP = 0;
                        shipitem.FOODSTOCK = 0;
                        UnityEngine.Debug.Log("食物变质了");
                    }


                    // Items the pirate can't path to via CanTravelTo are skipped, so unreachable
                    // items never become targets.
                    if (block && !Engine.instance.Tiles[shipitem.TILE_INDEX].MEAL && pi.CanTravelTo(shipitem.transform.position))
                    {
                        // In simulate mode the scanned item is replaced by the stored target, and
                        // i jumps to the end so this pass ends after one check. The next pass
                        // restarts at i 0 and performs the swap again, so the stored target is
                        // judged once under each pass's rules.
                        if (simulate)
                        {
                            shipitem = pi.SimulationTarget;
                            i = dat.Length;
                        }

                        // IsShipItemInUse clears pi.SimulationTarget itself when another pirate of
                        // the same team targets this item, so in simulate mode a contested target
                        // is dropped here.
                        if (!IsShipItemInUse(shipitem, pi) && shipitem != null)
                        {
                            if (z == 0)
                            {
                                // Eating needs our ship, no combat target, food left and hunger
                                // below 60% of its maximum; with HUNGER_MAX 100, hunger 55
                                // qualifies and 65 does not. Simulation_Eat runs even while only
                                // searching, so the search can already walk the pirate over or
                                // hand it food.
                                if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform && pi.STATS.TARGET == null && shipitem.FOOD > 0 && pi.STATS.HUNGER < pi.STATS.HUNGER_MAX && pi.STATS.HUNGER < pi.STATS.HUNGER_MAX * 0.6 && Simulation_Eat(pi, shipitem, 0, 0))
                                {
                                    return shipitem;
                                }


                                // Cannon duty needs a CANNON MASTERY level and AI_CANNON 1. It is
                                // either a loaded cannon while the enemy still has health, or an
                                // empty cannon while the pirate drags a cannon to load it.
                                if (pi.STATS.GetSkillLV("CANNON MASTERY") > 0 && pi.STATS.AI_CANNON == 1)
                                {

                                    if (shipitem.CANNONS > 0 && Engine.instance.Tiles[shipitem.TILE_INDEX].CANNON && Engine.instance.OurShipDATA.enhp > 0 || shipitem.CANNONS == 0 && Engine.instance.Tiles[shipitem.TILE_INDEX].CANNON && pi.DragCannon != null)
                                    {
                                        if (simulate)
                                        {
                                            // actionDelay holds the pirate out of idle wandering
                                            // for 2 seconds after acting.
                                            pi.actionDelay = Time.time + 2f;
                                            Simulation_FireCannon(pi, shipitem, 0, 0);

                                            return shipitem;
                                        }
                                        else
                                        {
                                            return shipitem;
                                        }
                                    }
                                }

                                // An item with CANNONS on a tile that isn't a CANNON tile is
                                // treated as an ammo store. Simulation_CannonAmmo runs in both
                                // modes and returns true once it has started a fetch.
                                if (shipitem.CANNONS > 0 && !Engine.instance.Tiles[shipitem.TILE_INDEX].CANNON && pi.STATS.GetSkillLV("CANNON MASTERY") > 0 && pi.STATS.AI_CANNON == 1)
                                {
                                    UnityEngine.Debug.Log(pi.name + "被炮轰");
                                    bool ammoFetched = Simulation_CannonAmmo(pi, shipitem, 0, 0);
                                    if (ammoFetched)
                                    {
                                        if (simulate)
                                        {
                                            pi.actionDelay = Time.time + 2f;
                                            return shipitem;
                                        }
                                        else
                                        {
                                            return shipitem;
                                        }
                                    }
                                }

                                // Team 0 pirates get a Simulation_Crap check for each item that
                                // reaches this point. The helper raises its counter at most once
                                // per hour, so the repeated calls don't add up.
                                if (pi.STATS.TEAM == 0)
                                {
                                    Simulation_Crap(pi, shipitem, 0, 0);
                                }



                            }
                            else if (z == 1)
                            {
                                // Passes 1 and 2 are only for pirates parented to our ship with no
                                // combat target.
                                if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform && pi.STATS.TARGET == null)
                                {

                                    // FOOD above HP means uncooked portions remain, because
                                    // cooking raises HP toward FOOD. A pirate with a COOKING level
                                    // takes the item.
                                    if (shipitem.FOOD > 0 && shipitem.FOOD > shipitem.HP && pi.STATS.GetSkillLV("COOKING") > 0)
                                    {
                                        if (simulate)
                                        {
                                            pi.actionDelay = Time.time + 2f;
                                            Simulation_Cook(pi, shipitem, 0, 0);
                                            return shipitem;
                                        }
                                        else
                                        {
                                            return shipitem;
                                        }
                                    }
                                    else if (Engine.instance.Tiles[shipitem.TILE_INDEX].CRAP && pi.STATS.GetSkillLV("CLEANING") > 0)
                                    {

                                        // Cleaning targets an item lying on a CRAP tile, with a
                                        // shorter 1-second action delay.
                                        if (simulate)
                                        {
                                            pi.actionDelay = Time.time + 1f;
                                            Simulation_CleanSailor(pi, shipitem, 0, 0);
                                            return shipitem;
                                        }
                                        else
                                        {
                                            return shipitem;
                                        }
                                    }


                                }

                            }
                            else if (z == 2)
                            {
                                if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform && pi.STATS.TARGET == null)
                                {
                                    // A positive FIGTER_TRAINING value on the tile marks a
                                    // training spot.
                                    if (Engine.instance.Tiles[shipitem.TILE_INDEX].FIGTER_TRAINING > 0)
                                    {
                                        if (simulate)
                                        {
                                            pi.actionDelay = Time.time + 1f;
                                            Simulation_Training(pi, shipitem, 0, 0);
                                            return shipitem;
                                        }
                                        else
                                        {
                                            return shipitem;
                                        }
                                    }
                                    else if (Engine.instance.Tiles[shipitem.TILE_INDEX].CARDS)
                                    {
                                        if (simulate)
                                        {
                                            pi.actionDelay = Time.time + 1f;
                                            Simulation_Cards(pi, shipitem, 0, 0);
                                            return shipitem;
                                        }
                                        else
                                        {
                                            return shipitem;
                                        }
                                    }
                                    else
                                    {
                                        // Fishing is attempted against any other item in this
                                        // pass, even while only searching. The helper has its own
                                        // weapon and cooldown checks and ignores the item itself.
                                        Simulation_Fishing(pi, shipitem, 0, 0);

                                        // The grind wheel is used only while the held weapon
                                        // (EQUIP1, used directly as an index) is below upgrade
                                        // level 6, the level at which Simulation_GrindWheel stops.
                                        if (Engine.instance.Tiles[shipitem.TILE_INDEX].NAME == "GRIND WHEEL")
                                        {
                                            int current_in_hand = pi.STATS.EQUIP1;
                                            if (Engine.instance.Equips.ITEMS[current_in_hand].upgradelevel < 6)
                                            {
                                                if (simulate)
                                                {
                                                    pi.actionDelay = Time.time + 1f;
                                                    Simulation_GrindWheel(pi, shipitem, 0, 0);
                                                    return shipitem;
                                                }
                                                else
                                                {
                                                    return shipitem;
                                                }
                                            }


                                        }

                                        if (Engine.instance.Tiles[shipitem.TILE_INDEX].NAME == "STASH OF BOOKS")
                                        {
                                            if (simulate)
                                            {
                                                pi.actionDelay = Time.time + 1f;
                                                Simulation_ReadBooks(pi, shipitem, 0, 0);
                                                return shipitem;
                                            }
                                            else
                                            {
                                                return shipitem;
                                            }


                                        }

                                        if (Engine.instance.Tiles[shipitem.TILE_INDEX].NAME == "HAND WEIGHT")
                                        {
                                            if (simulate)
                                            {
                                                pi.actionDelay = Time.time + 1f;
                                                Simulation_HandWeights(pi, shipitem, 0, 0);
                                                return shipitem;
                                            }
                                            else
                                            {
                                                return shipitem;
                                            }


                                        }
                                    }

                                }

                            }

                        }
                    }
                }
            }
        }
        // No pass matched. A caller in search mode stores this null, so the pirate stays free for
        // idle wandering.
        return null;

    }


    /// <summary>
    /// Scans the whole crew list, which holds every team, for another pirate of the same team
    /// already targeting item. On a hit it also clears pi's own SimulationTarget before returning
    /// true.
    /// </summary>
    internal bool IsShipItemInUse(ShipItemData item, Pirate pi)
    {
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            Pirate test = Engine.instance.OurShipDATA.Crew[i];
            if (test.SimulationTarget != null && test.SimulationTarget == item && test != pi && pi.STATS.TEAM == test.STATS.TEAM)
            {
                pi.SimulationTarget = null;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Posts a hint under the name of crew member index. Nothing is posted when index is -1 (no
    /// quarter found) or equals target_index. Callers pass 999 as target_index, which only
    /// suppresses index 999.
    /// </summary>
    internal void WriteQuarter(int index, int target_index, string key, string message)
    {
        if (index != target_index && index != -1)
        {
            Quarter.instance.AddMessage(Engine.instance.OurShipDATA.Crew[index].name, message, key);
        }
    }

    /// <summary>
    /// Posts a message under an explicit header, used for arena announcements.
    /// </summary>
    internal void WriteQuarter(string header, string key, string message)
    {
        Quarter.instance.AddMessage(header, message, key);
    }

    // MAIN SIMULATOR
    private IEnumerator UpdateSimulation()
    {
        // Item-list lengths from the previous tick. An item's claim survives the reset below only
        // if the list length is unchanged, so adding or removing any item frees every claim for
        // one tick.
        int refresh_ouritems = -1;
        int refresh_enitems = -1;


        // One loop pass is one tick. It ends with a 0.25-second scaled wait, so outside "magic"
        // worlds a game hour takes 15 seconds and a game day 6 minutes at time scale 1.
        while (true)
        {
            // Stamps the tick for the watchdog in Update, which starts a new coroutine if this
            // stamp falls over a second behind.
            simulationrunning = tim;
            // Per-tick tallies, written back to OurShipDATA near the end of the tick where the
            // next tick and other code read them.
            bool captain_found = false;
            float ourhp = 0;
            float enhp = 0;
            int en = 0;
            int we = 0;
            int we_land = 0;
            int we_ship = 0;
            bool hungrysound = false;
            float sailboost = 0f;
            int shackles = 0;
            if (rescan < Time.time)
            {
                // Rescans the whole pathfinding graph at most once per second, so pathing sees
                // ship changes within a second.
                rescan = Time.time + 1f;
                AstarPath.active.Scan();
            }   
            

            hour_changed = false;
            // The clock only runs while no story text is being written and the fader is idle and
            // fully transparent.
            if (!STATE.instance.story.writing && !STATE.instance.FaderTweener.enabled && STATE.instance.FaderTweener.alpha == 0f)
            {
                if (STATE.instance.WorldDescription.Contains("magic")) {
                    // Random.Range with int bounds excludes the upper bound, so each tick adds 0
                    // or 1 minute and the clock runs at about half speed in "magic" worlds.
                    minute += UnityEngine.Random.Range(0,2);
                }
                else
                {
                    minute += 1;
                }
            }

            // Rollover chain: 60 minutes make an hour (and trigger decay), 24 hours a day, 29 days
            // a month, 12 months a year.
            if (minute > 59)
            {
                minute = 0; hour += 1;
                hour_changed = true;

                // Apply inventory / ship decay
                ApplyDecay();

                if (hour > 23)
                {
                    hour = 0; day += 1;

                    if (day > 29)
                    {
                        day = 1; month += 1;

                        if (month > 12)
                        {
                            month = 1; year += 1;
                        }
                    }

                    // Once per new day, three events with the date, the crew size from GetCrewSize
                    // and the gold are sent through GA.API.Design.NewEvent.
                    GA.API.Design.NewEvent("GAME:CORE:TIME:" + instance.year + ":" + instance.month + ":" + instance.day);
                    GA.API.Design.NewEvent(string.Concat(new object[]{"GAME:STATS:TIME_CREWSIZE:", instance.year, "_", instance.month, "_", instance.day, ":", Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize()}));
                    GA.API.Design.NewEvent(string.Concat(new object[]{"GAME:STATS:TIME_GOLD:", instance.year, "_", instance.month, "_", instance.day, ":", Engine.instance.OurShipDATA.GOLD}));
                    //event
                    if (SAILING > 0 && day < 4 && STATE.instance.WorldDescription.Contains("sick"))
                    {
                        // On a new day at sea, when the day number is below 4 and the world
                        // description contains "sick", AssaultUndersea runs with 17 and the day.
                        Engine.instance.OurShipDATA.AssaultUndersea(17, instance.day);
                    }
                    //event end
                }

            }

            if (STATE.instance.HOST_ADRESS == "arena" && !menu)
            {
                // The arena pins the clock at 04:00 every tick, so the lighting below stays at its
                // night values there.
                hour = 4;
                minute = 0;
            }

            UpdateTime();

            // Daylight factor from 0 to 1. It ramps up from 05:00 to 10:00, stays at 1 through
            // 17:59, ramps down from 18:00 to 22:59 and is 0 otherwise. For example 07:30 gives
            // (2+0.5)/5 = 0.5, and 20:00 gives 1-(20-18)/5 = 0.6.
            float light = 0f;

            if (hour > 4 && hour < 10)
            {
                light = ((hour - 5) + (minute / 60f)) / 5f;
            }
            else if (hour >= 10 && hour <= 17)
            {
                light = 1f;
            }
            else if (hour >= 18 && hour < 23)
            {
                light = 1f - ((hour + (minute / 60f)) - 18) / 5f;
            }

            // The filter density is 0.5 at night and fades to 0 in full daylight.
            Engine.instance.MAINCAMERA_PHOTOFILTER.density = 0.5f * (1f - light);
            // Mathf.Lerp clamps t, and t here is 23 minus the clock. Up to 22:00 the colour is
            // pure red; from 22:00 to 23:00 it blends, with 22:30 giving (0.5, 0, 0.5); after
            // 23:00 it is blue. Hours before 10 are then forced to blue. Since the density is 0 in
            // full daylight, the red only shows during the evening ramp.
            Color col = new Color(Mathf.Lerp(0f, 1f, 23 - (hour + (minute / 60f))), 0f, Mathf.Lerp(1f, 0f, 23 - (hour + (minute / 60f))), 1f);

            if (hour < 10)
            {
                col = Color.blue;
            }

            Engine.instance.MAINCAMERA_PHOTOFILTER.color = col;

            Clouds.renderer.material.SetColor("_TintColor", new Color(alphacloud.r, alphacloud.g, alphacloud.b, alphacloud.a * light));

            SunLight.LightColor = new Color(SunLight.LightColor.r, SunLight.LightColor.g, SunLight.LightColor.b, SunLight.LightColor.a);

            // Stars and the night overlay use 1-light*4. They are full in the dark, and this
            // factor reaches zero at light 0.25, which is 06:15 on the morning ramp.
            Stars.renderer.material.SetColor("_TintColor", new Color(alphaStars.r, alphaStars.g, alphaStars.b, alphaStars.a * (1f - light * 4f)));
            Night.renderer.material.SetColor("_TintColor", new Color(alphanight.r, alphanight.g, alphanight.b, 0.3f * (1f - light * 4f)));

            // Sun orbit: an ellipse around (0, -47) with radii 0-40 = -40 and -47-11 = -58. The
            // negative radii mirror the path. The angle in radians is clock/12 + 9.9, so a full
            // day sweeps 2 radians.
            Vector2 center = new Vector2(0, -47);       // center
            float semi_major = center.x - 40f;                 // x direction 
            float semi_minor = center.y - 11f;

            float alp = ((hour + minute / 60f) / 12f) + 9.9f;
            float xx = center.x + semi_major * Mathf.Cos(alp);
            float yy = center.y + semi_minor * Mathf.Sin(alp);

            // The tween restarts from wherever the sun currently is, so each tick eases it toward
            // the new point without jumping.
            SunTween.from = Sun.transform.localPosition;
            SunTween.to = new Vector3(xx, yy, 19f);
            SunTween.Reset();
            SunTween.Play(true);

            center = new Vector2(0, -47);
            semi_major = center.x - 40f;
            semi_minor = center.y - 11f;

            // The moon uses the same ellipse with angle clock/12*3 - 2.31, sweeping 6 radians per
            // day, nearly a full turn, at z 23 behind the sun's 19.
            alp = ((hour + minute / 60f) / 12f) * 3f - 2.31f;
            xx = center.x + semi_major * Mathf.Cos(alp);
            yy = center.y + semi_minor * Mathf.Sin(alp);
            MoonTween.from = Moon.transform.localPosition;
            MoonTween.to = new Vector3(xx, yy, 23f);
            MoonTween.Reset();
            MoonTween.Play(true);

            if (hour > 0 && hour < 4)
            {
                // Comets appear between 01:00 and 03:59. Random.Range(1, 200) yields 1 to 199, so
                // a comet comes with a 4 in 199 chance per tick in play and a 99 in 199 chance in
                // the menu scene. Each side of the test draws its own number.
                if (UnityEngine.Random.Range(1, 200) < 5 && !menu || UnityEngine.Random.Range(1, 200) < 100 && menu)
                {
                    // Spawned off to the right at x 40 with a random height, then given a leftward
                    // impulse of 60 to 99 with a slight upward push.
                    GameObject newobj = Instantiate(Comet, new Vector3(40f, UnityEngine.Random.Range(4f, 10f), 0f), new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
                    newobj.rigidbody.AddForce(new Vector3(-UnityEngine.Random.Range(60, 100), 5f, 0f), ForceMode.Impulse);
                }
            }




            // BELOW, THE GAME IS STARTED
            if (!STATE.instance.story.writing && !STATE.instance.FaderTweener.enabled && STATE.instance.FaderTweener.alpha == 0f)
            {
                // The rest of the tick, meaning crew, shop, arena, sailing and captain checks,
                // runs only while no story text is being written and the fader is clear.
                quarter = Engine.instance.OurShipDATA.SIM_LOGIC.GetQuarterINDEX();

                if (Engine.instance.OurShipDATA != null && !menu)
                {



                    float craps = 0f;
                    float plants = 0f;
                    int crap_count = 0;


                    // sip items

                    for (int zzz = 0; zzz < ShipLibrary.instance.ITEMS.Count; zzz++)
                    {
                        // Enemy-ship items from ShipLibrary. Null and deleting entries are
                        // skipped. A claim is kept only if the claimant still lists this index as
                        // its preferred item and the list length hasn't changed since the last
                        // tick; otherwise INUSEBY goes back to -1.
                        if (ShipLibrary.instance.ITEMS[zzz] != null && !ShipLibrary.instance.ITEMS[zzz].deleting)
                        {
                            int inuseby = ShipLibrary.instance.ITEMS[zzz].INUSEBY;
                            if (inuseby != -1 && inuseby < Engine.instance.OurShipDATA.Crew.size && Engine.instance.OurShipDATA.Crew[inuseby].STATS.PREFFERED_SHIPITEM == zzz && refresh_enitems == ShipLibrary.instance.ITEMS.Count)
                            {

                            }
                            else
                            {
                                ShipLibrary.instance.ITEMS[zzz].INUSEBY = -1;
                            }


                            // Items on tile index 48 are checked for support. First a ray is cast
                            // downward on the village layer; if it hits nothing, rays are cast
                            // upward. The second upward cast, limited to 1 unit, overwrites hit,
                            // so only it decides whether ship_sink is set.
                            if (ShipLibrary.instance.ITEMS[zzz].TILE_INDEX == 48)
                            {
                                RaycastHit hit;
                                hit = new RaycastHit();
                                Physics.Raycast(ShipLibrary.instance.ITEMS[zzz].transform.position, -ShipLibrary.instance.ITEMS[zzz].transform.up, out hit, Mathf.Infinity, Engine.instance.villagelayermask);

                                bool ss = false;
                                if (hit.collider == null)
                                {
                                    UnityEngine.Debug.Log("siml 1");
                                    Physics.Raycast(ShipLibrary.instance.ITEMS[zzz].transform.position, ShipLibrary.instance.ITEMS[zzz].transform.up, out hit, Mathf.Infinity, Engine.instance.villagelayermask);
                                    UnityEngine.Debug.Log("siml 2");
                                    Physics.Raycast(ShipLibrary.instance.ITEMS[zzz].transform.position, ShipLibrary.instance.ITEMS[zzz].transform.up, out hit, 1f, Engine.instance.villagelayermask);

                                    if (hit.collider == null)
                                    {
                                        UnityEngine.Debug.Log("sink");
                                        ShipLibrary.instance.ship_sink = true;
                                    }
                                }
                            }
                        }
                    }
                    //siip item end






                    if (Engine.instance.OurShipDATA.ShipItems.Length == 0)
                    {
                        // Posted on every tick while our ship has no items, under the key "ship".
                        WriteQuarter(quarter, 999, "ship", "按[55FF55]空格键[-] + [55FF55]船只系统[-]来建造你的[FFFF55]船只[-]！");
                    }

                    // Onboarding hints, posted while field 5 of the current island's raw data
                    // equals "999" and the ship is not sailing. The same field test lowers the
                    // hunger drain further down.
                    if (IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][5] == "999" && SAILING == 0)
                    {
                        WriteQuarter(quarter, 999, "move1", "按 [55FF55]鼠标左键[-] 移动你的船长或把他抓到一艘船上去！");
                        WriteQuarter(quarter, 999, "grapple1", "你可以用底部的热键控制你的船员！");
                        WriteQuarter(quarter, 999, "hire1", "我们应该雇佣一些船员！");
                        WriteQuarter(quarter, 999, "hire2", "让你的船长进入一家酒馆，点击酒保上方的雇佣按钮！");
                        WriteQuarter(quarter, 999, "travel1", "当你想要旅行时，把所有船只移动到一艘船上，然后……");
                        WriteQuarter(quarter, 999, "travel2", "按 [55FF55]空格键[-] + [55FF55]世界地图[-]并选择地点，然后按[FFFF55]航行到目的地[-]！");
                    }

                    // Our own items: the same claim reset as above, then tallies for the morale
                    // modifiers, the sail boost, dirt, free shackles, web growth and the sink
                    // check. Null and deleting entries are skipped.
                    for (int i = 0; i < Engine.instance.OurShipDATA.ShipItems.Length; i++)
                    {
                        if (Engine.instance.OurShipDATA.ShipItems[i] != null && !Engine.instance.OurShipDATA.ShipItems[i].deleting)
                        {
                            int inuseby = Engine.instance.OurShipDATA.ShipItems[i].INUSEBY;
                            if(inuseby != -1 && inuseby < Engine.instance.OurShipDATA.Crew.size && Engine.instance.OurShipDATA.Crew[inuseby].STATS.PREFFERED_SHIPITEM == i && refresh_ouritems == Engine.instance.OurShipDATA.ShipItems.Length)
                            {
                                
                            }else
                            {
                                Engine.instance.OurShipDATA.ShipItems[i].INUSEBY = -1;
                            }

                            // Each PLANT adds 0.01 to the morale relief. It is capped below at
                            // 0.1, so 12 plants count as 10.
                            if (Engine.instance.Tiles[Engine.instance.OurShipDATA.ShipItems[i].TILE_INDEX].NAME == "PLANT")
                            {
                                plants += 0.01f;
                            }

                            // A wheel boost tile adds 1 and a sail boost tile adds 0.5. The total
                            // is capped at 2, so two wheels, or one wheel and two sails, already
                            // reach the limit.
                            if (Engine.instance.Tiles[Engine.instance.OurShipDATA.ShipItems[i].TILE_INDEX].NAME == "wheel_sailboost")
                            {
                                sailboost += 1f;
                            }

                            if (Engine.instance.Tiles[Engine.instance.OurShipDATA.ShipItems[i].TILE_INDEX].NAME == "sail_sailboost")
                            {
                                sailboost += 0.5f;
                            }

                            // Each dirt item adds 0.01 to every pirate's morale loss per tick and
                            // is counted for CRAP_COUNT.
                            if (Engine.instance.Tiles[Engine.instance.OurShipDATA.ShipItems[i].TILE_INDEX].CRAP)
                            {
                                craps += 0.01f;
                                crap_count++;
                            }

                            // SHACKLED 2 with no pirate attached falls back to 1. Items at 1 are
                            // counted as free shackles, which Simulation_TakePrisoner needs.
                            if (Engine.instance.OurShipDATA.ShipItems[i].SHACKLED == 2)
                            {
                                if (Engine.instance.OurShipDATA.ShipItems[i].shackledpirate == null)
                                {
                                    Engine.instance.OurShipDATA.ShipItems[i].SHACKLED = 1;
                                }

                            }

                            if (Engine.instance.OurShipDATA.ShipItems[i].SHACKLED == 1)
                            {
                                shackles++;
                            }

                            // Every item with a solid, non-trigger collider is a spot where
                            // GrowWeb may try to attach a web. GrowWeb acts only on the first tick
                            // of each hour.
                            if(Engine.instance.OurShipDATA.ShipItems[i] != null && Engine.instance.OurShipDATA.ShipItems[i].collider != null && !Engine.instance.OurShipDATA.ShipItems[i].collider.isTrigger)
                            {
                                GrowWeb(Engine.instance.OurShipDATA.ShipItems[i].transform.position);
                            }

                            //MAGNIT PROTIV SNYATIYA

                            if (Engine.instance.OurShipDATA.ShipItems[i].TILE_INDEX == 48)
                            {
                                // The same support test as for enemy items, using the block layer
                                // and setting our own ship's ship_sink.
                                RaycastHit hit;
                                hit = new RaycastHit();
                                Physics.Raycast(Engine.instance.OurShipDATA.ShipItems[i].transform.position, -Engine.instance.OurShipDATA.ShipItems[i].transform.up, out hit, Mathf.Infinity, Engine.instance.blocklayermask);

                                if (hit.collider == null)
                                {
                                    Physics.Raycast(Engine.instance.OurShipDATA.ShipItems[i].transform.position, Engine.instance.OurShipDATA.ShipItems[i].transform.up, out hit, Mathf.Infinity, Engine.instance.blocklayermask);
                                    Physics.Raycast(Engine.instance.OurShipDATA.ShipItems[i].transform.position, Engine.instance.OurShipDATA.ShipItems[i].transform.up, out hit, 1f, Engine.instance.blocklayermask);

                                    if (hit.collider == null)
                                    {
                                        Engine.instance.OurShipDATA.ship_sink = true;
                                    }
                                }
                            }
                            //MAGNIT PROTIV SNYATIYA
                        }
                    }



                    // webhour is updated only after the item pass, so GrowWeb calls earlier in
                    // this tick still saw the previous hour.
                    CRAP_COUNT = crap_count;
                    webhour = hour;

                    bool calc_maxhp = true;
                    bool calc_maxhpen = true;

                    // Drops an active shop notice to 1. A merchant near the selected pirate sets
                    // it back to 2 during the crew loop; otherwise it is cleared after the loop.
                    if (showedshop != 0)
                    {
                        showedshop = 1;
                    }




                    if (plants > 0.1f)
                    {
                        plants = 0.1f;
                    }

                    if (sailboost > 2f)
                    {
                        sailboost = 2f;
                    }

                    // Re-summed below from the crew's SAILING levels, and only while at sea.
                    sail_extra = 0;

                    for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
                    {
                        // Crew holds every team, including enemies, hires and prisoners; the index
                        // i is also the pirate's id for item claims.
                        Pirate pi = Engine.instance.OurShipDATA.Crew[i];


                        if (pi != null)
                        {
                            // The team 0 member in GROUP 10 is the captain. It is made the
                            // selected pirate on every tick, so the last such index wins if there
                            // are several.
                            if (pi.STATS.TEAM == 0 && pi.STATS.GROUP == 10)
                            {
                                captain_found = true;
                                Engine.instance.selected_pirate = i;
                            }

                            // Only the selected pirate, normally the captain, picks up dropped
                            // loot.
                            if (i == Engine.instance.selected_pirate)
                            {
                                CollectDroppedItem(pi);
                            }

                            if (hour_changed)
                            {
                                pi.ConditionUpdate(true);
                            }
                            else
                            {
                                pi.ConditionUpdate(false);
                            }


                            // Paralyzed or stunned pirates skip stats, jobs, targeting and XP for
                            // this tick, but the life check at the end can still kill them.
                            if (!pi.STATS.CONDITION.Contains("paralyze") && pi.stuntime < Time.time)
                            {


                                // Tallies: team 0 adds to our health and ally counts, split by
                                // whether the pirate is parented to the ship. Only unshackled team
                                // 2 pirates whose prefab isn't passive count as enemies; teams 1
                                // and 3 are not counted.
                                if (pi.STATS.TEAM == 0)
                                {
                                    ourhp += pi.STATS.LIFE;
                                    we++;
                                    if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform)
                                    {
                                        we_ship++;
                                    }
                                    else
                                    {
                                        we_land++;
                                    }
                                }
                                else
                                    if (pi.STATS.TEAM == 2)
                                    {
                                        if (pi.STATS.shacklepos == Vector3.zero)
                                        {
                                            if (!Engine.instance.Pirates[pi.prefab_index].passive)
                                            {
                                                enhp += pi.STATS.LIFE;
                                                en++;
                                            }
                                        }
                                    }



                                if (pi.STATS.TEAM == 0 || pi.STATS.shacklepos != Vector3.zero) // enemy dont get xp for surfing/map awareness
                                {
                                    if (SAILING > 0)
                                    {
                                        // Sailing XP per tick scales with a stat; DEX 30 gives 1 +
                                        // 3 = 4 MAP AWARENESS XP each quarter second at sea.
                                        pi.STATS.AddSkillXP("MAP AWARENESS", 1f + pi.STATS.DEX / 10f);
                                        pi.STATS.AddSkillXP("MAP READING", 1f + pi.STATS.INT / 10f);
                                        pi.STATS.AddSkillXP("SAILING", 1f + pi.STATS.INT / 10f);

                                        pi.STATS.AddSkillXP("FAST LEARNER", 1f + pi.STATS.INT / 10f);
                                        pi.STATS.AddSkillXP("CAPTURE ANIMAL", 1f + pi.STATS.INT / 10f);
                                        pi.STATS.AddSkillXP("FISH BODY", 1f + pi.STATS.AGI / 10f);
                                        // Summed here, then added by Sail as a percentage of the
                                        // boost.
                                        sail_extra += pi.STATS.GetSkillLV("SAILING");
                                    }

                                    // Outside combat, each pirate heals once per game hour, with
                                    // lasthourheal guarding repeats, by 1 + VIT/20 plus its
                                    // MEDITATION level. With VIT 40 and meditation 2 that is 1 + 2
                                    // + 2 = 5, clamped to LIFE_MAX.
                                    if (Engine.instance.OurShipDATA.enhp == 0 && pi.STATS.LIFE != pi.STATS.LIFE_MAX && pi.STATS.lasthourheal != hour)
                                    {
                                        pi.STATS.lasthourheal = hour;
                                        pi.STATS.LIFE += 1f + pi.STATS.VIT / 20f;

                                        int mdt = pi.STATS.GetSkillLV("MEDITATION");
                                        if (mdt > 0)
                                        {
                                            pi.STATS.AddSkillXP("MEDITATION", 10f + pi.STATS.VIT / 5f);
                                        }
                                        pi.STATS.LIFE += mdt;

                                        if (pi.STATS.LIFE > pi.STATS.LIFE_MAX)
                                            pi.STATS.LIFE = pi.STATS.LIFE_MAX;
                                    }


                                    // Hunger drains each tick for awake pirates while the enemy
                                    // side has no health left, outside the arena. The drain is 0.1
                                    // on the "999" islands and 0.375 elsewhere, scaled by 0.7 or
                                    // 0.3 by the world's morale setting. At 0.375 a game hour
                                    // costs 60 × 0.375 = 22.5 hunger.
                                    if (!pi.STATS.SLEEPING && Engine.instance.OurShipDATA.enhp == 0 && STATE.instance.HOST_ADRESS != "arena")
                                    {


                                        if (IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][5] == "999")
                                        {
                                            pi.STATS.HUNGER -= 0.1f;
                                        }
                                        else
                                        {
                                            float hung = 0.375f;



                                            if (STATE.instance.WorldDescription.Contains("morale_normal"))
                                            {
                                                hung *= 0.7f;
                                            }
                                            else if (STATE.instance.WorldDescription.Contains("morale_easy"))
                                            {
                                                hung *= 0.3f;
                                            }

                                            pi.STATS.HUNGER -= hung;
                                        }

                                        // Starving resets hunger to 1 and costs 1 life. At a drain
                                        // of 0.375 hunger goes 1, 0.625, 0.25, -0.125, so life
                                        // drops by 1 every third tick.
                                        if (pi.STATS.HUNGER < 0)
                                        {
                                            if (pi.STATS.TalkDelay < Time.time)
                                                pi.Talk(Engine.instance.LIBRARY.HungerMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.HungerMessages.Count)], 15f, 30f);

                                            pi.STATS.HUNGER = 1f;
                                            pi.STATS.LIFE -= 1f;
                                            Engine.instance.OtherEffect(pi.prefab.transform.position + new Vector3(0, 2, 0), 58);
                                        }

                                        // Every 12 to 17 seconds per pirate, a hunger marker
                                        // appears when hunger is below 30% of its maximum and no
                                        // enemies remain. The sound plays at most once per tick
                                        // across the whole crew.
                                        if (pi.hungerdelay < Time.time)
                                        {
                                            pi.hungerdelay = Time.time + UnityEngine.Random.Range(12f, 17f);
                                            if (pi.STATS.HUNGER_MAX * 0.3 > pi.STATS.HUNGER && Engine.instance.OurShipDATA.enemies == 0)
                                            {
                                                if (!hungrysound)
                                                {
                                                    hungrysound = true;
                                                    SFX.instance.PlaySound2("hungry", false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.3f));
                                                }
                                                Engine.instance.OtherEffect(pi.prefab.transform.position + new Vector3(0, 2), 49);

                                            }
                                        }
                                    }


                                    // Morale loss per tick for awake non-animals outside the arena
                                    // is 0.2, plus 0.01 per dirt item, minus up to 0.1 for plants.
                                    // With 5 dirt items and 3 plants that is 0.22; a captain
                                    // divides it by 1.4 to about 0.157.
                                    if (pi.STATS.ANIMAL == 0 && !pi.STATS.SLEEPING && STATE.instance.HOST_ADRESS != "arena")
                                    {

                                        float morale_loss = 0.2f + craps - plants;
                                        if (pi.STATS.GROUP == 10)
                                            morale_loss /= 1.4f;

                                        if (pi.STATS.PassiveID() == 10)
                                            morale_loss /= 1.4f;


                                        if (pi.STATS.HasAbility("忠诚"))
                                            morale_loss /= 1.4f;

                                        // Passive 76 cancels the loss completely, after the
                                        // divisions above.
                                        if (pi.STATS.PassiveID() == 76)
                                            morale_loss = 0;

                                        if (STATE.instance.WorldDescription.Contains("morale_normal"))
                                        {
                                            morale_loss *= 0.7f;
                                        }
                                        else if (STATE.instance.WorldDescription.Contains("morale_easy"))
                                        {
                                            morale_loss *= 0.3f;
                                        }


                                        pi.STATS.MORALE -= morale_loss;
                                        // A pirate whose morale falls below 0 defects. It moves to
                                        // team 2 and group 1 with morale 0, says a negative line,
                                        // and the defection is announced.
                                        if (pi.STATS.MORALE < 0)
                                        {
                                            pi.STATS.TEAM = 2;
                                            pi.STATS.MORALE = 0;
                                            pi.SetGroup(1);
                                            pi.Talk(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count)], 15f, 30f);
                                            AddAccuire("[ffff77]" + pi.name + "[-]背叛了你！");
                                        }

                                        // Once a second, outside combat, non-captains get a group
                                        // from their morale. Above 60% of MORALE_MAX gives group
                                        // 5, above 30% gives 6, otherwise 4; with MORALE_MAX 100,
                                        // morale 45 gives 6.
                                        if (pi.mindsetdelay < Time.time && Engine.instance.OurShipDATA.enemies == 0 && pi.STATS.GROUP != 10)
                                        {
                                            pi.mindsetdelay = Time.time + 1f;

                                            if (pi.STATS.MORALE_MAX * 0.6 < pi.STATS.MORALE)
                                            {
                                                pi.SetGroup(5);
                                            }
                                            else
                                                if (pi.STATS.MORALE_MAX * 0.3 < pi.STATS.MORALE)
                                            {
                                                pi.SetGroup(6);
                                            }
                                            else
                                            {
                                                pi.SetGroup(4);
                                            }
                                        }

                                        // The variable is reused for drink: 0.4 per tick, doubled
                                        // by the "酒鬼" ability. No lower clamp is applied here.
                                        morale_loss = 0.4f;
                                        if (pi.STATS.HasAbility("酒鬼"))
                                            morale_loss *= 2f;

                                        pi.STATS.DRINK -= morale_loss;

                                    }

                                    // The upper clamps come after all gains this tick, so healing,
                                    // cards or food can't leave a stat above its maximum for the
                                    // next tick.
                                    if (pi.STATS.LIFE > pi.STATS.LIFE_MAX)
                                    {
                                        pi.STATS.LIFE = pi.STATS.LIFE_MAX;
                                    }

                                    if (pi.STATS.MORALE > pi.STATS.MORALE_MAX)
                                    {
                                        pi.STATS.MORALE = pi.STATS.MORALE_MAX;
                                    }

                                    if (pi.STATS.HUNGER > pi.STATS.HUNGER_MAX)
                                    {
                                        pi.STATS.HUNGER = pi.STATS.HUNGER_MAX;
                                    }

                                    if (pi.STATS.DRINK > pi.STATS.DRINK_MAX)
                                    {
                                        pi.STATS.DRINK = pi.STATS.DRINK_MAX;
                                    }
                                }



                                // A pirate on a hook skips the shop check, jobs, targeting and
                                // movement entirely.
                                if (pi.STATS.OnHook == null)
                                {
                                    // SHOP
                                    ShopNotifaction(pi);

                                    // SIMULATION
                                    busywithaction = false;
                                    busywithcombataction = false;
                                    busywithfoodaction = false;

                                    // blocksimulation is a timestamp; until it passes, the pirate
                                    // neither picks nor works a job.
                                    if (pi.blocksimulation < Time.time)
                                    {
                                        // hell
                                        if (pi.SimulationTarget != null)
                                        {
                                            // With a target set, simulate mode carries the job
                                            // out. Team 1 and 2 pirates use the enemy ship's
                                            // items, and only while an encounter is active.
                                            if (pi.STATS.TEAM == 2 || pi.STATS.TEAM == 1) // enemy
                                            {
                                                if(ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1)
                                                    GetSimulationTarget(pi, ShipLibrary.instance.ITEMS.ToArray(), true);
                                            }
                                            else
                                            {
                                                GetSimulationTarget(pi, Engine.instance.OurShipDATA.ShipItems, true);
                                            }
                                        }
                                        else
                                        {
                                            // hell...
                                            if (pi.STATS.TEAM == 2 || pi.STATS.TEAM == 1) // enemy
                                            {
                                                // Without a target, search mode stores the result,
                                                // which can be null. Outside an encounter, enemy
                                                // pirates get no target here.
                                                if(ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1)
                                                    pi.SimulationTarget = GetSimulationTarget(pi, ShipLibrary.instance.ITEMS.ToArray(), false);
                                            }
                                            else
                                            {
                                                pi.SimulationTarget = GetSimulationTarget(pi, Engine.instance.OurShipDATA.ShipItems, false);
                                            }
                                        }
                                    }




                                    // When the selected pirate is in a fight and the game isn't
                                    // over, every pirate below looks for an opponent.
                                    bool indanger = false;

                                    if (gameover == 0 && Engine.instance.selected_pirate != -1 && Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.TARGET != null)
                                    {
                                        indanger = true;
                                    }



                                    // give up on battle if can't be reached
                                    if (pi.dontattack < Time.time || pi.path == null)
                                    {
                                        // Opponent search runs when enemies remain and either the
                                        // pirate's manual move order (lastGOTO) has expired or it
                                        // isn't the captain, or whenever indanger is set. A
                                        // captain under a fresh move order therefore doesn't
                                        // auto-engage.
                                        if (pi.lastGOTO <= Time.time && Engine.instance.OurShipDATA.enemies > 0 || Engine.instance.OurShipDATA.enemies > 0 && pi.STATS.GROUP != 10 || indanger)
                                        {
                                            bool targetwasfound = false;
                                            // Two passes: the first takes only opponents nobody
                                            // targets yet, and the second, reached only if none
                                            // was found, allows doubling up. Attackers therefore
                                            // spread out before ganging up.
                                            for (int oo = 0; oo < 2; oo++)
                                            {
                                                if (pi.STATS.TARGET == null && !Engine.instance.Pirates[pi.prefab_index].passive || pi.STATS.TARGET == null && pi.STATS.TEAM == 0) // dont attack if will to fight isnt there!
                                                {
                                                    for (int z = 0; z < Engine.instance.OurShipDATA.Crew.size; z++)
                                                    {
                                                        // A candidate must be out of its grace period, on
                                                        // another team, not in water, not paralyzed, not
                                                        // hooked, not shackled, and reachable.
                                                        if (Engine.instance.OurShipDATA.Crew[z].graceperiod < Time.time && Engine.instance.OurShipDATA.Crew[z].STATS.TEAM != pi.STATS.TEAM && !Engine.instance.OurShipDATA.Crew[z].STATS.INWATER && !Engine.instance.OurShipDATA.Crew[z].STATS.CONDITION.Contains("paralyze") && Engine.instance.OurShipDATA.Crew[z].STATS.OnHook == null && Engine.instance.OurShipDATA.Crew[z].STATS.shacklepos == Vector3.zero && pi.CanTravelTo(Engine.instance.OurShipDATA.Crew[z].prefab.transform.position))
                                                        {
                                                            if (!Engine.instance.OurShipDATA.IsTargetedByAnybody(Engine.instance.OurShipDATA.Crew[z], i) || (!targetwasfound && oo == 1))
                                                            {

                                                                // dont attack if will to fight isnt there!
                                                                if (pi.STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[z].STATS.TEAM == 2 && !Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[z].prefab_index].passive || (pi.STATS.TEAM == 2 && Engine.instance.OurShipDATA.Crew[z].STATS.TEAM == 0 && !Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[z].prefab_index].passive || (indanger && pi.STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[z].STATS.TEAM == 2 && Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[z].prefab_index].passive && Engine.instance.OurShipDATA.Crew[z].STATS.TARGET != null)))
                                                                {


                                                                    // The pairing rules: team 0 fights non-passive team
                                                                    // 2, team 2 fights non-passive team 0, and in danger
                                                                    // team 0 may also fight a passive team 2 pirate that
                                                                    // already has a target. Both sides are pointed at
                                                                    // each other.
                                                                    pi.STATS.TARGET = Engine.instance.OurShipDATA.Crew[z];
                                                                    Engine.instance.OurShipDATA.Crew[z].STATS.TARGET = pi;

                                                                    targetwasfound = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }


                                            if (pi.STATS.TARGET != null && pi != null)
                                            {
                                                // A target is dropped if it is in water, paralyzed
                                                // or in grace, or if the attacker itself is
                                                // shackled. The path is also cleared, so the pirate
                                                // stops heading there.
                                                if (pi.STATS.TARGET.STATS.INWATER || pi.STATS.TARGET.STATS.CONDITION.Contains("paralyze") || pi.STATS.shacklepos != Vector3.zero || pi.STATS.TARGET.graceperiod > Time.time)
                                                {
                                                    pi.STATS.TARGET = null;
                                                    pi.path = null;
                                                }
                                                else
                                                    if (pi != null && pi.STATS.TARGET != null && pi.STATS.TARGET.prefab != null)
                                                    {
                                                        // A target that is no longer reachable, or that has
                                                        // become shackled, is dropped as well.
                                                        if (!pi.CanTravelTo(pi.STATS.TARGET.prefab.transform.position))
                                                        {
                                                            pi.STATS.TARGET = null;
                                                        }
                                                        else
                                                            if (pi.STATS.TARGET.STATS.shacklepos != Vector3.zero)
                                                        {
                                                            pi.STATS.TARGET = null;
                                                            pi.path = null;
                                                        }
                                                    }
                                            }

                                            if (busywithcombataction)
                                            {
                                                // A pirate that took a combat job this tick, such as
                                                // a cannon, stays with it instead of chasing an
                                                // opponent.
                                                pi.STATS.TARGET = null;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        pi.STATS.TARGET = null;
                                    }


                                    // Melee is the default each tick; the ranged switch below
                                    // happens only when a target and a pistol slot allow it.
                                    Engine.instance.OurShipDATA.SwitchToMelee(pi);

                                    if (pi.attackplayership == true)
                                    {


                                        // Pirates flagged to attack the player ship grapple over
                                        // instead of walking.
                                        Engine.instance.OurShipDATA.GrappleToPlayerShip(i);

                                    }
                                    else
                                    {
                                        // Pirates busy with a combat job, or whose prefab is
                                        // immobile, get no movement orders this tick.
                                        if (busywithcombataction || Engine.instance.Pirates[pi.prefab_index].immobile)
                                        {

                                        }
                                        else
                                        {
                                            if (pi.STATS.TARGET == null)
                                            {
                                                if (!pi.block_randompath)
                                                {
                                                    // Team 1 or 3 pirates with the "盗贼" ability start
                                                    // stealing after day 1. The victim is the first
                                                    // member of GetCrewIndexesIncCaptain(0) that shares
                                                    // the thief's parent transform, and the choice is
                                                    // kept in thief_target.
                                                    if (pi.STATS.TEAM == 1 && pi.STATS.HasAbility("盗贼") && day > 1 || pi.STATS.TEAM == 3 && pi.STATS.HasAbility("盗贼") && day > 1)
                                                    {
                                                        if (pi.STATS.thief_target == -1)
                                                        {
                                                            List<int> ourparty = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(0);

                                                            for (int xxp = 0; xxp < ourparty.Count; xxp++)
                                                            {
                                                                if (Engine.instance.OurShipDATA.Crew[ourparty[xxp]].prefab.transform.parent == pi.prefab.transform.parent)
                                                                {
                                                                    pi.STATS.thief_target = ourparty[xxp];
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        if (pi.STATS.thief_target != -1 && pi.pathdelay < Time.time)
                                                        {
                                                            // Within 1.5 units in x, SeekThief fires every 2 to
                                                            // 4 seconds. Otherwise the thief walks near the
                                                            // victim with an x offset of (Range(-0.5, 0.25) +
                                                            // 0.25) × 5, i.e. -1.25 to 2.5, at most once a
                                                            // second.
                                                            if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[pi.STATS.thief_target].prefab.transform.position.x - pi.prefab.transform.position.x) < 1.5f)
                                                            {

                                                                if (pi.STATS.ActionEffectDelay < Time.time)
                                                                {
                                                                    Engine.instance.FRIEND.SeekThief(i, pi.STATS.thief_target);
                                                                    pi.STATS.ActionEffectDelay = Time.time + UnityEngine.Random.Range(2f, 4f);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                pi.STATS.BOUNDTO = Vector3.zero;
                                                                pi.GOTO(Engine.instance.OurShipDATA.Crew[pi.STATS.thief_target].prefab.transform.position + new Vector3((UnityEngine.Random.Range(-0.5f, 0.25f) + 0.25f) * 5f, 0, 0));
                                                                pi.pathdelay = Time.time + 1f;
                                                            }
                                                        }
                                                    }
                                                    else
                                                        if (pi.idled + 2f < Time.time && pi.idled != 0f && !pi.STATS.SLEEPING && !busywithaction && pi.STATE != "HOOK" && pi.STATE != "MOVE" && pi.SimulationTarget == null && pi.actionDelay < Time.time)
                                                        {


                                                            // Idle wandering starts 2 seconds after the pirate
                                                            // went idle, when it has no job or action delay. A
                                                            // pirate outside its BOUNDTO range returns to it.
                                                            // Humans and ANIMAL 2 step up to 3 units sideways,
                                                            // and other animals hop via RandomFlyJump.
                                                            if (Vector3.Distance(pi.STATS.BOUNDTO, pi.prefab.transform.position) > pi.STATS.BOUNDTO_RANGE && pi.STATS.BOUNDTO != Vector3.zero)
                                                            {
                                                                pi.GOTO(pi.STATS.BOUNDTO);
                                                            }
                                                            else
                                                                if (pi.STATS.ANIMAL == 0)
                                                            {
                                                                pi.GOTO(pi.prefab.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f) * 3f, 0f, 0f));
                                                            }
                                                            else
                                                                    if (pi.STATS.ANIMAL == 2)
                                                            {
                                                                pi.GOTO(pi.prefab.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f) * 3f, 0f, 0f));
                                                            }
                                                            else
                                                            {


                                                                RandomFlyJump(pi);
                                                            }
                                                        }
                                                }
                                            }
                                            else
                                                if (pi.STATS.EQUIP1 != -1)
                                                {
                                                    // With a target and a weapon: a dragged cannon is
                                                    // thrown at a target within 3 units, as a cannonball
                                                    // spawned from the pirate.
                                                    if (pi.DragCannon != null)
                                                    {
                                                        if (Vector3.Distance(pi.prefab.transform.position, pi.STATS.TARGET.prefab.transform.position) < 3f)
                                                        {
                                                            Destroy(pi.DragCannon);
                                                            Engine.instance.OurShipDATA.SpawnCannon(pi.prefab.transform.position, pi.STATS.TARGET.prefab.transform.position, false, 0, 2f);
                                                        }

                                                    }

                                                    if (pi.STATS.TalkDelay < Time.time)
                                                        pi.Talk(Engine.instance.LIBRARY.CombatMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.CombatMessages.Count)], 15f, 50f);

                                                    // The range starts from the melee weapon. Ranged
                                                    // attack needs STATS.Ranged, more than 0.4 units to
                                                    // the target, and an EQUIP2. That weapon's range
                                                    // then applies, plus 5 per level of "百步穿杨": range 6
                                                    // with level 2 gives 16.
                                                    float range = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP1].RANGE;

                                                    Engine.instance.OurShipDATA.SwitchToPistol(pi);
                                                    if (pi.STATS.Ranged && Vector3.Distance(pi.prefab.transform.position, pi.STATS.TARGET.prefab.transform.position) > 0.4f)
                                                    {
                                                        Engine.instance.OurShipDATA.SwitchToPistol(pi);
                                                        if (pi.STATS.EQUIP2 != -1)
                                                        {
                                                            range = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP2].RANGE;
                                                            range += pi.STATS.GetSkillLV("百步穿杨") * 5;
                                                        }
                                                        else
                                                        {
                                                            Engine.instance.OurShipDATA.SwitchToMelee(pi);
                                                        }


                                                    }
                                                    else
                                                    {
                                                        Engine.instance.OurShipDATA.SwitchToMelee(pi);
                                                    }

                                                    if (pi.STATS.TARGET != null)
                                                    {
                                                        Engine.instance.OurShipDATA.ActivateUltimate(pi);
                                                    }

                                                    // In range means both |dx| and |dy| below range and
                                                    // not in water. The pirate then stops pathing and
                                                    // attacks when its attack delay allows.
                                                    if (Mathf.Abs(pi.prefab.transform.position.x - pi.STATS.TARGET.prefab.transform.position.x) < range)
                                                    {
                                                        if (Mathf.Abs(pi.prefab.transform.position.y - pi.STATS.TARGET.prefab.transform.position.y) < range && !pi.STATS.INWATER)
                                                        {
                                                            pi.path = null;

                                                            if (pi.STATS.Ranged)
                                                            {

                                                                if (pi.STATS.RangedAttackDelay < Time.time)
                                                                {
                                                                    // The victim retargets its attacker. A team 0 attack
                                                                    // on anyone not on team 2 also makes that pirate
                                                                    // hostile.
                                                                    pi.STATS.TARGET.STATS.TARGET = pi;


                                                                    //MakeHostile
                                                                    if (pi.STATS.TEAM == 0 && pi.STATS.TARGET.STATS.TEAM != 2)
                                                                    {
                                                                        pi.STATS.TARGET.MakeHostile(true);
                                                                    }

                                                                    Engine.instance.OurShipDATA.TakeDamage(pi.STATS.TARGET, pi);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (pi.STATS.AttackDelay < Time.time)
                                                                {
                                                                    pi.STATS.TARGET.STATS.TARGET = pi;


                                                                    if (pi.STATS.TEAM == 0 && pi.STATS.TARGET.STATS.TEAM != 2)
                                                                    {
                                                                        pi.STATS.TARGET.MakeHostile(true);
                                                                    }

                                                                    Engine.instance.OurShipDATA.TakeDamage(pi.STATS.TARGET, pi);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Out of range: the pirate moves 75% of the x gap
                                                            // toward the target, at the target's height and
                                                            // depth.
                                                            pi.GOTO(new Vector3(Mathf.Lerp(pi.prefab.transform.position.x, pi.STATS.TARGET.prefab.transform.position.x, 0.75f), pi.STATS.TARGET.prefab.transform.position.y, pi.STATS.TARGET.prefab.transform.position.z));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        pi.GOTO(new Vector3(Mathf.Lerp(pi.prefab.transform.position.x, pi.STATS.TARGET.prefab.transform.position.x, 0.75f), pi.STATS.TARGET.prefab.transform.position.y, pi.STATS.TARGET.prefab.transform.position.z));
                                                    }
                                                }


                                        }

                                    }

                                }


                                #region LEVELING
                                // Level threshold AGE × (BASE_XP + AGE × 10); AGE 3 with BASE_XP
                                // 100 gives 3 × 130 = 390.
                                int maxxp = (int)(pi.STATS.AGE * (pi.STATS.BASE_XP + pi.STATS.AGE * 10f));
                                if (Engine.instance.OurShipDATA.enhp == 0 && SAILING > 0 && pi.STATS.ANIMAL == 0)
                                {
                                    // Non-animals at sea with no enemy health left gain 5 to 9
                                    // plus DEX/10 per tick, raised by a tenth per FAST LEARNER
                                    // level. DEX 20 with level 3 gives, for a roll of 5, 7 + 2.1 =
                                    // 9.1.
                                    float totals = UnityEngine.Random.Range(5, 10) + pi.STATS.DEX / 10f;
                                    totals += pi.STATS.GetSkillLV("FAST LEARNER") / 10f * totals;

                                    pi.STATS.XP = pi.STATS.XP + totals;
                                }

                                // GAIN XP
                                if (maxxp <= pi.STATS.XP && pi.STATS.ANIMAL == 0)
                                {
                                    // Checked every tick, so LevelUp keeps being called for as
                                    // long as XP stays at or above the threshold.
                                    Engine.instance.OurShipDATA.LevelUp(pi, pi.STATS.GROUP, false);
                                }

                                #endregion

                                if (STATE.instance.FaderTweener.alpha == 0f)
                                {
                                    Engine.instance.FRIEND.Simulate(i);
                                }

                            }

                            // Runs for every non-null pirate, even paralyzed or hooked ones, so
                            // damage taken elsewhere is settled here.
                            if (pi.STATS.LIFE <= 0)
                            {
                                Engine.instance.OurShipDATA.KillPirate(pi);
                            }
                        }
                    }




                    // hps
                    if (OURCREW_HP != null)
                    {
                        // Bars use the totals stored on the previous tick; this tick's sums are
                        // written back only further down.
                        OURCREW_HP.transform.localScale = new Vector3(Engine.instance.OurShipDATA.ourhp / Engine.instance.OurShipDATA.ourmaxhp * 2000f, OURCREW_HP.transform.localScale.y, OURCREW_HP.transform.localScale.z);
                        ENEMYCREW_HP.transform.localScale = new Vector3(Engine.instance.OurShipDATA.enhp / Engine.instance.OurShipDATA.enmaxhp * 2000f, ENEMYCREW_HP.transform.localScale.y, ENEMYCREW_HP.transform.localScale.z);
                    }
                }



                // Arena runs on each clear tick and returns at once outside arena hosts.
                Arena();

                sail_speed = sailboost;

                // Sailing progress pauses whenever enemies are counted.
                if (Engine.instance.OurShipDATA.enemies == 0)
                    Sail();



                if (ShipLibrary.instance != null)
                {
                    // Stored so the next tick can tell whether either item list changed length,
                    // which decides if item claims survive.
                    refresh_ouritems = Engine.instance.OurShipDATA.ShipItems.Length;
                    refresh_enitems = ShipLibrary.instance.ITEMS.Count;
                }

                // No merchant renewed the notice this tick, so the shop selection is cleared and
                // its banner hidden.
                if (showedshop == 1)
                {
                    selected_shop = string.Empty;
                    showedshop = 0;
                    GameObject.Find("SHOP.INFO").GetComponent<TweenColor>().enabled = false;
                    GameObject.Find("SHOP.INFO").GetComponent<TweenScale>().Play(false);
                }


                // No captain was found this tick. The first such tick sets a 2-second deadline.
                // From the 1-second mark the first mate from GetFirstMates is promoted to group 10
                // and becomes captain on the next tick. If nobody is promoted before the deadline,
                // GameOverCheck runs. Example: a deadline of 102 set at time 100 promotes from
                // 101.
                if (!captain_found)
                {
                    List<int> mates = Engine.instance.OurShipDATA.SIM_LOGIC.GetFirstMates(0);



                    if (afterdeathdelay == 0)
                    {
                        afterdeathdelay = Time.time + 2f;
                    }

                    if (afterdeathdelay < Time.time)
                    {
                        Engine.instance.OurShipDATA.GameOverCheck(null, true);
                        afterdeathdelay = 0f;
                    }
                    else if (mates.Count > 0 && afterdeathdelay - 1f < Time.time)
                    {

                        Engine.instance.OurShipDATA.Crew[mates[0]].STATS.GROUP = 10;
                        Engine.instance.OurShipDATA.Crew[mates[0]].SetGroup(10);
                        AddAccuire("你有了一位新的船长！");
                    }

                }
                else
                {
                    // ALIVE

                    if (!pause)
                    {
                        // The captain exists again, so a pending game-over countdown is cancelled,
                        // unless paused.
                        afterdeathdelay = 0f;

                        // Slides the char sheet back in once if its tween was left reversed;
                        // otherwise it is pinned at its shown position.
                        if (Engine.instance.CharSheet.GetComponent<TweenPosition>().direction == AnimationOrTween.Direction.Reverse && instance.gameover == 0f)
                        {
                            Engine.instance.CharSheet.GetComponent<TweenPosition>().Reset();
                            Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
                            Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(true);
                        }
                        else
                        {
                            Engine.instance.CharSheet.transform.localPosition = Engine.instance.CharSheet.GetComponent<TweenPosition>().to;
                        }
                    }
                }

                if (en == 0)
                {
                    // Records when the enemy count first reached zero; any enemy resets it.
                    if (peacetime == 0f)
                        peacetime = Time.time;
                }
                else
                    peacetime = 0;

                // Publishes this tick's tallies. Targeting, healing, hunger, cannon and arena code
                // read them on the next tick through OurShipDATA.
                Engine.instance.OurShipDATA.ourhp = ourhp;
                Engine.instance.OurShipDATA.enhp = enhp;
                Engine.instance.OurShipDATA.enemies = en;
                Engine.instance.OurShipDATA.allies = we;
                Engine.instance.OurShipDATA.allies_land = we_land;
                Engine.instance.OurShipDATA.allies_ship = we_ship;

            }




            // Runs on every tick, even while the fader or story text pauses the simulation, so
            // dead or removed crew leave the list promptly.
            ClearPirates();






            // Both branches wait 0.25 seconds of scaled time, so slowing Time.timeScale also slows
            // the clock.
            if (hour < 6 || hour > 20)
            {
                night = true;
                yield return new WaitForSeconds(0.25f);
            }
            else
            {
                night = false;
                yield return new WaitForSeconds(0.25f);
            }
        }
    }

    /// <summary>
    /// Removes null entries, entries whose prefab has been destroyed (destroying the emblem), and
    /// entries flagged _remove (destroying prefab and emblem). After a removal the loop moves on to
    /// i+1, so the entry shifted into slot i is examined on the next tick.
    /// </summary>
    private void ClearPirates()
    {
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            Pirate pi = Engine.instance.OurShipDATA.Crew[i];

            if (pi == null)
            {
                Engine.instance.OurShipDATA.Crew.RemoveAt(i);
                continue;
            }
            else
                if (pi.prefab == null)
                {
                    if (pi.emblem != null)
                    {
                        Destroy(pi.emblem);
                    }
                    Engine.instance.OurShipDATA.Crew.RemoveAt(i);
                    continue;
                }
                else
                    if (pi._remove)
                    {
                        Destroy(pi.prefab);
                        Destroy(pi.emblem);
                        Engine.instance.OurShipDATA.Crew.RemoveAt(i);
                        continue;
                    }
        }
    }

    private void Arena()
    {
        // Arena host only. Enemies are drawn from the prefab indexes listed here, with passive and
        // animal variants handled below.
        if (STATE.instance.HOST_ADRESS == "arena" && !menu)
        {
            List<int> entries = new List<int>();
            entries.Add(0);
            entries.Add(1);
            entries.Add(3);
            entries.Add(4);
            entries.Add(6);

            entries.Add(7);
            entries.Add(8);

            if (delayarena < Time.time)
            {
                // A wave check happens at most every 20 seconds.
                if (Engine.instance.OurShipDATA.enemies >= 0)
                {
                    delayarena = Time.time + 20f;
                }

                // Wave size is allies/1.5 plus day/2, rounded down; 6 allies on day 4 gives 4 + 2
                // = 6. Day 1 always sends a single enemy.
                int count = (int)(Engine.instance.OurShipDATA.allies / 1.5f) + day / 2;

                if (day == 1)
                    count = 1;

                // A wave spawns only when the arena is empty and no reward is pending.
                if (Engine.instance.OurShipDATA.enemies == 0 && rewarddelay == 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        Vector3 s = Engine.instance.OurShipDATA.IslandCenter(0.9f);
                        // The depth rises slightly with crew size, so each new sprite gets its own
                        // z.
                        float depth = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
                        s = new Vector3(s.x + UnityEngine.Random.Range(-1f, 1f), 1f, depth);

                        Pirate pi = Engine.instance.OurShipDATA.AddCrew("敌人", entries[UnityEngine.Random.Range(0, entries.Count)], 2, s, true);

                        if (Engine.instance.Pirates[pi.prefab_index].animal)
                        {
                            // Animal prefabs get ANIMAL 2, so they wander on foot instead of
                            // hopping.
                            pi.STATS.ANIMAL = 2;
                        }

                        pi.STATS.LIFE = pi.STATS.LIFE_MAX;
                    }

                    // The count is set immediately so the empty-arena branch doesn't fire before
                    // the crew loop recounts. month is repurposed as the last day whose wave was
                    // rewarded, so month != day means a wave is active or awaiting reward.
                    Engine.instance.OurShipDATA.enemies = count;
                    WriteQuarter("竞技场", "en", "[FFFF55]" + count + "[-] 敌人来了！");
                    month = day;
                    day++;
                    // endelay gives the crew loop one second to count the new enemies before the
                    // arena can be judged clear.
                    endelay = Time.time + 1f;

                    UnityEngine.Debug.Log("生存收入：" + day + " / " + Engine.instance.OurShipDATA.enemies);
                }
            }
            else
                if (Engine.instance.OurShipDATA.enemies == 0 && endelay < Time.time)
                {
                    // Once the wave is gone, every crew entry is healed to full and run through
                    // LevelUp. The next wave is held back 25 seconds, and the reward timer starts
                    // at 4 seconds.
                    if (month != day && rewarddelay == 0 && day != 1)
                    {
                        UnityEngine.Debug.Log("生存奖励：" + day + " / " + Engine.instance.OurShipDATA.enemies);
                        rewarddelay = Time.time + 4f;
                        delayarena = Time.time + 25f;


                        for (int p = 0; p < Engine.instance.OurShipDATA.Crew.size; p++)
                        {
                            Engine.instance.OurShipDATA.Crew[p].STATS.LIFE = Engine.instance.OurShipDATA.Crew[p].STATS.LIFE_MAX;
                            Engine.instance.OurShipDATA.LevelUp(Engine.instance.OurShipDATA.Crew[p], Engine.instance.OurShipDATA.Crew[p].STATS.GROUP, false);
                        }

                        WriteQuarter("竞技场", "开始", "回合 [FFFF55]" + day + "[-] 开始剩余时间"  + (int)(delayarena - Time.time) + "秒！");
                    }

                    // When the reward timer expires, it is cleared, month catches up with day to
                    // mark the reward paid, and story 6000 plays.
                    if (month != day && rewarddelay != 0 && rewarddelay < Time.time && day != 1)
                    {
                        rewarddelay = 0;
                        month = day;
                        STATE.instance.PirateStory(6000);
                    }
                }
        }
    }

    /// <summary>
    /// Runs once per tick while no enemies are counted. It settles finished ship encounters,
    /// toggles the village layer in the sun's shadow mask, shows the wake, advances the sail
    /// minutes, and when a leg completes moves the ship and triggers an encounter or the voyage
    /// end.
    /// </summary>
    private void Sail()
    {
        if (ShipLibrary.instance != null)
        {


            // An encounter is won once the enemy side has no health left. If the voyage has
            // advanced more than one sail minute, renown rises by 40 or 50, and the ship is
            // removed from STATE and the encounter cleared.
            if (Engine.instance.OurShipDATA.enhp == 0 && ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1)
            {
                if (MINUTES_SAIL_CURRENT > 1)
                {
                    STATE.instance.Renown += UnityEngine.Random.Range(4, 6) * 10;

                    UnityEngine.Debug.Log("完成遭遇战：" + ShipLibrary.instance.SHIP_ENCOUNTER_ID);
                    STATE.instance.SHIPS.RemoveAt(ShipLibrary.instance.SHIP_ENCOUNTER_ID);
                    ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
                }
            }
            else if (ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1)
            {
                // During an encounter, villagelayermask is added to the sun's shadow mask unless
                // bit 32768 is already set. Out of one, on islands other than index 0, it is
                // subtracted while that bit is set. The bit test keeps the add and subtract from
                // repeating.
                if ((SunLight.ShadowLayer & 32768) != 0)
                {

                }
                else
                {
                    SunLight.ShadowLayer += Engine.instance.villagelayermask;
                }
            }
            else
            {
                if (IslandGenerator.instance.index != 0 && (SunLight.ShadowLayer & 32768) != 0)
                {
                    SunLight.ShadowLayer -= Engine.instance.villagelayermask;
                }
            }
        }

        // At sea on island index 0, the wake particles are placed 0.75 past the ship's end and
        // started once; otherwise they stop.
        if (SAILING > 0 && IslandGenerator.instance.index == 0)
        {
            if (!Engine.instance.SailParticle.isPlaying)
            {
                Engine.instance.SailParticle.transform.position = new Vector3(Engine.instance.OurShipDATA.ShipEnd().x + 0.75f, Engine.instance.SailParticle.transform.position.y, Engine.instance.SailParticle.transform.position.z);
                Engine.instance.SailParticle.Play();
            }
        }
        else
        {
            Engine.instance.SailParticle.Stop();
        }


        // Voyage progress percentage, from the fraction of this leg plus the completed legs, over
        // path length minus one. With 5 entries, leg 2 and 300 of 600 minutes: (0.5 + 1)/4 × 100 =
        // 37.
        int currentpath = (int)((MINUTES_SAIL_CURRENT / (float)MINUTES_SAIL + (instance.SAILING - 1)) / (instance.SAIL_PATH.Count - 1) * 100f);

        // sail power
        int boost = 5 + (int)sail_speed;
        // Crew SAILING levels add their sum as a percent, truncated: a boost of 7 with sail_extra
        // 20 gains 7/100 × 20 = 1.4, which becomes 1, for 8.
        boost = boost + (int)(boost / 100f * sail_extra);

        // sail_speed is capped at 2 in the main loop, so boost is 5 to 7 before the crew's summed
        // SAILING levels add their percent, and each tick adds 9 to 11 sail minutes with no such
        // skill. A 600-minute leg then takes about 55 to 67 ticks.
        MINUTES_SAIL_CURRENT += boost + 4;

        if (PauseMenu.instance != null)
        {
            // The speed label shows one dot per boost point.
            if (instance.SAILING > 0)
            {
                PauseMenu.instance.SAILPERCENT.text = "[FFFFFF]" + currentpath + "[-]%";
                string boosticon = string.Empty;
                for (int i = 0; i < boost; i++)
                {
                    boosticon = boosticon + ".";
                }

                PauseMenu.instance.SAILSPEED.text = boosticon;
            }
            else
            {
                PauseMenu.instance.SAILPERCENT.text = string.Empty;
                PauseMenu.instance.SAILSPEED.text = string.Empty;
            }
        }



        // A leg completes only when a destination is set, enough sail minutes have accrued, the
        // ship is sailing, and the current island index is 0.
        if (instance.SAIL_x >= 1f && instance.SAIL_y >= 1f && MINUTES_SAIL_CURRENT >= MINUTES_SAIL && SAILING > 0 && IslandGenerator.instance.index == 0)
        {
            MINUTES_SAIL_CURRENT = 0;
            // Advances to the next leg, capped at the path length so the index never runs past the
            // last entry.
            instance.SAILING++;

            if (instance.SAILING >= instance.SAIL_PATH.Count)
            {
                instance.SAILING = instance.SAIL_PATH.Count;
            }




            string[] path = instance.SAIL_PATH[instance.SAILING - 1].Split('_');
            if (int.Parse(path[0]) == 0 && int.Parse(path[1]) == 0)
            {
            }
            else
            {
                instance.X = int.Parse(path[0]);
                instance.Y = int.Parse(path[1]);
            }

            // On the final leg the ship takes the destination coordinates, whatever the last path
            // entry said.
            if (instance.SAILING >= instance.SAIL_PATH.Count)
            {
                instance.X = instance.SAIL_x;
                instance.Y = instance.SAIL_y;
            }



            // The first STATE ship within 0.4 of the new position in both axes is the encounter.
            int found = -1;
            for (int i = 0; i < STATE.instance.SHIPS.size; i++)
            {
                if (Mathf.Abs(STATE.instance.SHIPS[i].location.x - instance.X) < 0.4f && Mathf.Abs(STATE.instance.SHIPS[i].location.y - instance.Y) < 0.4f)
                {
                    found = i;
                    break;
                }
            }


            if (instance.SAILING > 0)
            {
                if (found != -1)
                {





                    ShipLibrary.instance.temp_ship_encounter_id = found;
                    // An "Event" ship triggers a story instead of a fight. With more than one ally
                    // the story id is drawn from 4000 up to, but excluding, 4001 + luck/40, capped
                    // at 4003: luck 0 to 39 always gives 4000, and 80 or more gives 4000 to 4002.
                    // A lone captain always gets 4001. The ship is then removed and sailing stops.
                    if (STATE.instance.SHIPS[found].crew_name == "Event")
                    {

                        if (Engine.instance.OurShipDATA.allies > 1)
                        {
                            int aluck = Engine.instance.OurShipDATA.SIM_LOGIC.GetAllLuck();
                            int rndEvent = 4001 + aluck / 40;
                            if (rndEvent > 4003)
                            {
                                rndEvent = 4003;
                            }

                            STATE.instance.PirateStory(UnityEngine.Random.Range(4000, rndEvent));

                            STATE.instance.SHIPS.RemoveAt(found);
                            found = -1;
                            ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
                            instance.SAILING = 0; // atstop
                            STATE.instance.Encounter(-1);
                        }
                        else
                        {
                            STATE.instance.PirateStory(4001);
                            STATE.instance.SHIPS.RemoveAt(found);
                            found = -1;
                            ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
                            instance.SAILING = 0; // atstop
                            STATE.instance.Encounter(-1);
                        }
                    }
                    else
                    {
                        // Any other ship starts story 1000 with temp_ship_encounter_id set;
                        // SAILING stays as it is.
                        STATE.instance.PirateStory(1000);

                    }

                }
                else
                    if (instance.SAIL_PATH.Count <= instance.SAILING)
                    {
                        // Past the last waypoint with no ship there, the voyage ends.
                        STATE.instance.StartSailEnd();
                        ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
                    }
            }
            else
            {
                if (currentpath >= 100)
                {

                    STATE.instance.StartSailEnd();
                    ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
                }
            }

        }else 
            if (currentpath >= 100 && instance.SAILING > 0)
            {

                // Fallback end when the progress percentage reaches 100 while still sailing.
                STATE.instance.StartSailEnd();
                ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
            }

    }

    /// <summary>
    /// Lets a pirate take one portion from a food item. A MEAL tile is carried off as it is. A
    /// cooked item with no stock, or a stock item holding a tile index in FOODSTOCK, yields a new
    /// carried tile and loses one portion. Returns true when it acted or is walking there, false
    /// when nothing applies. A pirate already dragging something is never served.
    /// </summary>
    private bool Simulation_Eat(Pirate pi, ShipItemData shipitem, int x, int i)
    {

        if (shipitem.FOOD > 0 && pi.DragObject == null || Engine.instance.Tiles[shipitem.TILE_INDEX].MEAL && pi.DragObject == null)
        {
            // MEAL tiles are carried directly once the pirate is within reach, with FOOD and HP
            // set to 1. This returns true regardless of hunger.
            if (Engine.instance.Tiles[shipitem.TILE_INDEX].MEAL)
            {

                if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
                {
                    pi.GOTO(shipitem.transform.position);
                }
                else
                {
                    pi.DragObject = shipitem;

                    pi.DragObject.FOOD = 1f;
                    pi.DragObject.HP = 1f;
                }
                return true;
            }

            // HP counts cooked portions, which Simulation_Cook raises toward FOOD, so only items
            // with some cooked food and no stock serve here.
            if (shipitem.HP > 0 && shipitem.FOODSTOCK == 0)
            {
                // Plain food needs hunger below 60% of its maximum. Of the MORALE tiles, "朗姆酒"
                // needs morale below 60% and no ABSTINENTS level, and "药瓶" needs life below 60%:
                // with LIFE_MAX 50, life 29 qualifies.
                if (pi.STATS.HUNGER < pi.STATS.HUNGER_MAX && pi.STATS.HUNGER < pi.STATS.HUNGER_MAX * 0.6 && !Engine.instance.Tiles[shipitem.TILE_INDEX].MORALE || (pi.STATS.MORALE < pi.STATS.MORALE_MAX && pi.STATS.MORALE < pi.STATS.MORALE_MAX * 0.6 && Engine.instance.Tiles[shipitem.TILE_INDEX].MORALE && Engine.instance.Tiles[shipitem.TILE_INDEX].NAME == "朗姆酒" && pi.STATS.GetSkillLV("ABSTINENTS") == 0) || (pi.STATS.LIFE < pi.STATS.LIFE_MAX && pi.STATS.LIFE < pi.STATS.LIFE_MAX * 0.6 && Engine.instance.Tiles[shipitem.TILE_INDEX].MORALE && Engine.instance.Tiles[shipitem.TILE_INDEX].NAME == "药瓶"))
                {

                    if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
                    {
                        pi.GOTO(shipitem.transform.position);
                    }
                    else
                    {

                        if (Engine.instance.Tiles[shipitem.TILE_INDEX].MORALE)
                        {
                            // MORALE goods hand out tile 60 with HP 4, renamed "medicine" for
                            // "药瓶"; food hands out tile 59 with HP 1. This branch sets no busy
                            // flags.
                            pi.DragObject = Engine.instance.ConstructTile(pi.prefab.transform.position + new Vector3(0, 0.1f, Engine.instance.Tiles[60].LAYER), 60, false, false).GetComponent<ShipItemData>();

                            pi.DragObject.HP = 4f;
                            if (Engine.instance.Tiles[shipitem.TILE_INDEX].NAME == "药瓶")
                            {
                                pi.DragObject.name = "medicine";
                            }
                        }
                        else
                        {

                            pi.DragObject = Engine.instance.ConstructTile(pi.prefab.transform.position + new Vector3(0, 0.1f, Engine.instance.Tiles[59].LAYER), 59, false, false).GetComponent<ShipItemData>();
                            pi.DragObject.HP = 1f;


                            
                        }
                        // The carried tile is detached from the ship, claimed by crew index i and
                        // marked with FOOD 1.
                        pi.DragObject.transform.parent = null;
                        pi.DragObject.INUSEBY = i;
                        pi.DragObject.FOOD = 1f;

                        // The source is released and loses one portion. At zero FOOD a non-barrel
                        // item is destroyed. A barrel is kept with its stock emptied. Either way
                        // the pirate's preference is cleared.
                        shipitem.INUSEBY = -1;
                        shipitem.FOOD -= 1;
                        shipitem.HP -= 1;
                        if (shipitem.FOOD <= 0)
                        {
                            if (!Engine.instance.Tiles[shipitem.TILE_INDEX].BARREL)
                            {
                                shipitem.FOOD = 0;
                                pi.STATS.PREFFERED_SHIPITEM = -1;
                                Destroy(shipitem.gameObject);
                            }
                            else
                            {
                                shipitem.FOOD = 0;
                                pi.STATS.PREFFERED_SHIPITEM = -1;
                                shipitem.FOODSTOCK = 0;
                            }
                        }

                    }




                    return true;
                }
            }
            else if (shipitem.FOODSTOCK > 0 && Engine.instance.Tiles[(int)shipitem.FOODSTOCK].AUTOPREPARE && shipitem.FOODSTOCK > 0 && !Engine.instance.Tiles[(int)shipitem.FOODSTOCK].MORALE || (shipitem.FOODSTOCK > 0 && Engine.instance.Tiles[(int)shipitem.FOODSTOCK].MORALE))
            {
                // Stock items are served under the same thresholds, reading the stocked tile at
                // index FOODSTOCK. Auto-prepared or MORALE stock needs no cooking, and the busy
                // flags here block the other helpers.
                if (pi.STATS.HUNGER < pi.STATS.HUNGER_MAX && pi.STATS.HUNGER < pi.STATS.HUNGER_MAX * 0.6 && !Engine.instance.Tiles[(int)shipitem.FOODSTOCK].MORALE || (pi.STATS.MORALE < pi.STATS.MORALE_MAX && pi.STATS.MORALE < pi.STATS.MORALE_MAX * 0.6 && Engine.instance.Tiles[(int)shipitem.FOODSTOCK].MORALE && Engine.instance.Tiles[(int)shipitem.FOODSTOCK].NAME == "朗姆酒" && pi.STATS.GetSkillLV("ABSTINENTS") == 0) || (pi.STATS.LIFE < pi.STATS.LIFE_MAX && pi.STATS.LIFE < pi.STATS.LIFE_MAX * 0.6 && Engine.instance.Tiles[(int)shipitem.FOODSTOCK].MORALE && Engine.instance.Tiles[(int)shipitem.FOODSTOCK].NAME == "药瓶"))
                {
                    busywithaction = true;
                    busywithfoodaction = true;
                    pi.STATS.PREFFERED_SHIPITEM = x;

                    if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
                    {
                        // goingto is blanked for the GOTO call, then set to the item's
                        // ORIGINAL_POS.
                        pi.goingto = Vector3.zero;
                        pi.GOTO(shipitem.transform.position);
                        pi.goingto = shipitem.ORIGINAL_POS;
                    }
                    else
                    {

                        if (Engine.instance.Tiles[(int)shipitem.FOODSTOCK].MORALE)
                        {
                            pi.DragObject = Engine.instance.ConstructTile(pi.prefab.transform.position + new Vector3(0, 0.1f, Engine.instance.Tiles[60].LAYER), 60, false, false).GetComponent<ShipItemData>();

                            pi.DragObject.HP = 4f;
                            if (Engine.instance.Tiles[(int)shipitem.FOODSTOCK].NAME == "药瓶")
                            {
                                pi.DragObject.name = "medicine";
                            }
                        }
                        else
                        {

                            pi.DragObject = Engine.instance.ConstructTile(pi.prefab.transform.position + new Vector3(0, 0.1f, Engine.instance.Tiles[59].LAYER), 59, false, false).GetComponent<ShipItemData>();
                            pi.DragObject.HP = 1f;
                        }
                        pi.DragObject.transform.parent = null;
                        pi.DragObject.INUSEBY = i;
                        pi.DragObject.FOOD = 1f;

                        shipitem.INUSEBY = -1;
                        shipitem.FOOD -= 1;
                        shipitem.HP -= 1;
                        if (shipitem.FOOD <= 0)
                        {
                            if (!Engine.instance.Tiles[shipitem.TILE_INDEX].BARREL)
                            {
                                shipitem.FOOD = 0;
                                pi.STATS.PREFFERED_SHIPITEM = -1;
                                Destroy(shipitem.gameObject);
                            }
                            else
                            {
                                shipitem.FOOD = 0;
                                pi.STATS.PREFFERED_SHIPITEM = -1;
                                shipitem.FOODSTOCK = 0;
                            }
                        }

                    }




                    return true;
                }
            }
            else if (shipitem.FOODSTOCK > 0 && !Engine.instance.Tiles[(int)shipitem.FOODSTOCK].AUTOPREPARE && shipitem.HP > 0)
            {
                // Stock that needs preparing serves only while HP, its cooked portions, is above
                // zero. Any MORALE stock qualifies on low morale, with no name or life check.
                if (pi.STATS.HUNGER < pi.STATS.HUNGER_MAX && pi.STATS.HUNGER < pi.STATS.HUNGER_MAX * 0.6 && !Engine.instance.Tiles[(int)shipitem.FOODSTOCK].MORALE || (pi.STATS.MORALE < pi.STATS.MORALE_MAX && pi.STATS.MORALE < pi.STATS.MORALE_MAX * 0.6 && Engine.instance.Tiles[(int)shipitem.FOODSTOCK].MORALE))
                {
                    busywithaction = true;
                    busywithfoodaction = true;
                    pi.STATS.PREFFERED_SHIPITEM = x;

                    if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
                    {
                        pi.goingto = Vector3.zero;
                        pi.GOTO(shipitem.transform.position);
                        pi.goingto = shipitem.ORIGINAL_POS;
                    }
                    else
                    {
                        pi.DragObject = Engine.instance.ConstructTile(pi.prefab.transform.position + new Vector3(0, 0.1f, Engine.instance.Tiles[59].LAYER), 59, false, false).GetComponent<ShipItemData>();
                        pi.DragObject.HP = 1f;
                        pi.DragObject.INUSEBY = i;
                        pi.DragObject.transform.parent = null;
                        pi.DragObject.FOOD = 1f;

                        shipitem.INUSEBY = -1;
                        shipitem.FOOD -= 1;
                        shipitem.HP -= 1;

                        // HP is floored at 0 here, since it can be one portion behind FOOD.
                        if (shipitem.HP < 0)
                        {
                            shipitem.HP = 0;
                        }

                        if (shipitem.FOOD <= 0)
                        {
                            if (!Engine.instance.Tiles[shipitem.TILE_INDEX].BARREL)
                            {
                                shipitem.FOOD = 0;
                                pi.STATS.PREFFERED_SHIPITEM = -1;
                                Destroy(shipitem.gameObject);
                            }
                            else
                            {
                                shipitem.FOOD = 0;
                                pi.STATS.PREFFERED_SHIPITEM = -1;
                                shipitem.FOODSTOCK = 0;
                            }

                        }

                    }




                    return true;
                }
            }
        }


        return false;
    }





    /// <summary>
    /// Runs cannon duty for a pirate with a CANNON MASTERY level when no other job has locked it
    /// this pass. An empty cannon is loaded from a dragged cannon; a loaded one fires at a target
    /// from FindAnyTargetForCannon once its cooldown has passed. Only busywithcombataction is set,
    /// so the pirate stays out of melee.
    /// </summary>
    private void Simulation_FireCannon(Pirate pi, ShipItemData shipitem, int x, int i)
    {

        int canmastery = pi.STATS.GetSkillLV("CANNON MASTERY");

        if (canmastery > 0 && !busywithaction)
        {
            if (shipitem.CANNONS > 0 && Engine.instance.Tiles[shipitem.TILE_INDEX].CANNON && Engine.instance.OurShipDATA.enhp > 0 || shipitem.CANNONS == 0 && Engine.instance.Tiles[shipitem.TILE_INDEX].CANNON && pi.DragCannon != null)
            {

                busywithcombataction = true;

                // A negative index means no target, so the pirate still walks up and loads but
                // holds fire.
                int target = Engine.instance.OurShipDATA.FindAnyTargetForCannon(pi);

                if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
                {
                    // The approach point gets a random height of up to 1 unit above the cannon.
                    pi.GOTO(shipitem.transform.position + new Vector3(0, UnityEngine.Random.Range(0f, 1f), 0));
                }
                else
                {

                    // Loading destroys the dragged cannon and adds one charge with a 2-second
                    // cooldown. The job then ends, so the pirate searches again for a firing job.
                    if (pi.DragCannon != null)
                    {
                        Destroy(pi.DragCannon.gameObject);
                        pi.DragCannon = null;
                        shipitem.CANNONS++;
                        SFX.instance.PlaySound2("lock", false, Vector3.zero, UnityEngine.Random.Range(0.4f, 0.8f));
                        Engine.instance.DisplayText(Color.white, "[FFFFFF]武装[-]", 3f, pi.prefab.transform.position, new Vector3(0, 2, 0));
                        shipitem.cooldown_cannonfire = Time.time + 2f;
                        pi.SimulationTarget = null;
                    }


                    // Each tick eases the pirate 20% of the way toward the cannon's x, keeping it
                    // at the breech.
                    pi.prefab.transform.position = Vector3.Lerp(pi.prefab.transform.position, new Vector3(shipitem.transform.position.x, pi.prefab.transform.position.y, pi.prefab.transform.position.z), 0.2f);
                    if (shipitem.cooldown_cannonfire < Time.time && target >= 0)
                    {



                        // Firing spends one charge and sets a 3-second cooldown.
                        shipitem.cooldown_cannonfire = Time.time + 3f;
                        shipitem.CANNONS -= 1;

                        Vector3 forwardshot = new Vector3(UnityEngine.Random.Range(-(5f - canmastery / 2f), 5f - canmastery / 2f), 0f, 0f);
                        pi.STATS.AddSkillXP("CANNON MASTERY", 10f + pi.STATS.DEX / 5f);


                        // The "转轮炮" tile fires variant 4 at a higher pitch; other cannons use
                        // variant 0.
                        if (Engine.instance.Tiles[shipitem.TILE_INDEX].NAME == "转轮炮")
                        {
                            SFX.instance.PlaySound2("cannon_shoot", false, Vector3.zero, UnityEngine.Random.Range(1.5f, 2f));
                            Engine.instance.OurShipDATA.SpawnCannon(shipitem.transform.position, Engine.instance.OurShipDATA.Crew[target].prefab.transform.position, true, 4, 4.5f);
                        }
                        else
                        {
                            SFX.instance.PlaySound("cannon_shoot", false, Vector3.zero);
                            Engine.instance.OurShipDATA.SpawnCannon(shipitem.transform.position, Engine.instance.OurShipDATA.Crew[target].prefab.transform.position, true, 0, 4.5f);
                        }

                       

                        pi.SimulationTarget = null;

                        // Random.Range(1, 4) < 2 holds for 1 only, a one-in-three chance of a
                        // firing line.
                        if (UnityEngine.Random.Range(1, 4) < 2)
                            pi.Talk(Engine.instance.LIBRARY.FireMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.FireMessages.Count)], 20f, 50f);


                    }
                }

            }
        }

    }



    /// <summary>
    /// Fetches a cannon from an ammo store, an item with CANNONS on a non-cannon tile, for a pirate
    /// with CANNON MASTERY who isn't dragging one already. It only acts if some empty cannon tile
    /// is free or already claimed by this pirate. Returns true while walking there or on pickup.
    /// </summary>
    private bool Simulation_CannonAmmo(Pirate pi, ShipItemData shipitem, int x, int i)
    {

        int canmastery = pi.STATS.GetSkillLV("CANNON MASTERY");

        if (canmastery > 0 && !busywithaction)
        {
            if (shipitem.CANNONS > 0 && !Engine.instance.Tiles[shipitem.TILE_INDEX].CANNON && pi.DragCannon == null)
            {

                bool freeCannon = false;

                // Team 2 looks for empty cannons on the encounter ship; everyone else looks on our
                // ship.
                if (pi.STATS.TEAM == 2)
                {
                    freeCannon = AnyFreeUnarmedCannons(i, ShipLibrary.instance.ITEMS.ToArray());
                }
                else
                {
                    freeCannon = AnyFreeUnarmedCannons(i, Engine.instance.OurShipDATA.ShipItems);
                }


                if (freeCannon)
                {


                    busywithcombataction = true;
                    busywithaction = true;

                    if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
                    {
                        pi.GOTO(shipitem.transform.position + new Vector3(0, UnityEngine.Random.Range(0f, 1f), 0));
                    }
                    else
                    {


                        // The carried cannon is other-effect prefab 25. The store loses one charge
                        // and is destroyed once empty, with the preference cleared.
                        pi.DragCannon = Instantiate(Engine.instance.OtherEffects[25].Effect) as GameObject;
                        UnityEngine.Debug.Log(shipitem.CANNONS + " " + shipitem.CANNONS_MAX);
                        shipitem.CANNONS -= 1;

                        if (shipitem.CANNONS <= 0)
                        {
                            pi.STATS.PREFFERED_SHIPITEM = -1;
                            Destroy(shipitem.gameObject);
                        }

                        pi.SimulationTarget = null;




                    }


                    return true;
                }

            }
        }
        return false;
    }




    /// <summary>
    /// Repairs a damaged item, one whose HP is above 0 but differs from MAXHP, for a pirate with a
    /// SHIP REPAIR level. It locks the pirate and makes the item preferred. Reach is measured in 3D
    /// against item_at_pirate_depth, which InnerSimulator sets beforehand.
    /// </summary>
    private void Simulation_RepairHull(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        int repairskill = pi.STATS.GetSkillLV("SHIP REPAIR");
        if (repairskill > 0 && !busywithaction)
        {

            if (shipitem.HP > 0 && shipitem.MAXHP != shipitem.HP)
            {
                pi.STATS.PREFFERED_SHIPITEM = x;

                busywithaction = true;




                // Farther than closeby × 4, i.e. 2 units, counts as too far.
                if (Vector3.Distance(pi.prefab.transform.position, item_at_pirate_depth) > closeby * 4)
                {
                    // too far away
                    if (pi.pathdelay < Time.time)
                    {
                        // Tries the 3x3 grid of offsets around the item from (-1, -1) onward. Each
                        // GOTO is issued only while pathdelay is still in the past.
                        for (int r = -1; r < 2; r++)
                        {


                            if (pi.pathdelay < Time.time)
                                for (int q = -1; q < 2; q++)
                                {
                                    if (pi.pathdelay < Time.time)
                                    {
                                        pi.goingto = Vector3.zero;
                                        pi.GOTO(shipitem.transform.position + new Vector3(q, r, 0f));
                                        pi.goingto = shipitem.ORIGINAL_POS;
                                    }
                                }
                        }
                    }
                }
                else
                    if (pi.STATS.ActionEffectDelay < Time.time)
                {
                    // One HP per repair. The cooldown is 2 + (5 - skill/2) seconds, so skill 4
                    // gives 5 seconds.
                    SFX.instance.PlaySound("repair", false, Vector3.zero);
                    Engine.instance.OtherEffect(pi.emblem.transform.position, 19);
                    Engine.instance.OtherEffect(shipitem.ORIGINAL_POS, 20);
                    shipitem.HP += 1;
                    pi.STATS.ActionEffectDelay = Time.time + 2f + (5f - repairskill / 2f);
                    pi.STATS.AddSkillXP("SHIP REPAIR", 1f + pi.STATS.DEX / 10f);
                }
            }
        }
    }

    /// <summary>
    /// Cooks one portion at a time for a pirate with a COOKING level: arriving starts a timer, and
    /// its expiry raises HP, the cooked portions, by 1, or 2 with passive 5, capped at FOOD. When
    /// every portion is cooked the pirate speaks and drops the target. This helper doesn't test
    /// busywithaction.
    /// </summary>
    private void Simulation_Cook(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        int cookmastery = pi.STATS.GetSkillLV("COOKING");
        if (cookmastery > 0)
        {



            // First case: the item's own tile isn't auto-prepared and has uncooked portions.
            if (shipitem.FOOD > 0 && shipitem.FOOD > shipitem.HP && !Engine.instance.Tiles[shipitem.TILE_INDEX].AUTOPREPARE)
            {
                // CanDoActionMorale returns 2, so this test passes every time.
                if (CanDoActionMorale(pi) == 2 || (CanDoActionMorale(pi) == 1 && UnityEngine.Random.Range(0, 3) == 1))
                {
                    if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
                    {
                        if (pi.path == null)
                            pi.GOTO(shipitem.transform.position + new Vector3(0, UnityEngine.Random.Range(0f, 1f), 0));
                    }
                    else
                    {

                        // A cookDelay of 0 means no portion is in progress. The first arrival sets
                        // the timer to now + (6 - mastery/2), e.g. 4 seconds at mastery 4, and
                        // grants XP; the expiry cooks the portion and resets it to 0.
                        if (pi.cookDelay < Time.time && pi.cookDelay != 0)
                        {
                            shipitem.HP += 1;

                            if(pi.STATS.PassiveID() == 5)
                            {
                                shipitem.HP += 1;
                            }

                            if (shipitem.HP > shipitem.FOOD)
                            {
                                shipitem.HP = shipitem.FOOD;
                            }

                            pi.STATS.PREFFERED_SHIPITEM = -1;
                            pi.cookDelay = 0;
                        }
                        else if (pi.cookDelay == 0)
                        {
                            pi.cookDelay = Time.time + (6f - cookmastery / 2f);
                            pi.STATS.AddSkillXP("COOKING", 5f + pi.STATS.INT / 10f + pi.STATS.DEX / 10f);
                        }

                        if (pi.STATS.ActionEffectDelay < Time.time)
                        {
                            SFX.instance.PlaySound("preparefood", false, Vector3.zero);
                            Engine.instance.OtherEffect(pi.emblem.transform.position, 7);
                            pi.STATS.ActionEffectDelay = Time.time + 1.5f;
                        }

                        // While uncooked portions remain, the pirate keeps this target for the
                        // next tick.
                        if (shipitem.FOOD > shipitem.HP)
                        {

                        }
                        else
                        {
                            pi.Talk(Engine.instance.LIBRARY.ReadyMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.ReadyMessages.Count)], 15f, 30f);
                            pi.SimulationTarget = null;
                        }
                    }

                }
                else
                {
                    if (pi.STATS.TalkDelay - 5 < Time.time)
                        pi.Talk(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count)], 15f, 30f);
                }
            }
            else if (shipitem.FOOD > 0 && shipitem.FOOD > shipitem.HP && shipitem.FOODSTOCK > 0 && !Engine.instance.Tiles[(int)shipitem.FOODSTOCK].AUTOPREPARE)
            {
                // Second case: a stock item whose stocked tile needs preparing. It follows the
                // same cycle with less XP and a 1-second effect interval, and keeps the preference
                // between portions.
                if (CanDoActionMorale(pi) == 2 || (CanDoActionMorale(pi) == 1 && UnityEngine.Random.Range(0, 3) == 1))
                {
                    if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
                    {
                        if (pi.path == null)
                            pi.GOTO(shipitem.transform.position + new Vector3(0, UnityEngine.Random.Range(0f, 1f), 0));
                    }
                    else
                    {

                        if (pi.cookDelay < Time.time && pi.cookDelay != 0)
                        {
                            shipitem.HP += 1;
                            if (pi.STATS.PassiveID() == 5)
                            {
                                shipitem.HP += 1;
                            }
                            if (shipitem.HP > shipitem.FOOD)
                            {
                                shipitem.HP = shipitem.FOOD;
                            }

                            pi.cookDelay = 0;
                        }
                        else if (pi.cookDelay == 0)
                        {
                            pi.cookDelay = Time.time + (6f - cookmastery / 2f);
                            pi.STATS.AddSkillXP("COOKING", 2f + pi.STATS.INT / 10f + pi.STATS.DEX / 10f);
                        }


                        if (pi.STATS.ActionEffectDelay < Time.time)
                        {
                            SFX.instance.PlaySound("preparefood", false, Vector3.zero);
                            Engine.instance.OtherEffect(pi.emblem.transform.position, 7);
                            pi.STATS.ActionEffectDelay = Time.time + 1f;
                        }


                        if (shipitem.FOOD > shipitem.HP)
                        {

                        }
                        else
                        {
                            pi.Talk(Engine.instance.LIBRARY.ReadyMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.ReadyMessages.Count)], 15f, 30f);
                            pi.SimulationTarget = null;
                        }
                    }
                }
                else
                {
                    if (pi.STATS.TalkDelay - 5 < Time.time)
                        pi.Talk(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count)], 15f, 30f);
                }
            }
            else
            {
                // Nothing to cook here, so the target is released.
                pi.SimulationTarget = null;
            }
        }
    }
    /// <summary>
    /// Casts a fishing line from any job item for a pirate with a FISHING level, not busy, not
    /// dragging a pirate, and past its fish_delay, whose weapon name contains "木棒". The line is a
    /// projectile from SpawnCannon variant 3 aimed half a unit ahead and 2 below the weapon, with
    /// CatchFish linked back to the pirate.
    /// </summary>
    private void Simulation_Fishing(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        int fishing = pi.STATS.GetSkillLV("FISHING");

        if (fishing > 0 && !busywithaction && pi.DragPirate == null && pi.fish_delay < Time.time)
        {
            string eqweppn = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP1].WEAPON_NAME;

            if (eqweppn.Contains("木棒"))
            {
                busywithaction = true;

                pi.STATS.AddSkillXP("FISHING", 2f + pi.STATS.LUCK / 10f + pi.STATS.DEX / 10f);

                // Cooldown = (35 - AGI/12 - weapon DELAY × 3)/10 + (6 - fishing/2). AGI 24, DELAY
                // 2 and fishing 4 give 2.7 + 4 = 6.7 seconds.
                pi.fish_delay = Time.time + ((35f - pi.STATS.AGI / 12f - Engine.instance.Equips.ITEMS[pi.STATS.EQUIP1].DELAY * 3) / 10f) + (6f - fishing / 2f);

                pi.MakeWeaponAnimation();
                
                GameObject FishHook = Engine.instance.OurShipDATA.SpawnCannon(pi.Weapon.transform.position, new Vector3(pi.Weapon.transform.position.x + pi.prefab.transform.right.x / 2f, pi.Weapon.transform.position.y - 2f, pi.Weapon.transform.position.z), false, 3, 1.0f);
                FishHook.GetComponent<CatchFish>().pi = pi;
                SFX.instance.PlaySound2("fishing2", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));
                Engine.instance.OtherEffect(pi.emblem.transform.position, 23);


            }
        }
    }

    /// <summary>
    /// Doctor aura: on the shared fish_delay cooldown of 14 - skill/2 seconds, every team 0 crew
    /// member below full life gains 1 life, with no upper clamp here until the crew loop's clamp.
    /// The doctor gets XP per pirate healed, and the sound plays once. It only runs without
    /// enemies.
    /// </summary>
    private void Simulation_DoctorHeal(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        int docskill = pi.STATS.GetSkillLV("医生光环");

        if (docskill > 0 && !busywithaction && pi.DragPirate == null && pi.fish_delay < Time.time && Engine.instance.OurShipDATA.enemies == 0)
        {
            pi.fish_delay = Time.time + (14f - docskill / 2f);

            bool once = false;

            for (int p = 0; p < Engine.instance.OurShipDATA.Crew.size; p++)
            {
                if (Engine.instance.OurShipDATA.Crew[p].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[p].STATS.LIFE < Engine.instance.OurShipDATA.Crew[p].STATS.LIFE_MAX)
                {
                    pi.STATS.AddSkillXP("医生光环", 1f + pi.STATS.INT / 10f);

                    Engine.instance.OurShipDATA.Crew[p].STATS.LIFE += 1;


                    Engine.instance.OtherEffect(Engine.instance.OurShipDATA.Crew[p].emblem.transform.position, 37);


                    if (!once)
                    {
                        SFX.instance.PlaySound2("doctorpassive", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));
                        once = true;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Card playing at a CARDS tile for a free pirate not barred from random paths. The reach in x
    /// is tighter, 0.35 units, and the pirate is eased onto the table's x.
    /// </summary>
    private void Simulation_Cards(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (!busywithaction && pi.DragPirate == null && !pi.block_randompath && Engine.instance.Tiles[shipitem.TILE_INDEX].CARDS)
        {
            pi.STATS.PREFFERED_SHIPITEM = x;
            busywithaction = true;

            if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby * 0.7f || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
            {
                pi.GOTO(shipitem.transform.position + new Vector3(0, UnityEngine.Random.Range(0f, 1f), 0));
            }
            else
            {
                pi.prefab.transform.position = Vector3.Lerp(pi.prefab.transform.position, new Vector3(shipitem.transform.position.x, pi.prefab.transform.position.y, pi.prefab.transform.position.z), 0.2f);



                if (pi.STATS.ActionEffectDelay < Time.time)
                {
                    // Every 2.2 seconds the pirate gains 1 or 2 XP and 0.25 morale.
                    // Random.Range(1, 11) == 1 ends the session with a one-in-ten chance.
                    pi.STATS.ActionEffectDelay = Time.time + 2.2f;

                    Engine.instance.OtherEffect(pi.emblem.transform.position, 24);

                    pi.STATS.XP = pi.STATS.XP + UnityEngine.Random.Range(1, 3);
                    pi.STATS.MORALE += 0.25f;
                    SFX.instance.PlaySound2("cards", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));


                    if (UnityEngine.Random.Range(1, 11) == 1)
                    {
                        pi.SimulationTarget = null;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Training at a tile with FIGTER_TRAINING: every 2.2 seconds it gives 10 to 14 XP plus AGE,
    /// with a one-in-ten chance to end. It doesn't test busywithaction.
    /// </summary>
    private void Simulation_Training(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (pi.DragPirate == null && Engine.instance.Tiles[shipitem.TILE_INDEX].FIGTER_TRAINING > 0)
        {
            if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby * 0.7f || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
            {
                pi.GOTO(shipitem.transform.position + new Vector3(0, UnityEngine.Random.Range(0f, 1f), 0));
            }
            else if (pi.STATS.ActionEffectDelay < Time.time)
            {
                SFX.instance.PlaySound("training" + UnityEngine.Random.Range(1, 3), false, Vector3.zero);
                Engine.instance.OtherEffect(pi.emblem.transform.position, 21);



                pi.STATS.ActionEffectDelay = Time.time + 2.2f;

                pi.STATS.XP = pi.STATS.XP + UnityEngine.Random.Range(10, 15) + pi.STATS.AGE;


                if (UnityEngine.Random.Range(1, 11) == 1)
                {
                    pi.SimulationTarget = null;
                }

                pi.MakeWeaponAnimation();
            }
        }
    }

    /// <summary>
    /// Sharpening at the grind wheel: every 2.2 seconds, Random.Range(0, 50) == 1 gives a
    /// one-in-fifty chance to raise the held weapon's upgrade level, up to 6.
    /// </summary>
    private void Simulation_GrindWheel(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (pi.DragPirate == null)
        {
            if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby * 0.7f || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
            {
                pi.GOTO(shipitem.transform.position + new Vector3(0, UnityEngine.Random.Range(0f, 1f), 0));
            }
            else if (pi.STATS.ActionEffectDelay < Time.time)
            {
                SFX.instance.PlaySound("training" + UnityEngine.Random.Range(1, 3), false, Vector3.zero);
                Engine.instance.OtherEffect(pi.emblem.transform.position, 21);



                pi.STATS.ActionEffectDelay = Time.time + 2.2f;


                int cur_equip = pi.STATS.EQUIP1;
                if (UnityEngine.Random.Range(0, 50) == 1 && Engine.instance.Equips.ITEMS[cur_equip].upgradelevel < 6)
                {
                    Engine.instance.Equips.ITEMS[cur_equip].upgradelevel += 1;
                    for (int z = 0; z < Engine.instance.Equips.Weapons.Count; z++)
                    {
                        // The template is found by matching WEAPON_NAME to a Weapons TAG. Damage,
                        // delay and range are placed between its two bounds at level/7, so level 6
                        // sits at 6/7 of the way.
                        if (Engine.instance.Equips.ITEMS[cur_equip].WEAPON_NAME == Engine.instance.Equips.Weapons[z].TAG)
                        {
                            NGUITools.PlaySound(UICommands.instance.upgrade_clip, 0.7f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(0.5f, 0.9f));

                            pi.Talk("升级！",20f, 50f);

                            Engine.instance.Equips.ITEMS[cur_equip].DAMAGE = Mathf.Lerp(Engine.instance.Equips.Weapons[z].DAMAGE[0], Engine.instance.Equips.Weapons[z].DAMAGE[1] , Engine.instance.Equips.ITEMS[cur_equip].upgradelevel / 7.0f);
                            Engine.instance.Equips.ITEMS[cur_equip].DELAY = Mathf.Lerp(Engine.instance.Equips.Weapons[z].DELAY[0], Engine.instance.Equips.Weapons[z].DELAY[1], Engine.instance.Equips.ITEMS[cur_equip].upgradelevel / 7.0f);
                            Engine.instance.Equips.ITEMS[cur_equip].RANGE = Mathf.Lerp(Engine.instance.Equips.Weapons[z].RANGE[0], Engine.instance.Equips.Weapons[z].RANGE[1], Engine.instance.Equips.ITEMS[cur_equip].upgradelevel / 7.0f);
                            break;
                        }
                    }
                }

                // The session ends with a one-in-ten chance or once the weapon reaches level 6,
                // matching the search rule that skips maxed weapons.
                if (UnityEngine.Random.Range(1, 11) == 1 || Engine.instance.Equips.ITEMS[cur_equip].upgradelevel >= 6)
                {
                    pi.SimulationTarget = null;
                }

                pi.MakeWeaponAnimation();
            }
        }
    }

    /// <summary>
    /// Reading: every 3.2 seconds there is a one-in-fifty chance to gain a TP, and a one-in-ten
    /// chance to stop.
    /// </summary>
    private void Simulation_ReadBooks(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (pi.DragPirate == null)
        {
            if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby * 0.7f || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
            {
                pi.GOTO(shipitem.transform.position + new Vector3(0, UnityEngine.Random.Range(0f, 1f), 0));
            }
            else if (pi.STATS.ActionEffectDelay < Time.time)
            {
                SFX.instance.PlaySound2("cards", false, Vector3.zero, UnityEngine.Random.Range(1.8f, 2.2f));
                Engine.instance.OtherEffect(pi.emblem.transform.position, 24);



                pi.STATS.ActionEffectDelay = Time.time + 3.2f;


                if (UnityEngine.Random.Range(0, 50) == 1)
                {
                    pi.Talk("我感觉到了机智！", 20f, 50f);
                    pi.STATS.TP++;
                }

                if (UnityEngine.Random.Range(1, 11) == 1)
                {
                    pi.SimulationTarget = null;
                }
            }
        }
    }

    /// <summary>
    /// Weights: every 3.2 seconds there is a one-in-fifty chance of +1 STR, and a one-in-ten chance
    /// to stop.
    /// </summary>
    private void Simulation_HandWeights(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (pi.DragPirate == null)
        {
            if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby * 0.7f || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 1.3f)
            {
                pi.GOTO(shipitem.transform.position + new Vector3(0, UnityEngine.Random.Range(0f, 1f), 0));
            }
            else if (pi.STATS.ActionEffectDelay < Time.time)
            {
                Engine.instance.OtherEffect(pi.emblem.transform.position, 24);



                pi.STATS.ActionEffectDelay = Time.time + 3.2f;


                if (UnityEngine.Random.Range(0, 50) == 1)
                {
                    pi.Talk("我感觉到了强壮！", 20f, 50f);
                    pi.STATS.STR += 1;
                }

                if (UnityEngine.Random.Range(1, 11) == 1)
                {
                    pi.SimulationTarget = null;
                }

                pi.MakeWeaponAnimation();
            }
        }
    }

    /// <summary>
    /// Group 2 pirates seize a prisoner when all of these hold: a free shackle exists, the enemy
    /// side still has health, exactly one enemy is left, more than one ally remains, and the target
    /// is prefab 0 or 1, within 2 units and unshackled. The target's shacklepos is set to the
    /// captor's position, and the captor drags it.
    /// </summary>
    private void Simulation_TakePrisoner(Pirate pi, ShipItemData shipitem, int x, int i, int shackles)
    {
        if (pi.STATS.GROUP == 2 && !busywithaction && pi.DragPirate == null && shackles > 0 && Engine.instance.OurShipDATA.enhp > 0 && Engine.instance.OurShipDATA.enemies == 1 && Engine.instance.OurShipDATA.allies > 1 && pi.STATS.TARGET != null)
        {
            if (pi.STATS.TARGET.prefab_index == 0 || pi.STATS.TARGET.prefab_index == 1)
            {
                if (Vector3.Distance(pi.prefab.transform.position, pi.STATS.TARGET.prefab.transform.position) < 2f && pi.STATS.TARGET.STATS.shacklepos == Vector3.zero)
                {

                    busywithaction = true;
                    pi.DragPirate = pi.STATS.TARGET;
                    pi.STATS.TARGET.STATS.shacklepos = pi.prefab.transform.position;
                }
            }
        }
    }

    /// <summary>
    /// At night with no enemies, a sleeping pirate is eased onto its preferred bed's x with a sleep
    /// effect every 2.2 seconds. An awake pirate at an item with SLEEP_RECOVER claims it and walks
    /// over. Outside night, any sleeper who isn't shackled wakes up.
    /// </summary>
    private void Simulation_Sleep(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (night && Engine.instance.OurShipDATA.enemies == 0)
        {
            if (pi.STATS.SLEEPING)
            {
                pi.prefab.rigidbody.useGravity = true;


                if (pi.STATS.PREFFERED_SHIPITEM == x)
                {
                    pi.prefab.transform.position = Vector3.Lerp(pi.prefab.transform.position, new Vector3(shipitem.transform.position.x, pi.prefab.transform.position.y, pi.prefab.transform.position.z), 0.2f);
                    if (pi.STATS.ActionEffectDelay < Time.time)
                    {
                        pi.STATS.ActionEffectDelay = Time.time + 2.2f;
                        Engine.instance.OtherEffect(pi.emblem.transform.position, 26);
                    }
                }


            }

            if (shipitem.SLEEP_RECOVER > 0 && !pi.STATS.SLEEPING)
            {
                busywithaction = true;
                pi.STATS.PREFFERED_SHIPITEM = x;

                // The pirate must be within 0.9 of the bed at its own depth, via item_at_pirate_depth, before
                // MakeSleep runs.
                if (Vector3.Distance(pi.prefab.transform.position, item_at_pirate_depth) > 0.9f)
                {
                    pi.goingto = Vector3.zero;
                    pi.GOTO(shipitem.transform.position);
                    pi.goingto = shipitem.ORIGINAL_POS;
                }
                else
                {

                    pi.MakeSleep();
                    pi.goingto = shipitem.ORIGINAL_POS;
                    pi.path = null;
                }
            }
        }
        else if (pi.STATS.SLEEPING && pi.STATS.shacklepos == Vector3.zero)
        {
            pi.MakeAwake();
        }
    }

    /// <summary>
    /// Bodily-needs counter for human (prefab 0) team 0 pirates who are awake and not pathing. Once
    /// the counter exceeds base_crap + TOILET STUDY/2 the pirate gains XP. On our ship, grounded
    /// and without passive 4, the counter resets and a tile 54 is built under it unless passive 119
    /// is present. Elsewhere the counter drops by 1, so the check repeats on later calls.
    /// </summary>
    private void Simulation_Crap(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (pi.path == null && pi.prefab_index == 0 && pi.STATS.TEAM == 0 && !pi.STATS.SLEEPING)
        {
            int cr = pi.STATS.GetSkillLV("TOILET STUDY");
            // With base_crap 8 and level 3 the threshold is 8 + 1 = 9, so the tenth hourly
            // increment triggers.
            if (pi.STATS.crap > pi.STATS.base_crap + (cr / 2))
            {
                pi.STATS.XP += 50;

                if (pi.STATS.PassiveID() == 96)
                {
                    pi.STATS.XP += 100;
                }
                pi.STATS.AddSkillXP("TOILET STUDY", UnityEngine.Random.Range(70, 100));

                if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform && pi.prefab.rigidbody.useGravity && pi.STATS.PassiveID() != 4)
                {
                    pi.STATS.crap = 0;
                    if (pi.STATS.GetSkillLV("POOP MACHINE") > 0)
                    {
                        // POOP MACHINE restarts the counter at half of base_crap instead of 0, so
                        // the next one comes sooner.
                        pi.STATS.crap = pi.STATS.base_crap / 2;

                    }
                    SFX.instance.PlaySound2("fart", false, Vector3.zero, UnityEngine.Random.Range(0.2f, 1.2f));
                    Engine.instance.OtherEffect(pi.emblem.transform.position, 22);

                    if (pi.STATS.PassiveID() != 119)
                        Engine.instance.ConstructTile(pi.prefab.transform.position + new Vector3(0, -0.1f, Engine.instance.Tiles[54].LAYER), 54, false, false);
                }
                else
                {
                    pi.STATS.crap -= 1;
                }
            }

            // The counter rises once per game hour, guarded by crap_hour.
            if (pi.STATS.crap_hour != hour)
            {
                pi.STATS.crap_hour = hour;
                pi.STATS.crap += 1;
            }
        }
    }

    /// <summary>
    /// Cleaning for a pirate with a CLEANING level who is free and empty-handed. It targets a CRAP
    /// tile item parented to our ship, walks within 1 unit in x and 2 in y, then picks it up,
    /// removes its rigidbody, and grants XP.
    /// </summary>
    private void Simulation_CleanSailor(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        int cleanskill = pi.STATS.GetSkillLV("CLEANING");

        if (cleanskill > 0 && !busywithaction && pi.DragObject == null)
        {
            if (Engine.instance.Tiles[shipitem.TILE_INDEX].CRAP && shipitem.transform.parent == Engine.instance.OurShipDATA.transform)
            {
                if (CanDoActionMorale(pi) == 2 || (CanDoActionMorale(pi) == 1 && UnityEngine.Random.Range(0, 3) == 1))
                {
                    if (Mathf.Abs(pi.prefab.transform.position.x - shipitem.transform.position.x) > closeby * 2 || Mathf.Abs(pi.prefab.transform.position.y - shipitem.transform.position.y) > closeby * 4)
                    {
                        pi.GOTO(shipitem.transform.position + new Vector3(0, UnityEngine.Random.Range(0f, 2f), 0));
                    }
                    else
                    {
                        UnityEngine.Debug.Log(" try to clean 4" + pi.name);

                        UnityEngine.Debug.Log(pi.name + " -> " + shipitem.name + " clean");
                        pi.STATS.AddSkillXP("CLEANING", 10f + pi.STATS.DEX / 5f);
                        pi.STATS.XP = pi.STATS.XP + UnityEngine.Random.Range(10, 20);
                        pi.DragObject = shipitem;
                        Destroy(pi.DragObject.rigidbody);
                        RaycastHit hit;
                        // If a block is overhead, the pirate carries the item out toward the first
                        // reachable ShipCenter sample, trying 0.9 down to 0.62 in steps of 0.02.
                        if (Physics.Raycast(pi.prefab.transform.position, Vector3.up, out hit, Mathf.Infinity, Engine.instance.blocklayermask))
                        {
                            for (int u = 0; u < 15; u++)
                            {
                                Vector3 place = Engine.instance.OurShipDATA.ShipCenter(0.9f - u / 50f);
                                if (Engine.instance.OurShipDATA.CanTravelTo(pi.prefab.transform.position, place))
                                {
                                    pi.GOTO(place);
                                    pi.goingto = place;
                                    break;
                                }
                            }

                        }
                    }
                }
            }
            else
            {
                // Any other item makes a skilled cleaner complain, at most once per talk window.
                if (pi.STATS.TalkDelay - 5 < Time.time)
                    pi.Talk(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count)], 15f, 30f);
            }
        }

    }

    /// <summary>
    /// Returns 2 for every pirate, so callers' one-in-three branch for a value of 1 never comes
    /// into play.
    /// </summary>
    internal int CanDoActionMorale(Pirate pi)
    {
        return 2;
    }

    /// <summary>
    /// Index of the first walkable ship item within 0.4 units of pos in both x and y, or -1 when
    /// there is none.
    /// </summary>
    private int ShipItemUnderUs(Vector3 pos)
    {
        for (int i = 0; i < Engine.instance.OurShipDATA.ShipItems.Length; i++)
        {
            if (Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.x - pos.x) < 0.4f)
            {
                if (Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.y - pos.y) < 0.4f)
                {
                    if (Engine.instance.Tiles[Engine.instance.OurShipDATA.ShipItems[i].TILE_INDEX].WALKABLE)
                    {
                        return i;
                    }
                }
            }
        }


        return -1;
    }

    /// <summary>
    /// True when any empty cannon tile is unclaimed or claimed by crew index x. Every array slot
    /// must be non-null.
    /// </summary>
    private bool AnyFreeUnarmedCannons(int x, ShipItemData[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].CANNONS == 0 && Engine.instance.Tiles[items[i].TILE_INDEX].CANNON && items[i].INUSEBY == x || items[i].CANNONS == 0 && Engine.instance.Tiles[items[i].TILE_INDEX].CANNON && items[i].INUSEBY == -1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Picks up loot near the pirate: within 1 unit in x and 2.5 in y, once that item's pickup
    /// cooldown has passed. DroppedItems and DroppedItemsCD are parallel lists and must stay the
    /// same length, so entries are removed from both at the same index.
    /// </summary>
    private void CollectDroppedItem(Pirate pi)
    {
        for (int i = 0; i < Engine.instance.DroppedItems.Count; i++)
        {
            GameObject a = Engine.instance.DroppedItems[i];



            if (a != null)
            {
                if (Engine.instance.DroppedItemsCD[i] < Time.time)
                {
                    if (Mathf.Abs(a.transform.position.x - pi.prefab.transform.position.x) < 1f)
                    {
                        if (Mathf.Abs(a.transform.position.y - pi.prefab.transform.position.y) < 2.5f)
                        {

                            // The name carries the type and an index or amount after '_':
                            // "Coin_25" adds 25 gold.
                            if (a.name.Contains("Coin"))
                            {
                                string[] ss = a.name.Split('_');
                                Engine.instance.OurShipDATA.GOLD += int.Parse(ss[1]);
                                AddAccuire("+[FFFF77]" + ss[1] + "[-] 金币");

                            }
                            else
                                if (a.name.Contains("passive"))
                            {
                                bool isHS = false;
                                string[] ss = a.name.Split('_');


                                // Passive items stack onto an existing entry with the same index;
                                // otherwise a new entry is added.
                                for (int q = 0; q < Engine.instance.OurShipDATA.ITEMS.size; q++)
                                {
                                    if (Engine.instance.OurShipDATA.ITEMS[q].category == "passive" && Engine.instance.OurShipDATA.ITEMS[q].index == int.Parse(ss[1]))
                                    {
                                        Engine.instance.OurShipDATA.ITEMS[q].amount += 1;
                                        isHS = true;
                                        break;
                                    }
                                }

                                if (!isHS)
                                {
                                    Item ite = new Item();
                                    ite.index = int.Parse(ss[1]);
                                    ite.category = "passive";
                                    ite.amount = 1;
                                    Engine.instance.OurShipDATA.ITEMS.Add(ite);
                                }

                                AddAccuire("+[77FF77]" + 1 + "[-] " + Engine.instance.Equips.PassiveItems[int.Parse(ss[1])].TAG.ToUpper() + "");
                            }
                            else
                                    if (a.name.Contains("rweapon"))
                            {
                                string[] ss = a.name.Split('_');

                                Item ite = new Item();
                                ite.index = int.Parse(ss[1]);
                                ite.category = "r wep";
                                ite.amount = 1;
                                Engine.instance.OurShipDATA.ITEMS.Add(ite);

                                AddAccuire("+[FF7777]" + 1 + "[-] " + Engine.instance.Equips.ITEMS[ite.index].WEAPON_NAME.ToUpper() + "");
                            }
                            else
                                        if (a.name.Contains("weapon"))
                            {
                                string[] ss = a.name.Split('_');

                                Item ite = new Item();
                                ite.index = int.Parse(ss[1]);
                                ite.category = "wep";
                                ite.amount = 1;
                                Engine.instance.OurShipDATA.ITEMS.Add(ite);

                                AddAccuire("+[FF7777]" + 1 + "[-] " + Engine.instance.Equips.ITEMS[ite.index].WEAPON_NAME.ToUpper() + "");
                            }

                            // Stepping i back revisits the slot that the removal shifted down. The
                            // picked-up object shrinks over 0.6 seconds and is destroyed later by
                            // DestroyAfterSomeTime.
                            Engine.instance.DroppedItems.RemoveAt(i);
                            Engine.instance.DroppedItemsCD.RemoveAt(i);
                            i--;

                            a.AddComponent<DestroyAfterSomeTime>();
                            Vector3 curs = a.transform.localScale;
                            TweenScale ts = a.AddComponent<TweenScale>();
                            ts.to = Vector3.zero;
                            ts.from = curs;
                            ts.method = UITweener.Method.EaseInOut;
                            ts.duration = 0.6f;
                            ts.Reset();
                            ts.Play(true);
                            SFX.instance.PlaySound2("coin" + UnityEngine.Random.Range(1, 3), false, Vector3.zero, UnityEngine.Random.Range(1.6f, 2f));




                        }
                    }
                }
            }
            else
            {
                // Destroyed entries are pruned the same way.
                Engine.instance.DroppedItems.RemoveAt(i);
                Engine.instance.DroppedItemsCD.RemoveAt(i);
                i--;
            }
        }



    }

    /// <summary>
    /// Shows a pickup line under the "ACCUIRE" label and restarts its fade each time. A message
    /// within 4 seconds of the previous one is appended on a new line; after a longer gap it
    /// replaces the text. Each call extends the window by 4 seconds.
    /// </summary>
    internal void AddAccuire(string msg)
    {
        UILabel accuire = GameObject.Find("ACCUIRE").GetComponent<UILabel>();
        TweenAlpha accuire_alpha_tween = accuire.GetComponent<TweenAlpha>();
        accuire_alpha_tween.Reset();
        accuire_alpha_tween.Play(true);


        if (accuire_delay < Time.time)
        {

            accuire.text = msg;
            accuire_delay = Time.time + 4f;
        }
        else
        {
            accuire.text = accuire.text + "\n" + msg;
            accuire_delay = Time.time + 4f;
        }
    }

    private float accuire_delay;

    /// <summary>
    /// Hops an animal to a random point on the island, only once it has almost stopped (speed at
    /// most 0.1). The target x is random between IslandCenter(0.2) and (0.8), pulled 25% back
    /// toward the current x, at height 1.
    /// </summary>
    private void RandomFlyJump(Pirate pi)
    {
        if (Vector3.Distance(pi.prefab.rigidbody.velocity, Vector3.zero) > 0.1f)
        {
            return;
        }

        Vector3 rand_pos1 = Engine.instance.OurShipDATA.IslandCenter(0.2f);
        Vector3 rand_pos2 = Engine.instance.OurShipDATA.IslandCenter(0.8f);

        Vector3 rand_pos = new Vector3(Mathf.Lerp(Mathf.Lerp(rand_pos1.x, rand_pos2.x, UnityEngine.Random.Range(0f, 1f)), pi.prefab.transform.position.x, 0.25f), 1f, pi.prefab.transform.position.z);

        // The launch velocity comes from GetTrajectoryVelocity, and gravity is switched off for
        // the flight. The rotation tween is flipped on the y axis so the sprite faces its travel
        // direction.
        pi.prefab.rigidbody.AddForce(Engine.instance.OurShipDATA.GetTrajectoryVelocity(pi.prefab.transform.position, rand_pos, 0.01117f, Physics.gravity, 1.5f));

        pi.prefab.rigidbody.useGravity = false;

        if (rand_pos.x > pi.prefab.transform.position.x)
        {
            pi.tween_rotate.from = new Vector3(0f, 0f, 350f);
            pi.tween_rotate.to = new Vector3(0f, 0f, 10f);
        }
        else
        {
            pi.tween_rotate.from = new Vector3(0f, 180f, 350f);
            pi.tween_rotate.to = new Vector3(0f, 180f, 10f);
        }
    }

    // Time updater

    private void UpdateTime()
    {
        // The time shows as HH:MM and the date as DD.MM.YYYY; DATE_LABEL is expected whenever
        // TIME_LABEL is set.
        if (TIME_LABEL != null)
        {
            TIME_LABEL.text = hour.ToString("00") + ":" + minute.ToString("00");
            DATE_LABEL.text = day.ToString("00") + "." + month.ToString("00") + "." + year.ToString("0000");
        }
    }

    /// <summary>
    /// Attaches a web below pos once per game hour. The drop is 1 or 2 units, and the spot must
    /// have no block tile, no web nearby and no pirates within the 8 by 2 check. The web is tile 56
    /// at the wall position from GetPostionOfWall, and its CREATE coroutine runs on this component.
    /// </summary>
    private void GrowWeb(Vector3 pos)
    {
        if (webhour != hour)
        {

            int deph = UnityEngine.Random.Range(1, 3);
            if (!Engine.instance.HasBlockTileOnSpot(pos + new Vector3(0, -deph, 0)) && !Engine.instance.HasWebsNear(pos + new Vector3(0, -deph, 0)) && !Engine.instance.OurShipDATA.PiratesNear(pos + new Vector3(0, -deph, 0), 8f, 2f))
            {
                Vector3 sp = Engine.instance.GetPostionOfWall(pos + new Vector3(0, -deph, 0));


                if (sp != Vector3.zero)
                {
                    GameObject go = Engine.instance.ConstructTile(sp + new Vector3(0, 0, -0.2f), 56, false, false);

                    if (go != null)
                    {
                        StartCoroutine(go.GetComponent<ShipItemData>().CREATE());
                        if (UnityEngine.Random.Range(0, 11) < 3 && IslandGenerator.instance.index != 0)
                        {
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Adds a team 2 crew entry as an animal (ANIMAL 2) in group 13, with gravity off, parented to
    /// our ship, at a depth that rises with crew size.
    /// </summary>
    private void SpawnSpider(Vector3 pos)
    {

        float depth = -2f + Engine.instance.OurShipDATA.Crew.size / 1000f;
        Pirate pi = Engine.instance.OurShipDATA.AddCrew("海蜘蛛", 6, 2, new Vector3(pos.x, pos.y, depth), true);
        pi.STATS.GROUP = 13;
        pi.SetGroup(13);

        pi.prefab.rigidbody.useGravity = false;
        pi.STATS.ANIMAL = 2;
        pi.prefab.transform.parent = Engine.instance.OurShipDATA.transform;
    }

    /// <summary>
    /// Moves every team 0 sprite and emblem to layer id. Layer 18 is used when pausing and also
    /// replays the sprite's scale tween; PauseManual passes 9 on resume.
    /// </summary>
    private void SetOurLayerTo(int id)
    {
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
            {
                Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.layer = id;
                Engine.instance.OurShipDATA.Crew[i].emblemtile.gameObject.layer = id;

                if (id == 18)
                {
                    Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Reset();
                    Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Play(true);
                }
            }
        }
    }

    /// <summary>
    /// Shows message in upper case at screen centre, seen through the UI camera, shrunk to a ninth,
    /// for 7 seconds.
    /// </summary>
    internal void MessageMid(string message)
    {
        Vector3 middle = Engine.instance.UICAMERA.camera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 0.0f));
        int off = 2;
        float delay = 7;
        float dur = 4f;
        GameObject entry = Engine.instance.DisplayText(Color.white, message.ToUpper(), delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
        entry.transform.localScale /= 9f;
    }

    /// <summary>
    /// Shows the tutorial one stage at a time. Each stage waits for tutdelay, shows its line
    /// centred for 7 seconds, then pushes tutdelay 8 seconds ahead and advances tutorial_stage,
    /// through stage 21. Stages 12 and 13 show the same text.
    /// </summary>
    private void Tutorial()
    {
        if (!menu && STATE.instance.tutorial)
        {

            Vector3 middle = Engine.instance.UICAMERA.camera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 0.0f));
            int off = 2;
            float delay = 7;
            float dur = 8f;

            if (STATE.instance.tutorial_stage == 0 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "头上有[FFFF55]C[-]标记的海盗是你的船长！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 1 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "如果你的船长死了，游戏就即结束！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 2 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "你可以点击鼠标[FF6666]左键[-]移动你的船长！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 3 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "你也可以按键盘上的[FF6666]A/D/左箭头/右箭头[-]来移动视角！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 4 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "你可以按[FF6666]空格键[-]打开游戏菜单！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 5 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "你可以通过游戏菜单建造你的海盗船或做其他事情！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 6 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "你也可以储存补给品、雇佣新的海盗，甚至在城镇中购买新的船只零件或武器！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 7 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "比如可以尝试雇佣一个厨子！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 8 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "没有厨子和食物，你的船员会饿死！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 9 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "你可以按鼠标[FF6666]右键[-]控制其他海盗！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 10 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "这样会打开一个有不同指令的菜单，你可以向船员们下达！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 11 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "建好一艘船后，把你的海盗抓回到船上去", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 12 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "然后按[FF6666]一般操作[-]和 [FF6666]抓钩[-]键", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 13 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "然后按[FF6666]一般操作[-]和 [FF6666]抓钩[-]键", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 14 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "具有[FF6666]较高士气[-]的海盗会服从你的命令", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 15 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "[FF6666]士气较低[-]的海盗不服从你的命令，甚至会背叛你！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 16 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "在建造一艘船时，尝试建造带有墙壁和船体的真实船只", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 17 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "当你有一定经验时，将获得更高的自由度。", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 18 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "现在应该已经足够了……", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 19 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "我打赌你在公海上不能存活一天时间", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 20 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "不过嘛……现在已经不关我的事了！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
            else if (STATE.instance.tutorial_stage == 21 && tutdelay < Time.time)
            {
                GameObject entry = Engine.instance.DisplayText(Color.white, "祝你好运！", delay, new Vector3(middle.x, middle.y, 0.0f), new Vector3(0.0f, off, 0.0f));
                entry.transform.localScale /= 9f;
                tutdelay = Time.time + dur;
                STATE.instance.tutorial_stage += 1;
            }
        }
    }

    /// <summary>
    /// Turns on the shop notice when a pirate with the "Merchant" ability stands within 4 units in
    /// x of the selected pirate, outside combat and pause. Its ABILITY2 becomes the shop key that
    /// OpenShop looks up.
    /// </summary>
    private void ShopNotifaction(Pirate pi)
    {
        if (pi.STATS.HasAbility("Merchant") && !pause && Engine.instance.OurShipDATA.enemies == 0 && Engine.instance.selected_pirate != -1)
        {
            if (Mathf.Abs(pi.prefab.transform.position.x - Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position.x) <= 4f)
            {
                merchant_name = pi.name;
                selected_shop = pi.STATS.ABILITY2;
                showedshop = 2;

                GameObject.Find("SHOP.INFO").GetComponent<TweenColor>().enabled = true;
                GameObject.Find("SHOP.INFO").GetComponent<TweenScale>().Play(true);

            }
        }
    }


    /// <summary>
    /// Overlays built by CreateTacticalHP when pausing without a shop, and destroyed by
    /// CloseTacticalHP on resume.
    /// </summary>
    internal List<GameObject> TacticalHps = new List<GameObject>();
    internal void CloseTacticalHP()
    {
        if (TacticalHps == null)
        {
            return;
        }

        for (int i = 0; i < TacticalHps.Count; i++)
        {
            Destroy(TacticalHps[i]);
        }
        TacticalHps.Clear();
    }

    /// <summary>
    /// Builds one overlay per team 0 and team 2 crew member, offset from the pirate to z -80. The
    /// bar width is LIFE/LIFE_MAX × 2.5. Our crew get a green bar, the first word of their name,
    /// and attack buttons renamed "&lt;index&gt;_attack_tactical" that message Engine. Enemies get
    /// a red bar and lose both command buttons.
    /// </summary>
    internal void CreateTacticalHP()
    {
        TacticalHps = new List<GameObject>();
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
            {

                GameObject go = Instantiate(Engine.instance.OtherEffects[41].Effect) as GameObject;
                go.transform.position = Engine.instance.OurShipDATA.Crew[i].prefab.transform.position + new Vector3(1, -1, -80);
                Overlay over = go.GetComponent<Overlay>();
                over.Life.transform.localScale = new Vector3(Engine.instance.OurShipDATA.Crew[i].STATS.LIFE / Engine.instance.OurShipDATA.Crew[i].STATS.LIFE_MAX * 2.5f, over.Life.transform.localScale.y, over.Life.transform.localScale.z);
                over.Life.GetComponent<UISprite>().color = Color.green;
                over.Nimi.text = ((int)Engine.instance.OurShipDATA.Crew[i].STATS.LIFE).ToString();
                over.Hunger.GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[i].name.Split(' ')[0].ToUpper();

                GameObject trg = go.transform.FindChild("command_attack").gameObject;
                UIButtonMessage[] attack = trg.GetComponentsInChildren<UIButtonMessage>();

                for (int r = 0; r < attack.Length; r++)
                {
                    attack[r].target = Engine.instance.gameObject;
                    attack[r].name = i + "_attack_tactical";
                }

                TacticalHps.Add(go);
            }else
                if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 2)
            {

                GameObject go = Instantiate(Engine.instance.OtherEffects[41].Effect) as GameObject;
                go.transform.position = Engine.instance.OurShipDATA.Crew[i].prefab.transform.position + new Vector3(1, -1, -80);
                Overlay over = go.GetComponent<Overlay>();
                over.Life.transform.localScale = new Vector3(Engine.instance.OurShipDATA.Crew[i].STATS.LIFE / Engine.instance.OurShipDATA.Crew[i].STATS.LIFE_MAX * 2.5f, over.Life.transform.localScale.y, over.Life.transform.localScale.z);
                over.Life.GetComponent<UISprite>().color = Color.red;
                over.Nimi.text = ((int)Engine.instance.OurShipDATA.Crew[i].STATS.LIFE).ToString();
                over.Hunger.GetComponent<UILabel>().text = string.Empty;

                Destroy(go.transform.FindChild("command_attack").gameObject);
                Destroy(go.transform.FindChild("command_move").gameObject);

                TacticalHps.Add(go);
            }
        }
    }

    /// <summary>
    /// With no shop selected, the shop panel is collapsed to a tiny scale. Otherwise the panel
    /// opens and the first ShopActivator under the island whose data contains the lower-cased key
    /// supplies shop_data for the buy page.
    /// </summary>
    private void OpenShop()
    {
        if (selected_shop == string.Empty || selected_shop == null)
        {
            GameObject.Find("SHOP.POINT").transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            return;
        }

        GameObject cur = GameObject.Find("SHOP.POINT");
        cur.transform.localScale = new Vector3(1, 1, 1);
        cur.transform.FindChild("MENU").FindChild("merchant").GetComponent<UILabel>().text = merchant_name.ToUpper();
        ShopActivator[] j = IslandGenerator.instance.GetComponentsInChildren<ShopActivator>();
        for (int i = 0; i < j.Length; i++)
        {
            if (j[i].data.Contains(selected_shop.ToLower()))
            {
                shop_data = j[i].data;
                ShopBuy();
                break;
            }
        }

    }

    /// <summary>
    /// Builds the buy page from shop_data. Entries after the first are parsed as indexes and laid
    /// out in columns of eight rows, 0.6 units apart. Each buy button is renamed
    /// "buy_&lt;kind&gt;_&lt;index&gt;_&lt;cost&gt;", which ShopTransaction splits on '_'. A tavern
    /// appends the crew indexes of team 3 pirates as its entries.
    /// </summary>
    internal void ShopBuy()
    {
        beginsell = 0;
        string s_shop_data = shop_data;

        if (s_shop_data.Contains("tavern_shop"))
        {
            for (int j = 0; j < Engine.instance.OurShipDATA.Crew.size; j++)
            {
                if (Engine.instance.OurShipDATA.Crew[j].STATS.TEAM == 3)
                {
                    s_shop_data += j + "<";
                }

            }

            GameObject.Find("SHOP.BUY").GetComponentInChildren<UILabel>().text = "雇佣";
            GameObject.Find("SHOP.SELL").GetComponentInChildren<UILabel>().text = "踢走";
        }
        else
        {
            GameObject.Find("SHOP.BUY").GetComponentInChildren<UILabel>().text = "BUY";
            GameObject.Find("SHOP.SELL").GetComponentInChildren<UILabel>().text = "出售";
        }


        GameObject plc = GameObject.Find("SHOP.POINT").transform.FindChild("POINT").gameObject;
        string[] split = s_shop_data.Split(new char[] { '<' }, StringSplitOptions.RemoveEmptyEntries);

        foreach (Transform t in plc.transform)
        {
            Destroy(t.gameObject);
        }


        int examineoffsetfirst = 0;
        int examineoffsetsecond = 0;

        for (int i = 1; i < split.Length; i++)
        {
            GameObject ite = Instantiate(Engine.instance.RandomPrefabs[10]) as GameObject;
            ite.transform.parent = plc.transform;
            ite.transform.localPosition = new Vector3(0.6f * examineoffsetfirst, examineoffsetsecond * -0.17f, 0);
            ite.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);

            int wep_i = int.Parse(split[i]);

            if (shop_data.Contains("weapon_shop"))
            {
                // Weapon entries of 1000 and up are ranged weapons: 1003 lists RangedWeapons[3].
                if (wep_i >= 1000)
                {
                    wep_i -= 1000;
                    int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.RangedWeapons[wep_i].COST);

                    ite.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
                    float delay = (35f - Engine.instance.Equips.RangedWeapons[wep_i].DELAY[0] * 3) / 10f;

                    ite.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.Equips.RangedWeapons[wep_i].TAG.ToUpper();
                    ite.transform.FindChild("desc").GetComponent<UILabel>().text = "ATK " + "[ffffff]" + Engine.instance.Equips.RangedWeapons[wep_i].DAMAGE[0];

                    UIButtonMessage[] attack = ite.transform.FindChild("BUY").FindChild("buy").GetComponents<UIButtonMessage>();

                    for (int r = 0; r < attack.Length; r++)
                    {
                        attack[r].target = Engine.instance.gameObject;
                    }

                    ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                    ite.transform.FindChild("BUY").FindChild("buy").name = "buy_rwep_" + wep_i + "_" + cost;
                }
                else
                {
                    int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.Weapons[wep_i].COST);

                    ite.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
                    float delay = (35f - Engine.instance.Equips.Weapons[wep_i].DELAY[0] * 3) / 10f;
                    ite.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.Equips.Weapons[wep_i].TAG.ToUpper();
                    ite.transform.FindChild("desc").GetComponent<UILabel>().text = "ATK " + "[ffffff]" + Engine.instance.Equips.Weapons[wep_i].DAMAGE[0];


                    UIButtonMessage[] attack = ite.transform.FindChild("BUY").FindChild("buy").GetComponents<UIButtonMessage>();

                    for (int r = 0; r < attack.Length; r++)
                    {
                        attack[r].target = Engine.instance.gameObject;
                    }

                    ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                    ite.transform.FindChild("BUY").FindChild("buy").name = "buy_wep_" + wep_i + "_" + cost;
                }
            }
            // A separate if from the weapon test, so the else chain below only decides between
            // goods shops and the tavern.
            if (shop_data.Contains("mayor_shop"))
            {
                int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.PassiveItems[wep_i].price);
                ite.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
                ite.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.Equips.PassiveItems[wep_i].TAG.ToUpper();
                if(Engine.instance.Equips.PassiveItems[wep_i].tp > 0)
                {
                    ite.transform.FindChild("info").GetComponent<UILabel>().text = "[6666FF]"+Engine.instance.Equips.PassiveItems[wep_i].TAG.ToUpper() + "[ffffff] [TP]";
                }
                ite.transform.FindChild("desc").GetComponent<UILabel>().text = Engine.instance.Equips.PassiveItems[wep_i].INFO.ToUpper();

                ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                ite.transform.FindChild("BUY").FindChild("buy").name = "buy_passive_" + wep_i + "_" + cost;
            }
            else if (shop_data.Contains("food_shop") || shop_data.Contains("ships_shop") || shop_data.Contains("goods_shop"))
            {
                int cost = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[wep_i].COST);
                ite.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
                ite.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.Tiles[wep_i].NAME.ToUpper();
                ite.transform.FindChild("desc").GetComponent<UILabel>().text = Engine.instance.Tiles[wep_i].FUNNY.ToUpper();

                ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                ite.transform.FindChild("BUY").FindChild("buy").name = "buy_tile_" + wep_i + "_" + cost;
            }
            else
            if (shop_data.Contains("tavern_shop"))
            {
                // A tavern hire costs the pirate's current SALARY; the description shows its first
                // bio entry and its EXP total.
                int cost = (int)Engine.instance.OurShipDATA.Crew[wep_i].STATS.SALARY;
                ite.transform.FindChild("value").GetComponent<UILabel>().text = cost.ToString();
                ite.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[wep_i].name.ToUpper();
                ite.transform.FindChild("desc").GetComponent<UILabel>().text = Engine.instance.LIBRARY.bio_past[Engine.instance.OurShipDATA.Crew[wep_i].STATS.BIO_PAST].Split(',')[0].ToUpper()+"\n[ffffff]状态总值：[FFFF66]" + (int)Engine.instance.OurShipDATA.Crew[wep_i].STATS.EXP();

                ite.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = "雇佣";


                ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                ite.transform.FindChild("BUY").FindChild("buy").name = "buy_tavern_" + wep_i + "_" + cost;
            }

            // After 8 rows (0 to 7) the layout starts a new column.
            examineoffsetsecond++;
            if (examineoffsetsecond > 7)
            {
                examineoffsetsecond = 0;
                examineoffsetfirst++;
            }
        }


    }

    internal void SellPage()
    {
        // Pages step by the number of entries shown: 23 on the first page, 22 beside the back button
        // on later ones.
        beginsell += beginsell == 0 ? 23 : 22;
        ShopSell();
    }

    internal void PrewPage()
    {
        // Reverses SellPage: 23 back to 0, otherwise 22, so 45 goes to 23 and then to 0.
        beginsell -= beginsell == 23 ? 23 : 22;
        ShopSell();
    }

    /// <summary>
    /// Applies a shop button named "&lt;sell|buy&gt;_&lt;kind&gt;_&lt;index&gt;[_&lt;price&gt;]".
    /// Sales use index as a position in the inventory list; purchases use it as a catalogue index.
    /// Every purchase needs price ≤ GOLD. Afterwards the gold label pulses if it changed, and the
    /// page is rebuilt.
    /// </summary>
    internal void ShopTransaction(Transform caller)
    {
        string name = caller.name;

        // e.g. buy_wep_1_99
        string[] spname = name.Split('_');
        int elem = int.Parse(spname[2]);

        SFX.instance.PlaySound("click", false, Vector3.zero);

        if (spname[0] == "sell")
        {
            // Sale prices rise 5% per combined MERCHANT level: level 2 turns 100 into 100 + 10 =
            // 110.
            int merchantskill = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedAbilityLevels("MERCHANT") * 5;
            int markup = 0;
            if (spname.Length > 3)
            {
                markup = int.Parse(spname[3]);
                markup = markup + (int)(markup / 100f * merchantskill);

                spname[3] = markup.ToString();
            }


            if (spname[1] == "wep" || spname[1] == "rwep")
            {
                // Selling decrements the stack and removes it at zero. Removal shifts later
                // inventory indexes, which is why the page is rebuilt from scratch afterwards.
                Engine.instance.OurShipDATA.ITEMS[elem].amount -= 1;
                if (Engine.instance.OurShipDATA.ITEMS[elem].amount <= 0)
                {
                    Engine.instance.OurShipDATA.ITEMS.RemoveAt(elem);
                }
                Engine.instance.OurShipDATA.GOLD += int.Parse(spname[3]);
            }

            if (spname[1] == "tile")
            {
                Engine.instance.OurShipDATA.ITEMS[elem].amount -= 1;
                if (Engine.instance.OurShipDATA.ITEMS[elem].amount <= 0)
                {
                    Engine.instance.OurShipDATA.ITEMS.RemoveAt(elem);
                }
                Engine.instance.OurShipDATA.GOLD += int.Parse(spname[3]);
            }


            if (spname[1] == "passive")
            {
                Engine.instance.OurShipDATA.ITEMS[elem].amount -= 1;
                if (Engine.instance.OurShipDATA.ITEMS[elem].amount <= 0)
                {
                    Engine.instance.OurShipDATA.ITEMS.RemoveAt(elem);
                }
                Engine.instance.OurShipDATA.GOLD += int.Parse(spname[3]);
            }


            // Dismissing a crew member returns it to the tavern: team 3, group 9, and a new salary
            // of EXP × 2 plus 100 per ability. The name carries no price, so no gold changes
            // hands.
            if (spname[1] == "tavern")
            {
                Engine.instance.OurShipDATA.Crew[elem].STATS.TEAM = 3;
                Engine.instance.OurShipDATA.Crew[elem].emblemtile._sprite = 9;
                Engine.instance.OurShipDATA.Crew[elem].STATS.GROUP = 9;
                Engine.instance.OurShipDATA.Crew[elem].emblemtile.ApplyOffset();
                Engine.instance.OurShipDATA.Crew[elem].STATS.SALARY = (int)(Engine.instance.OurShipDATA.Crew[elem].STATS.EXP() * 2) + Engine.instance.OurShipDATA.Crew[elem].STATS.ABILITIES.Count * 100;


                Engine.instance.OurShipDATA.ourmaxhp = 0.1f;
            }


            STATE.instance.ui_golddisplay.text = Engine.instance.OurShipDATA.GOLD.ToString();
            if (STATE.instance.ui_golddisplay.text != Engine.instance.OurShipDATA.lastgold)
            {
                Engine.instance.OurShipDATA.lastgold = STATE.instance.ui_golddisplay.text;
                STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Reset();
                STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Play(true);
                STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Reset();
                STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Play(true);
            }



            ShopSell();
            if (PauseMenu.instance.menu == "SHIP SYSTEM")
            {
                PauseMenu.instance.DisplayCategory();
            }
        }

        if (spname[0] == "buy")
        {
            // A weapon purchase creates a fresh Equips entry and records what was paid; the
            // inventory refers to it by its index at the end of the list.
            if (spname[1] == "wep" && int.Parse(spname[3]) <= Engine.instance.OurShipDATA.GOLD)
            {
                Engine.instance.OurShipDATA.GOLD -= int.Parse(spname[3]);

                Engine.instance.Equips.GenerateWeapon(true, 1, 0, elem);
                Engine.instance.Equips.ITEMS[Engine.instance.Equips.ITEMS.Count - 1].PRICE = int.Parse(spname[3]);
                Item ite = new Item();
                ite.index = Engine.instance.Equips.ITEMS.Count - 1;
                ite.category = "wep";
                ite.amount = 1;
                Engine.instance.OurShipDATA.ITEMS.Add(ite);
            }
            else if (spname[1] == "rwep" && int.Parse(spname[3]) <= Engine.instance.OurShipDATA.GOLD)
            {
                Engine.instance.OurShipDATA.GOLD -= int.Parse(spname[3]);

                Engine.instance.Equips.GenerateWeapon(false, 1, 0, elem);
                Engine.instance.Equips.ITEMS[Engine.instance.Equips.ITEMS.Count - 1].PRICE = int.Parse(spname[3]);
                Item ite = new Item();
                ite.index = Engine.instance.Equips.ITEMS.Count - 1;
                ite.category = "r wep";
                ite.amount = 1;
                Engine.instance.OurShipDATA.ITEMS.Add(ite);
            }
            else if (spname[1] == "tile" && int.Parse(spname[3]) <= Engine.instance.OurShipDATA.GOLD)
            {
                Engine.instance.OurShipDATA.GOLD -= int.Parse(spname[3]);

                bool isHS = false;
                for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
                {
                    if (Engine.instance.OurShipDATA.ITEMS[i].index == elem && Engine.instance.OurShipDATA.ITEMS[i].category == "tiles")
                    {
                        Engine.instance.OurShipDATA.ITEMS[i].amount += 1;
                        isHS = true;
                        break;
                    }
                }

                if (!isHS)
                {
                    Item ite = new Item();
                    ite.index = elem;
                    ite.category = "tiles";
                    ite.amount = 1;
                    Engine.instance.OurShipDATA.ITEMS.Add(ite);
                }
            }
            else if (spname[1] == "passive" && int.Parse(spname[3]) <= Engine.instance.OurShipDATA.GOLD)
            {
                
                Engine.instance.OurShipDATA.GOLD -= int.Parse(spname[3]);

                bool isHS = false;
                for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
                {
                    if (Engine.instance.OurShipDATA.ITEMS[i].index == elem && Engine.instance.OurShipDATA.ITEMS[i].category == "passive")
                    {
                        Engine.instance.OurShipDATA.ITEMS[i].amount += 1;
                        isHS = true;
                        break;
                    }
                }

                if (!isHS)
                {
                    Item ite = new Item();
                    ite.index = elem;
                    ite.category = "passive";
                    ite.amount = 1;
                    Engine.instance.OurShipDATA.ITEMS.Add(ite);
                }
            }
            else if (spname[1] == "tavern" && int.Parse(spname[3]) <= Engine.instance.OurShipDATA.GOLD)
            {
                // Hiring puts the pirate on team 0 and halves its salary unless its bio mentions
                // "BANKER". It is freed from its bound area, sent through the grapple routine to
                // the island centre, kept out of random wandering, given back its base group, and
                // dropped from the island's registry.
                Engine.instance.OurShipDATA.GOLD -= int.Parse(spname[3]);

                Engine.instance.OurShipDATA.Crew[elem].STATS.TEAM = 0;
                if (Engine.instance.LIBRARY.bio_past[Engine.instance.OurShipDATA.Crew[elem].STATS.BIO_PAST].Contains("BANKER"))
                {
                    //cost stays the same
                }
                else
                {
                    Engine.instance.OurShipDATA.Crew[elem].STATS.SALARY /= 2f;
                }
                Engine.instance.OurShipDATA.Crew[elem].STATS.BOUNDTO = Vector3.zero;
                Engine.instance.OurShipDATA.Crew[elem].STATS.BOUNDTO_RANGE = 0;
                Vector3 pos = Engine.instance.OurShipDATA.IslandCenter();
                Engine.instance.OurShipDATA.Crew[elem].goingto = Vector3.zero;

                StartCoroutine(Engine.instance.RadialOverlay.GetComponent<RadialController>().GrappleInitiator(elem, false));
                Engine.instance.OurShipDATA.Crew[elem].GOTO(pos);
                Engine.instance.OurShipDATA.Crew[elem].goingto = pos;

                Engine.instance.OurShipDATA.Crew[elem].block_randompath = true;

                Engine.instance.OurShipDATA.Crew[elem].STATS.GROUP = Engine.instance.OurShipDATA.Crew[elem].STATS.BASE_GROUP;

                Engine.instance.OurShipDATA.Crew[elem].emblemtile._sprite = Engine.instance.OurShipDATA.Crew[elem].STATS.GROUP;
                Engine.instance.OurShipDATA.Crew[elem].emblemtile.ApplyOffset();
                Engine.instance.OurShipDATA.ourmaxhp = 0.1f;
                IslandGenerator.instance.RemovePirateFromIslandRegistery(Engine.instance.OurShipDATA.Crew[elem].name);
            }



            STATE.instance.ui_golddisplay.text = Engine.instance.OurShipDATA.GOLD.ToString();
            if (STATE.instance.ui_golddisplay.text != Engine.instance.OurShipDATA.lastgold)
            {
                Engine.instance.OurShipDATA.lastgold = STATE.instance.ui_golddisplay.text;
                STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Reset();
                STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Play(true);
                STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Reset();
                STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Play(true);
            }


            ShopBuy();
        }
    }

    /// <summary>
    /// Builds the sell page from the inventory, or from the crew for a tavern. Listing starts at
    /// inventory index beginsell. A back button comes first on later pages and takes one of the 23
    /// slots, and matching entries past slot 23 are only counted. Buttons are named
    /// "sell_&lt;kind&gt;_&lt;inventoryIndex&gt;_&lt;price&gt;" so ShopTransaction can index ITEMS
    /// directly.
    /// </summary>
    internal void ShopSell()
    {
        string s_shop_data = shop_data;
        UnityEngine.Debug.Log(s_shop_data + " " + selected_shop);


        if (s_shop_data.Contains("tavern_shop"))
        {
            GameObject.Find("SHOP.BUY").GetComponentInChildren<UILabel>().text = "雇佣";
            GameObject.Find("SHOP.SELL").GetComponentInChildren<UILabel>().text = "踢走";
        }
        else
        {
            GameObject.Find("SHOP.BUY").GetComponentInChildren<UILabel>().text = "BUY";
            GameObject.Find("SHOP.SELL").GetComponentInChildren<UILabel>().text = "出售";
        }

        GameObject plc = GameObject.Find("SHOP.POINT").transform.FindChild("POINT").gameObject;
        string[] split = s_shop_data.Split(new char[] { '<' }, StringSplitOptions.RemoveEmptyEntries);

        foreach (Transform t in plc.transform)
        {
            Destroy(t.gameObject);
        }

        int examineoffsetfirst = 0;
        int examineoffsetsecond = 0;
        int inuseindex = 0;
        int maxinuse = 23;

        if (beginsell != 0)
        {
            GameObject ite = Instantiate(Engine.instance.RandomPrefabs[12]) as GameObject;
            ite.transform.parent = plc.transform;
            ite.transform.localPosition = new Vector3(0.6f * examineoffsetfirst, examineoffsetsecond * -0.17f, 0);
            ite.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);

            ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;


            examineoffsetsecond++;
            inuseindex++;
            


        }


        // INVENTORY ITEMS


        if (shop_data.Contains("weapon_shop"))
        {
            // beginsell is an inventory position, not a count of listed goods, so items of other
            // categories before it are skipped too.
            for (int i = beginsell; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
            {
                if (Engine.instance.OurShipDATA.ITEMS[i].category == "wep")
                {
                    if (inuseindex < maxinuse)
                    {
                        GameObject ite = Instantiate(Engine.instance.RandomPrefabs[10]) as GameObject;
                        ite.transform.parent = plc.transform;
                        ite.transform.localPosition = new Vector3(0.6f * examineoffsetfirst, examineoffsetsecond * -0.17f, 0);
                        ite.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
                        int wep_i = Engine.instance.OurShipDATA.ITEMS[i].index;
                        int markup = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice((int)Engine.instance.Equips.ITEMS[wep_i].PRICE);

                        ite.transform.FindChild("value").GetComponent<UILabel>().text = markup.ToString();
                        float delay = (35f - Engine.instance.Equips.ITEMS[wep_i].DELAY * 3) / 10f;
                        ite.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.Equips.ITEMS[wep_i].WEAPON_NAME.ToUpper();
                        ite.transform.FindChild("desc").GetComponent<UILabel>().text = "ATK " + "[ffffff]" + Engine.instance.Equips.ITEMS[wep_i].DAMAGE;
                        ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                        ite.transform.FindChild("BUY").FindChild("buy").name = "sell_wep_" + i + "_" + markup;
                        ite.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = "出售";

                        examineoffsetsecond++;
                        if (examineoffsetsecond > 7)
                        {
                            examineoffsetsecond = 0;
                            examineoffsetfirst++;
                        }
                    }
                    inuseindex++;
                }
                else
                    if (Engine.instance.OurShipDATA.ITEMS[i].category == "r wep")
                {
                    if (inuseindex < maxinuse)
                    {
                        GameObject ite = Instantiate(Engine.instance.RandomPrefabs[10]) as GameObject;
                        ite.transform.parent = plc.transform;
                        ite.transform.localPosition = new Vector3(0.6f * examineoffsetfirst, examineoffsetsecond * -0.17f, 0);
                        ite.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
                        int wep_i = Engine.instance.OurShipDATA.ITEMS[i].index;
                        int markup = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice((int)Engine.instance.Equips.ITEMS[wep_i].PRICE);

                        ite.transform.FindChild("value").GetComponent<UILabel>().text = markup.ToString();
                        float delay = (35f - Engine.instance.Equips.ITEMS[wep_i].DELAY * 3) / 10f;
                        ite.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.Equips.ITEMS[wep_i].WEAPON_NAME.ToUpper();
                        ite.transform.FindChild("desc").GetComponent<UILabel>().text = "ATK " + "[ffffff]" + Engine.instance.Equips.ITEMS[wep_i].DAMAGE;

                        ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                        ite.transform.FindChild("BUY").FindChild("buy").name = "sell_rwep_" + i + "_" + markup;
                        ite.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = "出售";

                        examineoffsetsecond++;
                        if (examineoffsetsecond > 7)
                        {
                            examineoffsetsecond = 0;
                            examineoffsetfirst++;
                        }
                    }
                    inuseindex++;
                }


            }
        }








        else if (shop_data.Contains("food_shop") || shop_data.Contains("ships_shop") || shop_data.Contains("goods_shop"))
        {
            for (int i = beginsell; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
            {
                if (Engine.instance.OurShipDATA.ITEMS[i].category == "tiles")
                {
                    if (inuseindex < maxinuse)
                    {
                        GameObject ite = Instantiate(Engine.instance.RandomPrefabs[10]) as GameObject;
                        ite.transform.parent = plc.transform;
                        ite.transform.localPosition = new Vector3(0.6f * examineoffsetfirst, examineoffsetsecond * -0.17f, 0);
                        ite.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
                        int wep_i = Engine.instance.OurShipDATA.ITEMS[i].index;
                        int markup = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Tiles[wep_i].COST);

                        ite.transform.FindChild("value").GetComponent<UILabel>().text = markup.ToString();
                        ite.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.Tiles[wep_i].NAME.ToUpper() + " " + "[ffffff]x" + Engine.instance.OurShipDATA.ITEMS[i].amount.ToString();
                        ite.transform.FindChild("desc").GetComponent<UILabel>().text = Engine.instance.Tiles[wep_i].FUNNY;

                        ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                        ite.transform.FindChild("BUY").FindChild("buy").name = "sell_tile_" + i + "_" + markup;
                        ite.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = "出售";

                        examineoffsetsecond++;
                        if (examineoffsetsecond > 7)
                        {
                            examineoffsetsecond = 0;
                            examineoffsetfirst++;
                        }
                    }
                    inuseindex++;
                }
            }
        }



        else if (shop_data.Contains("mayor_shop"))
        {
            for (int i = beginsell; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
            {
                if (Engine.instance.OurShipDATA.ITEMS[i].category == "passive")
                {
                    if (inuseindex < maxinuse)
                    {
                        GameObject ite = Instantiate(Engine.instance.RandomPrefabs[10]) as GameObject;
                        ite.transform.parent = plc.transform;
                        ite.transform.localPosition = new Vector3(0.6f * examineoffsetfirst, examineoffsetsecond * -0.17f, 0);
                        ite.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
                        int wep_i = Engine.instance.OurShipDATA.ITEMS[i].index;
                        int markup = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Equips.PassiveItems[wep_i].price);

                        ite.transform.FindChild("value").GetComponent<UILabel>().text = markup.ToString();
                        ite.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.Equips.PassiveItems[wep_i].TAG.ToUpper() + " " + "[ffffff]x" + Engine.instance.OurShipDATA.ITEMS[i].amount.ToString();
                        ite.transform.FindChild("desc").GetComponent<UILabel>().text = Engine.instance.Equips.PassiveItems[wep_i].INFO;

                        ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                        ite.transform.FindChild("BUY").FindChild("buy").name = "sell_passive_" + i + "_" + markup;
                        ite.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = "出售";

                        examineoffsetsecond++;
                        if (examineoffsetsecond > 7)
                        {
                            examineoffsetsecond = 0;
                            examineoffsetfirst++;
                        }
                    }
                    inuseindex++;
                }
            }
        }


        else if (shop_data.Contains("tavern_shop"))
        {
            // The tavern lists team 0 crew other than the captain. Their buttons carry no price,
            // because dismissing pays nothing.
            for (int i = beginsell; i < Engine.instance.OurShipDATA.Crew.size; i++)
            {
                if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[i].STATS.GROUP != 10)
                {
                    if (inuseindex < maxinuse)
                    {

                        GameObject ite = Instantiate(Engine.instance.RandomPrefabs[10]) as GameObject;
                        ite.transform.parent = plc.transform;
                        ite.transform.localPosition = new Vector3(0.6f * examineoffsetfirst, examineoffsetsecond * -0.17f, 0);
                        ite.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
                        int wep_i = i;
                        int markup = (int)Engine.instance.OurShipDATA.Crew[i].STATS.SALARY;
                        ite.transform.FindChild("value").GetComponent<UILabel>().text = markup.ToString();
                        ite.transform.FindChild("info").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[i].name.ToUpper();
                        ite.transform.FindChild("desc").GetComponent<UILabel>().text = "总价值：" + (int)Engine.instance.OurShipDATA.Crew[i].STATS.EXP() +
                            "\n等级" + Engine.instance.OurShipDATA.Crew[i].STATS.AGE;

                        ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                        ite.transform.FindChild("BUY").FindChild("buy").name = "sell_tavern_" + i;
                        ite.transform.FindChild("BUY").FindChild("text").GetComponent<UILabel>().text = "踢走";

                        examineoffsetsecond++;
                        if (examineoffsetsecond > 7)
                        {
                            examineoffsetsecond = 0;
                            examineoffsetfirst++;
                        }
                    }
                    inuseindex++;
                }
            }
        }

        // A next-page button is added only when more matching entries exist than fit; 30 weapons
        // on the first page count 30, which is over 23.
        if (inuseindex > maxinuse)
        {
            GameObject ite = Instantiate(Engine.instance.RandomPrefabs[11]) as GameObject;
            ite.transform.parent = plc.transform;
            ite.transform.localPosition = new Vector3(0.6f * examineoffsetfirst, examineoffsetsecond * -0.17f, 0);
            ite.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);

            ite.transform.FindChild("BUY").FindChild("buy").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
        }

    }



    /// <summary>
    /// Runs every frame. It watches the simulation coroutine, recovers a stuck blackout, handles
    /// the debug keys, resets a zoomed camera, reads pause and game-over keys, and ramps
    /// Time.timeScale.
    /// </summary>
    private void Update()
    {
        tim = Time.time;
        // If the coroutine hasn't stamped a tick for over a second, the fader plays back, the
        // stamp is refreshed, and a new simulation coroutine starts.
        if (simulationrunning + 1f < Time.time)
        {
            STATE.instance.FaderTweener.from = 0f;
            STATE.instance.FaderTweener.to = 1f;
            STATE.instance.FaderTweener.Play(false);
            simulationrunning = Time.time;
            StartCoroutine(UpdateSimulation());
        }

        // A fully black fader with an empty story label is cleared after 4 seconds; story text
        // resets the wait.
        if (STATE.instance.FaderTweener.alpha == 1f && !menu)
        {
            if (STATE.instance.story.label.text == string.Empty)
            {
                if (timedelayblackoff == 0f)
                {
                    timedelayblackoff = Time.time + 4f;
                }
                if (timedelayblackoff != 0f && timedelayblackoff < Time.time)
                {
                    timedelayblackoff = 0f;
                    STATE.instance.FaderTweener.alpha = 0f;
                }
            }
            else
            {
                timedelayblackoff = 0f;
            }
        }
        else
        {
            timedelayblackoff = 0;
        }


        // Holding L: P calls DevItems, and O adds 5000 gold.
        if (Input.GetKeyDown(KeyCode.P) && Input.GetKey(KeyCode.L))
        {
            STATE.instance.DevItems();
        }

        if (Input.GetKeyDown(KeyCode.O) && Input.GetKey(KeyCode.L))
        {
            Engine.instance.OurShipDATA.GOLD += 5000;
        }

        // A rotated camera zoomed below size 12 is snapped back to no rotation at size 12. Depth
        // of field is set up when DEPTH is on; otherwise motion blur is switched off.
        if (!menu && Engine.instance.MainCamera.orthographicSize < 12 && Engine.instance.MainCamera.transform.eulerAngles != Vector3.zero)
        {

            Engine.instance.MainCamera.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            Engine.instance.MainCamera.orthographicSize = 12;

            if (Engine.instance.DEPTH)
            {
                Camera.mainCamera.GetComponent<DepthOfField34>().enabled = true;
                Camera.mainCamera.GetComponent<DepthOfField34>().focalPoint = 140f;
                Camera.mainCamera.GetComponent<DepthOfField34>().focalSize = 5f;
            }
            else
            {
                Camera.mainCamera.GetComponent<MotionBlur>().enabled = false;
            }
        }

        if (Engine.instance.MainCamera != null && gray == null)
        {
            gray = Engine.instance.MainCamera.GetComponent<CC_Grayscale>();
        }

        if (!menu)
        {
            if (!UICamera.inputHasFocus)
            {
                // Space or Escape toggles pause when not game over, the fader is clear, and half a
                // second has passed since the kill-cam. It is also called every frame while paused
                // with the fader playing forward, which unpauses.
                if (Input.GetKeyDown(KeyCode.Space) && gameover == 0 && STATE.instance.FaderTweener.alpha == 0f && killcam + 0.5f < Time.time || (Input.GetKeyDown(KeyCode.Escape) && gameover == 0 && STATE.instance.FaderTweener.alpha == 0f && killcam + 0.5f < Time.time || pause && STATE.instance.FaderTweener.direction == AnimationOrTween.Direction.Forward))
                {
                    PauseManual();
                }
            }

            if (gameover != 0f && !onceesc)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    UnityEngine.Debug.Log("GAME OVER EXIT");
                    onceesc = true;
                    STATE.instance.ReturnToMainMenu();
                   
                }
                else if (Input.GetKeyDown(KeyCode.R))
                {
                    UnityEngine.Debug.Log("GAME OVER restart");
                    gameover = 0f;
                    onceesc = true;
                    STATE.instance.ReLoadGame();
                }
            }
            // Pausing lowers timeScale by 0.1 per frame and sets 0 once below 0.2. Resuming after
            // the kill-cam raises it by 0.1 per frame until it is reset to 1. During a kill-cam it
            // falls by 0.1 per frame, stopping at about 0.3.
            if (pause && Time.timeScale > 0)
            {
                if (Time.timeScale < 0.2)
                {
                    Time.timeScale = 0;
                }
                else
                {
                    Time.timeScale -= 0.1f;
                }
            }
            else if (!pause && Time.timeScale < 1 && killcam < Time.time)
            {
                Time.timeScale += 0.1f;

            }
            else if (!pause && killcam < Time.time)
            {
                Time.timeScale = 1;
            }
            else if (killcam > Time.time)
            {

                if (Time.timeScale < 0.3)
                {

                }
                else
                {
                    Time.timeScale -= 0.1f;
                }
            }

            if (pause)
            {
                // While paused, the char sheet tweens back out and is redrawn each frame.
                Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(false);
                Engine.instance.CharSheet.DrawUpdate();
            }


        }
    }



    /// <summary>
    /// Toggles pause. Resuming turns off the grayscale, hides the pause camera and pause panels,
    /// restores crew layers and music, parks overlays at 1000, sets the hit zone's z to 29, and
    /// closes shop and tactical overlays. Pausing greys the screen at 0.65, lifts the crew to layer
    /// 18, quiets the music to 0.1, stores the camera position, shows played time and day, and
    /// opens the shop or, without one, the tactical overlays. When paused after game over, only the
    /// sound plays.
    /// </summary>
    internal void PauseManual()
    {
        SFX.instance.PlaySound("pause", false, Vector3.zero);

        if (pause && gameover == 0f)
        {
            gray.enabled = false;
            gray.amount = 0;
            Engine.instance.PauseCamera.gameObject.SetActive(false);
            SetOurLayerTo(9);
            STATE.instance.CloseSeperators();
            STATE.instance.InGameAnchors[4].transform.GetChild(0).GetComponent<TweenPosition>().Play(false);
            pause = false;
            PauseMenu.instance.ClearPoint();
            STATE.instance.MeleeEquip.Play(false);
            SFX.instance.FadeClipTo(SFX.instance.GetLoopSong(), PlayerPrefs.GetFloat("options_music"), false);
            Engine.instance.CharOverlay2.transform.position = new Vector3(1000f, 1000f, 1000f);
            Engine.instance.CharOverlay2.DrawUpdate();
            Engine.instance.MapOverlay.transform.position = new Vector3(1000f, 1000f, 1000f);
            Engine.instance.ClearAllowedAreas();
            TweenPosition tweenp = GameObject.Find("MAP.SAIL").GetComponent<TweenPosition>();
            tweenp.Play(false);

            UICommands.instance.HideInfo(null);
            PauseMenu.instance.SHIPBUILD_INFOLABEL.transform.parent.transform.position = new Vector3(1000f, 1000f, 1000f);

            Engine.instance.HITZONE.transform.position = new Vector3(Engine.instance.HITZONE.transform.position.x,
                                                                     Engine.instance.HITZONE.transform.position.y,
                                                                     29f);
            PauseMenu.instance.PauseStats.GetComponent<TweenPosition>().Play(false);
            GameObject.Find("SHOP.POINT").transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            GameObject.Find("WORLDMAP_STATS").GetComponent<TweenPosition>().Play(false);

            CloseTacticalHP();

        } // PAUSE -> UNPAUSE
        else
            if (!pause)
        {


            Engine.instance.point = Vector3.zero;

            STATE.instance.InGameAnchors[4].transform.GetChild(0).GetComponent<TweenPosition>().Play(true);

            if (Screen.fullScreen)
            {
            }
            gray.enabled = true;
            SetOurLayerTo(18);
            gray.amount = 0.65f;
            pause = true;
            SFX.instance.FadeClipTo(SFX.instance.GetLoopSong(), 0.1f, false);
            Engine.instance.old_camera_holder_pos = Engine.instance.CAMERA_HOLDER.transform.localPosition;
            // Played time is the saved total plus this session's time, shown as hh:mm:ss: 3725
            // seconds gives 01:02:05.
            int time = (int)(STATE.instance.played_time + (Time.time - STATE.instance.this_session_played_time));
            int sec = time;
            int hours = sec / 3600;
            int minutes = (sec / 60) % 60;
            int seconds = sec % 60;
            string answer = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
            PauseMenu.instance.PauseStats.transform.FindChild("TIME").GetComponent<UILabel>().text = answer;
            PauseMenu.instance.PauseStats.transform.FindChild("DAY").GetComponent<UILabel>().text = instance.day.ToString();
            PauseMenu.instance.PauseStats.GetComponent<TweenPosition>().Play(true);
            // OpenShop runs before the empty check, so a merchant in reach shows its shop instead
            // of the tactical overlays.
            OpenShop();

            if (selected_shop == string.Empty)
            {
                CreateTacticalHP();
            }

            GameObject.Find("SHOP.INFO").GetComponent<UILabel>().alpha = 0;
            GameObject.Find("SHOP.INFO").GetComponent<TweenColor>().enabled = false;
            GameObject.Find("SHOP.INFO").GetComponent<TweenScale>().Play(false);
        }
    }
}
