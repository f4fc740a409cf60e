/*
 * Holds one ship's crew and runs it. Crew is the single registry that pirate indices point into:
 * the selection, talk partners and hook calls all use those indices. AddCrew builds a pirate,
 * grows its stats through LevelUp and its look through RandomizeLook, then places it with Spawn or
 * at a given position. FixedUpdate ticks every pirate, refreshes the gold label, the tile cache
 * and the ship sound, and runs grappling through CanHookFromShip and ProcessHook. Combat goes from
 * TakeDamage through hit rolls, boosts, criticals and armor to KillPirate, which removes the
 * pirate from Crew, drops loot and may cut the body with Split. Cannon shots and blasts go through
 * SpawnCannon and DamageHull, which hurt ship tiles and nearby crew and can set off further cannon
 * blasts.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Indices into Crew stay valid only until a pirate is removed, and later members shift down. Both
/// KillPirate overloads call ClosePirateMenu before removing, so that
/// Engine.instance.selected_pirate keeps pointing at the same pirate.
/// </summary>
public class ShipData : MonoBehaviour
{
    public GameObject parent;

    /// <summary>
    /// Ship's gold. FixedUpdate copies it to the gold label every tick. Theft boosts, THIEF hits
    /// and the GREEDY level-up loss change it, and the GREEDY path clamps it at 0.
    /// </summary>
    internal int GOLD = 0;

    /// <summary>
    /// Supplies the crew's average level that AddCrew bases a new pirate's level on. It also
    /// supplies the first mates that TakeDamage turns against an attacker.
    /// </summary>
    internal SimulationLogics SIM_LOGIC = new SimulationLogics();
    /// <summary>
    /// Every pirate in play for this ship, of all teams. A pirate's position in this list serves as
    /// its id elsewhere (selected_pirate, talk_target, the index given to the hook methods), so
    /// removing a member changes the id of every member after it.
    /// </summary>
    internal BetterList<Pirate> Crew = new BetterList<Pirate>();
    /// <summary>
    /// Cached ShipItemData children. Start fills it and FixedUpdate replaces it every 0.1 s.
    /// DamageHullInternal nulls the entries for cannon tiles it blows up.
    /// </summary>
    internal ShipItemData[] ShipItems = new ShipItemData[0];

    /// <summary>
    /// While true, FixedUpdate eases OurShipDATA's local y toward -20 on every physics tick.
    /// </summary>
    internal bool ship_sink = false;

    internal float ourhp = 0;
    internal float ourmaxhp = .1f;
    internal float enhp = 0;
    internal float enmaxhp = .1f;

    /// <summary>
    /// Read by ActivateUltimate, where 0 ends any running ultimate, and by KilledPirateStatistics,
    /// where 1 marks the last enemy for the kill cam.
    /// </summary>
    internal int enemies = 0;
    internal int allies = 0;

    /// <summary>
    /// DamageHull reads these on OurShipDATA. Enemy boarders switch to attacking the ship only when
    /// fewer than 2 allies are on land and more than 1 is on the ship.
    /// </summary>
    internal int allies_ship = 0;
    internal int allies_land = 0;

    /// <summary>
    /// AddCrew draws one entry uniformly. 5 of the 15 entries are empty and give no perk, so a
    /// pirate outside team 0 gets a perk 10 times in 15.
    /// </summary>
    internal string[] PERKS = new string[] { "FRAGILE", "BLIND", "GREEDY", "CANT READ", "", "", "", "GIFTED", "POOP MACHINE", "", "STUPID", "ABSTINENTS", "", "大肚子", "BULLY" };

    internal BetterList<Item> ITEMS = new BetterList<Item>();

    /// <summary>
    /// Time.time after which FixedUpdate next rescans ShipItems. Each scan pushes it 0.1 s ahead.
    /// </summary>
    private float updatedelay = 0f;

    /// <summary>
    /// Gold text shown on the previous tick. When the new text differs, the label's scale and color
    /// tweens replay once.
    /// </summary>
    internal string lastgold = "";

    private float surrenderdelay = 0f;

    private Color[] rancolo = new Color[] { Color.red, Color.yellow, Color.gray, Color.white, Color.blue };

    /// <summary>
    /// Counts the members of Crew whose TEAM equals team. Returns 0 for an empty crew or an unknown
    /// team.
    /// </summary>
    internal int Pirates(int team)
    {
        int f = 0;

        for (int i = 0; i < Crew.size; i++)
        {
            if (Crew[i].STATS.TEAM == team)
            {
                f++;
            }
        }

        return f;
    }

    /// <summary>
    /// Returns the Crew index of the first pirate that meets all of these: it is on another team,
    /// it is not on a grapple, it does not share the shooter's transform parent, and it stands more
    /// than 10 units away in x. Returns -1 when none qualifies. Example: a shooter at x 2 and a
    /// hook-free enemy at x 13 under a different parent gives that enemy's index.
    /// </summary>
    internal int FindAnyTargetForCannon(Pirate we)
    {
        for (int i = 0; i < Crew.size; i++)
        {
            if (Crew[i].STATS.TEAM != we.STATS.TEAM && Crew[i].STATS.OnHook == null)
            {
                if (Crew[i].prefab.transform.parent == we.prefab.transform.parent)
                {
                    continue;
                }

                // Only the x gap counts here. A target within 10 units is passed over even when it
                // is the only enemy.
                if (Mathf.Abs(Crew[i].prefab.transform.position.x - we.prefab.transform.position.x) > 10f)
                {
                    return i;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns true when some crew member other than index we already has goingto equal to pos.
    /// Unity's Vector3 == allows a tiny tolerance. Returns false when nobody else claims that spot.
    /// </summary>
    public bool LocationNotTargetedByOthersThan(Vector3 pos, int we)
    {
        for (int i = 0; i < Crew.size; i++)
        {
            if (Crew[i].goingto == pos && we != i)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True as soon as any crew member lies strictly inside the box of half-widths range_x and
    /// range_y around pos. That includes any team and the caller itself. z is ignored.
    /// </summary>
    public bool PiratesNear(Vector3 pos, float range_x, float range_y)
    {
        for (int i = 0; i < Crew.size; i++)
        {
            if (Mathf.Abs(Crew[i].prefab.transform.position.x - pos.x) < range_x)
            {
                if (Mathf.Abs(Crew[i].prefab.transform.position.y - pos.y) < range_y)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when a crew member other than index we has tar as its STATS.TARGET. The comparison is
    /// by reference.
    /// </summary>
    public bool IsTargetedByAnybody(Pirate tar, int we)
    {
        for (int i = 0; i < Crew.size; i++)
        {
            if (Crew[i].STATS.TARGET == tar && we != i)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every member heading exactly to pos is sent to the far point (1000,1000,1000) instead. After
    /// that, LocationNotTargetedByOthersThan no longer counts pos as claimed.
    /// </summary>
    public void ResetGoingTo(Vector3 pos)
    {
        for (int i = 0; i < Crew.size; i++)
        {
            if (Crew[i].goingto == pos)
            {
                Crew[i].goingto = new Vector3(1000f, 1000f, 1000f);
            }
        }
    }

    /// <summary>
    /// Clears TARGET on every member aimed at victim. Both KillPirate paths call this, so no one
    /// keeps chasing a dead pirate.
    /// </summary>
    public void EraseTarget(Pirate victim)
    {
        for (int i = 0; i < Crew.size; i++)
        {
            if (Crew[i].STATS.TARGET == victim)
            {
                Crew[i].STATS.TARGET = null;
            }
        }
    }

    /// <summary>
    /// Computes the vector handed to AddForce so that a body launched at startingPosition reaches
    /// targetPosition after about _time seconds, counted in fixed-update ticks. With n = lob × tick
    /// count and dt the fixed step, the result is (target − start − (n²+n)·dt²·g/2) / n / dt.
    /// Example: dt 0.02, _time 1, lob 0.55, g (0,−9.81,0) give 50 ticks and n 27.5, so start (0,0)
    /// to target (10,0) gives about (18.2, 2.8). A lob or _time of 0 makes n zero and the
    /// components infinite or NaN.
    /// </summary>
    public Vector3 GetTrajectoryVelocity(Vector3 startingPosition, Vector3 targetPosition, float lob, Vector3 gravity, float _time)
    {
        float time = Time.fixedDeltaTime;
        // Ceil rounds the flight time up to whole ticks. For example, 1.01 s at a 0.02 s step
        // becomes 51 ticks.
        float numberOfTimeSteps = Mathf.Ceil(_time / time);

        float offsetStepCounter = lob * numberOfTimeSteps;
        // Gravity's displacement per tick squared. Summed over n ticks of step-by-step integration
        // it gives the (n²+n)/2 factor below.
        Vector3 timeBasedOffsetAmount = time * time * gravity;
        Vector3 targetGravityOffset = targetPosition;

        Vector3 calculatedVelocity = ((startingPosition + (((offsetStepCounter * offsetStepCounter) + offsetStepCounter) * timeBasedOffsetAmount) / 2f) - targetGravityOffset) * -1 / offsetStepCounter;
        // Turns the per-tick displacement into units per second.
        calculatedVelocity /= time;

        return calculatedVelocity;
    }

    // Use this for initialization
    void Start()
    {
        // Fills the tile cache once at start. FixedUpdate keeps it fresh after that.
        ShipItems = GetComponentsInChildren<ShipItemData>();
    }

    /// <summary>
    /// Shortcut with level 0, so the new pirate's level comes from the crew average, and data 0.
    /// </summary>
    public Pirate AddCrew(string _name, int _index, int _team, Vector3 pos, bool randomize)
    {
        return AddCrew(_name, _index, _team, pos, randomize, 0, 0);
    }

    /// <summary>
    /// Passes an explicit level through. A level of 0 still means use the crew average.
    /// </summary>
    public Pirate AddCrew(string _name, int _index, int _team, Vector3 pos, bool randomize, int level)
    {
        return AddCrew(_name, _index, _team, pos, randomize, level, 0);
    }

    /// <summary>
    /// Creates a pirate of prefab kind _index on team _team, appends it to Crew and returns it.
    /// With randomize it also rolls the voice, needs, biography, level, weapons, stats and perk,
    /// and applies the look. Without randomize only the prefab, size, cached components and
    /// placement are set. A pos of Vector3.zero means Spawn picks a spot on the deck.
    /// Engine.instance.Pirates[_index] must exist, and when randomizing the LIBRARY bio lists must
    /// not be empty.
    /// </summary>
    public Pirate AddCrew(string _name, int _index, int _team, Vector3 pos, bool randomize, int _level, int data)
    {
        Pirate thepirate = new Pirate();

        thepirate.STATS.TEAM = _team;
        thepirate.name = _name;
        // Default size is 1.8 to 2.2. Kinds 13, 14/21 and 20 override it next, and the CHUBBY and
        // SICKLY BUILD results scale it again further down.
        thepirate.STATS.SIZE = Random.Range(1.8f, 2.2f);

        if (_index == 13)
        {
            thepirate.STATS.SIZE = Random.Range(1.1f, 1.3f);
        }
        else if (_index == 14 || _index == 21)
        {
            // Min equals max, so this always yields 2.5.
            thepirate.STATS.SIZE = Random.Range(2.5f, 2.5f);
        }
        else if (_index == 20)
        {
            thepirate.STATS.SIZE = Random.Range(1.4f, 2.2f);
        }

        // The prefab is created before any rolling because RandomizeLook later reads its renderers
        // and the weapon renderer.
        thepirate.prefab = Instantiate(Engine.instance.Pirates[_index].PREFAB) as GameObject;
        thepirate.prefab.name = thepirate.name;

        thepirate.prefab_index = _index;

        // Without randomize the stats, voice and look stay as the Pirate constructor left them,
        // for the caller to fill.
        if (randomize)
        {
            thepirate.Init();

            if (_index == 0)
            {
                // Integer Random.Range excludes its max, so this picks voice1 through voice53. The
                // same rule gives f_voice1–5, imperial1–5 and two-to-five clip sets for the other
                // kinds.
                thepirate.STATS.voice = "voice" + Random.Range(1, 54).ToString();
                thepirate.STATS.voice_pitch = Random.Range(0.65f, 2.1f);
            }
            else if (_index == 12)
            {
                thepirate.STATS.voice = "f_voice" + Random.Range(1, 6).ToString();
                thepirate.STATS.voice_pitch = Random.Range(0.8f, 2f);
            }
            else if (_index == 16)
            {
                thepirate.STATS.voice = "imperial" + Random.Range(1, 6).ToString();
                thepirate.STATS.voice_pitch = Random.Range(0.5f, 0.9f);
            }
            else if (_index == 24)
            {
                thepirate.STATS.voice = "spanish" + Random.Range(0, 4).ToString();
                thepirate.STATS.voice_pitch = Random.Range(0.5f, 0.9f);
            }
            else if (_index == 22)
            {
                thepirate.STATS.voice = "chinese" + Random.Range(0, 4).ToString();
                thepirate.STATS.voice_pitch = Random.Range(0.5f, 0.9f);
            }
            else if (_index == 23)
            {
                thepirate.STATS.voice = "viking" + Random.Range(0, 4).ToString();
                thepirate.STATS.voice_pitch = Random.Range(0.5f, 0.9f);
            }
            else if (_index == 19)
            {
                thepirate.STATS.voice = "hobo" + Random.Range(0, 5).ToString();
                thepirate.STATS.voice_pitch = Random.Range(0.8f, 1.2f);
            }
            else if (_index == 20)
            {
                thepirate.STATS.voice = "monkey" + Random.Range(0, 4).ToString();
                thepirate.STATS.voice_pitch = Random.Range(0.8f, 1.2f);
            }

            // Starts the condition and friend lists with a "default" entry at 999 before anything
            // else is added.
            thepirate.STATS.AddCondition("default", 999);
            thepirate.STATS.AddFriend("default", 999);

            // Hunger, morale and drink each get a cap of 850 to 999 and start full.
            thepirate.STATS.HUNGER_MAX = Random.Range(850, 1000);
            thepirate.STATS.HUNGER = thepirate.STATS.HUNGER_MAX;
            thepirate.STATS.MORALE_MAX = Random.Range(850, 1000);
            thepirate.STATS.MORALE = thepirate.STATS.MORALE_MAX;
            thepirate.STATS.DRINK_MAX = Random.Range(850, 1000);
            thepirate.STATS.DRINK = thepirate.STATS.DRINK_MAX;

            // Each biography index is drawn over its whole list. The strings they select drive the
            // build, attitude and past modifiers below.
            thepirate.STATS.BIO_ATTITUDE = Random.Range(0, Engine.instance.LIBRARY.bio_attitude.Count);
            thepirate.STATS.BIO_BUILD = Random.Range(0, Engine.instance.LIBRARY.bio_build.Count);
            thepirate.STATS.BIO_PAST = Random.Range(0, Engine.instance.LIBRARY.bio_past.Count);

            thepirate.STATS.base_crap = Random.Range(7, 14);
            thepirate.STATS.crap = 0;

            bool attr = false;

            // Level is the crew's average level plus −1 to +2. An explicit _level replaces it, and
            // any result at or below 0 becomes 1.
            thepirate.STATS.AGE = SIM_LOGIC.OurAvgLevels() + Random.Range(-1, 3);

            if (_level != 0)
            {
                thepirate.STATS.AGE = _level;
            }

            if (thepirate.STATS.AGE <= 0f)
            {
                thepirate.STATS.AGE = 1f;
            }

            // Talent points start equal to the level. SCARRED adds 4 below, and this roll-up never
            // changes them again.
            thepirate.STATS.TP = (int)thepirate.STATS.AGE;

            thepirate.STATS.ABILITY1 = "-";
            thepirate.STATS.ABILITY2 = "-";

            // Non-animals get a generated melee weapon. Team 3 and prefab kinds flagged animal get
            // no second weapon (-1), and the third slot starts empty.
            if (thepirate.STATS.ANIMAL == 0)
            {
                thepirate.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, (int)thepirate.STATS.AGE, _index, -1);

                if (_team == 3 || Engine.instance.Pirates[_index].animal)
                {
                    thepirate.STATS.EQUIP2 = -1;
                }
                else
                {
                    thepirate.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, (int)thepirate.STATS.AGE, _index, -1);
                }

                thepirate.STATS.EQUIP3 = -1;
            }
            else
            {
                // Animals are put in group 13 and get no weapons here.
                thepirate.SetGroup(13);
            }

            // Drawn from 2 to 8 and passed as the class argument to every LevelUp call below.
            int shp = Random.Range(2, 9);
            List<int> randomstats = new List<int>();

            // Six rolls of 1 to 19, assigned in order to STR, VIT, INT, AGI, DEX and LUCK.
            for (int i = 0; i < 6; i++)
            {
                int rr = Random.Range(1, 20);
                randomstats.Add(rr);
            }

            thepirate.STATS.STR = (randomstats)[0];
            thepirate.STATS.VIT = (randomstats)[1];
            thepirate.STATS.INT = (randomstats)[2];
            thepirate.STATS.AGI = (randomstats)[3];
            thepirate.STATS.DEX = (randomstats)[4];
            thepirate.STATS.LUCK = (randomstats)[5];

            // The BASE_ values feed LevelUp's growth curve. A roll of 7 gives STR 7 and BASE_STR
            // 80, so bases run from 20 to 200.
            thepirate.STATS.BASE_STR = 10 + ((randomstats)[0]) * 10f;
            thepirate.STATS.BASE_VIT = 10 + ((randomstats)[1]) * 10f;
            thepirate.STATS.BASE_INT = 10 + ((randomstats)[2]) * 10f;
            thepirate.STATS.BASE_AGI = 10 + ((randomstats)[3]) * 10f;
            thepirate.STATS.BASE_DEX = 10 + ((randomstats)[4]) * 10f;
            thepirate.STATS.BASE_LUCK = 10 + ((randomstats)[5]) * 10f;
            // Base HP is drawn between the prefab kind's MAXHP pair.
            thepirate.STATS.BASE_HP = Random.Range(Engine.instance.Pirates[_index].MAXHP[0], Engine.instance.Pirates[_index].MAXHP[1]);

            // Every pirate starts with BASIC ATTACK at level 0. TakeDamage reads it for the melee
            // damage bonus and trains it on each landed swing.
            thepirate.STATS.AddSkill("BASIC ATTACK", 0);

            string past = Engine.instance.LIBRARY.bio_past[thepirate.STATS.BIO_PAST];
            string build = Engine.instance.LIBRARY.bio_build[thepirate.STATS.BIO_BUILD];
            string attitude = Engine.instance.LIBRARY.bio_attitude[thepirate.STATS.BIO_ATTITUDE];

            // Only the first matching build applies, because these tests form an else-if chain.
            if (build.Contains("肥胖") || build.Contains("CHUBBY"))
            {
                thepirate.STATS.SIZE *= 1.05f;
                thepirate.STATS.VIT += 20f;
                thepirate.STATS.AddSkill("肥胖", 10);
            }
            else if (build.Contains("MUSCULAR"))
            {
                thepirate.STATS.STR += 10f;
                thepirate.STATS.VIT += 10f;
            }
            else if (build.Contains("ATHLETIC"))
            {
                thepirate.STATS.STR += 10f;
                thepirate.STATS.AGI += 20f;
            }
            else if (build.Contains("SICKLY BUILD"))
            {
                thepirate.STATS.STR -= 20f;
                thepirate.STATS.VIT -= 20f;
                thepirate.STATS.SIZE *= 0.95f;
            }
            else if (build.Contains("SCARRED"))
            {
                thepirate.STATS.LUCK += 20f;
                thepirate.STATS.TP += 4;
            }

            // Attitude tests are independent ifs, so one attitude text could trigger both.
            if (attitude.Contains("DUMB"))
            {
                thepirate.STATS.BASE_INT = 1f;
                thepirate.STATS.INT = 1f;
                thepirate.STATS.BASE_XP *= .5f;
            }
            if (attitude.Contains("DARING"))
            {
                // DARING raises base HP by 40% before LevelUp computes LIFE_MAX from it.
                thepirate.STATS.BASE_HP *= 1.4f;
            }

            // Past tests form an else-if chain, so the first matching keyword wins. A past text
            // holding two keywords gets only the earlier one's effect.
            if (past.Contains("MERCHANT"))
            {
                thepirate.STATS.AddSkill("MERCHANT", 10);
            }
            else if (past.Contains("COUNCILMAN"))
            {
                thepirate.STATS.INT += 20f;
                thepirate.STATS.STR -= 20f;
                thepirate.STATS.VIT -= 20f;
            }
            else if (past.Contains("THIEF"))
            {
                thepirate.STATS.AddSkill("THIEF", 10);
            }
            else if (past.Contains("PRIEST"))
            {
                thepirate.STATS.LUCK += 40f;
            }
            else if (past.Contains("SHOPKEEP"))
            {
                thepirate.STATS.INT += 20f;
            }
            else if (past.Contains("MURDERER"))
            {
                thepirate.STATS.AddSkill("MURDERER", 10);
            }
            else if (past.Contains("BLACKGUARD"))
            {
                thepirate.STATS.MORALE_MAX *= 2;
            }
            else if (past.Contains("ASSASIN"))
            {
                thepirate.STATS.AGI += 50f;
            }
            else if (past.Contains("DUELIST"))
            {
                thepirate.STATS.STR += 20f;
            }
            else if (past.Contains("MAGE"))
            {
                thepirate.STATS.INT += 20f;
                thepirate.STATS.AGI -= 20f;
                thepirate.STATS.STR -= 20f;
            }
            else if (past.Contains("DEVELOPER"))
            {
                thepirate.STATS.LIFE_MAX = 1f;
            }
            else if (past.Contains("PIRATE"))
            {
                thepirate.STATS.INT += 5f;
                thepirate.STATS.STR += 5f;
                thepirate.STATS.VIT += 5f;
                thepirate.STATS.LUCK += 5f;
                thepirate.STATS.AGI += 5f;
                thepirate.STATS.DEX += 5f;
            }
            else if (past.Contains("NINJA"))
            {
                thepirate.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, 0, _index, 10);
            }
            else if (past.Contains("SAMURAI"))
            {
                thepirate.STATS.AddSkill("SAMURAI", 10);
            }
            else if (past.Contains("BOXER"))
            {
                thepirate.STATS.AddSkill("BOXER", 10);
            }
            else if (past.Contains("CARPENTER"))
            {
                thepirate.STATS.AddSkill("SHIP REPAIR", 4);
            }
            else if (past.Contains("PILOT"))
            {
                thepirate.STATS.AddSkill("SAILING", 1);
            }

            // Uniform pick over PERKS. An empty string means no perk, and team 0 never receives
            // one.
            string da_perk = PERKS[Random.Range(0, PERKS.Length)];

            if (da_perk != "" && _team != 0)
            { 
                thepirate.STATS.AddSkill(da_perk, 10);
            }

            // One specific name has its base HP and base luck divided by 1.25. For example, 50 HP
            // becomes 40.
            if (_name == "霍克")
            {
                thepirate.STATS.BASE_HP /= 1.25f;
                thepirate.STATS.BASE_LUCK /= 1.25f;
            }

            // BASE_XP is set here to 90–299, after the attitude modifiers above.
            thepirate.STATS.BASE_XP = Random.Range(90, 300);

            // LevelUp raises AGE by one per call, so calling it am times climbs from am to 2·am.
            // The growth curves are sampled over that span, then AGE is set back to am. LevelUp
            // stops changing anything once AGE reaches 99.
            int am = (int)thepirate.STATS.AGE;

            for (int l = 0; l < am; l++)
            {
                // generator true means no sound or floating text, LIFE filled to LIFE_MAX, and no
                // talent points or GREEDY gold loss.
                LevelUp(thepirate, shp, true);
            }

            thepirate.STATS.AGE = am;
            // The look is applied after the stats and weapons because many kinds read EQUIP1 to
            // pick the weapon skin.
            RandomizeLook(thepirate, _index, randomize);
        }

        // Both are cached whether or not the pirate was randomized.
        thepirate.tween_rotate = thepirate.prefab.GetComponent<TweenRotation>();
        thepirate.SPRITE_SLICE = thepirate.prefab.GetComponentInChildren<Sliceable>();

        // Vector3.zero means "choose for me", so a pirate asked to stand exactly at the origin is
        // placed by Spawn instead. Spawn gets Crew.size before the Add, so its depth offset counts
        // the pirates already aboard.
        if (pos == Vector3.zero)
        {
            Spawn(thepirate.prefab, Crew.size);
        }
        else
        {
            thepirate.prefab.transform.position = pos;
        }

        // Appended last, so the new pirate's index is the old Crew.size.
        Crew.Add(thepirate);

        return thepirate;
    }

    /// <summary>
    /// Raises a pirate one level. Each stat grows by f(L) − f(L−1), where f(L) = int(1 +
    /// ceil(base/50) + L·(2·base + L)/3/99) and L is the level. The ceil term is the same in both,
    /// so each level adds about (2·base + 2L − 1)/297. Example with base 80: f(2) = int(1 + 1 +
    /// 1.09) = 3 and f(1) = int(2 + 0.54) = 2, so +1. Life max is then recomputed and stats are
    /// floored at 1.
    /// </summary>
    internal void LevelUp(Pirate pi, int _class, bool generator)
    {
        // Level 99 is the cap. At the cap nothing changes, not even XP.
        if (pi.STATS.AGE == 99)
        {
            return;
        }

        pi.STATS.AGE++;
        // XP restarts from 0 each level. ShowFullCharCard measures progress against AGE·(BASE_XP +
        // 10·AGE).
        pi.STATS.XP = 0;

        // Sound, effect and level text play only for real level-ups, not for the roll-up in
        // AddCrew.
        if (!generator)
        {
            SFX.instance.PlaySound2("levelup", false, Vector3.zero, 1f);
            Engine.instance.OtherEffect(pi.prefab.transform.position, 14);
            Engine.instance.DisplayText(Color.white, "[7FFF00]等级[-] [FFFFFF]" + pi.STATS.AGE + "[-]", 3f, pi.prefab.transform.position, new Vector3(0f, 2f, 0f));
        }

        int base_ = (int)pi.STATS.BASE_STR;
        // base_/50 is integer division, so Ceil has nothing to round. For example, 149 gives 2.
        int curve_now = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE) * ((2 * base_ + (pi.STATS.AGE))) / 3f) / 99f);
        int curve_before = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE - 1f) * ((2 * base_ + (pi.STATS.AGE - 1f))) / 3f) / 99f);
        pi.STATS.STR += curve_now - curve_before;

        base_ = (int)pi.STATS.BASE_VIT;
        curve_now = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE) * ((2 * base_ + (pi.STATS.AGE))) / 3f) / 99f);
        curve_before = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE - 1f) * ((2 * base_ + (pi.STATS.AGE - 1f))) / 3f) / 99f);
        pi.STATS.VIT += curve_now - curve_before;

        if (pi.STATS.PassiveID() == 40)
        {
            pi.STATS.VIT += 3;
        }

        base_ = (int)pi.STATS.BASE_INT;
        curve_now = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE) * ((2 * base_ + (pi.STATS.AGE))) / 3f) / 99f);
        curve_before = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE - 1f) * ((2 * base_ + (pi.STATS.AGE - 1f))) / 3f) / 99f);
        pi.STATS.INT += (curve_now - curve_before);

        base_ = (int)pi.STATS.BASE_DEX;
        curve_now = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE) * ((2 * base_ + (pi.STATS.AGE))) / 3f) / 99f);
        curve_before = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE - 1f) * ((2 * base_ + (pi.STATS.AGE - 1f))) / 3f) / 99f);
        pi.STATS.DEX += (curve_now - curve_before);

        base_ = (int)pi.STATS.BASE_AGI;
        curve_now = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE) * ((2 * base_ + (pi.STATS.AGE))) / 3f) / 99f);
        curve_before = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE - 1f) * ((2 * base_ + (pi.STATS.AGE - 1f))) / 3f) / 99f);
        pi.STATS.AGI += (curve_now - curve_before);

        // Luck's curve is keyed on the current LUCK rather than a BASE_ value, so luck already
        // gained raises later luck growth.
        base_ = (int)pi.STATS.LUCK;
        curve_now = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE) * ((2 * base_ + (pi.STATS.AGE))) / 3f) / 99f);
        curve_before = (int)(1f + Mathf.Ceil(base_ / 50) + ((pi.STATS.AGE - 1f) * ((2 * base_ + (pi.STATS.AGE - 1f))) / 3f) / 99f);
        pi.STATS.LUCK += (curve_now - curve_before);

        // Negative modifiers from AddCrew, such as SICKLY BUILD, MAGE or COUNCILMAN, can push
        // stats below 1. Each stat is floored at 1 after growth.
        if (pi.STATS.LUCK < 1f) pi.STATS.LUCK = 1f;
        if (pi.STATS.STR < 1f) pi.STATS.STR = 1f;
        if (pi.STATS.AGI < 1f) pi.STATS.AGI = 1f;
        if (pi.STATS.DEX < 1f) pi.STATS.DEX = 1f;
        if (pi.STATS.INT < 1f) pi.STATS.INT = 1f;
        if (pi.STATS.VIT < 1f) pi.STATS.VIT = 1f;

        // Max life is half the base HP plus a level term. Example: BASE_HP 40, AGE 5, VIT 20 give
        // 20 + 5·(5·45 + 40)/3/99 ≈ 24.5.
        pi.STATS.LIFE_MAX = (pi.STATS.BASE_HP / 2) + (((pi.STATS.AGE) * (5 * (pi.STATS.BASE_HP + (pi.STATS.AGE)) + 2 * (pi.STATS.VIT))) / 3f) / 99f;

        // The roll-up in AddCrew fills life. A real level-up leaves current LIFE as it is.
        if (generator)
        {
            pi.STATS.LIFE = pi.STATS.LIFE_MAX;
        }
        else
        {
            // Talent points to grant are 3 plus INT/15 truncated, plus one with passive 61. Each
            // point is added only while TP stays at most 3·AGE. Example: INT 30, AGE 4, TP 10
            // offers 5 points but adds only 2, reaching the cap of 12.
            int tp = 3 + (int)(pi.STATS.INT / 15f);
            if (pi.STATS.PassiveID() == 61) tp++;

            for (int i = 0; i < tp; i++)
            {
                if (pi.STATS.TP + 1 <= pi.STATS.AGE * 3f)
                {
                    pi.STATS.TP += 1;
                }
            }

            // GIFTED and STUPID apply after the cap, so GIFTED can lift TP one past 3·AGE. STUPID
            // takes 2 but never drops TP below 0.
            if (pi.STATS.GetSkillLV("GIFTED") > 0)
            {
                pi.STATS.TP += 1;
            }

            if (pi.STATS.GetSkillLV("STUPID") > 0)
            {
                pi.STATS.TP -= 2;
                if (pi.STATS.TP < 0)
                {
                    pi.STATS.TP = 0;
                }
            }
        }

        if (!generator)
        {
            // GREEDY costs the ship 5 to 20 gold per real level-up. Gold never goes below 0.
            if (pi.STATS.GetSkillLV("GREEDY") > 0)
            {
                GOLD -= Random.Range(5, 21);
                if (GOLD < 0) GOLD = 0;
            }
        }
    }

    /// <summary>
    /// Applies a pirate's scale and its textures and colors by prefab kind. With randomize it picks
    /// a new face, hair, clothing and colors and stores the choices in STATS. Without randomize it
    /// reapplies the stored indices and colors, which must be valid for the same lists. Most animal
    /// and special kinds return after their face branch, skipping hair, clothes and accessory.
    /// Kinds 1, 12, 14, 21 and every unlisted kind continue through hair, shirt, jacket, accessory
    /// and weapon skin.
    /// </summary>
    internal void RandomizeLook(Pirate ob, int _index, bool randomize)
    {
        // Reading .material gives this pirate its own material instance, so its textures do not
        // change the shared prefab material.
        Material Botnak = ob.prefab.GetComponentInChildren<Renderer>().material;
        Material weapon = ob.Weapon.GetComponent<Renderer>().material;

        float v1 = 0.1f;
        float v2 = 1.0f;

        // Uniform scale from the STATS.SIZE rolled in AddCrew.
        ob.prefab.transform.localScale = new Vector3(ob.STATS.SIZE, ob.STATS.SIZE, ob.STATS.SIZE);

        // Non-animals take their prefab kind's base texture. Animals get the EMPTY texture
        // instead.
        if (ob.STATS.ANIMAL == 0)
        {
            Botnak.SetTexture("_MainTex", Engine.instance.Pirates[_index]._TEXTURE);
        }
        else
        {
            Botnak.SetTexture("_MainTex", Engine.instance.Equips.EMPTY);
        }

        if (_index == 5)
        {
            if (Engine.instance.Equips.Boss.Count > 0)
            {
                // A random pick is always drawn. Without randomize it is replaced by the stored
                // FACE, which must index the same list.
                int q = Random.Range(0, Engine.instance.Equips.Boss.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Boss[q]);
                ob.STATS.FACE = q;

                ColorHSV col = new ColorHSV(Random.Range(v1, v2), Random.Range(v1, v2), Random.Range(v1, v2));
                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_FACE;
                }
                else
                {
                    // A randomized boss takes its name from its face texture's name: the part
                    // after the first underscore. Every Boss texture name therefore needs at least
                    // one '_'.
                    ob.name = Engine.instance.Equips.Boss[q].name.Split('_')[1];
                }

                ob.STATS.COLOR_FACE = col2;
                Botnak.SetColor("_FaceColor", col2);

                // The weapon skin comes from EQUIP1's item, so EQUIP1 must be a valid ITEMS index
                // here. Only the shared path at the end checks it.
                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);
            }

            return;
        }
        else if (_index == 16)
        {
            if (Engine.instance.Equips.Imperial_Heads.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Imperial_Heads.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Imperial_Heads[q]);
                ob.STATS.FACE = q;

                Color col = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 0f, 1f);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col;
                // Imperial heads also reset the hair color to white, as several kinds below do.
                ob.STATS.COLOR_HAIR = Color.white;
                Botnak.SetColor("_FaceColor", col);

                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);
            }

            return;
        }
        else if (_index == 22)
        {
            if (Engine.instance.Equips.Chinese_Heads.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Chinese_Heads.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Chinese_Heads[q]);
                ob.STATS.FACE = q;

                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col2;
                ob.STATS.COLOR_HAIR = Color.white;
                Botnak.SetColor("_FaceColor", col2);

                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);
            }

            return;
        }
        else if (_index == 23)
        {
            if (Engine.instance.Equips.Viking_Heads.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Viking_Heads.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Viking_Heads[q]);
                ob.STATS.FACE = q;

                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col2;
                ob.STATS.COLOR_HAIR = Color.white;
                Botnak.SetColor("_FaceColor", col2);

                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);
            }

            return;
        }
        else if (_index == 24)
        {
            if (Engine.instance.Equips.Spanish_Heads.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Spanish_Heads.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Spanish_Heads[q]);
                ob.STATS.FACE = q;

                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col2;
                ob.STATS.COLOR_HAIR = Color.white;
                Botnak.SetColor("_FaceColor", col2);

                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);
            }

            return;
        }
        else if (_index == 17)
        {
            if (Engine.instance.Equips.Acc1.Count > 0)
            {
                int bb2 = Random.Range(0, Engine.instance.Equips.Acc1.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    bb2 = ob.STATS.ACC1;
                }

                Botnak.SetTexture("_Acc", Engine.instance.Equips.Acc1[bb2]);
                ob.STATS.ACC1 = bb2;

                // Kind 17 draws an accessory rather than a face, tinted with a random hue.
                Color col3 = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col3 = ob.STATS.COLOR_ACC1;
                }

                ob.STATS.COLOR_ACC1 = col3;
                Botnak.SetColor("_AccColor", col3);
                ob.STATS.COLOR_HAIR = Color.white;

                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);
            }

            return;
        }
        else if (_index == 19)
        {
            if (Engine.instance.Equips.Acc1.Count > 0)
            {
                // Kind 19 gets its base texture plus both a face and a hair texture: white face
                // and random-hue hair.
                Botnak.SetTexture("_MainTex", Engine.instance.Pirates[_index]._TEXTURE);

                int bb2 = Random.Range(0, Engine.instance.Equips.Face.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    bb2 = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Face[bb2]);
                ob.STATS.FACE = bb2;

                Color col3 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col3 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col3;
                Botnak.SetColor("_FaceColor", col3);

                bb2 = Random.Range(0, Engine.instance.Equips.Hair.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    bb2 = ob.STATS.HAIR;
                }

                Botnak.SetTexture("_Hair", Engine.instance.Equips.Hair[bb2]);
                ob.STATS.HAIR = bb2;

                col3 = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col3 = ob.STATS.COLOR_HAIR;
                }

                ob.STATS.COLOR_HAIR = col3;
                Botnak.SetColor("_HairColor", col3);

                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);
            }

            return;
        }
        else if (_index == 20)
        {
            if (Engine.instance.Equips.Monkeys.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Monkeys.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Monkeys[q]);
                ob.STATS.FACE = q;

                Color col = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col;
                Botnak.SetColor("_FaceColor", col);
                // Monkeys copy the face color into the hair color.
                ob.STATS.COLOR_HAIR = col;
            }

            return;
        }
        else if (_index == 2)
        {
            if (Engine.instance.Equips.Parrots.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Parrots.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Parrots[q]);
                ob.STATS.FACE = q;

                Color col = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col;
                Botnak.SetColor("_FaceColor", col);
            }

            return;
        }
        else if (_index == 18)
        {
            if (Engine.instance.Equips.Tortoise.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Tortoise.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Tortoise[q]);
                ob.STATS.FACE = q;

                Color col = Color.white;

                // GENERATOR - This should be false for generated defaults only
                if (!randomize) col = ob.STATS.COLOR_FACE;

                ob.STATS.COLOR_FACE = col;
                Botnak.SetColor("_FaceColor", col);
            }

            return;
        }
        else if (_index == 15)
        {
            if (Engine.instance.Equips.Chicken.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Chicken.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Chicken[q]);
                ob.STATS.FACE = q;

                Color col = Color.white;

                // GENERATOR - This should be false for generated defaults only
                if (!randomize) col = ob.STATS.COLOR_FACE;

                ob.STATS.COLOR_FACE = col;
                Botnak.SetColor("_FaceColor", col);
            }

            return;
        }
        else if (_index == 13)
        {
            if (Engine.instance.Equips.Cats.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Cats.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Cats[q]);
                ob.STATS.FACE = q;

                Color col = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col;
                Botnak.SetColor("_FaceColor", col);
            }

            return;
        }
        else if (_index == 3)
        {
            if (Engine.instance.Equips.Dogs.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Dogs.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Dogs[q]);
                ob.STATS.FACE = q;

                ColorHSV col = new ColorHSV(Random.Range(v1, v2), Random.Range(v1, v2), Random.Range(v1, v2));
                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col2;
                Botnak.SetColor("_FaceColor", col2);
            }

            // Kinds 3 and 6 to 11 are re-armed with a freshly generated melee weapon on every
            // call, including when a stored look is being restored.
            ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 7);

            return;
        }
        else if (_index == 6)
        {
            if (Engine.instance.Equips.Spiders.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Spiders.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Spiders[q]);
                ob.STATS.FACE = q;

                Color col = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col;
                Botnak.SetColor("_FaceColor", col);
            }

            ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 8);
            return;
        }
        else if (_index == 7)
        {
            if (Engine.instance.Equips.BigSpiders.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.BigSpiders.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.BigSpiders[q]);
                ob.STATS.FACE = q;

                Color col = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col;
                Botnak.SetColor("_FaceColor", col);
            }

            ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 8);
            return;
        }
        else if (_index == 8)
        {
            if (Engine.instance.Equips.Boars.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Boars.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Boars[q]);
                ob.STATS.FACE = q;

                ColorHSV col = new ColorHSV(Random.Range(v1, v2), Random.Range(v1, v2), Random.Range(v1, v2));
                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col2;
                Botnak.SetColor("_FaceColor", col2);
            }

            ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 13);
            return;
        }
        else if (_index == 9)
        {
            if (Engine.instance.Equips.Crabs.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Crabs.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Crabs[q]);
                ob.STATS.FACE = q;

                ColorHSV col = new ColorHSV(Random.Range(v1, v2), Random.Range(v1, v2), Random.Range(v1, v2));
                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col2;
                Botnak.SetColor("_FaceColor", col2);
            }

            ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 14);
            return;
        }
        else if (_index == 10)
        {
            if (Engine.instance.Equips.Oyster.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Oyster.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Oyster[q]);
                ob.STATS.FACE = q;

                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col2;
                Botnak.SetColor("_FaceColor", col2);
            }

            ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 14);
            return;
        }
        else if (_index == 11)
        {
            if (Engine.instance.Equips.Crate.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Crate.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Crate[q]);
                ob.STATS.FACE = q;

                ColorHSV col = new ColorHSV(Random.Range(v1, v2), Random.Range(v1, v2), Random.Range(v1, v2));
                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col2;
                Botnak.SetColor("_FaceColor", col2);
            }

            ob.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 14);
            return;
        }
        else if (_index == 1)
        {
            if (Engine.instance.Equips.Face.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Face_Tribe.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Face_Tribe[q]);
                ob.STATS.FACE = q;

                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col2;
                Botnak.SetColor("_FaceColor", col2);
            }
        }
        else if (_index == 14)
        {
            if (Engine.instance.Equips.Face.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Face_Tribe.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Face_Tribe[q]);
                ob.STATS.FACE = q;

                Color col3 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col3 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col3;
                Botnak.SetColor("_FaceColor", col3);
            }
        }
        else if (_index == 21)
        {
            if (Engine.instance.Equips.Face.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Face_Tribe.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Face_Tribe[q]);
                ob.STATS.FACE = q;

                Color col3 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col3 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col3;
                Botnak.SetColor("_FaceColor", col3);
            }
        }
        else if (_index == 12)
        {
            if (Engine.instance.Equips.Face_Female.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Face_Female.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Face_Female[q]);
                ob.STATS.FACE = q;

                Color col = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col;
                Botnak.SetColor("_FaceColor", col);
            }
        }
        else
        {
            if (Engine.instance.Equips.Face.Count > 0)
            {
                int q = Random.Range(0, Engine.instance.Equips.Face.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    q = ob.STATS.FACE;
                }

                Botnak.SetTexture("_Face", Engine.instance.Equips.Face[q]);
                ob.STATS.FACE = q;

                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_FACE;
                }

                ob.STATS.COLOR_FACE = col2;
                Botnak.SetColor("_FaceColor", col2);
            }
        }

        // Second stage for the kinds that did not return. Kind 4 gets skeleton hair, kind 12
        // female hair, kinds 14 and 21 no hair, and the rest the general hair list with a random
        // hue.
        if (_index == 4)
        {
            if (Engine.instance.Equips.Hair_Skeleton.Count > 0)
            {
                int asd = Random.Range(0, Engine.instance.Equips.Hair_Skeleton.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    asd = ob.STATS.HAIR;
                }

                Botnak.SetTexture("_Hair", Engine.instance.Equips.Hair_Skeleton[asd]);
                ob.STATS.HAIR = asd;

                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_HAIR;
                }

                ob.STATS.COLOR_HAIR = col2;
                Botnak.SetColor("_HairColor", col2);
            }
        }
        else if (_index == 12)
        {
            if (Engine.instance.Equips.Hair_Female.Count > 0)
            {
                int asd = Random.Range(0, Engine.instance.Equips.Hair_Female.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    asd = ob.STATS.HAIR;
                }

                Botnak.SetTexture("_Hair", Engine.instance.Equips.Hair_Female[asd]);
                ob.STATS.HAIR = asd;
                Color col2 = Color.white;

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col2 = ob.STATS.COLOR_HAIR;
                }

                ob.STATS.COLOR_HAIR = col2;
                Botnak.SetColor("_HairColor", col2);
            }
        }
        else if (_index != 14 && _index != 21)
        {
            if (Engine.instance.Equips.Hair.Count > 0)
            {
                int asd = Random.Range(0, Engine.instance.Equips.Hair.Count);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    asd = ob.STATS.HAIR;
                }

                Botnak.SetTexture("_Hair", Engine.instance.Equips.Hair[asd]);
                ob.STATS.HAIR = asd;

                Color col = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);

                if (!randomize)// GENERATOR - This should be false for generated defaults only
                {
                    col = ob.STATS.COLOR_HAIR;
                }

                ob.STATS.COLOR_HAIR = col;
                Botnak.SetColor("_HairColor", col);
            }
        }

        // Shirt, jacket and accessory follow the same pick-or-restore pattern, each with its own
        // random hue.
        if (Engine.instance.Equips.Shirt.Count > 0)
        {
            int choice = Random.Range(0, Engine.instance.Equips.Shirt.Count);

            if (!randomize)// GENERATOR - This should be false for generated defaults only
            {
                choice = ob.STATS.SHIRT;
            }

            Botnak.SetTexture("_Shirt", Engine.instance.Equips.Shirt[choice]);
            ob.STATS.SHIRT = choice;

            Color col = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);

            if (!randomize)// GENERATOR - This should be false for generated defaults only
            {
                col = ob.STATS.COLOR_SHIRT;
            }

            ob.STATS.COLOR_SHIRT = col;
            Botnak.SetColor("_ShirtColor", col);
        }

        if (Engine.instance.Equips.Jacket.Count > 0)
        {
            int choice = Random.Range(0, Engine.instance.Equips.Jacket.Count);

            if (!randomize)// GENERATOR - This should be false for generated defaults only
            {
                choice = ob.STATS.JACKET;
            }

            Botnak.SetTexture("_Jacket", Engine.instance.Equips.Jacket[choice]);
            ob.STATS.JACKET = choice;

            Color col = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);

            if (!randomize)// GENERATOR - This should be false for generated defaults only
            {
                col = ob.STATS.COLOR_JACKET;
            }

            ob.STATS.COLOR_JACKET = col;
            Botnak.SetColor("_JacketColor", col);
        }

        if (Engine.instance.Equips.Acc1.Count > 0)
        {
            int choice = Random.Range(0, Engine.instance.Equips.Acc1.Count);

            if (!randomize)// GENERATOR - This should be false for generated defaults only
            {
                choice = ob.STATS.ACC1;
            }

            Botnak.SetTexture("_Acc", Engine.instance.Equips.Acc1[choice]);
            ob.STATS.ACC1 = choice;

            Color col = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);

            if (!randomize)// GENERATOR - This should be false for generated defaults only
            {
                col = ob.STATS.COLOR_ACC1;
            }

            ob.STATS.COLOR_ACC1 = col;
            Botnak.SetColor("_AccColor", col);
        }

        if (Engine.instance.Equips.Acc2.Count > 0)
        {
        }

        // The weapon skin is set only when EQUIP1 is a real ITEMS index. At -1 the weapon texture
        // is left as it was.
        if (Engine.instance.Equips.Weapons.Count > 0)
        {
            if (ob.STATS.EQUIP1 < Engine.instance.Equips.ITEMS.Count && ob.STATS.EQUIP1 != -1)
            {
                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);
            }
        }
    }

    /// <summary>
    /// Paints a random blood overlay on the body's "Sprite" child and records the choice in ACC2.
    /// Does nothing when the Blood list is empty. Both KillPirate paths call it.
    /// </summary>
    private void ApplyBlood(Pirate ob)
    {
        Material Botnak = ob.prefab.transform.FindChild("Sprite").gameObject.GetComponentInChildren<Renderer>().material;

        if (Engine.instance.Equips.Blood.Count > 0)
        {
            int bb2 = Random.Range(0, Engine.instance.Equips.Blood.Count);
            Botnak.SetTexture("_Acc2", Engine.instance.Equips.Blood[bb2]);
            Botnak.SetColor("_AccColor2", Color.white);
            ob.STATS.ACC2 = bb2;
        }
    }

    /// <summary>
    /// Swaps the held weapon's texture to the ranged item's skin and sets Ranged. This happens only
    /// when the ranged cooldown has passed, EQUIP2 is a valid ITEMS index and the weapon rotation
    /// tween is not enabled.
    /// </summary>
    internal void SwitchToPistol(Pirate ob)
    {
        if (ob.STATS.RangedAttackDelay < Time.time && ob.STATS.EQUIP2 != -1 && ob.STATS.EQUIP2 < Engine.instance.Equips.ITEMS.Count && !ob.WeaponRotTween.enabled)
        {
            Material weapon = ob.Weapon.GetComponent<Renderer>().material;

            if (Engine.instance.Equips.RangedWeapons.Count > 0)
            {
                //CHANGE RANGED TEXTURE
                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP2].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);

                ob.STATS.Ranged = true;
            }
        }
    }

    /// <summary>
    /// Same swap without the cooldown and tween conditions.
    /// </summary>
    internal void SwitchToPistol(Pirate ob, bool instant)
    {
        if (ob.STATS.EQUIP2 != -1 && ob.STATS.EQUIP2 < Engine.instance.Equips.ITEMS.Count)
        {
            Material weapon = ob.Weapon.GetComponent<Renderer>().material;

            if (Engine.instance.Equips.RangedWeapons.Count > 0)
            {
                //CHANGE RANGED TEXTURE
                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP2].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);

                ob.STATS.Ranged = true;
            }
        }
    }

    /// <summary>
    /// Switches to melee while the ranged weapon is still reloading, that is, while
    /// RangedAttackDelay lies in the future. It needs a valid EQUIP1 and an idle rotation tween.
    /// Together with SwitchToPistol it alternates weapons around the reload.
    /// </summary>
    internal void SwitchToMelee(Pirate ob)
    {
        if (ob.STATS.RangedAttackDelay > Time.time && ob.STATS.EQUIP1 != -1 && ob.STATS.EQUIP1 < Engine.instance.Equips.ITEMS.Count && !ob.WeaponRotTween.enabled)
        {
            Material weapon = ob.Weapon.GetComponent<Renderer>().material;

            if (Engine.instance.Equips.Weapons.Count > 0)
            {
                //CHANGE MELEEE TEXTURE
                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);

                ob.STATS.Ranged = false;
            }
        }
    }

    /// <summary>
    /// Same swap without the reload and tween conditions, still needing a valid EQUIP1.
    /// </summary>
    internal void SwitchToMelee(Pirate ob, bool instant)
    {
        if (ob.STATS.EQUIP1 != -1 && ob.STATS.EQUIP1 < Engine.instance.Equips.ITEMS.Count)
        {
            Material weapon = ob.Weapon.GetComponent<Renderer>().material;

            if (Engine.instance.Equips.Weapons.Count > 0)
            {
                //CHANGE MELEEE TEXTURE
                int ic = Engine.instance.Equips.ITEMS[ob.STATS.EQUIP1].SKIN;
                weapon.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[ic]);

                ob.STATS.Ranged = false;
            }
        }
    }

    /// <summary>
    /// Shows an empty hand by applying the EMPTY texture. Ranged is left unchanged.
    /// </summary>
    internal void SwitchToUnarmed(Pirate ob)
    {
        Material weapon = ob.Weapon.GetComponent<Renderer>().material;
        weapon.SetTexture("_MainTex", Engine.instance.Equips.EMPTY);
    }

    /// <summary>
    /// Fires a grapple from crew index pirate toward loc and hangs the pirate on it, and
    /// ProcessHook then moves the pirate along it each tick. Nothing happens if loc is zero, the
    /// pirate is in its 1 s shot cooldown, or it is already hooked. The pirate is read both from
    /// this Crew and from Engine.instance.OurShipDATA.Crew, so the index must be valid in both.
    /// </summary>
    internal void ShootHookAndGo(int pirate, Vector3 loc)
    {
        if (loc != Vector3.zero)
        {
            if (Engine.instance.OurShipDATA.Crew[pirate].STATS.GrappleShootDelay < Time.time && Engine.instance.OurShipDATA.Crew[pirate].STATS.OnHook == null)
            {
                // Breaks off any conversation. The partner's side is cleared too if it points back
                // at this pirate.
                if (Crew[pirate].STATS.talk_target != -1)
                {
                    if (Crew[Crew[pirate].STATS.talk_target].STATS.talk_target == pirate)
                    {
                        Crew[Crew[pirate].STATS.talk_target].STATS.talk_target = -1;
                    }

                    Crew[pirate].STATS.talk_target = -1;
                }

                // The grapple starts 0.05 above the pirate and is aimed 0.84 below loc.
                Vector3 pos2 = Engine.instance.OurShipDATA.Crew[pirate].prefab.transform.position + new Vector3(0f, .05f, 0f);
                GameObject grap = Instantiate(Engine.instance.Graple) as GameObject;
                grap.transform.position = pos2;
                Engine.instance.OtherEffect(grap.transform.position, 0);

                if (ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1)
                {
                    grap.transform.LookAt(loc + new Vector3(0f, -.84f, 0f));
                }
                else
                {
                    grap.transform.LookAt(loc + new Vector3(0f, -.84f, 0f));
                }

                Engine.instance.ShakeMainCamera(new Vector3(.4f, 0f, 0f));

                // A forward push of 35 sends the grapple along its aim. It is parented to our ship
                // so it moves with it.
                grap.transform.rigidbody.AddForce(grap.transform.forward * 35f);
                grap.transform.parent = Engine.instance.OurShipDATA.transform;

                // A target left of the pirate counts as a hook back toward our ship.
                if (loc.x < Crew[pirate].prefab.transform.position.x)
                {
                    grap.GetComponent<Grapple>().TO_OUR_SHIP = true;
                }
                else
                {
                    grap.GetComponent<Grapple>().TO_OUR_SHIP = false;
                }

                grap.GetComponent<Grapple>().tarzanlike = false;

                SFX.instance.PlaySound2("grapple_shoot", false, Vector3.zero, Random.Range(0.8f, 1.2f));

                // Registered with the engine and set to drag the pirate's prefab.
                Engine.instance.Grapples.Add(grap.GetComponent<Grapple>());
                grap.GetComponent<Grapple>().dragwith = Engine.instance.OurShipDATA.Crew[pirate].prefab;

                Engine.instance.OurShipDATA.Crew[pirate].STATS.OnHook = grap.GetComponent<Grapple>();

                // Outbound hooks start at stage 0.2, so ProcessHook skips the walk to the hook
                // start. Hooks toward our ship start at 0 and walk there first if the pirate is
                // more than 3 units away.
                if (!grap.GetComponent<Grapple>().TO_OUR_SHIP)
                {
                    Engine.instance.OurShipDATA.Crew[pirate].STATS.HookStage = 0.2f;
                }
                else
                {
                    Engine.instance.OurShipDATA.Crew[pirate].STATS.HookStage = 0f;
                }

                // Sets a 1 s cooldown before the next shot and drops the current path and the
                // order to attack the player ship.
                Engine.instance.OurShipDATA.Crew[pirate].STATS.GrappleShootDelay = Time.time + 1f;

                Engine.instance.OurShipDATA.Crew[pirate].path = null;
                Engine.instance.OurShipDATA.Crew[pirate].attackplayership = false;
            }
        }
    }

    /// <summary>
    /// Per-tick grapple step for crew index i. While hooked (and the hook is not tarzanlike), the
    /// pirate either walks to the hook's start or slides along the line by HookStage, then lands on
    /// our ship or the island. HookStage grows 0.005 per tick and the pirate lands at 0.87. From 0
    /// that takes about 174 ticks (about 3.5 s at a 0.02 s step); from 0.2 it takes about 134.
    /// </summary>
    private void ProcessHook(int i)
    {
        if (Crew[i].STATS.OnHook != null)
        {
            if (!Crew[i].STATS.OnHook.tarzanlike)
            {
                // A hook at stage 0 first brings the pirate within 3 units of the hook's start. An
                // outbound hook at 0.2 skips this.
                if (Vector3.Distance(Crew[i].STATS.OnHook.START, Crew[i].prefab.transform.position) > 3f && Crew[i].STATS.HookStage == 0f)
                {
                    Crew[i].GOTO(Crew[i].STATS.OnHook.START);
                }
                else
                {
                    if (Crew[i].STATS.OnHook.TO_OUR_SHIP)
                    {
                        Crew[i].MakeClimb(false);
                    }
                    else
                    {
                        Crew[i].MakeClimb(true);
                    }

                    // On island index 0, a team 0 climber makes the first team 1 member hostile.
                    // For each faction keyword found in last_ship_name, that relation drops by 1.
                    // This test runs again on every climbing tick.
                    if (IslandGenerator.instance.index == 0 && Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
                    {
                        for (int j = 0; j < Engine.instance.OurShipDATA.Crew.size; j++)
                        {
                            if (Engine.instance.OurShipDATA.Crew[j].STATS.TEAM == 1)
                            {
                                if (ShipLibrary.instance.last_ship_name.Contains("Dynasty"))
                                {
                                    STATE.instance.Relation_Dynasty -= 1;
                                    Debug.Log("派系很愤怒 -> 王朝 -> " + STATE.instance.Relation_Dynasty);
                                }

                                if (ShipLibrary.instance.last_ship_name.Contains("Order"))
                                {
                                    STATE.instance.Relation_Order -= 1;
                                    Debug.Log("派系很愤怒 -> 教团 -> " + STATE.instance.Relation_Order);
                                }

                                if (ShipLibrary.instance.last_ship_name.Contains("Empire"))
                                {
                                    STATE.instance.Relation_Empire -= 1;
                                    Debug.Log("派系很愤怒 -> 帝国 -> " + STATE.instance.Relation_Empire);
                                }

                                if (ShipLibrary.instance.last_ship_name.Contains("Republic"))
                                {
                                    STATE.instance.Relation_Republic -= 1;
                                    Debug.Log("派系很愤怒 -> 共和国 -> " + STATE.instance.Relation_Republic);
                                }

                                Engine.instance.OurShipDATA.Crew[j].MakeHostile(true);

                                break;
                            }
                        }
                    }

                    // Gravity is off while sliding because the position is set directly, lerped
                    // between the hook's start and the grapple.
                    Crew[i].prefab.transform.rigidbody.useGravity = false;
                    Crew[i].prefab.transform.position = Vector3.Lerp(Crew[i].STATS.OnHook.START, Crew[i].STATS.OnHook.transform.position, Crew[i].STATS.HookStage);

                    Crew[i].STATS.HookStage += 0.005f;
                    // The pirate lands short of the grapple, at stage 0.87. Physics comes back, a
                    // 1.5 s grace period is set, and the pirate is dropped at the near edge of the
                    // destination.
                    if (Crew[i].STATS.HookStage >= 0.87f)
                    {
                        Crew[i].GrappleToIsland = 0f;
                        Crew[i].graceperiod = Time.time + 1.5f;
                        Crew[i].STATS.OnHook.dragwith = null;
                        Crew[i].prefab.rigidbody.drag = 0;
                        Crew[i].prefab.rigidbody.angularDrag = 0.05f;
                        Crew[i].prefab.rigidbody.useGravity = true;
                        Crew[i].STATE = "IDLE";

                        if (Crew[i].STATS.OnHook.TO_OUR_SHIP)
                        {
                            Crew[i].prefab.transform.position = ShipCenter(1f) + new Vector3(-.5f, .5f, 0f);
                            Crew[i].prefab.transform.parent = Engine.instance.OurShipDATA.transform;
                            // The pirate then walks into the deck, 30% to 70% of the way along it.
                            // Island landings instead head 10% to 30% into the island.
                            Crew[i].GOTO(ShipCenter(Random.Range(0.3f, 0.7f)));
                        }
                        else
                        {
                            Crew[i].prefab.transform.position = IslandCenter(0f) + new Vector3(.5f, .5f, 0f);
                            Crew[i].prefab.transform.parent = null;
                            Crew[i].GOTO(IslandCenter(Random.Range(0.1f, 0.3f)));
                        }

                        // Clearing OnHook last ends ProcessHook's work for this pirate and lets
                        // ShootHookAndGo fire again.
                        Crew[i].STATS.OnHook = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the ship on each physics tick, in this order: gold label, sinking, a tile rescan every
    /// 0.1 s with the looping ship sound, each pirate's Update with selection and hooking, the
    /// character card, and finally the camera pan.
    /// </summary>
    private void FixedUpdate()
    {
        // The label text is written every tick. Comparing it with lastgold makes the pop and color
        // tweens play once per change, not every tick.
        STATE.instance.ui_golddisplay.text = GOLD.ToString();

        if (STATE.instance.ui_golddisplay.text != lastgold)
        {
            lastgold = STATE.instance.ui_golddisplay.text;
            STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Reset();
            STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Play(true);
            STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Reset();
            STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Play(true);
        }

        if (ship_sink)
        {
            // Eases 0.07% of the remaining gap per tick. For example, from y 0 the first step is
            // −0.014.
            Engine.instance.OurShipDATA.transform.localPosition = new Vector3(Engine.instance.OurShipDATA.transform.localPosition.x, Mathf.Lerp(Engine.instance.OurShipDATA.transform.localPosition.y, -20f, 0.0007f), Engine.instance.OurShipDATA.transform.localPosition.z);
        }

        if (updatedelay < Time.time)
        {
            // Rescans the tiles. The ship sound loops only while at least one tile exists, and
            // stops when none remain.
            ShipItems = GetComponentsInChildren<ShipItemData>();

            if (ShipItems == null)
            {
                ShipItems = new ShipItemData[0];

                if (SFX.instance.IsPlaying("ship"))
                {
                    SFX.instance.StopClip("ship");
                }
            }
            else if (ShipItems.Length == 0)
            {
                if (SFX.instance.IsPlaying("ship"))
                {
                    SFX.instance.StopClip("ship");
                }
            }
            else
            {
                if (!SFX.instance.IsPlaying("ship"))
                {
                    SFX.instance.PlaySound("ship", true, transform.position);
                }
            }

            updatedelay = Time.time + 0.1f;
        }

        // Set by the first pirate whose Update reports selection. Later pirates still update but
        // no longer take part in selection.
        bool thereisacharselected = false;
        for (int i = 0; i < Crew.size; i++)
        {
            if (Crew[i] != null)
            {
                bool selected = Crew[i].Update();
                if (thereisacharselected == false)
                {
                    thereisacharselected = selected;
                    // Opens the character sheet for i in two cases. Either nothing is selected and
                    // i is a non-animal team 0 pirate in GROUP 10. Or i reports selection while
                    // the right mouse button is held, is not already selected, and meets the same
                    // team, animal and group rules.
                    if (Crew[i] != null && ((Crew[i].STATS.TEAM == 0 && Crew[i].STATS.ANIMAL == 0 && Crew[i].STATS.GROUP == 10 && Engine.instance.selected_pirate == -1) || (Engine.instance.selected_pirate != i && selected && Input.GetMouseButton(1) && Engine.instance.selected_pirate != i && Crew[i].STATS.TEAM == 0 && Crew[i].STATS.ANIMAL == 0 && Engine.instance.OurShipDATA.Crew[i].STATS.GROUP == 10)))
                    {
                        Engine.instance.CharSheet.GetComponent<TweenPosition>().Reset();
                        Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
                        Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(true);
                        Engine.instance.selected_pirate = i;
                    }
                }

                // Only non-animals are checked for pending grapple orders and moved along active
                // hooks.
                if (Crew[i] != null && Crew[i].STATS.ANIMAL == 0)
                {
                    CanHookFromShip(i);
                    ProcessHook(i);
                }
            }
        }

        // When no pirate reports selection, both hover overlays are disabled and parked far away.
        if (!thereisacharselected)
        {
            Engine.instance.CharOverlay.enabled = false;
            Engine.instance.CharOverlay.transform.position = new Vector3(1000f, 1000f, 1000f);
            Engine.instance.CharOverlay2.enabled = false;
            Engine.instance.CharOverlay2.transform.position = new Vector3(1000f, 1000f, 1000f);
        }

        // The card refreshes every tick for the selected index, as long as that index is still
        // inside Crew and no menu is open.
        if (Engine.instance.selected_pirate != -1 && !Simulation.instance.menu)
        {
            if (Engine.instance.selected_pirate < Crew.size)
            {
                ShowFullCharCard(Engine.instance.selected_pirate);
            }
        }

        STATE.instance.PanCamera(false);
    }

    /// <summary>
    /// Carries out a grapple order set by GrappleToPlayerShip while its GrappleToIsland deadline
    /// runs. If a ray from 100 above the pirate hits the village layer, the pirate stands over the
    /// island. Then, within 2.2 in x and 4.2 in y of the island edge, it is snapped there and fires
    /// toward ShipEnd. Otherwise, once within 1.6 in x and 4.2 in y of its stored
    /// GRAPPLESHOOTLOCATION, it fires toward the island. Either way the deadline is cleared so the
    /// order fires only once.
    /// </summary>
    private void CanHookFromShip(int i)
    {
        if (Crew[i].GrappleToIsland != 0f && Crew[i].GrappleToIsland > Time.time)
        {
            RaycastHit hit;

            if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position + new Vector3(0, 100f, 0f), -Vector3.up, out hit, 200f, Engine.instance.villagelayermask))
            {
                Vector3 coords = IslandCenter(0.01f);

                if (Mathf.Abs(coords.x - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x) < 2.2f)
                {
                    if (Mathf.Abs(coords.y - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y) < 4.2f)
                    {
                        Crew[i].prefab.transform.position = coords;
                        Engine.instance.OurShipDATA.ShootHookAndGo(i, Engine.instance.OurShipDATA.ShipEnd());
                        Crew[i].GrappleToIsland = 0f;
                    }
                }
            }
            else
            {
                Vector3 coords = Engine.instance.OurShipDATA.IslandCenter(0.01f);

                if (coords != Vector3.zero)
                {
                    if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].GRAPPLESHOOTLOCATION.x - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x) < 1.6f)
                    {
                        if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].GRAPPLESHOOTLOCATION.y - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y) < 4.2f)
                        {
                            Crew[i].GrappleToIsland = 0f;
                            Engine.instance.OurShipDATA.ShootHookAndGo(i, coords);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills the character sheet for Crew[ind]. Each bar's x scale is a ratio times 4, so a full
    /// bar is 4 wide. The level and life bars ease 10% toward their target per call, so they
    /// animate across FixedUpdate ticks. The command buttons are then relabeled for the pirate's
    /// GROUP.
    /// </summary>
    internal void ShowFullCharCard(int ind)
    {
        CharSheet CS = Engine.instance.CharSheet.GetComponent<CharSheet>();

        Pirate Piraatti = Crew[ind];

        // Morale is clamped to its max first, so the bar and percentage never show more than 100%.
        if (Piraatti.STATS.MORALE_MAX < Piraatti.STATS.MORALE)
        {
            Piraatti.STATS.MORALE = Piraatti.STATS.MORALE_MAX;
        }

        // Example: 500 hunger of a 1000 cap scales the hunger bar to 2.
        CS.Hunger.transform.localScale = new Vector3(((Piraatti.STATS.HUNGER / Piraatti.STATS.HUNGER_MAX) * 4f), CS.Hunger.transform.localScale.y, CS.Hunger.transform.localScale.z);
        CS.Morale.transform.localScale = new Vector3(((Piraatti.STATS.MORALE / Piraatti.STATS.MORALE_MAX) * 4f), CS.Morale.transform.localScale.y, CS.Morale.transform.localScale.z);

        // XP needed for the next level is AGE·(BASE_XP + 10·AGE). At AGE 3 and BASE_XP 150 that is
        // 540, so 270 XP fills half the bar.
        float craxp = (Piraatti.STATS.AGE) * (Piraatti.STATS.BASE_XP + Piraatti.STATS.AGE * 10);
        CS.STAT_SPRITE_LEVEL.transform.localScale = new Vector3(Mathf.Lerp(CS.STAT_SPRITE_LEVEL.transform.localScale.x, ((Piraatti.STATS.XP / craxp) * 4f), 0.1f), CS.Morale.transform.localScale.y, CS.Morale.transform.localScale.z);
        CS.STAT_TEXT_LEVEL.text = Piraatti.STATS.AGE + "";

        // The salary bar is full at 1000. The stat bars are full at
        // Engine.instance.max_skillpoints.
        CS.STAT_SPRITE_SALARY.transform.localScale = new Vector3(((Piraatti.STATS.SALARY / 1000f) * 4f), CS.Morale.transform.localScale.y, CS.Morale.transform.localScale.z);
        CS.STAT_TEXT_SALARY.text = Piraatti.STATS.SALARY.ToString();

        CS.STAT_SPRITE_STR.transform.localScale = new Vector3(((Piraatti.STATS.STR / Engine.instance.max_skillpoints) * 4f), CS.Morale.transform.localScale.y, CS.Morale.transform.localScale.z);
        CS.STAT_TEXT_STR.text = Piraatti.STATS.STR.ToString();

        CS.STAT_SPRITE_VIT.transform.localScale = new Vector3(((Piraatti.STATS.VIT / Engine.instance.max_skillpoints) * 4f), CS.Morale.transform.localScale.y, CS.Morale.transform.localScale.z);
        CS.STAT_TEXT_VIT.text = Piraatti.STATS.VIT.ToString();

        CS.STAT_SPRITE_INT.transform.localScale = new Vector3(((Piraatti.STATS.INT / Engine.instance.max_skillpoints) * 4f), CS.Morale.transform.localScale.y, CS.Morale.transform.localScale.z);
        CS.STAT_TEXT_INT.text = Piraatti.STATS.INT.ToString();

        CS.STAT_SPRITE_AGI.transform.localScale = new Vector3(((Piraatti.STATS.AGI / Engine.instance.max_skillpoints) * 4f), CS.Morale.transform.localScale.y, CS.Morale.transform.localScale.z);
        CS.STAT_TEXT_AGI.text = Piraatti.STATS.AGI.ToString();

        CS.STAT_SPRITE_DEX.transform.localScale = new Vector3(((Piraatti.STATS.DEX / Engine.instance.max_skillpoints) * 4f), CS.Morale.transform.localScale.y, CS.Morale.transform.localScale.z);
        CS.STAT_TEXT_DEX.text = Piraatti.STATS.DEX.ToString();

        CS.STAT_SPRITE_LUCK.transform.localScale = new Vector3(((Piraatti.STATS.LUCK / Engine.instance.max_skillpoints) * 4f), CS.Morale.transform.localScale.y, CS.Morale.transform.localScale.z);
        CS.STAT_TEXT_LUCK.text = Piraatti.STATS.LUCK.ToString();

        // The life bar eases toward LIFE/LIFE_MAX × 4. The text shows LIFE truncated, and the
        // morale and hunger percentages are truncated too.
        CS.STAT_SPRITE_LIFE.transform.localScale = new Vector3(Mathf.Lerp(CS.STAT_SPRITE_LIFE.transform.localScale.x, ((Piraatti.STATS.LIFE / Piraatti.STATS.LIFE_MAX) * 4f), 0.1f), CS.Morale.transform.localScale.y, CS.Morale.transform.localScale.z);
        CS.STAT_TEXT_LIFE.text = ((int)Piraatti.STATS.LIFE).ToString();

        CS.STAT_TEXT_MORALE.text = ((int)((Piraatti.STATS.MORALE / Piraatti.STATS.MORALE_MAX) * 100)) + "%";
        CS.STAT_TEXT_HUNGER.text = ((int)((Piraatti.STATS.HUNGER / Piraatti.STATS.HUNGER_MAX) * 100)) + "%";

        // EQUIP1 is read without a -1 check, so the shown pirate must hold a melee item. An EQUIP2
        // of -1 shows "-".
        CS.Equip1.text = Engine.instance.Equips.ITEMS[Piraatti.STATS.EQUIP1].WEAPON_NAME;

        if (Piraatti.STATS.EQUIP2 == -1)
        {
            CS.Equip2.text = "-";
        }
        else
        {
            CS.Equip2.text = Engine.instance.Equips.ITEMS[Piraatti.STATS.EQUIP2].WEAPON_NAME;
        }

        CS.Equip3.text = Piraatti.STATS.ABILITY1;
        CS.Equip4.text = Piraatti.STATS.ABILITY2;

        CS.Nimi.text = Piraatti.name;
        CS.AgeSalary.text = "[FFffff]" + Piraatti.STATS.KILLS + "[-]" + " 击杀";

        // Every button is reset to "-" with parent name "null". Slot 0 then becomes the grapple,
        // and slots 1 and 2 depend on GROUP. The parent object's name holds the command key, so a
        // label and its key must be changed together. Commands needs at least three entries.
        for (int i = 0; i < UICommands.instance.Commands.Count; i++)
        {
            UICommands.instance.Commands[i].text = "-";
            UICommands.instance.Commands[i].transform.parent.name = "null";
        }

        UICommands.instance.Commands[0].text = "抓钩";
        UICommands.instance.Commands[0].transform.parent.name = "grapple";

        if (Piraatti.STATS.GROUP == 8)
        {
            UICommands.instance.Commands[1].text = "航行";
            UICommands.instance.Commands[1].transform.parent.name = "sail";
            UICommands.instance.Commands[2].text = "Speech";
            UICommands.instance.Commands[2].transform.parent.name = "speech";
        }

        if (Piraatti.STATS.GROUP == 7)
        {
            UICommands.instance.Commands[1].text = "大炮操作";
            UICommands.instance.Commands[1].transform.parent.name = "cannons";
            UICommands.instance.Commands[2].text = "Speech";
            UICommands.instance.Commands[2].transform.parent.name = "speech";
        }

        if (Piraatti.STATS.GROUP == 2)
        {
            UICommands.instance.Commands[1].text = "保护";
            UICommands.instance.Commands[1].transform.parent.name = "protect";
            UICommands.instance.Commands[2].text = "打开箱子";
            UICommands.instance.Commands[2].transform.parent.name = "chest";
        }

        if (Piraatti.STATS.GROUP == 3)
        {
            UICommands.instance.Commands[1].text = "烹饪";
            UICommands.instance.Commands[1].transform.parent.name = "cook";
            UICommands.instance.Commands[2].text = "急救";
            UICommands.instance.Commands[2].transform.parent.name = "first_aid";
        }

        if (Piraatti.STATS.GROUP == 5)
        {
            UICommands.instance.Commands[1].text = "捕鱼";
            UICommands.instance.Commands[1].transform.parent.name = "fish";
            UICommands.instance.Commands[2].text = "驯服动物";
            UICommands.instance.Commands[2].transform.parent.name = "tame";
        }

        if (Piraatti.STATS.GROUP == 4)
        {
            UICommands.instance.Commands[1].text = "修理";
            UICommands.instance.Commands[1].transform.parent.name = "repair";
            UICommands.instance.Commands[2].text = "急救";
            UICommands.instance.Commands[2].transform.parent.name = "first_aid";
        }

        if (Piraatti.STATS.GROUP == 5)
        {
            UICommands.instance.Commands[1].text = "捕鱼";
            UICommands.instance.Commands[1].transform.parent.name = "fish";
            UICommands.instance.Commands[2].text = "驯服动物";
            UICommands.instance.Commands[2].transform.parent.name = "tame";
        }

        if (Piraatti.STATS.GROUP == 6)
        {
            UICommands.instance.Commands[1].text = "擦洗地板";
            UICommands.instance.Commands[1].transform.parent.name = "mop";
        }
    }

    /// <summary>
    /// Creates Cannons[index] at fire_location. With a target, the shot is launched on the path
    /// from GetTrajectoryVelocity (lob 0.55, flight time _time) and returned. Without a target it
    /// blasts on the spot through DamageHull, is destroyed, and null is returned. Kind 4 always
    /// blasts at the target.
    /// </summary>
    internal GameObject SpawnCannon(Vector3 fire_location, Vector3 target_location, bool effect, int index, float _time)
    {
        if (effect)
        {
            Engine.instance.ShakeMainCamera(new Vector3(.8f, 0f, 0f));
            Engine.instance.OtherEffect(fire_location + new Vector3(0, 0f, 1f), 9);
        }

        GameObject exp = Instantiate(Engine.instance.Cannons[index]) as GameObject;
        exp.transform.position = fire_location;

        // Kind 4 appears at the target, and clearing target_location sends it to the on-the-spot
        // blast below.
        if (index == 4)
        {
            exp.transform.position = target_location;
            target_location = Vector3.zero;
        }

        if (target_location != Vector3.zero)
        {
            // A flight time of exactly 4.5 leaves the collider as the prefab set it. Any other
            // flight time enables it.
            if (_time != 4.5f)
            {
                if (exp.collider != null)
                {
                    exp.collider.enabled = true;
                }
            }

            exp.rigidbody.AddForce(GetTrajectoryVelocity(fire_location, target_location, 0.55f, Physics.gravity, _time));

            return exp;
        }

        if (index == 4)
        {
            // Integer ranges exclude their max: kind 4 deals 5 to 9 within 1.5, and other kinds 10
            // to 13 within 3.
            DamageHull(exp, 1.5f, Random.Range(5, 10));
            Engine.instance.OtherEffect(exp.transform.position, 59);
            Engine.instance.OtherEffect(exp.transform.position, 2);
            Engine.instance.ShakeMainCamera(new Vector3(1.5f, 0f, 0f));
            SFX.instance.PlaySound2("explosion", false, Vector3.zero, Random.Range(0.8f, 1.4f));
        }
        else
        {
            DamageHull(exp, 3f, Random.Range(10, 14));
            Engine.instance.OtherEffect(exp.transform.position, 27);
            Engine.instance.OtherEffect(exp.transform.position, 2);
            Engine.instance.ShakeMainCamera(new Vector3(1.5f, 0f, 0f));
            SFX.instance.PlaySound2("explosion", false, Vector3.zero, Random.Range(0.8f, 1.4f));
        }

        Destroy(exp);

        return null;
    }

    /// <summary>
    /// Launches a Cannons[2] projectile from fire_location toward a point 0.9 below
    /// target_location, using lob a and flight time b. The name, damage, knock and team are packed
    /// into the object's name, separated by underscores, for example "X_8_4_0". The material is
    /// copied, so the caller may destroy its own copy right after.
    /// </summary>
    internal void SpawnProjectile(int _team, string _name, bool rotate, int dmg, int knok, Vector3 fire_location, Vector3 target_location, Material ma, float a, float b)
    {
        GameObject exp = Instantiate(Engine.instance.Cannons[2]) as GameObject;
        exp.name = _name + "_" + dmg + "_" + knok + "_" + _team;

        if (rotate)
        {
            exp.GetComponent<ProjectileCollider>().rotate = true;
        }

        exp.transform.position = fire_location;
        exp.transform.GetChild(0).renderer.material = Instantiate(ma) as Material;
        exp.rigidbody.AddForce(GetTrajectoryVelocity(fire_location, target_location + new Vector3(0, -.9f, 0), a, Physics.gravity, b));
    }

    /// <summary>
    /// Places a new pirate on the deck using downward rays from 70 above. The first sweep runs
    /// across x offsets from +50 down to −49 and keeps its last hit, the leftmost point. The pirate
    /// goes 0.5 above the surface there, at depth −2 plus 1/1000 per pirate already aboard (−1.997
    /// for the fourth). With no hit at all, x falls back to 0.
    /// </summary>
    private void Spawn(GameObject ob, int piratesalreadyonboard)
    {
        RaycastHit hit;

        Vector3 dr = Vector3.zero;
        Vector3 dr2 = Vector3.zero;

        for (int i = -50; i < 50; i++)
        {
            if (Physics.Raycast(transform.position + new Vector3(-i, 70f, 0f), -Vector3.up, out hit, 100f))
            {
                dr = hit.point;
            }
        }

        for (int i = -50; i < 50; i++)
        {
            if (Physics.Raycast(transform.position + new Vector3(+i, 70f, 0f), -Vector3.up, out hit, 100f))
            {
                dr2 = hit.point;
            }
        }

        float xxx = (dr.x);

        if (Physics.Raycast(new Vector3(xxx, transform.position.y + 70f, transform.position.z), -Vector3.up, out hit, 100f))
        {
            ob.transform.position = new Vector3(xxx, hit.point.y + .5f, -2f + (piratesalreadyonboard / 1000f));
        }
    }

    /// <summary>
    /// Same leftmost-point sweep on the block layer, returning that deck point 0.5 above the
    /// surface at depth −2. Returns zero when the final ray misses.
    /// </summary>
    internal Vector3 ShipCenter()
    {
        RaycastHit hit;

        Vector3 dr = Vector3.zero;
        Vector3 dr2 = Vector3.zero;

        for (int i = -50; i < 50; i++)
        {
            if (Physics.Raycast(transform.position + new Vector3(-i, 70f, 0f), -Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
            {
                dr = hit.point;
            }
        }

        for (int i = -50; i < 50; i++)
        {
            if (Physics.Raycast(transform.position + new Vector3(+i, 70f, 0f), -Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
            {
                dr2 = hit.point;
            }
        }

        float xxx = (dr.x);

        if (Physics.Raycast(new Vector3(xxx, transform.position.y + 70f, transform.position.z), -Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
        {
            return new Vector3(xxx, hit.point.y + .5f, -2f);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Finds the leftmost and rightmost block-layer points over offsets up to ±100 with unlimited
    /// ray length. Returns the deck point at fraction rr between them: ends at x −8 and 12 with rr
    /// 0.3 give x −2. Returns zero when the final ray misses.
    /// </summary>
    internal Vector3 ShipCenter(float rr)
    {
        RaycastHit hit;

        Vector3 dr = Vector3.zero;
        Vector3 dr2 = Vector3.zero;

        for (int i = -100; i < 100; i++)
        {
            if (Physics.Raycast(transform.position + new Vector3(-i, 70f, 0f), -Vector3.up, out hit, float.PositiveInfinity, Engine.instance.blocklayermask))
            {
                dr = hit.point;
            }
        }

        for (int i = -100; i < 100; i++)
        {
            if (Physics.Raycast(transform.position + new Vector3(+i, 70f, 0f), -Vector3.up, out hit, float.PositiveInfinity, Engine.instance.blocklayermask))
            {
                dr2 = hit.point;
            }
        }

        float xxx = Mathf.Lerp(dr.x, dr2.x, rr);

        if (Physics.Raycast(new Vector3(xxx, transform.position.y + 70f, transform.position.z), -Vector3.up, out hit, float.PositiveInfinity, Engine.instance.blocklayermask))
        {
            return new Vector3(xxx, hit.point.y + .5f, -2f);
        }


        return Vector3.zero;
    }

    /// <summary>
    /// Midpoint version (fraction 0.5) with offsets within ±50 and ray length 100. Returns zero on
    /// a miss.
    /// </summary>
    internal Vector3 ShipCenterReal()
    {
        RaycastHit hit;

        Vector3 dr = Vector3.zero;
        Vector3 dr2 = Vector3.zero;

        for (int i = -50; i < 50; i++)
        {
            if (Physics.Raycast(transform.position + new Vector3(-i, 70f, 0f), -Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
            {
                dr = hit.point;
            }
        }

        for (int i = -50; i < 50; i++)
        {
            if (Physics.Raycast(transform.position + new Vector3(+i, 70f, 0f), -Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
            {
                dr2 = hit.point;
            }
        }

        float xxx = Mathf.Lerp(dr.x, dr2.x, 0.5f);

        if (Physics.Raycast(new Vector3(xxx, transform.position.y + 70f, transform.position.z), -Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
        {
            return new Vector3(xxx, hit.point.y + .5f, -2f);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Rightmost deck point within ±50 (fraction 1). Returns zero on a miss, which
    /// GrappleToPlayerShip checks.
    /// </summary>
    internal Vector3 ShipEnd()
    {
        RaycastHit hit;

        Vector3 dr = Vector3.zero;
        Vector3 dr2 = Vector3.zero;

        for (int i = -50; i < 50; i++)
        {
            if (Physics.Raycast(transform.position + new Vector3(-i, 70f, 0f), -Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
            {
                dr = hit.point;
            }
        }

        for (int i = -50; i < 50; i++)
        {
            if (Physics.Raycast(transform.position + new Vector3(+i, 70f, 0f), -Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
            {
                dr2 = hit.point;
            }
        }

        float xxx = Mathf.Lerp(dr.x, dr2.x, 1f);

        if (Physics.Raycast(new Vector3(xxx, transform.position.y + 70f, transform.position.z), -Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
        {
            return new Vector3(xxx, hit.point.y + .5f, -2f);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// The answer comes from the A* node nearest po2 alone: false when it is not walkable, true
    /// otherwise.
    /// </summary>
    public bool CanTravelTo(Vector3 pos, Vector3 po2)
    {
        Pathfinding.NNInfo s = AstarPath.active.GetNearest(po2, Pathfinding.NNConstraint.Default);
        Pathfinding.NNInfo s2 = AstarPath.active.GetNearest(pos, Pathfinding.NNConstraint.Default);

        if (s2.node != null && s.node != null)
        {
            if (!Pathfinding.PathUtilities.IsPathPossible(s.node, s2.node))
            {
            }
        }

        Pathfinding.GraphNode node2 = AstarPath.active.GetNearest(pos).node;
        if (node2.walkable == false)
        {
        }

        Pathfinding.GraphNode node = AstarPath.active.GetNearest(po2).node;
        if (node.walkable == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True when the A* node nearest pos is walkable.
    /// </summary>
    public bool WalkableNode(Vector3 pos)
    {
        Pathfinding.GraphNode node = AstarPath.active.GetNearest(pos).node;

        if (node.walkable == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Island version of ShipCenter: village-layer rays around IslandGenerator's position. The left
    /// sweep covers +50 down to −49 and the right sweep reaches +149. Returns the point 10% of the
    /// way from the left end, or zero when the final ray misses.
    /// </summary>
    internal Vector3 IslandCenter()
    {
        RaycastHit hit;

        Vector3 dr = Vector3.zero;
        Vector3 dr2 = Vector3.zero;

        for (int i = -50; i < 50; i++)
        {
            if (Physics.Raycast(IslandGenerator.instance.transform.position + new Vector3(-i, 70f, 0f), -Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
            {
                dr = hit.point;
            }
        }

        for (int i = -50; i < 150; i++)
        {
            if (Physics.Raycast(IslandGenerator.instance.transform.position + new Vector3(+i, 70f, 0f), -Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
            {
                dr2 = hit.point;
            }
        }

        float xxx = Mathf.Lerp(dr.x, dr2.x, 0.1f);

        if (Physics.Raycast(new Vector3(xxx, IslandGenerator.instance.transform.position.y + 70f, IslandGenerator.instance.transform.position.z), -Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
        {
            return new Vector3(xxx, hit.point.y + .5f, -2f);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Same as IslandCenter(), with the right sweep reaching +249 and fraction r. IslandCenter(0)
    /// is the island's left edge, used both as the hook landing spot and as the grapple target from
    /// the ship.
    /// </summary>
    internal Vector3 IslandCenter(float r)
    {
        RaycastHit hit;

        Vector3 dr = Vector3.zero;
        Vector3 dr2 = Vector3.zero;

        for (int i = -50; i < 50; i++)
        {
            if (Physics.Raycast(IslandGenerator.instance.transform.position + new Vector3(-i, 70f, 0f), -Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
            {
                dr = hit.point;
            }
        }

        for (int i = -50; i < 250; i++)
        {
            if (Physics.Raycast(IslandGenerator.instance.transform.position + new Vector3(+i, 70f, 0f), -Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
            {
                dr2 = hit.point;
            }
        }

        float xxx = Mathf.Lerp(dr.x, dr2.x, r);

        if (Physics.Raycast(new Vector3(xxx, IslandGenerator.instance.transform.position.y + 70f, IslandGenerator.instance.transform.position.z), -Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
        {
            return new Vector3(xxx, hit.point.y + .5f, -2f);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Maps an ITEMS index to its position in RangedWeapons by matching WEAPON_NAME against TAG.
    /// With no match it returns 0, so the first ranged entry's settings apply.
    /// </summary>
    public int WeaponRangedID(int eq)
    {
        for (int i = 0; i < Engine.instance.Equips.RangedWeapons.Count; i++)
        {
            if (Engine.instance.Equips.ITEMS[eq].WEAPON_NAME == Engine.instance.Equips.RangedWeapons[i].TAG)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Ends finished ultimates and may start a new one. A running ultimate is cleared when no
    /// enemies remain or when its counter passes its limit: 4 uses for QUADRO STRIKE, GUN FRENZY
    /// and FALCON DANCE; 1 for DASH ATTACK, BOAR STRIKE and ACE; 20 for 20 STRIKES; 5 for SHADOW
    /// CLOAK. TakeDamage raises most of these counters.
    /// </summary>
    public void ActivateUltimate(Pirate pi)
    {
        if (enemies == 0)
        {
            pi.ultimate_name = "";
            pi.ultimate = 0;
        }

        if (pi.ultimate_name == "QUADRO STRIKE" && pi.ultimate > 3)
        {
            pi.ultimate_name = "";
            pi.ultimate = 0;
        }

        if (pi.ultimate_name == "DASH ATTACK" && pi.ultimate > 0)
        {
            pi.ultimate_name = "";
            pi.ultimate = 0;
        }

        if (pi.ultimate_name == "20 STRIKES" && pi.ultimate > 19)
        {
            pi.ultimate_name = "";
            pi.ultimate = 0;
        }

        if (pi.ultimate_name == "GUN FRENZY" && pi.ultimate > 3)
        {
            pi.ultimate_name = "";
            pi.ultimate = 0;
        }

        if (pi.ultimate_name == "BOAR STRIKE" && pi.ultimate > 0)
        {
            pi.ultimate_name = "";
            pi.ultimate = 0;
        }

        if (pi.ultimate_name == "ACE" && pi.ultimate > 0)
        {
            pi.ultimate_name = "";
            pi.ultimate = 0;
        }

        if (pi.ultimate_name == "FALCON DANCE" && pi.ultimate > 3)
        {
            pi.ultimate_name = "";
            pi.ultimate = 0;
        }

        if (pi.ultimate_name == "SHADOW CLOAK" && pi.ultimate > 4)
        {
            pi.ultimate_name = "";
            pi.ultimate = 0;
        }

        // A new ultimate needs the cooldown over (0 means never used) and LIFE at or below a third
        // of LIFE_MAX. With LIFE_MAX 90, LIFE 30 triggers and 31 does not.
        if (pi.ultimate_delay > Time.time && pi.ultimate_delay != 0f)
        {
            return;
        }

        if ((pi.STATS.LIFE_MAX / 3f) < pi.STATS.LIFE)
        {
            return;
        }

        // The first ability at level 99 becomes the ultimate, with a 60 s cooldown (30 s with
        // passive 97) and its counter reset. ACE acts at once by healing half of LIFE_MAX.
        for (int i = 0; i < pi.STATS.ABILITIES_LV.Count; i++)
        {
            if (pi.STATS.ABILITIES_LV[i] == 99)
            {
                string t = pi.STATS.ABILITIES[i];

                Engine.instance.OtherEffect(pi.prefab.transform.position + new Vector3(0f, -.35f, 0f), 51);
                SFX.instance.PlaySound2("ultimate", false, Vector3.zero, Random.Range(1.7f, 3.0f));

                pi.ultimate_name = t;
                pi.ultimate_delay = Time.time + 60f;

                if (pi.STATS.PassiveID() == 97)
                {
                    pi.ultimate_delay = Time.time + 30f;
                }

                pi.ultimate = 0;

                if (t == "ACE")
                {
                    t = "";
                    pi.STATS.LIFE += pi.STATS.LIFE_MAX / 2f;
                }

                break;
            }
        }
    }

    /// <summary>
    /// Spawns amount randomized pirates of kind index on team 2 around our ship's mid-deck, within
    /// ±1 in x and 1 above. Each gets a depth stepped by the crew count, is parented to this ship
    /// and gets an effect.
    /// </summary>
    public void AssaultUndersea(int index, int amount)
    {
        Vector3 posit = ShipCenter(0.5f);

        for (int i = 0; i < amount; i++)
        {
            float zzzz = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
            Vector3 spawnpt = new Vector3(posit.x + Random.Range(-1f, 1f), posit.y + 1f, zzzz);

            Pirate p = Engine.instance.OurShipDATA.AddCrew(Engine.instance.Pirates[index].NAME, index, 2, spawnpt, true);
            p.prefab.transform.parent = transform;
            Engine.instance.OtherEffect(p.prefab.transform.position + new Vector3(0f, 0f, -1f), 54);
        }
    }

    /// <summary>
    /// Resolves one attack by attacker on victim. Ranged weapons flagged projectiled only throw a
    /// projectile carrying damage and knock in its name, then set the reload. Other attacks run hit
    /// rolls (blind, evasion, cloak, dodge, then parry or block), fire a bullet or swing with
    /// sounds and delays, and apply on-hit effects, boosts, criticals, ultimates, passives and
    /// armor. The result is life loss, then either death through KillPirate or knockback. A melee
    /// counter can recurse with the roles swapped.
    /// </summary>
    public void TakeDamage(Pirate victim, Pirate attacker)
    {
        // Everyone except the attacker within 0.51 in x is pushed with impulse 3.5 away from the
        // attacker, victim included, unless their prefab kind is immobile.
        for (int i = 0; i < Crew.size; i++)
        {
            if (attacker != Crew[i])
            {
                if (Mathf.Abs(attacker.prefab.transform.position.x - Crew[i].prefab.transform.position.x) < 0.51f)
                {
                    if (!Engine.instance.Pirates[Crew[i].prefab_index].immobile)
                    {
                        if (attacker.prefab.transform.position.x > Crew[i].prefab.transform.position.x)
                        {
                            Crew[i].prefab.rigidbody.AddForce(new Vector3(-3.5f, 0f, 0f), ForceMode.Impulse);
                        }
                        else
                        {
                            Crew[i].prefab.rigidbody.AddForce(new Vector3(3.5f, 0f, 0f), ForceMode.Impulse);
                        }
                    }
                }
            }
        }

        // Conversations are broken on both sides.
        victim.STATS.talk_target = -1;
        attacker.STATS.talk_target = -1;

        // Every attack raises the attacker's morale by 6, or 10 with passive 38, before any hit
        // roll.
        attacker.STATS.MORALE += 6;

        if (attacker.STATS.PassiveID() == 38) attacker.STATS.MORALE += 4;

        int get = -1;
        int eqNum = -1;

        // eqNum is the item slot in use, and every GetBoost call below reads that item.
        if (attacker.STATS.Ranged)
        {
            eqNum = attacker.STATS.EQUIP2;
        }
        else
        {
            eqNum = attacker.STATS.EQUIP1;
        }

        // WeaponRangedID resolves EQUIP2. An unmatched name falls back to entry 0's projectiled
        // flag.
        if (attacker.STATS.Ranged && Engine.instance.Equips.RangedWeapons[WeaponRangedID(attacker.STATS.EQUIP2)].projectiled)
        {
            attacker.LookAtTarget();
            attacker.MakeWeaponAnimation();

            // Example: item DAMAGE 6 and DEX 40 give 6 + 2 = 8. Knock is drawn between KNOK/1.2
            // and KNOK, then divided by 1.5.
            int ranged_damage = (int)(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DAMAGE + (attacker.STATS.DEX / 20f));
            int ranged_knock = (int)(Random.Range((Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].KNOK / 1.2f), Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].KNOK) / 1.5f);

            get = attacker.STATS.GetBoost("bolt", eqNum);

            if (get >= 0)
            {
                get = get * 2;
            }

            // The weapon name picks the sound and the throw's flight time. The tests match
            // substrings, so the first matching test wins.
            if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("战斧"))
            {
                SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(0.8f, 1.2f));
                SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, true, ranged_damage, ranged_knock, attacker.prefab.transform.position, victim.prefab.transform.position, attacker.Weapon.GetComponent<Renderer>().material, 0.54f, 1.0f);
            }
            else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("长矛"))
            {
                SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(1.2f, 1.6f));
                SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, ranged_damage, ranged_knock, attacker.prefab.transform.position, victim.prefab.transform.position, attacker.Weapon.GetComponent<Renderer>().material, 0.54f, 1.5f);
            }
            else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("弓"))
            {
                // Arrow-like throws use a copied material with a fixed weapon skin.
                // SpawnProjectile copies it again, so this temporary copy is destroyed right
                // after.
                Material bow_arrow = Instantiate(attacker.Weapon.GetComponent<Renderer>().material) as Material;
                bow_arrow.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[79]);

                SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(1.8f, 2.2f));
                SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, ranged_damage, ranged_knock, attacker.prefab.transform.position, victim.prefab.transform.position, bow_arrow, 0.54f, 1.5f);
                Destroy(bow_arrow);
            }
            else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("弩"))
            {
                Material bow_arrow = Instantiate(attacker.Weapon.GetComponent<Renderer>().material) as Material;
                bow_arrow.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[79]);

                SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(1.8f, 2.2f));
                SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, ranged_damage, ranged_knock, attacker.prefab.transform.position, victim.prefab.transform.position, bow_arrow, 0.54f, 1.5f);
                Destroy(bow_arrow);
            }
            else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("忍者镖"))
            {
                Material bow_arrow = Instantiate(attacker.Weapon.GetComponent<Renderer>().material) as Material;
                bow_arrow.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[79]);

                SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(2.8f, 3.2f));
                SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, ranged_damage, ranged_knock, attacker.prefab.transform.position, victim.prefab.transform.position, bow_arrow, 0.54f, 1.5f);
                Destroy(bow_arrow);
            }
            else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("回旅镖"))
            {
                Material bow_arrow = Instantiate(attacker.Weapon.GetComponent<Renderer>().material) as Material;
                bow_arrow.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[94]);

                SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(2.8f, 3.2f));
                SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, ranged_damage, ranged_knock, attacker.prefab.transform.position, victim.prefab.transform.position, attacker.Weapon.GetComponent<Renderer>().material, 0.54f, 1.5f);
            }
            else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("药物"))
            {
                SFX.instance.PlaySound2("tomahawk", false, Vector3.zero, Random.Range(1.6f, 2.0f));
                // This item is thrown at a point 10 above the attacker rather than at the victim.
                SpawnProjectile(attacker.STATS.TEAM, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME, false, ranged_damage, ranged_knock, attacker.prefab.transform.position, attacker.prefab.transform.position + new Vector3(0.1f, 10f, 0f), attacker.Weapon.GetComponent<Renderer>().material, 0.54f, 2.5f);
            }

            // Reload time is (35 − AGI/12 − 3·DELAY)/10 seconds. For example, AGI 60 and DELAY 2
            // give 2.4 s.
            float realtime = Time.time + ((35f - (attacker.STATS.AGI / 12f) - (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DELAY * 3f)) / 10f);
            attacker.STATS.RangedAttackDelay = realtime;
        }
        else
        {
            // A melee or bullet attack cancels the victim's own order to attack the player ship.
            victim.attackplayership = false;

            attacker.LookAtTarget();
            attacker.MakeWeaponAnimation();

            bool hit = true;

            // BLIND misses on rolls of 0 to 20 out of 0 to 100, that is 21 in 101, unless the
            // attacker has passive 28.
            if (attacker.STATS.GetSkillLV("BLIND") > 0 && Random.Range(0, 101) <= 20 && attacker.STATS.PassiveID() != 28)
            {
                hit = false;
            }

            // The victim evades with passive 31 on 3 of 11 rolls, or with COMBAT EVASION at level
            // × 2 percent (level 5 evades 10% of the time). A successful evasion earns 20 skill
            // XP.
            if ((victim.STATS.PassiveID() == 31 && Random.Range(0, 11) <= 2) || (victim.STATS.GetSkillLV("COMBAT EVASION") * 2 > Random.Range(0, 100)))
            {
                victim.STATS.AddSkillXP("COMBAT EVASION", 20);
                hit = false;
            }

            // SHADOW CLOAK makes every attack on the victim miss, and each miss counts toward its
            // 5-use limit.
            if (victim.ultimate_name == "SHADOW CLOAK")
            {
                victim.ultimate++;
                hit = false;
            }

            // Dodge chance in percent is AGI/15, capped at 50, so AGI 150 gives 10 in 101. A dodge
            // shows DODGE even if the hit was already lost; any other miss shows MISS.
            int dodge_chance = (int)(victim.STATS.AGI / 15f);

            if (dodge_chance > 50)
            {
                dodge_chance = 50;
            }

            if (Random.Range(0, 101) < dodge_chance)
            {
                hit = false;
                Engine.instance.DisplayCombatMessage(Color.yellow, "DODGE", victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1, 1), Random.Range(2, 5), 0f)) * Random.Range(50, 70));
            }
            else if (!hit)
            {
                Engine.instance.DisplayCombatMessage(Color.yellow, "MISS", victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1, 1), Random.Range(2, 5), 0f)) * Random.Range(50, 70));
            }

            // GUN FRENZY lets the ranged weapon fire again at once.
            if (attacker.ultimate_name == "GUN FRENZY")
            {
                attacker.STATS.RangedAttackDelay = 0f;
            }

            // morale starts at 1 and grows with crate hits and generic slashes. It is also passed
            // to KillPirate as the body-part count.
            int morale = 1;
            int pr_damage = 0;
            float pr_knok = 0f;

            string lastUsedWeaponName = "";

            // For a non-projectile ranged shot, the bullet fires and the reload is set even when
            // the hit roll failed. Only after that does a miss return.
            if (attacker.STATS.Ranged)
            {
                float reloaddelay = 1f;
                GameObject exp = null;
                lastUsedWeaponName = Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME;

                int rang = 0;
                float force = 0f;

                // Shooting a crate adds 4 or 5 to morale.
                if (victim.name.Contains("Crate"))
                {
                    morale += Random.Range(4, 6);
                }

                // The bullet prefab and push come from the weapon name: slot 1 at 1000, slots 2
                // and 3 at 700, and otherwise a gunshot at 2500 with a muzzle effect and camera
                // shake.
                if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("匕首"))
                {
                    rang = 1;
                    SFX.instance.PlaySound2("knife_range" + Random.Range(1, 3).ToString(), false, Vector3.zero, Random.Range(0.7f, 1.7f));
                    force = 1000f;
                }
                else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("飞镖"))
                {
                    rang = 2;
                    SFX.instance.PlaySound2("knife_range" + Random.Range(1, 3).ToString(), false, Vector3.zero, Random.Range(0.7f, 1.7f));
                    force = 700f;
                }
                else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("石头"))
                {
                    rang = 3;
                    SFX.instance.PlaySound2("rock", false, Vector3.zero, Random.Range(0.7f, 1.7f));
                    force = 700f;
                }
                else
                {
                    Engine.instance.OtherEffect(attacker.Weapon.transform.position, 0);

                    force = 2500f;
                    SFX.instance.PlaySound2("pistol_new", false, Vector3.zero, Random.Range(0.7f, 1.7f));
                    Engine.instance.ShakeMainCamera(new Vector3(1.0f, 0f, 0f));
                }

                exp = Instantiate(Engine.instance.RangedBullets[rang], attacker.Weapon.transform.position, new Quaternion(0, 0, 0, 0)) as GameObject;

                exp.transform.LookAt(victim.prefab.transform.position);
                exp.transform.rigidbody.AddForce(exp.transform.forward * force, ForceMode.Force);

                float realtime = Time.time + ((35f - (attacker.STATS.AGI / 12f) - (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DELAY * 3f)) / 10f);
                attacker.STATS.RangedAttackDelay = realtime;

                // A jam boost replaces the reload with its own value in seconds.
                get = attacker.STATS.GetBoost("jam", eqNum);

                if (get >= 0)
                {
                    Engine.instance.DisplayCombatMessage(Color.yellow, "格挡", attacker.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1, 1), Random.Range(2, 5), 0f)) * Random.Range(50, 70));
                    attacker.STATS.RangedAttackDelay = Time.time + get;
                }

                // The victim's next attack is pushed back by a random 0 to DELAY_DAMAGE seconds.
                // GUN FRENZY skips this stagger and counts a use.
                float extra_delay = Random.Range(0f, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DELAY_DAMAGE);

                if (attacker.ultimate_name == "GUN FRENZY")
                {
                    attacker.STATS.RangedAttackDelay = 0f;
                    attacker.ultimate++;
                    attacker.Talk2("BANG!", 5f, 10f);
                    extra_delay = 0f;
                }

                victim.STATS.AttackDelay += extra_delay;

                pr_damage = (int)(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DAMAGE + (attacker.STATS.DEX / 20f));
                pr_knok = (int)(Random.Range((Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].KNOK / 1.2f), Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].KNOK) / 1.5f);

                if (!hit)
                {
                    return;
                }
            }
            else
            {
                // Parry needs a parry boost on the victim's melee weapon, or PARRY BASICS beating
                // a 0 to 100 roll.
                if (victim.STATS.GetBoost("parry", victim.STATS.EQUIP1) >= 0 || victim.STATS.GetSkillLV("PARRY BASICS") > Random.Range(0, 101))
                {
                    hit = false;
                    SFX.instance.PlaySound2("parry", false, Vector3.zero, Random.Range(0.8f, 1.2f));
                    Engine.instance.DisplayCombatMessage(Color.yellow, "格挡", victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1, 1), Random.Range(2, 5), 0f)) * Random.Range(50, 70));
                }
                else if ((victim.STATS.PassiveID() == 3 && Random.Range(0, 11) <= 2) || (victim.STATS.PassiveID() == 25 && Random.Range(0, 11) <= 3) || (victim.STATS.PassiveID() == 115 && Random.Range(0, 11) <= 4))
                {
                    // Block needs victim passive 3, 25 or 115, which win on 3, 4 or 5 of 11 rolls.
                    // The victim is nudged back. With passive 25 or 115, a roll of 0 to 2 in 100
                    // also clears EQUIP3.
                    victim.prefab.rigidbody.AddForce((attacker.prefab.transform.right + new Vector3(0f, 0.5f, 0f)) * 100f / 80f, ForceMode.Impulse);
                    hit = false;
                    SFX.instance.PlaySound2("block", false, Vector3.zero, Random.Range(0.8f, 1.2f));
                    Engine.instance.DisplayCombatMessage(Color.yellow, "Block", victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1, 1), Random.Range(2, 5), 0f)) * Random.Range(50, 70));

                    if (victim.STATS.PassiveID() == 25 && Random.Range(0, 100) <= 2)
                    {
                        victim.STATS.EQUIP3 = -1;
                    }

                    if (victim.STATS.PassiveID() == 115 && Random.Range(0, 100) <= 2)
                    {
                        victim.STATS.EQUIP3 = -1;
                    }
                }

                float reloaddelay = 1f;
                lastUsedWeaponName = Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME;

                // A landed swing trains the attacker's BASIC ATTACK, PARRY BASICS and COMBAT FOCUS
                // and the victim's IRON WILL. It also plays a sound chosen by weapon name; the
                // generic slash adds 0 or 1 to morale.
                if (hit)
                {
                    attacker.STATS.AddSkillXP("BASIC ATTACK", (int)(1f + (attacker.STATS.STR / 10f)));
                    attacker.STATS.AddSkillXP("PARRY BASICS", (int)(1f + (attacker.STATS.STR / 10f)));
                    attacker.STATS.AddSkillXP("COMBAT FOCUS", (int)(1f + (attacker.STATS.DEX / 10f)));
                    victim.STATS.AddSkillXP("IRON WILL", 1f + (victim.STATS.VIT / 10f));

                    // Hitting a crate adds 2 to morale, since integer Random.Range(2, 3) is always
                    // 2.
                    if (victim.name.Contains("Crate"))
                    {
                        SFX.instance.PlaySound2("crate_hit", false, Vector3.zero, Random.Range(0.7f, 1.3f));
                        morale += Random.Range(2, 3);
                    }
                    else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("锤子"))
                    {
                        SFX.instance.PlaySound2("hammer", false, Vector3.zero, Random.Range(0.7f, 1.7f));
                    }
                    else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("狗"))
                    {
                        SFX.instance.PlaySound2("dog_attack" + Random.Range(1, 3).ToString(), false, Vector3.zero, Random.Range(0.7f, 1.7f));
                    }
                    else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("乌龟"))
                    {
                        SFX.instance.PlaySound2("rock", false, Vector3.zero, Random.Range(0.5f, 0.8f));
                    }
                    else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("蜘蛛"))
                    {
                        SFX.instance.PlaySound2("spider_attack", false, Vector3.zero, Random.Range(0.7f, 1.7f));
                        Engine.instance.OtherEffect(victim.prefab.transform.position, 32);
                    }
                    else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("野猪"))
                    {
                        SFX.instance.PlaySound2("boar" + Random.Range(1, 3).ToString(), false, Vector3.zero, Random.Range(0.7f, 1.7f));
                        attacker.prefab.rigidbody.AddForce((-attacker.prefab.transform.right + new Vector3(0f, 0.5f, 0f)) * 4f, ForceMode.Impulse);
                    }
                    else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("蟹"))
                    {
                        SFX.instance.PlaySound2("crab", false, Vector3.zero, Random.Range(0.7f, 1.7f));
                        attacker.prefab.rigidbody.AddForce((-attacker.prefab.transform.right + new Vector3(0f, 0.5f, 0f)) * 4f, ForceMode.Impulse);
                    }
                    else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("木棍") || Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("火把"))
                    {
                        SFX.instance.PlaySound2("club", false, Vector3.zero, Random.Range(0.7f, 1.2f));
                    }
                    else if (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("木棒") || Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("棍子"))
                    {
                        SFX.instance.PlaySound2("club", false, Vector3.zero, Random.Range(1.5f, 2.1f));
                    }
                    else
                    {
                        morale += Random.Range(0, 2);
                        SFX.instance.PlaySound2("slash" + Random.Range(1, 7).ToString(), false, Vector3.zero, Random.Range(0.7f, 1.7f));
                    }
                }

                // Melee reload uses the ranged formula with the melee item's DELAY. QUADRO STRIKE
                // cuts it to 0.1 s and counts a use.
                float realtime = Time.time + ((35f - (attacker.STATS.AGI / 12f) - (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].DELAY * 3f)) / 10f);
                if (attacker.ultimate_name == "QUADRO STRIKE")
                {
                    realtime = Time.time + 0.1f;
                    attacker.ultimate++;
                    attacker.Talk2("QUADRO " + attacker.ultimate + "!", 5f, 10f);
                }

                // Melee damage is DAMAGE + STR/10, then +5% per BASIC ATTACK level, truncated. For
                // example, DAMAGE 10, STR 30 and level 4 give 13, then 13 + 2.6 = 15.
                pr_damage = (int)(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].DAMAGE + (attacker.STATS.STR / 10f));

                if (!attacker.STATS.Ranged)
                {
                    pr_damage = (int)((attacker.STATS.GetSkillLV("BASIC ATTACK") * 5) / 100f * pr_damage + pr_damage);
                }

                pr_knok = (int)(Random.Range((Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].KNOK / 1.2f), Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].KNOK) / 1.0f);

                // 20 STRIKES trades damage for speed: 1 damage, a 0.01 s reload and a third of the
                // knock.
                if (attacker.ultimate_name == "20 STRIKES")
                {
                    pr_damage = 1;
                    realtime = Time.time + 0.01f;
                    pr_knok = pr_knok / 3f;
                    attacker.ultimate++;
                    attacker.Talk2("STRIKE " + attacker.ultimate + "!", 5f, 10f);
                }

                // BOAR STRIKE doubles damage and knock and paralyzes for 2, since integer
                // Random.Range(2, 3) is always 2. CONDITION and CONDITION_DATA are parallel lists,
                // so each gets one entry.
                if (attacker.ultimate_name == "BOAR STRIKE")
                {
                    pr_knok = pr_knok * 2f;
                    pr_damage = pr_damage * 2;

                    victim.STATS.CONDITION.Add("paralyze");
                    victim.STATS.CONDITION_DATA.Add(Random.Range(2, 3));

                    Engine.instance.OtherEffect(victim.prefab.transform.position, 33);

                    attacker.ultimate++;
                    attacker.Talk2("BOAR STRIKE!", 5f, 10f);
                }

                // The swing's delay is set before the miss check, so a parried or blocked swing
                // still costs the full reload.
                attacker.STATS.AttackDelay = realtime;

                // Knock multipliers stack: BOXER ×1.3, one attacker ability ×1.5, one victim
                // ability ×1.5, and victim passive 116 halves the result.
                if (attacker.STATS.GetSkillLV("BOXER") > 0)
                {
                    pr_knok *= 1.3f;
                }

                if (attacker.STATS.HasAbility("强"))
                {
                    pr_knok *= 1.5f;
                }

                if (victim.STATS.HasAbility("弱"))
                {
                    pr_knok *= 1.5f;
                }

                if (victim.STATS.PassiveID() == 116)
                {
                    pr_knok *= 0.5f;
                }

                if (!hit)
                {
                    return;
                }

                float extra_delay = Random.Range(0f, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].DELAY_DAMAGE);
                victim.STATS.AttackDelay += extra_delay;

                // Victim passive 30 pushes the attacker back on every landed melee hit.
                if (victim.STATS.PassiveID() == 30)
                {
                    attacker.prefab.rigidbody.AddForce((-attacker.prefab.transform.right + new Vector3(0f, 0.5f, 0f)) * 100f / 15f, ForceMode.Impulse);
                }
            }

            // Counter attack, melee only, at COUNTER ATTACK level × 5 percent (20% at level 4). It
            // runs a full TakeDamage with the roles swapped before this hit lands, and this attack
            // stops if the attacker died from it.
            if (!attacker.STATS.Ranged && victim.STATS.GetSkillLV("COUNTER ATTACK") * 5 > Random.Range(0, 100))
            {
                victim.MakeWeaponAnimation();
                TakeDamage(attacker, victim);
                if (attacker.STATS.LIFE <= 0) return;
            }

            // A weapon name holding the same keyword that plays spider_attack above paralyzes on 8
            // of 100 rolls. This does not happen in the arena or on an already paralyzed victim.
            if (lastUsedWeaponName.Contains("蜘蛛") && Random.Range(0, 100) <= 7)
            {
                if (STATE.instance.HOST_ADRESS != "arena" && !victim.STATS.CONDITION.Contains("paralyze"))
                {
                    victim.STATS.CONDITION.Add("paralyze");
                    victim.STATS.CONDITION_DATA.Add(Random.Range(2, 3));
                    Engine.instance.OtherEffect(victim.prefab.transform.position, 33);
                }
            }

            // Bleed is skipped for victim passive 89 and for prefab kinds flagged passive or
            // immobile.
            if (victim.STATS.PassiveID() != 89)
            {
                if (attacker.STATS.GetBoost("bleed", eqNum) >= 0)
                {
                    if ((!Engine.instance.Pirates[victim.prefab_index].passive && !Engine.instance.Pirates[victim.prefab_index].immobile))
                    {
                        victim.STATS.AddCondition("bleed", 12);
                    }
                }
            }

            // Each boost below counts as present when GetBoost returns 0 or more, and its value is
            // then used as the amount.
            get = attacker.STATS.GetBoost("steal", eqNum);

            if (get >= 0)
            {
                GOLD += get;
                SFX.instance.PlaySound2("steal", false, Vector3.zero, Random.Range(0.8f, 1.2f));
            }

            // fury makes the next melee attack ready in 0.1 s and the ranged weapon ready at once.
            get = attacker.STATS.GetBoost("fury", eqNum);

            if (get >= 0)
            {
                attacker.STATS.AttackDelay = Time.time + 0.1f;
                attacker.STATS.RangedAttackDelay = 0f;
            }

            // stars sends three comets in from x 40 at heights 4 to 10, thrown to the left.
            get = attacker.STATS.GetBoost("stars", eqNum);

            if (get >= 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    GameObject go = Instantiate(Simulation.instance.Comet, new Vector3(40f, Random.Range(4f, 10f), 0), new Quaternion(0, 0, 0, 0)) as GameObject;
                    go.rigidbody.AddForce(new Vector3(-Random.Range(60, 100), 5, 0), ForceMode.Impulse);
                }
            }

            // wreck puts a temporary object named "wreck" at the weapon, which damages hull tiles
            // within 2. The name makes DamageHull leave the crew alone.
            get = attacker.STATS.GetBoost("wreck", eqNum);

            if (get >= 0)
            {
                GameObject go = new GameObject();
                go.transform.position = attacker.Weapon.transform.position;
                go.name = "wreck";

                Engine.instance.OtherEffect(go.transform.position + attacker.prefab.transform.right, 42);
                DamageHull(go, 2f, get);
                Destroy(go);
            }

            // THIEF on team 0 earns 5 gold per hit on prefab kind 0.
            if (attacker.STATS.TEAM == 0 && attacker.STATS.GetSkillLV("THIEF") > 0 && victim.prefab_index == 0)
            {
                GOLD += 5;
            }

            // SAMURAI adds 3 when the weapon name contains KATANA in any letter case.
            if (attacker.STATS.GetSkillLV("SAMURAI") > 0 && lastUsedWeaponName.ToUpper().Contains("KATANA"))
            {
                pr_damage += 3;
            }

            // Additive bonuses come before the triple multiplier, which comes before the critical
            // doubling. For example, 8 base, burn 2 and triple 3 give 30, and a critical makes 60.
            get = attacker.STATS.GetBoost("burn", eqNum);

            if (get >= 0)
            {
                pr_damage += get;

                Engine.instance.OtherEffect(victim.prefab.transform.position, 38);
                SFX.instance.PlaySound2("burn", false, Vector3.zero, Random.Range(0.8f, 1.2f));
            }

            get = attacker.STATS.GetBoost("power", eqNum);

            if (get >= 0)
            {
                pr_damage += get;
            }

            get = attacker.STATS.GetBoost("thunder", eqNum);

            if (get >= 0)
            {
                pr_damage += get;
            }

            get = attacker.STATS.GetBoost("triple", eqNum);

            if (get >= 0)
            {
                Engine.instance.OtherEffect(victim.prefab.transform.position, 40);
                pr_damage *= get;
            }

            // death gives 9999 damage to a victim whose LIFE is below the boost value.
            get = attacker.STATS.GetBoost("death", eqNum);

            if (get >= 0 && victim.STATS.LIFE < get)
            {
                pr_damage = 9999;
            }

            // stun adds 1 s to both of the victim's attack delays.
            get = attacker.STATS.GetBoost("stun", eqNum);

            if (get >= 0)
            {
                Engine.instance.OtherEffect(victim.prefab.transform.position, 39);
                victim.STATS.AttackDelay++;
                victim.STATS.RangedAttackDelay++;
                SFX.instance.PlaySound2("critical", false, Vector3.zero, Random.Range(0.5f, 0.7f));
            }

            // Critical chance in percent is LUCK/20 plus COMBAT FOCUS level, +20 for one attacker
            // ability, and +5 or +15 for passives 39 and 121, against a 0 to 100 roll. LUCK 100
            // with level 5 gives 10 in 101. A critical boost, QUADRO STRIKE or passive 99 makes it
            // certain, and passive 99 then clears EQUIP3.
            int crt = attacker.STATS.GetSkillLV("COMBAT FOCUS");

            if (attacker.STATS.HasAbility("刺客"))
            {
                crt += 20;
            }

            if (attacker.STATS.PassiveID() == 39)
            {
                crt += 5;
            }

            if (attacker.STATS.PassiveID() == 121)
            {
                crt += 15;
            }

            get = attacker.STATS.GetBoost("critical", eqNum);

            if (get >= 0 || (attacker.STATS.LUCK / 20f + crt > Random.Range(0, 101)) || attacker.ultimate_name == "QUADRO STRIKE" || attacker.STATS.PassiveID() == 99)
            {
                if (attacker.STATS.PassiveID() == 99)
                {
                    attacker.STATS.EQUIP3 = -1;
                }

                SFX.instance.PlaySound2("critical", false, Vector3.zero, Random.Range(0.8f, 1.2f));
                // A critical doubles damage, then adds 10% per level of a further skill and trains
                // that skill by 50 XP.
                pr_damage = pr_damage * 2;

                //POWER OF THE MIGHTY EAGLE
                pr_damage += (int)((attacker.STATS.GetSkillLV("鹰眼") * 10) / 100f * pr_damage);
                attacker.STATS.AddSkillXP("鹰眼", 50);
            }

            // DASH ATTACK quadruples damage after the critical and lunges the attacker forward.
            if (attacker.ultimate_name == "DASH ATTACK")
            {
                attacker.Talk2("冲刺攻击！", 5f, 10f);
                attacker.prefab.rigidbody.AddForce((attacker.prefab.transform.right + new Vector3(0, 0.1f, 0)) * 100f / 8, ForceMode.Impulse);

                attacker.ultimate++;
                pr_damage = pr_damage * 4;
            }

            // Victim passives 41 and 117 each take 1 off. Attacker passives 104, 70 and 77 add 3,
            // 1 and 3; 104 also costs 1 MORALE_MAX, never going below 100.
            if (victim.STATS.PassiveID() == 41)
            {
                SFX.instance.PlaySound2("critical", false, Vector3.zero, Random.Range(0.8f, 1.2f));
                pr_damage -= 1;
            }

            if (victim.STATS.PassiveID() == 117)
            {
                pr_damage -= 1;
            }

            if (attacker.STATS.PassiveID() == 104)
            {
                pr_damage += 3;

                attacker.STATS.MORALE_MAX -= 1;

                if (attacker.STATS.MORALE_MAX < 100f)
                {
                    attacker.STATS.MORALE_MAX = 100f;
                }
            }

            if (attacker.STATS.PassiveID() == 70)
            {
                pr_damage += 1;
            }

            if (attacker.STATS.PassiveID() == 77)
            {
                pr_damage += 3;
            }

            // FALCON DANCE sets damage to the attacker's level, overriding everything above; only
            // the armor and the minimum of 1 below still apply.
            if (attacker.ultimate_name == "FALCON DANCE")
            {
                pr_damage = (int)attacker.STATS.AGE;
                SFX.instance.PlaySound2("critical", false, Vector3.zero, Random.Range(2.8f, 3.2f));
            }

            // ARMOR
            int str_red = (int)(victim.STATS.VIT / 35f);
            // Armor is VIT/35 truncated, so VIT 70 removes 2. FRAGILE adds 1 back.
            pr_damage -= str_red;

            if (victim.STATS.GetSkillLV("FRAGILE") > 0)
            {
                pr_damage += 1;
            }

            // DAMAGE
            if (pr_damage <= 0)
            {
                // A hit that gets this far always deals at least 1.
                pr_damage = 1;
            }

            victim.STATS.LIFE -= pr_damage;
            victim.STATS.LIFE = (int)victim.STATS.LIFE;

            // Rescue and death passives run before the death check, so they can save or detonate
            // the victim.
            TakingDamage_Passive(victim);

            if (!victim.name.Contains("Crate"))
            {
                Engine.instance.BloodEffect(victim.prefab.transform.position);
            }

            Engine.instance.HitEffect(victim.prefab.transform.position);

            // Team 2 victims show reddish damage numbers and everyone else bluish.
            if (victim.STATS.TEAM == 2)
            {
                Color col = new Color(1f, 0.5f, 0.5f, 1f);
                Engine.instance.DisplayDamage(col, pr_damage, victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1, 1), Random.Range(2, 5), 0f)) * Random.Range(50, 70));
            }
            else
            {
                Color col = new Color(0.5f, 0.5f, 1f, 1f);
                Engine.instance.DisplayDamage(col, pr_damage, victim.prefab.transform.position, (attacker.prefab.transform.right + new Vector3(Random.Range(-1, 1), Random.Range(2, 5), 0f)) * Random.Range(50, 70));
            }

            if (victim.STATS.LIFE <= 0)
            {
                // The death effect is skipped for prefab kinds flagged passive or immobile.
                if (!Engine.instance.Pirates[victim.prefab_index].passive && !Engine.instance.Pirates[victim.prefab_index].immobile)
                {
                    Engine.instance.DeathEffect(victim.prefab.transform.position);
                }

                // Kill XP is 2·BASE_HP + 40·AGE: 60 + 200 = 260 for BASE_HP 30 at level 5. Passive
                // 6 drops the level part. MURDERER makes it current XP + 2·BASE_HP, so 100 XP
                // becomes 100 + 160 = 260 after adding.
                float awe = (victim.STATS.BASE_HP * 2f) + (victim.STATS.AGE * 40f);

                if (attacker.STATS.PassiveID() == 6)
                {
                    awe = (victim.STATS.BASE_HP * 2f);
                }

                if (attacker.STATS.GetSkillLV("MURDERER") > 0)
                {
                    awe = attacker.STATS.XP + (victim.STATS.BASE_HP * 2f);
                }

                attacker.STATS.XP += awe;

                Simulation.instance.AddAccuire("[ffff66]" + attacker.name + "[-]已获得[66ff66]" + (int)awe + "[-]击杀XP！");

                // Morale doubles as the body-part count. A value of 1 leaves the corpse whole,
                // while a ranged kill of a crate (1 plus 4 or 5) shatters it.
                KillPirate(victim, attacker, morale);

                return;
            }

            // Survivors are knocked along the attacker's facing with impulse knock/60, so 12 gives
            // 0.2. This is skipped while the victim is already in TakingDamage or is immobile.
            if (!victim.STATS.TakingDamage && !Engine.instance.Pirates[victim.prefab_index].immobile)
            {
                victim.prefab.rigidbody.AddForce((attacker.prefab.transform.right + new Vector3(0, 0.5f, 0)) * pr_knok / 60f, ForceMode.Impulse);
            }

            StartCoroutine(victim.DamageEffect());

            // Victim passive 27 reflects 1 damage on 6 of 11 rolls through the plain TakeDamage
            // overload.
            if (victim.STATS.PassiveID() == 27 && Random.Range(0, 11) <= 5)
            {
                SFX.instance.PlaySound2("block", false, Vector3.zero, Random.Range(0.8f, 1.2f));
                TakeDamage(attacker, 1, false);
            }

            // All first mates of the victim's team are set to target the attacker, as long as it
            // is still alive.
            List<int> imps = Engine.instance.OurShipDATA.SIM_LOGIC.GetFirstMates(victim.STATS.TEAM);

            if (imps.Count > 0 && attacker.STATS.LIFE > 0)
            {
                for (int i = 0; i < imps.Count; i++)
                {
                    Engine.instance.OurShipDATA.Crew[imps[i]].STATS.TARGET = attacker;
                }
            }

            // Hitting a GROUP 10 victim shakes the camera.
            if ( victim.STATS.GROUP == 10 )
            {
                Engine.instance.ShakeMainCamera(new Vector3(.5f, 0f, 0f));
            }
        }
    }

    /// <summary>
    /// Applies one-use item passives right after life loss, and each clears EQUIP3 when it fires.
    /// Order matters: passive 8 heals 10 below 10 life, so a victim at −5 ends at 5 and survives.
    /// Passive 1 sets life to 1 on a lethal hit. Passive 12 blasts on death, dealing 6 to 9 to
    /// everything within 3 through DamageHull.
    /// </summary>
    public void TakingDamage_Passive(Pirate victim)
    {
        if (victim.STATS.PassiveID() == 8 && victim.STATS.LIFE < 10)
        {
            SFX.instance.PlaySound2("potion", false, Vector3.zero, Random.Range(0.8f, 1.2f));
            victim.STATS.EQUIP3 = -1;
            victim.STATS.LIFE += 10;
        }

        if (victim.STATS.PassiveID() == 1 && victim.STATS.LIFE <= 0f)
        {
            SFX.instance.PlaySound2("potion", false, Vector3.zero, Random.Range(0.8f, 1.2f));
            victim.STATS.EQUIP3 = -1;
            victim.STATS.LIFE = 1;
        }

        if (victim.STATS.PassiveID() == 12 && victim.STATS.LIFE <= 0f)
        {
            victim.STATS.EQUIP3 = -1;
            Engine.instance.OtherEffect(victim.prefab.transform.position, 27);
            Engine.instance.OtherEffect(victim.prefab.transform.position, 2);
            Engine.instance.ShakeMainCamera(new Vector3(1.5f, 0f, 0f));
            SFX.instance.PlaySound2("explosion", false, Vector3.zero, Random.Range(0.6f, 1.2f));

            GameObject exp = Instantiate(Engine.instance.Cannons[1]) as GameObject;
            exp.transform.position = victim.prefab.transform.position;
            DamageHull(exp, 3f, Random.Range(6, 10));
        }
    }

    /// <summary>
    /// Applies fixed damage with no hit roll, used by blasts and reflected hits. Life loss,
    /// passives, effects and a damage number come first, and 7 of 9 times a blood cube flies off.
    /// On death the victim is killed, shattering into 4 to 6 parts when split is set. A survivor
    /// gets 0.25 to 1 s of extra attack delay and a push along its own facing.
    /// </summary>
    public void TakeDamage(Pirate victim, int dmg, bool split)
    {
        victim.attackplayership = false;
        victim.STATS.LIFE -= dmg;

        TakingDamage_Passive(victim);

        Engine.instance.BloodEffect(victim.prefab.transform.position);
        Engine.instance.HitEffect(victim.prefab.transform.position);

        if (victim.STATS.TEAM == 2)
        {
            Color col = new Color(1f, 0.5f, 0.5f, 1f);
            Engine.instance.DisplayDamage(col, dmg, victim.prefab.transform.position, (victim.prefab.transform.right + new Vector3(Random.Range(-1, 1), Random.Range(2, 5), 0f)) * Random.Range(50, 70));
        }
        else
        {
            Color col = new Color(0.5f, 0.5f, 1f, 1f);
            Engine.instance.DisplayDamage(col, dmg, victim.prefab.transform.position, (victim.prefab.transform.right + new Vector3(Random.Range(-1, 1), Random.Range(2, 5), 0f)) * Random.Range(50, 70));
        }

        // Random.Range(1, 10) gives 1 to 9, and 1 to 7 pass, so 7 in 9.
        if (Random.Range(1, 10) < 8)
        {
            // SPAWN CUBE OF BLOOD
            Engine.instance.SpawnBloodCube(victim.prefab.transform.position, (victim.prefab.transform.right + new Vector3(0f, 0.35f, 0)) * Random.Range(300, 550), this);
        }

        if (victim.STATS.LIFE <= 0)
        {
            Engine.instance.DeathEffect(victim.prefab.transform.position);

            if (split)
            {
                // The victim is passed as its own attacker, so its own kill count rises and the
                // body is flung along its own facing.
                KillPirate(victim, victim, Random.Range(4, 7));
            }
            else
            {
                KillPirate(victim, victim, 0);
            }

            return;
        }

        float realtime = Random.Range(0.25f, 1.0f);
        victim.STATS.AttackDelay += realtime;

        if (!victim.STATS.TakingDamage && !Engine.instance.Pirates[victim.prefab_index].immobile)
        {
            victim.prefab.rigidbody.AddForce((victim.prefab.transform.right + new Vector3(0f, 0.35f, 0f)) * Random.Range(300, 550), ForceMode.Force);
        }

        StartCoroutine(victim.DamageEffect());
    }

    /// <summary>
    /// Closes the sheet when the dying pirate is the selected one, and steps the selection back
    /// when the dying pirate comes before it. Must run before Crew.Remove, because
    /// selected_pirate is a Crew index.
    /// </summary>
    private void ClosePirateMenu(Pirate victim)
    {
        if (Engine.instance.selected_pirate != -1)
        {
            if (victim == Crew[Engine.instance.selected_pirate])
            {
                Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
                Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(false);
                Engine.instance.selected_pirate = -1;
            }
            else
            {
                int index = Crew.IndexOf(victim);
                if (index != -1 && index < Engine.instance.selected_pirate) Engine.instance.selected_pirate--;
            }
        }
    }

    /// <summary>
    /// Turns a living pirate into a corpse. Team 0 killers raise renown, and the killer's KILLS
    /// always rises. The victim leaves Crew after ClosePirateMenu corrects the selection, drops its
    /// weapon and loot, and becomes a loose physics body flung along the attacker's facing. It is
    /// then left whole with a prefab attached or cut up by Split. Prefab kind 4 gets 4 extra parts.
    /// </summary>
    public void KillPirate(Pirate victim, Pirate attacker, int parts)
    {
        if (attacker.STATS.TEAM == 0)
        {
            STATE.instance.Renown++;
        }

        attacker.STATS.KILLS++;

        if (victim.prefab_index == 4)
        {
            parts += 4;
        }

        ClosePirateMenu(victim);

        Crew.Remove(victim);
        Destroy(victim.emblem);
        Destroy(victim.prefab.GetComponent<PirateLadderLogic>());
        victim.prefab.GetComponent<CapsuleCollider>().radius = 0.05f;

        // The weapon drops only for a non-animal holding a melee item whose skin exists. It gets
        // its texture back, becomes a free physics object and is flung along the attacker's
        // facing.
        if (victim.STATS.ANIMAL == 0 && victim.STATS.EQUIP1 != -1 && Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].SKIN < Engine.instance.Equips.WeaponSkins.Count)
        {
            victim.Weapon.GetComponent<Renderer>().material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].SKIN]);
            victim.Weapon.renderer.enabled = true;
            victim.Weapon.GetComponent<TweenRotation>().enabled = false;
            victim.Weapon.GetComponent<TweenPosition>().enabled = false;
            victim.Weapon.rigidbody.isKinematic = false;
            victim.Weapon.rigidbody.AddForce((attacker.prefab.transform.right + new Vector3(0f, 0.5f, 0f)) * Random.Range(1, 8), ForceMode.Impulse);
            victim.Weapon.transform.parent = Engine.instance.OurShipDATA.transform;
            victim.Weapon.AddComponent<IfAboveThenSlow>();
            victim.Weapon.transform.parent = null;
            victim.Weapon.AddComponent<RaycastParent>();

            // On 31 in 101 rolls, or always for prefab kind 5, the weapon becomes a pickup. It
            // carries a coin's particles, is renamed weapon_<EQUIP1>, and is added to DroppedItems
            // with a 2 s entry in the parallel DroppedItemsCD list.
            if (Random.Range(0, 101) <= 30 || victim.prefab_index == 5)
            {
                GameObject coin = Instantiate(Engine.instance.Coin) as GameObject;
                // The coin's own physics and raycast parent are removed, so only its particles
                // ride along on the weapon.
                Destroy(coin.GetComponent<RaycastParent>());
                Destroy(coin.GetComponent<Rigidbody>());
                coin.renderer.enabled = false;
                coin.transform.parent = victim.Weapon.transform;
                coin.transform.localPosition = Vector3.zero;
                coin.GetComponent<ParticleSystem>().startSize *= 2f;
                victim.Weapon.name = "weapon_" + victim.STATS.EQUIP1;
                Engine.instance.DroppedItems.Add(victim.Weapon);
                Engine.instance.DroppedItemsCD.Add(Time.time + 2f);
            }
        }
        else if (victim.STATS.ANIMAL > 0)
        {
            Destroy(victim.Weapon);
        }

        SpawnLoot(victim, attacker);

        victim.MakeSleep();
        KilledPirateStatistics(victim);

        victim.prefab.GetComponent<CapsuleCollider>().height = 0.14f;
        // Whether the body stood on this ship is saved before it is reparented on the next line.
        bool onship = victim.prefab.transform.parent == this.transform;
        victim.prefab.transform.parent = Engine.instance.OurShipDATA.transform;
        // Constraints are lifted, drag removed and continuous collision set, so the corpse tumbles
        // freely. It gets an upward force and an attacker-facing impulse of 8 to 15.
        victim.prefab.rigidbody.constraints = RigidbodyConstraints.None;
        victim.prefab.rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        victim.prefab.rigidbody.useGravity = true;
        victim.prefab.rigidbody.drag = 0f;
        victim.prefab.rigidbody.AddForce(victim.prefab.transform.up * 5f);
        victim.prefab.rigidbody.AddForce((attacker.prefab.transform.right + new Vector3(0f, Random.Range(0f, 0.5f), 0f)) * Random.Range(8f, 15f), ForceMode.Impulse);
        victim.prefab.AddComponent<IfAboveThenSlow>();

        // A parts value of 0 or 1 keeps the body whole, and it becomes this ship's dead body tile
        // only if it stood on this ship.
        if (parts <= 1)
        {
            GameObject prefab_to_spawn = Instantiate(Engine.instance.RandomPrefabs[0], victim.prefab.transform.position, Quaternion.identity) as GameObject;
            prefab_to_spawn.transform.parent = victim.prefab.transform;

            // Only a victim that stood on this ship becomes its "dead body" tile.
            if (onship)
            {
                ShipItemData se = victim.prefab.AddComponent<ShipItemData>();
                se.TILE_INDEX = 54;
                se.name = "dead body";
                se.transform.parent = this.transform;
            }
        }
        else
        {
            // Split runs after the body was reparented to OurShipDATA, so Split's own on-ship test
            // passes only when this component is that ship.
            Split(victim, attacker, parts);
        }

        if (!victim.name.Contains("Crate"))
        {
            ApplyBlood(victim);
        }

        EraseTarget(victim);
        victim.STATS.TARGET = null;
        victim = null;
    }

    /// <summary>
    /// Creates a coin pickup worth amount, stored in its name as "Coin_&lt;amount&gt;". It is
    /// pushed by force and added to DroppedItems with a 2 s entry in DroppedItemsCD.
    /// </summary>
    internal void SpawnCoin(int amount, Vector3 pos, Vector3 force)
    {
        GameObject coin = Instantiate(Engine.instance.Coin) as GameObject;
        coin.name = "Coin_" + amount;
        coin.transform.position = pos;
        coin.rigidbody.AddForce(force, ForceMode.Impulse);
        coin.AddComponent<RaycastParent>();
        Engine.instance.DroppedItems.Add(coin);
        Engine.instance.DroppedItemsCD.Add(Time.time + 2f);
    }

    /// <summary>
    /// Drops coins and items by the victim's prefab kind. One kind can match several blocks, and
    /// kind 16 does. Item ids are passed as-is to IslandGenerator.SpawnItem. Chances use integer
    /// Random.Range, whose max is excluded: Random.Range(1, 3) == 2 is 1 in 2 and Random.Range(1,
    /// 100) == 50 is 1 in 99.
    /// </summary>
    internal void SpawnLoot(Pirate victim, Pirate attacker)
    {
        // && binds tighter than ||, so kind 12 matches whatever its ANIMAL value, while kind 0
        // must also be a non-animal.
        if (victim.STATS.ANIMAL == 0 && victim.prefab_index == 0 || victim.prefab_index == 12)// PIRATE || SAP OR FEMALE
        {
            // Drops 1 to 3 coins of 20, plus two more with attacker passive 60. attacker may be
            // null, which is why it is checked.
            int ab = Random.Range(1, 4);

            if (attacker != null && attacker.STATS.PassiveID() == 60)
            {
                ab += 2;
            }

            for (int i = 0; i < ab; i++)
            {
                int amount = 20;
                SpawnCoin(amount, victim.prefab.transform.position + new Vector3(0f, 0f, -1f), new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0f) * Random.Range(2f, 3f));
            }

            SFX.instance.PlaySound2("coin" + Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.3f));

            if (victim.prefab_index == 12)
            {
                IslandGenerator.instance.SpawnItem(79, victim.prefab.transform.position, true, "[77FF77]");

                if (Random.Range(0, 3) == 2)
                {
                    IslandGenerator.instance.SpawnItem(90, victim.prefab.transform.position, true, "[77FF77]");
                }
            }
            else
            {
                // The second rare drop is tried only when the first missed, each at 1 in 100.
                if (Random.Range(0, 100) == 44)
                {
                    IslandGenerator.instance.SpawnItem(38, victim.prefab.transform.position, true, "[77FF77]");
                }
                else if (Random.Range(0, 100) == 44)
                {
                    IslandGenerator.instance.SpawnItem(40, victim.prefab.transform.position, true, "[77FF77]");
                }

                if (Random.Range(1, 100) == 50)
                {
                    IslandGenerator.instance.SpawnItem(74, victim.prefab.transform.position, true, "[77FF77]");
                }

                if (Random.Range(1, 100) == 50)
                {
                    IslandGenerator.instance.SpawnItem(75, victim.prefab.transform.position, true, "[77FF77]");
                }

                if (Random.Range(1, 200) == 5)
                {
                    IslandGenerator.instance.SpawnItem(97, victim.prefab.transform.position, true, "[77FF77]");
                }

                if (Random.Range(1, 80) == 5)
                {
                    IslandGenerator.instance.SpawnItem(98, victim.prefab.transform.position, true, "[77FF77]");
                }

                if (Random.Range(1, 70) == 5)
                {
                    IslandGenerator.instance.SpawnItem(103, victim.prefab.transform.position, true, "[77FF77]");
                }
            }
        }

        if (victim.prefab_index == 22)// CHINESE
        {
            for (int i = 0; i < 4; i++)
            {
                int amount = 20;
                SpawnCoin(amount, victim.prefab.transform.position + new Vector3(0f, 0f, -1f), new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0f) * Random.Range(2f, 3f));
            }

            SFX.instance.PlaySound2("coin" + Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.3f));

            if (Random.Range(0, 2) == 1)
            {
                // On a 1 in 2 roll, drops one of five item ids, picked uniformly.
                int[] filter = new int[] { 111, 112, 113, 114, 118 };
                IslandGenerator.instance.SpawnItem(filter[Random.Range(0, filter.Length)], victim.prefab.transform.position, true, "[77FF77]");
            }
        }

        if (victim.prefab_index == 24)// SPANISH
        {
            for (int i = 0; i < 4; i++)
            {
                int amount = 20;
                SpawnCoin(amount, victim.prefab.transform.position + new Vector3(0f, 0f, -1f), new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0f) * Random.Range(2f, 3f));
            }

            SFX.instance.PlaySound2("coin" + Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.3f));
        }

        if (victim.prefab_index == 23)// VIKING
        {
            for (int i = 0; i < 4; i++)
            {
                int amount = 20;
                SpawnCoin(amount, victim.prefab.transform.position + new Vector3(0f, 0f, -1f), new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0f) * Random.Range(2f, 3f));
            }

            SFX.instance.PlaySound2("coin" + Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.3f));

            if (Random.Range(0, 2) == 1)
            {
                int[] filter = new int[] { 124, 123, 122, 114, 118 };
                IslandGenerator.instance.SpawnItem(filter[Random.Range(0, filter.Length)], victim.prefab.transform.position, true, "[77FF77]");
            }
        }

        if (victim.prefab_index == 16)// IMPERIAL
        {
            for (int i = 0; i < 4; i++)
            {
                int amount = 20;
                SpawnCoin(amount, victim.prefab.transform.position + new Vector3(0f, 0f, -1f), new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0f) * Random.Range(2f, 3f));
            }

            SFX.instance.PlaySound2("coin" + Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.3f));

            int[] filter = new int[] { 115, 116, 117, 119 };
            IslandGenerator.instance.SpawnItem(filter[Random.Range(0, filter.Length)], victim.prefab.transform.position, true, "[77FF77]");
        }

        if (victim.prefab_index == 19)// HOBO
        {
            SFX.instance.PlaySound2(victim.STATS.voice, false, Vector3.zero, 2.5f);

            // The loop bound is re-rolled on each pass. The first pass always runs and a second
            // runs on a 1 in 2 roll, so this drops 1 or 2 coins worth 1 or 2 gold each.
            for (int i = 0; i < Random.Range(1, 3); i++)
            {
                int amount = Random.Range(1, 3);
                SpawnCoin(amount, victim.prefab.transform.position + new Vector3(0f, 0f, -1f), new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0f) * Random.Range(2f, 3f));
            }

            if (Random.Range(1, 30) == 5)
            {
                IslandGenerator.instance.SpawnItem(96, victim.prefab.transform.position, true, "[77FF77]");
            }
        }

        if (victim.prefab_index == 20)// MONKEY
        {
            SFX.instance.PlaySound2(victim.STATS.voice, false, Vector3.zero, 0.5f);

            if (Random.Range(1, 3) == 2)
            {
                IslandGenerator.instance.SpawnItem(95, victim.prefab.transform.position, true, "[77FF77]");
            }
        }

        if (victim.prefab_index == 15)// CHICKEN
        {
            SFX.instance.PlaySound2("chicken", false, Vector3.zero, Random.Range(2.4f, 2.7f));

            if (Random.Range(1, 3) == 2)
            {
                IslandGenerator.instance.SpawnItem(65, victim.prefab.transform.position, true, "[77FF77]");
            }
            else if (Random.Range(1, 20) == 2)
            {
                IslandGenerator.instance.SpawnItem(66, victim.prefab.transform.position, true, "[77FF77]");
            }

            if (Random.Range(1, 3) == 2)
            {
                IslandGenerator.instance.SpawnItem(73, victim.prefab.transform.position, true, "[77FF77]");
            }
        }

        if (victim.STATS.ANIMAL == 0 && victim.prefab_index == 1)// AZTEC
        {
            if (Random.Range(1, 6) == 2)
            {
                IslandGenerator.instance.SpawnItem(14, victim.prefab.transform.position, true, "[88FF88]");
            }
            if (Random.Range(1, 4) == 2)
            {
                IslandGenerator.instance.SpawnItem(15, victim.prefab.transform.position, true, "[88FF88]");
            }
            if (Random.Range(1, 10) == 2)
            {
                IslandGenerator.instance.SpawnItem(25, victim.prefab.transform.position, true, "[88FF88]");
            }
        }

        if (victim.prefab_index == 3)// DOG
        {
            if (Random.Range(1, 5) == 2)
            {
                IslandGenerator.instance.SpawnItem(16, victim.prefab.transform.position, true, "[99FF99]");
            }
        }

        if (victim.prefab_index == 5)// BOSS
        {
            if (Random.Range(1, 4) == 2)
            {
                IslandGenerator.instance.SpawnItem(76, victim.prefab.transform.position, true, "[99FF99]");
            }
            else if (Random.Range(1, 4) == 2)
            {
                IslandGenerator.instance.SpawnItem(77, victim.prefab.transform.position, true, "[99FF99]");
            }
        }

        if (victim.prefab_index == 18)// TORTOISE
        {
            if (Random.Range(1, 4) == 2)
            {
                IslandGenerator.instance.SpawnItem(67, victim.prefab.transform.position, true, "[99FF99]");
            }
            if (Random.Range(1, 40) == 15)
            {
                IslandGenerator.instance.SpawnItem(68, victim.prefab.transform.position, true, "[99FF99]");
            }
            if (Random.Range(1, 20) == 5)
            {
                IslandGenerator.instance.SpawnItem(69, victim.prefab.transform.position, true, "[99FF99]");
            }
        }

        if (victim.prefab_index == 8)// BOAR
        {
            if (Random.Range(1, 5) == 2)
            {
                IslandGenerator.instance.SpawnItem(32, victim.prefab.transform.position, true, "[88FF88]");
            }

            if (Random.Range(1, 5) == 2)
            {
                IslandGenerator.instance.SpawnItem(87, victim.prefab.transform.position, true, "[88FF88]");
            }

            if (Random.Range(1, 10) == 2)
            {
                IslandGenerator.instance.SpawnItem(102, victim.prefab.transform.position, true, "[88FF88]");
            }
        }

        if (victim.prefab_index == 4)// SKELETON
        {
            if (Random.Range(1, 4) == 2)
            {
                IslandGenerator.instance.SpawnItem(62, victim.prefab.transform.position, true, "[88FF88]");
            }

            // Same re-rolled bound, giving 1 or 2 coins of 20.
            for (int i = 0; i < Random.Range(1, 3); i++)
            {
                int amount = 20;
                SpawnCoin(amount, victim.prefab.transform.position + new Vector3(0f, 0f, -1f), new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0f) * Random.Range(2f, 3f));
            }

            SFX.instance.PlaySound2("coin" + Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.3f));
        }

        if (victim.prefab_index == 9)// CRAB
        {
            if (Random.Range(1, 3) == 2)
            {
                IslandGenerator.instance.SpawnItem(35, victim.prefab.transform.position, true, "[88FF88]");
            }
        }

        if (victim.prefab_index == 17)
        {
            if (Random.Range(1, 5) == 2)
            {
                IslandGenerator.instance.SpawnItem(23, victim.prefab.transform.position, true, "[88FF88]");
            }

            if (Random.Range(1, 11) == 2)
            {
                IslandGenerator.instance.SpawnItem(59, victim.prefab.transform.position, true, "[88FF88]");
            }

            for (int i = 0; i < 2; i++)
            {
                int amount = 20;
                SpawnCoin(amount, victim.prefab.transform.position + new Vector3(0f, 0f, -1f), new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0f) * Random.Range(2f, 3f));
            }

            SFX.instance.PlaySound2("coin" + Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.3f));
        }

        if (victim.prefab_index == 16)
        {
            if (Random.Range(1, 4) == 2)
            {
                IslandGenerator.instance.SpawnItem(61, victim.prefab.transform.position, true, "[88FF88]");
            }
            if (Random.Range(1, 10) == 5)
            {
                IslandGenerator.instance.SpawnItem(70, victim.prefab.transform.position, true, "[88FF88]");
            }
        }

        if (victim.prefab_index == 21)
        {
            if (Random.Range(1, 4) == 2)
            {
                IslandGenerator.instance.SpawnItem(110, victim.prefab.transform.position, true, "[88FF88]");
            }
        }

        if (victim.prefab_index == 10)
        {
            if (Random.Range(1, 3) == 2)
            {
                IslandGenerator.instance.SpawnItem(23, victim.prefab.transform.position, true, "[88FF88]");
            }
            else if (Random.Range(1, 20) == 6)
            {
                IslandGenerator.instance.SpawnItem(23, victim.prefab.transform.position, true, "[88FF88]");
            }
            if (Random.Range(1, 15) == 6)
            {
                IslandGenerator.instance.SpawnItem(71, victim.prefab.transform.position, true, "[88FF88]");
            }
        }

        if (victim.prefab_index == 11)
        {
            if (Random.Range(1, 5) == 2)
            {
                IslandGenerator.instance.SpawnItem(36, victim.prefab.transform.position, true, "[88FF88]");
            }

            if (Random.Range(1, 15) == 5)
            {
                IslandGenerator.instance.SpawnItem(81, victim.prefab.transform.position, true, "[88FF88]");
            }
            else if (Random.Range(1, 15) == 5)
            {
                IslandGenerator.instance.SpawnItem(80, victim.prefab.transform.position, true, "[88FF88]");
            }

            if (Random.Range(1, 5) == 2)
            {
                IslandGenerator.instance.SpawnItem(13, victim.prefab.transform.position, true, "[88FF88]");
            }
            else if (Random.Range(1, 3) == 2)
            {
                IslandGenerator.instance.SpawnItem(37, victim.prefab.transform.position, true, "[88FF88]");
            }

            // Three coins worth 20, 30 or 40 each.
            for (int lk = 0; lk < 3; lk++)
            {
                SpawnCoin(Random.Range(2, 5) * 10, victim.prefab.transform.position + new Vector3(0f, 0f, -1f), new Vector3(Random.Range(-2f, 2f), Random.Range(1f, 3f), 0f) * Random.Range(2f, 3f));
            }
        }
    }

    /// <summary>
    /// Decides whether losing a pirate ends the game, and does nothing while a menu is open. The
    /// check applies with force, or when the victim is the selected pirate. Then the first team 0
    /// member in GROUP 15 is moved to GROUP 10 and play goes on. If there is none, game over is set
    /// 2 s ahead and the game-over panels fade in.
    /// </summary>
    internal void GameOverCheck(Pirate victim, bool force)
    {
        if ( Simulation.instance.menu )
        {
            return;
        }

        if (force)
        {
            for (int i = 0; i < Crew.size; i++)
            {
                if (Crew[i].STATS.GROUP == 15 && Crew[i].STATS.TEAM == 0)
                {
                    Crew[i].SetGroup(10);
                    STATE.instance.PanCamera(false);
                    Crew[i].Talk("接受指令中！", 10f, 10f);
                    return;
                }
            }

            Simulation.instance.gameover = Time.time + 2f;
            GameObject.Find("GAMEOVER").GetComponent<TweenAlpha>().Play(true);
            GameObject.Find("GAMEOVER.INFO").GetComponent<TweenAlpha>().Play(true);
            Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(false);
            return;
        }

        // Without force, the check applies only to the selected pirate, looked up in
        // OurShipDATA.Crew.
        if (Engine.instance.selected_pirate != -1)
        {
            if (victim == Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate])
            {
                victim.Talk("完了！", 10f, 10f);
                STATE.instance.PanCamera(false);

                for (int i = 0; i < Crew.size; i++)
                {
                    if (Crew[i].STATS.GROUP == 15 && Crew[i].STATS.TEAM == 0)
                    {
                        Crew[i].SetGroup(10);
                        STATE.instance.PanCamera(false);
                        Crew[i].Talk("接受指令中！", 10f, 10f);
                        return;
                    }
                }

                Simulation.instance.gameover = Time.time + 2f;
                GameObject.Find("GAMEOVER").GetComponent<TweenAlpha>().Play(true);
                GameObject.Find("GAMEOVER.INFO").GetComponent<TweenAlpha>().Play(true);
                Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(false);
            }
        }
    }

    /// <summary>
    /// Records side effects of a death. A team 0 death gives team 0 members holding a certain
    /// ability a 5 s avenger window. When enemies is 1 and a team 2 pirate dies, a 1 s kill cam
    /// starts on 3 of 10 rolls. The name is removed from the island registry, and a death sound is
    /// chosen by prefab kind, animal flag and name.
    /// </summary>
    internal void KilledPirateStatistics(Pirate victim)
    {
        if (victim.STATS.TEAM == 0)
        {
            for (int i = 0; i < Crew.size; i++)
            {
                if (Crew[i].STATS.TEAM == 0)
                {
                    if ( Crew[i].STATS.HasAbility("复仇者") )
                    {
                        Crew[i].avenger = Time.time + 5f;
                    }
                }
            }
        }

        if (enemies == 1 && victim.STATS.TEAM == 2)
        {
            if (Random.Range(0, 10) < 3)
            {
                Simulation.instance.killcam = Time.time + 1.0f;
            }
        }

        IslandGenerator.instance.RemovePirateFromIslandRegistery(victim.name);

        if (victim.prefab_index == 17)
        {
            SFX.instance.PlaySound2("dog_death" + Random.Range(1, 3).ToString(), false, Vector3.zero, Random.Range(2.1f, 3f));
        }
        else if (victim.STATS.ANIMAL == 0)
        {
            if (victim.prefab_index == 12)
            {
                SFX.instance.PlaySound2("f_death" + Random.Range(1, 5).ToString(), false, Vector3.zero, Random.Range(0.5f, 1.3f));
            }
            else
            {
                SFX.instance.PlaySound2("death" + Random.Range(1, 10).ToString(), false, Vector3.zero, Random.Range(0.5f, 1.3f));
            }

            if (victim.STATS.TEAM == 0)
            {
                GA.API.Design.NewEvent("GAME:STATS:DEATHS:PIRATE_ALLY");
            }
            else if (victim.STATS.TEAM == 2)
            {
                GA.API.Design.NewEvent("GAME:STATS:DEATHS:PIRATE_ENEMY");
            }
        }
        else if (victim.name.Contains("狗"))
        {
            SFX.instance.PlaySound2("dog_death" + Random.Range(1, 3).ToString(), false, Vector3.zero, Random.Range(0.5f, 1.3f));

            if (victim.STATS.TEAM == 0)
            {
                GA.API.Design.NewEvent("GAME:STATS:DEATHS:DOG_ALLY");
            }
            else if (victim.STATS.TEAM == 2)
            {
                GA.API.Design.NewEvent("GAME:STATS:DEATHS:DOG_ENEMY");
            }
        }
        else if (victim.name.Contains("蜘蛛"))
        {
            SFX.instance.PlaySound2("spider_death".ToString(), false, Vector3.zero, Random.Range(0.5f, 1.3f));

            if (victim.STATS.TEAM == 0)
            {
                GA.API.Design.NewEvent("GAME:STATS:DEATHS:SPIDER_ALLY");
            }
            else if (victim.STATS.TEAM == 2)
            {
                GA.API.Design.NewEvent("GAME:STATS:DEATHS:SPIDER_ENEMY");
            }
        }
        else if (victim.name.Contains("野猪"))
        {
            SFX.instance.PlaySound2("boar" + Random.Range(1, 3).ToString(), false, Vector3.zero, Random.Range(0.5f, 0.85f));

            if (victim.STATS.TEAM == 0)
            {
                GA.API.Design.NewEvent("GAME:STATS:DEATHS:BOAR_ALLY");
            }
            else if (victim.STATS.TEAM == 2)
            {
                GA.API.Design.NewEvent("GAME:STATS:DEATHS:BOAR_ENEMY");
            }
        }
    }

    /// <summary>
    /// Kill with no attacker. Statistics come first, then the same removal, loot, dead body tile,
    /// weapon drop and corpse physics as the other overload. Unlike it, there is no renown or kill
    /// count, no split, no attached prefab, and the weapon is flung along the victim's own facing.
    /// EQUIP1 must be a valid item for non-animals, since its skin is read without a check.
    /// </summary>
    public void KillPirate(Pirate victim)
    {
        KilledPirateStatistics(victim);

        ClosePirateMenu(victim);

        Crew.Remove(victim);
        Destroy(victim.emblem);
        Destroy(victim.prefab.GetComponent<PirateLadderLogic>());
        victim.prefab.GetComponent<CapsuleCollider>().radius = 0.05f;

        SpawnLoot(victim, null);

        // A body standing on this ship becomes a "dead body" tile of this ship.
        if (victim.prefab.transform.parent == this.transform)
        {
            ShipItemData se = victim.prefab.AddComponent<ShipItemData>();
            se.TILE_INDEX = 54;
            se.name = "dead body";
            victim.prefab.transform.parent = this.transform;
        }

        if (victim.STATS.ANIMAL == 0)
        {
            victim.Weapon.GetComponent<Renderer>().material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].SKIN]);
            victim.Weapon.renderer.enabled = true;
            victim.Weapon.GetComponent<TweenRotation>().enabled = false;
            victim.Weapon.GetComponent<TweenPosition>().enabled = false;
            victim.Weapon.rigidbody.isKinematic = false;
            victim.Weapon.rigidbody.AddForce((victim.prefab.transform.right + new Vector3(0f, 0.5f, 0f)) * Random.Range(4, 8), ForceMode.Impulse);
            victim.Weapon.transform.parent = Engine.instance.OurShipDATA.transform;
            victim.Weapon.AddComponent<IfAboveThenSlow>();
            victim.Weapon.transform.parent = null;
            victim.Weapon.AddComponent<RaycastParent>();

            // Same pickup rule as the other overload, 31 in 101 or always for prefab kind 5,
            // without the coin particles.
            if (Random.Range(0, 101) <= 30 || victim.prefab_index == 5)
            {
                victim.Weapon.name = "weapon_" + victim.STATS.EQUIP1;
                Engine.instance.DroppedItems.Add(victim.Weapon);
                Engine.instance.DroppedItemsCD.Add(Time.time + 2f);
            }
        }

        victim.MakeSleep();

        victim.prefab.GetComponent<CapsuleCollider>().height = 0.14f;
        victim.prefab.transform.parent = Engine.instance.OurShipDATA.transform;
        victim.prefab.rigidbody.constraints = RigidbodyConstraints.None;
        victim.prefab.rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        victim.prefab.rigidbody.useGravity = true;
        victim.prefab.rigidbody.drag = 0f;
        victim.prefab.rigidbody.AddForce(victim.prefab.transform.up * 5f);
        victim.prefab.AddComponent<IfAboveThenSlow>();
        ApplyBlood(victim);

        EraseTarget(victim);
        victim.STATS.TARGET = null;
        victim = null;
    }

    /// <summary>
    /// Cuts the victim's sliceable sprite into pieces. With 2 or fewer parts it uses one random cut
    /// line through its screen position (slightly tilted, near vertical, or horizontal); with more
    /// it shatters into parts pieces. Each piece gets a collider, a continuous-collision rigidbody
    /// and gravity. Pieces of kinds other than 4, and not from crates, get RandomPrefabs[0]
    /// attached.
    /// </summary>
    public void Split(Pirate victim, Pirate attacker, int parts)
    {
        // The cut lines are in screen space, so the sprite's world position is converted first,
        // and offsets of 1 or 2 pixels set each line's direction.
        Vector3 p1 = Camera.main.WorldToScreenPoint(victim.SPRITE_SLICE.gameObject.transform.position + new Vector3(0f, 0f, 0f));
        GameObject[] splitpirates = null;

        if (parts <= 2)
        {
            int split_by = Random.Range(0, 3);

            if (split_by == 0)
            {
                splitpirates = TurboSlice.instance.splitByLine(victim.SPRITE_SLICE.gameObject, Engine.instance.MainCamera, p1 - new Vector3(1f, Random.Range(-2f, 0f), 0f), p1 + new Vector3(1f, Random.Range(-2f, 0f), 0f));
            }
            else if (split_by == 1)
            {
                splitpirates = TurboSlice.instance.splitByLine(victim.SPRITE_SLICE.gameObject, Engine.instance.MainCamera, p1 - new Vector3(0f, Random.Range(0f, -2f), 0f), p1 + new Vector3(0f, Random.Range(-2f, 0f), 0f));
            }
            else if (split_by == 2)
            {
                splitpirates = TurboSlice.instance.splitByLine(victim.SPRITE_SLICE.gameObject, Engine.instance.MainCamera, p1 - new Vector3(1f, 0f, 0f), p1 + new Vector3(1f, 0f, 0f));
            }
        }
        else
        {
            splitpirates = TurboSlice.instance.shatter(victim.SPRITE_SLICE.gameObject, parts);
        }

        victim.prefab.rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        victim.prefab.GetComponent<TweenRotation>().enabled = false;

        // The whole body becomes a dead body tile when it is parented to this ship.
        if (victim.prefab.transform.parent == this.transform)
        {
            ShipItemData se = victim.prefab.AddComponent<ShipItemData>();
            se.TILE_INDEX = 54;
            se.name = "dead body";
            victim.prefab.transform.parent = this.transform;
        }

        for (int i = 0; i < splitpirates.Length; i++)
        {
            CapsuleCollider cp = splitpirates[i].AddComponent<CapsuleCollider>();
            cp.radius = 0.4f;
            cp.height = 0.7f;
            splitpirates[i].AddComponent<IfAboveThenSlow>();

            Rigidbody rg = splitpirates[i].AddComponent<Rigidbody>();
            rg.collisionDetectionMode = CollisionDetectionMode.Continuous;

            // Above 3 parts the pieces burst in random directions. With 3 or fewer they fly along
            // the attacker's facing and, on this ship, each becomes a dead body tile.
            if (parts > 3)
            {
                rg.AddForce(new Vector3(Random.Range(-20, 20), Random.Range(2, 20), 0f), ForceMode.Impulse);
            }
            else
            {
                rg.AddForce((attacker.prefab.transform.right + new Vector3(0f, 1f, 0f)) * Random.Range(2, 8), ForceMode.Impulse);

                if (victim.prefab.transform.parent == this.transform)
                {
                    ShipItemData se = splitpirates[i].AddComponent<ShipItemData>();
                    se.TILE_INDEX = 54;
                    se.name = "dead body";
                    splitpirates[i].transform.parent = this.transform;
                }
            }

            rg.useGravity = true;

            if (victim.prefab_index != 4 && !victim.name.Contains("Crate"))
            {
                GameObject prefab_to_spawn = Instantiate(Engine.instance.RandomPrefabs[0], splitpirates[i].transform.position, Quaternion.identity) as GameObject;
                prefab_to_spawn.transform.parent = splitpirates[i].transform;
                prefab_to_spawn.transform.localPosition = new Vector3(0f, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// Applies a blast at _cannon's x and y to one tile array, ignoring depth. A tile with CANNONS
    /// whose tile type is not marked CANNON is removed and remembered when in range. A solid,
    /// blocking tile with HP loses 30·(range − dist)/range, which is 20 at distance 1 of range 3.
    /// At 0 HP or below it becomes tile 48 on layer 21 with no collider. Afterwards each removed
    /// cannon blasts through SpawnCannon, which calls DamageHull again, so cannons can set each
    /// other off.
    /// </summary>
    internal void DamageHullInternal(ShipItemData[] items, GameObject _cannon, float range, int damage)
    {
        List<Vector3> cannon_respawn = new List<Vector3>();

        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null)
            {
                if (items[i].collider != null)
                {
                    if (items[i].CANNONS > 0 && !Engine.instance.Tiles[items[i].TILE_INDEX].CANNON)
                    {
                        float dist = Vector3.Distance(items[i].gameObject.transform.position, new Vector3(_cannon.transform.position.x, _cannon.transform.position.y, items[i].gameObject.transform.position.z));

                        if (dist < range)
                        {
                            Vector3 tr = items[i].gameObject.transform.position;
                            // Destroy takes effect only at the end of the frame, so the tile is
                            // also moved far away. Chained blasts in the same frame then measure
                            // it as out of range, and its slot in this array is nulled.
                            items[i].gameObject.transform.position = new Vector3(10000f, 10000f, 10000f);

                            Destroy(items[i].gameObject);
                            items[i] = null;

                            cannon_respawn.Add(tr);
                        }
                    }
                    else if (!items[i].collider.isTrigger && Engine.instance.Tiles[items[i].TILE_INDEX].BLOCK && Engine.instance.Tiles[items[i].TILE_INDEX].HP > 0f)
                    {
                        float dist = Vector3.Distance(items[i].gameObject.transform.position, new Vector3(_cannon.transform.position.x, _cannon.transform.position.y, items[i].gameObject.transform.position.z));

                        if (dist < range)
                        {
                            items[i].HP -= 30f * ((range - dist) / range);

                            if (items[i].HP <= 0f)
                            {
                                Engine.instance.OtherEffect(items[i].transform.position, 3);

                                items[i].gameObject.layer = 21;
                                items[i].TILE_INDEX = 48;
                                items[i].gameObject.collider.enabled = false;

                                AnimateTiledTexture animTile = items[i].GetComponent<AnimateTiledTexture>();
                                animTile._newMaterialInstance = true;
                                animTile._sprite = 48;
                                animTile.ChangeMaterial(animTile.renderer.sharedMaterial, true);
                                animTile.ApplyOffset();
                            }
                        }
                    }
                }
            }
        }

        // The chained blasts wait until the scan ends, so the recursive DamageHull does not run in
        // the middle of this loop.
        for (int i = 0; i < cannon_respawn.Count; i++)
        {
            SpawnCannon(cannon_respawn[i], Vector3.zero, false, 1, 4.5f);
        }
    }

    /// <summary>
    /// Blasts this ship's tiles and ShipLibrary's item tiles, the latter as a copied array. Unless
    /// the source is named "wreck", it then deals damage to every crew member within range in x and
    /// y.
    /// </summary>
    internal void DamageHull(GameObject _cannon, float range, int damage)
    {
        DamageHullInternal(ShipItems, _cannon, range, damage);
        DamageHullInternal(ShipLibrary.instance.ITEMS.ToArray(), _cannon, range, damage);

        if (_cannon.name != "wreck")
        {
            for (int i = 0; i < Crew.size; i++)
            {
                float dist = Vector3.Distance(Crew[i].prefab.transform.position, new Vector3(_cannon.transform.position.x, _cannon.transform.position.y, Crew[i].prefab.transform.position.z));
                int dmg = damage;

                if (dist < range)
                {
                    bool _die = false;
                    
                    // A hit expected to kill gives the pirate a random shove first and marks it
                    // for the index check below.
                    if (Crew[i].STATS.LIFE <= dmg)
                    {
                        Crew[i].prefab.rigidbody.AddForce(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * Random.Range(200, 550), ForceMode.Force);
                        _die = true;
                    }
                    else
                    {
                        if (Crew.size > i)
                        {
                            // A surviving non-animal boarder outside team 0 and not parented to
                            // our ship switches to attacking the ship, when our side has fewer
                            // than 2 on land and more than 1 on the ship.
                            if (Crew[i].STATS.TEAM != 0 && Crew[i].STATS.ANIMAL == 0 && Engine.instance.OurShipDATA.allies_land < 2 && Engine.instance.OurShipDATA.allies_ship > 1 && Engine.instance.OurShipDATA.transform != Crew[i].prefab.transform.parent)
                            {
                                Crew[i].attackplayership = true;
                            }
                        }
                    }

                    Pirate hit = Crew[i];
                    TakeDamage(hit, dmg, true);

                    // A passive can keep a lethally hit pirate alive and in Crew.
                    if (_die && (i >= Crew.size || Crew[i] != hit))
                    {
                        // After a removal the next pirate has moved into slot i, so the index
                        // steps back to visit it.
                        i--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends crew index ind to the island edge to prepare a grapple. It tries IslandCenter at
    /// fractions 0, 0.02 … 0.28 and takes the first point CanTravelTo accepts. That point becomes
    /// GRAPPLESHOOTLOCATION, and GrappleToIsland is armed for 60 s; CanHookFromShip checks it each
    /// tick and fires the hook. Pathing is paused 6 s and random paths blocked. Nothing happens if
    /// ShipEnd or IslandCenter(0) is zero.
    /// </summary>
    internal void GrappleToPlayerShip(int ind)
    {
        Vector3 ship_end = Engine.instance.OurShipDATA.ShipEnd();

        if (ship_end != Vector3.zero)
        {
            Vector3 island_pos = Engine.instance.OurShipDATA.IslandCenter(0f);

            if (island_pos != Vector3.zero)
            {
                // FIND A GOOD LOCATION FOR PIRATE TO JUMP ON
                for (int i = 0; i < 15; i++)
                {
                    ship_end = Engine.instance.OurShipDATA.IslandCenter(0f + i / 50f);

                    if (Engine.instance.OurShipDATA.CanTravelTo(Engine.instance.OurShipDATA.Crew[ind].prefab.transform.position, ship_end))
                    {
                        Engine.instance.OurShipDATA.Crew[ind].GOTO(ship_end);
                        Engine.instance.OurShipDATA.Crew[ind].goingto = ship_end;
                        Engine.instance.OurShipDATA.Crew[ind].GRAPPLESHOOTLOCATION = ship_end;
                        Engine.instance.OurShipDATA.Crew[ind].GrappleToIsland = Time.time + 60f;
                        Engine.instance.OurShipDATA.Crew[ind].pathdelay = Time.time + 6f;
                        Engine.instance.OurShipDATA.Crew[ind].block_randompath = true;
                        Engine.instance.OurShipDATA.Crew[ind].timetonextwaypoint = Time.time + 10f;
                        break;
                    }
                }
            }
        }
    }
}
