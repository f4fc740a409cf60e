/*
 * Runs the idle social life of the ship's crew. Each Simulate call for a crew index tries, in
 * order, a tavern visit, a weapon upgrade at a merchant, pairing up and chatting with another crew
 * member, and idle chatter. The state lives on each Pirate and its STATS (talk_target, delays,
 * friend scores) and is written on both partners, so each side sees the pairing. Friend scores
 * also act as per-island day markers, under keys such as "tavern", "tavernfood" or "weaponupgrade"
 * followed by the island index. A pairing runs SeekNewFriendship to match two crew, GoToTarget to
 * walk over, Hello once in reach, and then Talk every 2 to 3.3 seconds until it expires.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendSystem
{
    public FriendSystem()
    {
    }
    
    /// <summary>
    /// Opens a conversation: the speaker says a random friend_hello line with "[X]" replaced by the
    /// partner's name. Both sides then record each other and a deadline 61 seconds ahead, which
    /// Talk checks to end the pairing.
    /// </summary>
    public void Hello(int index, int target)
    {
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        Pirate other = Engine.instance.OurShipDATA.Crew[target];
        string PICKED_HELLO_STR = Engine.instance.LIBRARY.friend_hello[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_hello.Count)];
        string PCIKED_STRING = PICKED_HELLO_STR.Replace("[X]", other.name);
        pirate.Talk2(PCIKED_STRING, 9f, 15f);
        pirate.STATS.AddFriend(other.name, 0);
        pirate.STATS.old_talk_target = target;
        pirate.STATS.old_talk_target_delay = Time.time + 61f;
        other.STATS.old_talk_target = index;
        other.STATS.old_talk_target_delay = Time.time + 61f;
    }
    
    /// <summary>
    /// Says one line to the partner and moves both friendship scores the same way. The band is
    /// chosen by the speaker's score toward the partner and the morale gap between them.
    /// </summary>
    public void Talk(int index, int target)
    {
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        Pirate other = Engine.instance.OurShipDATA.Crew[target];
        int friendship = pirate.STATS.GetFriend(other.name);
        // A team-0 speaker with the BULLY skill has a 10% chance per exchange (Random.Range(0,100)
        // < 10) to call TakeDamage with the partner first and the speaker second. The chat below
        // still happens.
        if (pirate.STATS.GetSkillLV("BULLY") > 0 && UnityEngine.Random.Range(0, 100) < 10 && pirate.STATS.TEAM == 0)
            Engine.instance.OurShipDATA.TakeDamage(other, pirate);
        // A near-neutral score (between -30 and 30) with a morale gap over 200 gives a negative
        // line and -5 to both. For example, morale 500 against 250 is a gap of 250, so with a
        // score of 10 this branch runs.
        if (Mathf.Abs(pirate.STATS.MORALE - other.STATS.MORALE) > 200f && Mathf.Abs(friendship) <= 30)
        {
            string PICKED_HELLO_STR = Engine.instance.LIBRARY.friend_negative[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_negative.Count)];
            string PCIKED_STRING = PICKED_HELLO_STR.Replace("[X]", other.name);
            pirate.Talk2(PCIKED_STRING, 9f, 15f);
            pirate.STATS.AddFriend(other.name, -5);
            other.STATS.AddFriend(pirate.name, -5);
        }
        else if (Mathf.Abs(pirate.STATS.MORALE - other.STATS.MORALE) <= 200f && Mathf.Abs(friendship) <= 30)
        {
            string PICKED_HELLO_STR = Engine.instance.LIBRARY.friend_neutral[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_neutral.Count)];
            string PCIKED_STRING = PICKED_HELLO_STR.Replace("[X]", other.name);
            pirate.Talk2(PCIKED_STRING, 9f, 15f);
            pirate.STATS.AddFriend(other.name, 3);
            other.STATS.AddFriend(pirate.name, 3);
        }
        else if (friendship > 30 && friendship < 60)
        {
            string PICKED_HELLO_STR = Engine.instance.LIBRARY.friend_happy[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_happy.Count)];
            string PCIKED_STRING = PICKED_HELLO_STR.Replace("[X]", other.name);
            pirate.Talk2(PCIKED_STRING, 9f, 15f);
            pirate.STATS.AddFriend(other.name, 4);
            other.STATS.AddFriend(pirate.name, 4);
        }
        else if (friendship > 60)
        {
            string PICKED_HELLO_STR = Engine.instance.LIBRARY.friend_happy[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_happy.Count)];
            string PCIKED_STRING = PICKED_HELLO_STR.Replace("[X]", other.name);
            pirate.Talk2(PCIKED_STRING, 9f, 15f);
            pirate.STATS.AddFriend(other.name, 4);
            other.STATS.AddFriend(pirate.name, 4);
        }
        else if (friendship < -30 && friendship > -60)
        {
            string PICKED_HELLO_STR = Engine.instance.LIBRARY.friend_bad[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_bad.Count)];
            string PCIKED_STRING = PICKED_HELLO_STR.Replace("[X]", other.name);
            pirate.Talk2(PCIKED_STRING, 9f, 15f);
            pirate.STATS.AddFriend(other.name, -4);
            other.STATS.AddFriend(pirate.name, -4);
        }
        else if (friendship < -60)
        {
            string PICKED_HELLO_STR = Engine.instance.LIBRARY.friend_bad[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_bad.Count)];
            string PCIKED_STRING = PICKED_HELLO_STR.Replace("[X]", other.name);
            pirate.Talk2(PCIKED_STRING, 9f, 15f);
            pirate.STATS.AddFriend(other.name, -4);
            other.STATS.AddFriend(pirate.name, -4);
        }
        // The pairing ends only once the deadline is nonzero and in the past. Hello sets it 61
        // seconds ahead. If Hello never ran, the -1 set at pairing already counts as expired, so
        // the pair splits after this single exchange.
        if (pirate.STATS.old_talk_target_delay >= Time.time || pirate.STATS.old_talk_target_delay == 0f)
            return;
        pirate.STATS.talk_target = -1;
        pirate.STATS.old_talk_target_delay = 0.0f;
        other.STATS.talk_target = -1;
        other.STATS.old_talk_target_delay = 0.0f;
    }
    
    /// <summary>
    /// The target's score toward the speaker drops by 1, and the speaker says a thief line naming
    /// the target. Random.Range(1, 3) on ints gives 1 or 2 gold taken from the ship. The total is
    /// clamped so it never goes below zero.
    /// </summary>
    public void SeekThief(int index, int target)
    {
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        Pirate other = Engine.instance.OurShipDATA.Crew[target];
        other.STATS.AddFriend(pirate.name, -1);
        string PICKED_HELLO_STR = Engine.instance.LIBRARY.friend_thief[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_thief.Count)];
        string PCIKED_STRING = PICKED_HELLO_STR.Replace("[X]", other.name);
        pirate.Talk2(PCIKED_STRING, 9f, 15f);
        Engine.instance.OurShipDATA.GOLD -= UnityEngine.Random.Range(1, 3);
        if (Engine.instance.OurShipDATA.GOLD > 0)
            return;
        Engine.instance.OurShipDATA.GOLD = 0;
    }
    
    /// <summary>
    /// Applies only to crew with both the Citizen and Weapon abilities, and only once impressedelay
    /// has passed. The weapon animation repeats every 0.4 to 3.5 seconds. The impressed line is
    /// spoken only when the separate 7 to 15 second timer has also run out.
    /// </summary>
    public void SeekWeaponEnthusiast(int index)
    {
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        if (!pirate.STATS.HasAbility("Citizen") || !pirate.STATS.HasAbility("Weapon") || pirate.impressedelay >= Time.time)
            return;
        if (pirate.impressedelay2 < Time.time)
        {
            string IMPRESSEDS = Engine.instance.LIBRARY.friend_impressed[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_impressed.Count)];
            pirate.Talk2(IMPRESSEDS, 9f, 15f);
            pirate.impressedelay2 = Time.time + UnityEngine.Random.Range(7f, 15f);
        }
        pirate.impressedelay = Time.time + UnityEngine.Random.Range(0.4f, 3.5f);
        pirate.MakeWeaponAnimation();
    }
    
    /// <summary>
    /// Serves rum from the tavern keeper at crewIndex target. Adding (day - stored) sets the
    /// "tavern"+island marker to today: for example, stored 3 on day 7 adds 4, giving 7. SeekTavern
    /// compares this marker with the current day.
    /// </summary>
    public void TavernRum(int index, int target)
    {
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        Pirate other = Engine.instance.OurShipDATA.Crew[target];
        pirate.STATS.AddFriend("tavern" + IslandGenerator.instance.index, Simulation.instance.day - pirate.STATS.GetFriend("tavern" + IslandGenerator.instance.index));
        pirate.eatdelay = 0.0f;
        string PICKED_HELLO_STR = Engine.instance.LIBRARY.friend_tavernrum[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_tavernrum.Count)];
        pirate.Talk2(PICKED_HELLO_STR, 9f, 15f);
        string PCIKED_STRING = Engine.instance.LIBRARY.friend_tavernagree[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_tavernagree.Count)];
        other.Talk2(PCIKED_STRING, 9f, 15f);
        // Clearing path stops any walk in progress. The pirate then holds the new tile-60 item
        // (FOOD 1, HP 4) as DragObject. SeekTavern returns early while DragObject is set, so no
        // second order is placed until the item is gone.
        pirate.path = null;
        pirate.DragObject = Engine.instance.ConstructTile(pirate.prefab.transform.position + new Vector3(0.0f, 0.1f, Engine.instance.Tiles[60].LAYER), 60, false, false).GetComponent<ShipItemData>();
        pirate.DragObject.transform.parent = null;
        pirate.DragObject.FOOD = 1f;
        pirate.DragObject.HP = 4f;
    }
    
    /// <summary>
    /// Upgrades the weapon in the speaker's EQUIP1 slot at the merchant. It stamps the
    /// "weaponupgrade"+island marker with today's day, so SeekWeaponSmith refuses another upgrade
    /// on this island today. It also charges 100 TOTAL_MONEY, the minimum that SeekWeaponSmith
    /// requires.
    /// </summary>
    public void UpgradeWeapon(int index, int target)
    {
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        Pirate other = Engine.instance.OurShipDATA.Crew[target];
        int equipIndex = pirate.STATS.EQUIP1;
        pirate.STATS.AddFriend("weaponupgrade" + IslandGenerator.instance.index, Simulation.instance.day - pirate.STATS.GetFriend("weaponupgrade" + IslandGenerator.instance.index));
        pirate.eatdelay = 0.0f;
        string PICKED_HELLO_STR = Engine.instance.LIBRARY.friend_weaponupgrade[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_weaponupgrade.Count)];
        string PCIKED_STRING1 = PICKED_HELLO_STR.Replace("[X]", Engine.instance.Equips.ITEMS[equipIndex].WEAPON_NAME);
        pirate.Talk2(PCIKED_STRING1, 9f, 15f);
        string PCIKED_STRING2 = Engine.instance.LIBRARY.friend_weaponupgrade_merchant[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_weaponupgrade_merchant.Count)];
        other.Talk2(PCIKED_STRING2, 9f, 15f);
        pirate.path = null;
        ++Engine.instance.Equips.ITEMS[equipIndex].upgradelevel;
        pirate.STATS.TOTAL_MONEY -= 100;
        // Finds the weapon template whose TAG matches the item's WEAPON_NAME. DAMAGE, DELAY and
        // RANGE are then set between the template's two ends at fraction level/7. For example,
        // level 3 with DAMAGE {10, 24} gives 10 + 14·3/7 = 16. SeekWeaponSmith stops at level 6,
        // so upgrades through this path reach at most 6/7 of the way.
        for (int weaponIndex = 0; weaponIndex < Engine.instance.Equips.Weapons.Count; ++weaponIndex)
        {
            if (Engine.instance.Equips.ITEMS[equipIndex].WEAPON_NAME == Engine.instance.Equips.Weapons[weaponIndex].TAG)
            {
                NGUITools.PlaySound(UICommands.instance.upgrade_clip, 0.7f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(0.5f, 0.9f));
                Engine.instance.Equips.ITEMS[equipIndex].DAMAGE = Mathf.Lerp(Engine.instance.Equips.Weapons[weaponIndex].DAMAGE[0], Engine.instance.Equips.Weapons[weaponIndex].DAMAGE[1], Engine.instance.Equips.ITEMS[equipIndex].upgradelevel / 7f);
                Engine.instance.Equips.ITEMS[equipIndex].DELAY = Mathf.Lerp(Engine.instance.Equips.Weapons[weaponIndex].DELAY[0], Engine.instance.Equips.Weapons[weaponIndex].DELAY[1], Engine.instance.Equips.ITEMS[equipIndex].upgradelevel / 7f);
                Engine.instance.Equips.ITEMS[equipIndex].RANGE = Mathf.Lerp(Engine.instance.Equips.Weapons[weaponIndex].RANGE[0], Engine.instance.Equips.Weapons[weaponIndex].RANGE[1], Engine.instance.Equips.ITEMS[equipIndex].upgradelevel / 7f);
                break;
            }
        }
    }
    
    /// <summary>
    /// Works like TavernRum, but stamps the "tavernfood"+island marker and spawns tile 59 with HP 1
    /// instead of tile 60 with HP 4. It reuses the rum and agree line lists.
    /// </summary>
    public void TavernFood(int index, int target)
    {
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        Pirate other = Engine.instance.OurShipDATA.Crew[target];
        pirate.STATS.AddFriend("tavernfood" + IslandGenerator.instance.index, Simulation.instance.day - pirate.STATS.GetFriend("tavernfood" + IslandGenerator.instance.index));
        pirate.eatdelay = 0.0f;
        string PICKED_HELLO_STR = Engine.instance.LIBRARY.friend_tavernrum[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_tavernrum.Count)];
        pirate.Talk2(PICKED_HELLO_STR, 9f, 15f);
        string PCIKED_STRING = Engine.instance.LIBRARY.friend_tavernagree[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.friend_tavernagree.Count)];
        other.Talk2(PCIKED_STRING, 9f, 15f);
        pirate.path = null;
        pirate.DragObject = Engine.instance.ConstructTile(pirate.prefab.transform.position + new Vector3(0.0f, 0.1f, Engine.instance.Tiles[59].LAYER), 59, false, false).GetComponent<ShipItemData>();
        pirate.DragObject.transform.parent = null;
        pirate.DragObject.FOOD = 1f;
        pirate.DragObject.HP = 1f;
    }
    
    /// <summary>
    /// Runs the per-tick behaviour of one crew member. It does nothing while the ship has enemies
    /// or the slot is empty.
    /// </summary>
    public void Simulate(int index)
    {
        if (Engine.instance.OurShipDATA.enemies > 0)
            return;
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        if (pirate == null)
            return;
        // Once TalkDelay has passed, some prefab types make their own sound. Prefabs 16, 22, 23
        // and 24 say a themed idle line, wait 8 to 15 seconds and end the tick. Prefabs 15, 19 and
        // 20 make their noise, wait 6 to 10 seconds and carry on to the logic below.
        if (pirate.STATS.TalkDelay < Time.time)
        {
            if (pirate.prefab_index == 16)
            {
                pirate.Talk(Engine.instance.LIBRARY.IdleImperialMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleImperialMessages.Count)], 20f, 50f);
                pirate.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(8f, 15f);
                return;
            }
            if (pirate.prefab_index == 22)
            {
                pirate.Talk(Engine.instance.LIBRARY.IdleChineseMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleChineseMessages.Count)], 20f, 50f);
                pirate.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(8f, 15f);
                return;
            }
            if (pirate.prefab_index == 23)
            {
                pirate.Talk(Engine.instance.LIBRARY.IdleVikingMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleVikingMessages.Count)], 20f, 50f);
                pirate.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(8f, 15f);
                return;
            }
            if (pirate.prefab_index == 24)
            {
                pirate.Talk(Engine.instance.LIBRARY.IdleSpanishMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleSpanishMessages.Count)], 20f, 50f);
                pirate.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(8f, 15f);
                return;
            }
            if (pirate.prefab_index == 15)
            {
                SFX.instance.PlaySound2("chicken", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));
                pirate.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(6f, 10f);
            }
            else if (pirate.prefab_index == 19)
            {
                pirate.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(6f, 10f);
                pirate.Talk2("Blarg!", 5f, 10f);
            }
            else if (pirate.prefab_index == 20)
            {
                pirate.STATS.TalkDelay = Time.time + UnityEngine.Random.Range(6f, 10f);
                pirate.Talk2("Iiiirgh!", 5f, 10f);
            }
        }
        // Animals, crew with a combat TARGET, prefab 17, and crew whose one-second throttle has
        // not expired do nothing further. The throttle limits the seek logic below to about once
        // per second per pirate.
        if (pirate.STATS.ANIMAL != 0 || pirate.friendsimulatedelay > Time.time || pirate.STATS.TARGET != null || pirate.prefab_index == 17)
            return;
        pirate.friendsimulatedelay = Time.time + 1f;
        // Waits while the current time is still more than 20 seconds short of GrappleToIsland, and
        // while a SimulationTarget is set.
        if (pirate.GrappleToIsland - 20f > Time.time)
            return;
        if (pirate.SimulationTarget != null)
            return;
        // Each Seek method returns true when it acted or started walking, which ends the tick.
        // Tavern needs come first, then the weapon smith.
        if (this.SeekTavern(index))
            return;
        if (this.SeekWeaponSmith(index))
            return;
        // Ordinary crew look for conversation partners. Only Merchants and Citizens go on to the
        // weapon-enthusiast and idle-talk code below.
        if (!pirate.STATS.HasAbility("Merchant") && !pirate.STATS.HasAbility("Citizen"))
        {
            this.SeekNewFriendship(index);
            return;
        }
        this.SeekWeaponEnthusiast(index);
        // The idle line here does not reset TalkDelay in this method. Prefab 1 uses the tribal
        // list.
        if (pirate.STATS.TalkDelay >= Time.time || pirate.prefab_index == 17)
            return;
        if (pirate.prefab_index == 1)
            pirate.Talk(Engine.instance.LIBRARY.IdleTribal[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleTribal.Count)], 20f, 50f);
        else
            pirate.Talk(Engine.instance.LIBRARY.IdleMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleMessages.Count)], 20f, 50f);
    }
    
    /// <summary>
    /// Returns true only when both indices are below Crew.size, both slots are filled, and the two
    /// prefabs are less than 2.5 apart in x and less than 3 apart in y. For example, positions
    /// (0,0) and (2,2.9) are close, while (0,0) and (2.5,0) are not.
    /// </summary>
    internal bool CloseBy(int index, int target)
    {
        if (target >= Engine.instance.OurShipDATA.Crew.size || index >= Engine.instance.OurShipDATA.Crew.size || (Engine.instance.OurShipDATA.Crew[target] == null || Engine.instance.OurShipDATA.Crew[index] == null) || (Mathf.Abs(Engine.instance.OurShipDATA.Crew[index].prefab.transform.position.x - Engine.instance.OurShipDATA.Crew[target].prefab.transform.position.x) >= 2.5f || Mathf.Abs(Engine.instance.OurShipDATA.Crew[index].prefab.transform.position.y - Engine.instance.OurShipDATA.Crew[target].prefab.transform.position.y) >= 3f))
            return false;
        return true;
    }
    
    /// <summary>
    /// Drives one side of a pairing and always returns false, so Simulate ends the tick after
    /// calling it. It does one of three things: find a partner, talk when in reach, or walk toward
    /// the partner.
    /// </summary>
    internal bool SeekNewFriendship(int index)
    {
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        if (pirate == null || pirate.STATS.HasAbility("Merchant") || pirate.STATS.HasAbility("Citizen"))
            return false;
        // Drops a talk_target whose crew slot has been emptied, so the search below can start
        // again.
        if (pirate.STATS.talk_target != -1 && Engine.instance.OurShipDATA.Crew[pirate.STATS.talk_target] == null)
            pirate.STATS.talk_target = -1;
        if (pirate.STATS.talk_target == -1)
        {
            // The search runs only when the pirate is not already walking. It tries the pirate's
            // own team, then teams 0, 3 and 1, with up to 10 random picks each, and stops at the
            // first match.
            if (pirate.path == null)
            {
                List<int> crewIndexes;
                int tries;
                bool found = false;
                foreach (int team in new int[4]{ pirate.STATS.TEAM, 0, 3, 1 })
                {
                    if (!found)
                    {
                        crewIndexes = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(team);
                        for (tries = 10; tries > 0 && pirate != null && crewIndexes.Count > 0; --tries)
                        {
                            int candidateIndex = crewIndexes[UnityEngine.Random.Range(0, crewIndexes.Count)];
                            Pirate candidate = Engine.instance.OurShipDATA.Crew[candidateIndex];
                            // A candidate must have been idle within the last 0.5 seconds, be free
                            // (talk_target -1), not be the seeker, not be an animal, and not be
                            // hooked. It must also share the seeker's parent transform and not be
                            // a Merchant or Citizen.
                            if (candidate != null && candidate.prefab != null && (candidate.idled + 0.5f > Time.time && candidate.idled != 0f && (candidate.STATS.talk_target == -1 && candidateIndex != index) && candidate.STATS.ANIMAL == 0) && (candidate.prefab.transform.parent == pirate.prefab.transform.parent && !candidate.STATS.HasAbility("Merchant") && (!candidate.STATS.HasAbility("Citizen") && candidate.STATS.OnHook == null)))
                            {
                                // Both sides point at each other and get a 30-second window in
                                // which reaching the partner triggers Hello. Their old-pairing
                                // fields are reset to -1.
                                pirate.STATS.talk_target = candidateIndex;
                                candidate.STATS.talk_target = index;
                                pirate.STATS.talk_ready_delay = Time.time + 30f;
                                candidate.STATS.talk_ready_delay = Time.time + 30f;
                                pirate.STATS.old_talk_target = -1f;
                                pirate.STATS.old_talk_target_delay = -1f;
                                candidate.STATS.old_talk_target = -1f;
                                candidate.STATS.old_talk_target_delay = -1f;
                                found = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
        else if (this.CloseBy(index, pirate.STATS.talk_target))
        {
            // Hello runs only inside the 30-second window, and zeroing talk_ready_delay makes it
            // fire once per pairing. After that, Talk runs whenever talk_delay, re-armed to 2 to
            // 3.3 seconds each time, has passed.
            if (pirate.STATS.talk_ready_delay > Time.time)
            {
                this.Hello(index, pirate.STATS.talk_target);
                pirate.STATS.talk_delay = Time.time + UnityEngine.Random.Range(2f, 3.3f);
                pirate.STATS.talk_ready_delay = 0.0f;
            }
            else if (pirate.STATS.talk_delay < Time.time)
            {
                pirate.STATS.talk_delay = Time.time + UnityEngine.Random.Range(2f, 3.3f);
                this.Talk(index, pirate.STATS.talk_target);
            }
        }
        else
        {
            Pirate partner = Engine.instance.OurShipDATA.Crew[pirate.STATS.talk_target];
            // A partner that has vanished or lost its prefab clears only this side, since the
            // partner's stats can't be reached.
            if (partner == null || partner.prefab == null)
            {
                pirate.STATS.talk_target = -1;
                pirate.STATS.talk_ready_delay = 0.0f;
                return false;
            }
            // Partners under different parents, such as one on the ship and one ashore, break the
            // pairing on both sides. Otherwise this pirate walks to within 1 unit of its partner.
            if (partner.prefab.transform.parent != pirate.prefab.transform.parent)
            {
                pirate.STATS.talk_target = -1;
                pirate.STATS.talk_ready_delay = 0.0f;
                partner.STATS.talk_target = -1;
                partner.STATS.talk_ready_delay = 0.0f;
            }
            else
                this.GoToTarget(index, pirate.STATS.talk_target, 1f);
        }
        return false;
    }
    
    /// <summary>
    /// Checks ABILITY1 directly rather than HasAbility. It continues only if the pirate stands off
    /// the ship on an island with index above 0, its pathdelay is no more than 2 seconds ahead, and
    /// it is not carrying anything.
    /// </summary>
    internal bool SeekTavern(int index)
    {
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        if (pirate.STATS.ABILITY1 == "Merchant" || pirate.STATS.ABILITY1 == "Citizen")
            return false;
        if (pirate.prefab.transform.parent == Engine.instance.OurShipDATA.transform || IslandGenerator.instance.index <= 0 || pirate.pathdelay - 2f >= Time.time || pirate.DragObject != null)
            return false;
        // The island's sixth raw-data field must read "1" or "999". Otherwise it has no tavern
        // service here.
        if (!(IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][5] == "1") && !(IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][5] == "999"))
            return false;
        // Crew without ABSTINENTS want rum if they haven't had any on this island today, or if
        // DRINK is under 40% of DRINK_MAX. For example, with DRINK_MAX 100 and DRINK 35, 40 > 35,
        // so they drink again even after a visit today.
        if (pirate.STATS.GetSkillLV("ABSTINENTS") == 0 && (pirate.STATS.GetFriend("tavern" + IslandGenerator.instance.index) != Simulation.instance.day || pirate.STATS.DRINK_MAX * 0.4f > pirate.STATS.DRINK))
        {
            // Picks the first crew member whose ABILITY2 is "Tavern". Closer than 6 units in x, it
            // orders; otherwise it walks to a spot 1 to 5 units beside the keeper. It returns true
            // either way.
            for (int crewIndex = 0; crewIndex < Engine.instance.OurShipDATA.Crew.size; ++crewIndex)
            {
                if (Engine.instance.OurShipDATA.Crew[crewIndex].STATS.ABILITY2 == "Tavern")
                {
                    if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[crewIndex].prefab.transform.position.x - pirate.prefab.transform.position.x) < 6f)
                        this.TavernRum(index, crewIndex);
                    else
                        this.GoToTarget(index, crewIndex, UnityEngine.Random.Range(1f, 5f));
                    return true;
                }
            }
        }
        // Food uses the same rule with HUNGER against 40% of HUNGER_MAX, and it applies to
        // abstinent crew as well.
        if (pirate.STATS.GetFriend("tavernfood" + IslandGenerator.instance.index) != Simulation.instance.day || pirate.STATS.HUNGER_MAX * 0.4f > pirate.STATS.HUNGER)
        {
            for (int crewIndex = 0; crewIndex < Engine.instance.OurShipDATA.Crew.size; ++crewIndex)
            {
                if (Engine.instance.OurShipDATA.Crew[crewIndex].STATS.ABILITY2 == "Tavern")
                {
                    if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[crewIndex].prefab.transform.position.x - pirate.prefab.transform.position.x) < 6f)
                        this.TavernFood(index, crewIndex);
                    else
                        this.GoToTarget(index, crewIndex, UnityEngine.Random.Range(1f, 5f));
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Rejects Merchants and Citizens, anyone with under 100 money, a weapon already at upgrade
    /// level 6 or higher, and the same ship, island, path and carrying checks as SeekTavern. It
    /// also rejects a pirate whose nonzero "weaponupgrade" marker equals today.
    /// </summary>
    internal bool SeekWeaponSmith(int index)
    {
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        if (pirate.STATS.ABILITY1 == "Merchant" || pirate.STATS.ABILITY1 == "Citizen" || (pirate.STATS.TOTAL_MONEY < 100 || Engine.instance.Equips.ITEMS[pirate.STATS.EQUIP1].upgradelevel >= 6) || (pirate.prefab.transform.parent == Engine.instance.OurShipDATA.transform || IslandGenerator.instance.index <= 0 || (pirate.pathdelay - 2f >= Time.time || pirate.DragObject != null) || (!(IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][5] == "1") && !(IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][5] == "999") || pirate.STATS.GetFriend("weaponupgrade" + IslandGenerator.instance.index) != 0 && pirate.STATS.GetFriend("weaponupgrade" + IslandGenerator.instance.index) == Simulation.instance.day)))
            return false;
        // The smith is the first crew member with ABILITY1 "Merchant" and ABILITY2 "Weapon". The
        // pirate must be within 3 units in x to upgrade; otherwise it walks closer and still
        // returns true.
        for (int crewIndex = 0; crewIndex < Engine.instance.OurShipDATA.Crew.size; ++crewIndex)
        {
            if (Engine.instance.OurShipDATA.Crew[crewIndex].STATS.ABILITY1 == "Merchant" && Engine.instance.OurShipDATA.Crew[crewIndex].STATS.ABILITY2 == "Weapon")
            {
                if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[crewIndex].prefab.transform.position.x - pirate.prefab.transform.position.x) < 3f)
                    this.UpgradeWeapon(index, crewIndex);
                else
                    this.GoToTarget(index, crewIndex, UnityEngine.Random.Range(1f, 5f));
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Sends the pirate to a point `radius` units along the target's right vector from the target's
    /// position. It leaves alone the crew index held in Engine.selected_pirate, and ignores target
    /// -1, indices past the end of Crew and empty slots.
    /// </summary>
    internal void GoToTarget(int index, int target, float radius)
    {
        if (index == Engine.instance.selected_pirate)
            return;
        Pirate pirate = Engine.instance.OurShipDATA.Crew[index];
        if (target == -1 || target >= Engine.instance.OurShipDATA.Crew.size || Engine.instance.OurShipDATA.Crew[target] == null)
            return;
        pirate.GOTO(Engine.instance.OurShipDATA.Crew[target].prefab.transform.position + 
            Engine.instance.OurShipDATA.Crew[target].prefab.transform.right * 
            radius
            );
    }
}
