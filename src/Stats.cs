// The game's Stats class: one creature's numbers, look, equipment, skills, conditions and friendships.
using System.Collections.Generic;
using UnityEngine;

public class Stats
{
    public int TEAM;
    public int GROUP;
    public int BASE_GROUP;

    // Indexes into Engine.instance.Equips.ITEMS; -1 is "none".
    public int EQUIP1;
    public int EQUIP2 = -1;
    public int EQUIP3 = -1;

    public int FACE;
    public int HAIR;
    public int JACKET;
    public int SHIRT;
    public int ACC1;
    public int ACC2;
    public int ANIMAL;
    public int KILLS;

    public int crap;
    public int base_crap;
    public int crap_hour;

    public int AI;
    public int AI_GRAPPLE;
    public int AI_CANNON;
    // No card switch or save holds AI_MOVE: crew follow move orders.
    public int AI_MOVE = 1;

    public int TP;
    public int BIO_BUILD;
    public int BIO_PAST;
    public int BIO_ATTITUDE;
    public int TOTAL_MONEY;

    // Crew indexes and ship item indexes; -1 is "none".
    public int PREFFERED_SHIPITEM = -1;
    public int talk_target = -1;
    public int thief_target = -1;

    public int lasthourheal;
    public int decay_eat;

    public float LIFE;
    public float LIFE_MAX;
    public float HUNGER;
    public float HUNGER_MAX;
    public float MORALE;
    public float MORALE_MAX;
    public float DRINK;
    public float DRINK_MAX;

    // AGE is the level.
    public float AGE;
    public float SALARY;

    public float STR;
    public float VIT;
    public float INT;
    public float AGI;
    public float DEX;
    public float LUCK;

    public float BASE_STR;
    public float BASE_VIT;
    public float BASE_INT;
    public float BASE_AGI;
    public float BASE_DEX;
    public float BASE_LUCK;
    public float BASE_HP;
    public float BASE_XP;
    public float XP;

    public float SIZE;
    public float BOUNDTO_RANGE;
    public float voice_pitch;

    public float TalkDelay;
    public float talk_delay;
    public float talk_ready_delay;
    public float old_talk_target = -1f;
    public float old_talk_target_delay;
    public float ActionEffectDelay;
    public float AttackDelay;
    public float RangedAttackDelay;
    public float GrappleShootDelay;
    public float HookStage;

    // "-" is no ability and "none" no voice, as the callers test; the save format needs both non-empty.
    public string ABILITY1 = "-";
    public string ABILITY2 = "-";
    public string voice = "none";

    public Color COLOR_FACE;
    public Color COLOR_HAIR;
    public Color COLOR_JACKET;
    public Color COLOR_SHIRT;
    public Color COLOR_ACC1;
    public Color COLOR_ACC2;

    public Vector3 BOUNDTO;
    public Vector3 shacklepos;

    // Parallel lists: a name and its value at the same position.
    public List<string> CONDITION = new List<string>();
    public List<int> CONDITION_DATA = new List<int>();
    public List<string> FRIENDSHIP = new List<string>();
    public List<int> FRIENDSHIP_DATA = new List<int>();
    public List<string> ABILITIES = new List<string>();
    public List<int> ABILITIES_LV = new List<int>();
    public List<int> ABILITIES_XP = new List<int>();

    public Pirate TARGET;
    public Pirate pi;
    public Grapple OnHook;

    public bool SLEEPING;
    public bool INWATER;
    public bool TakingDamage;
    public bool Ranged;

    public bool HasAbility(string ability)
    {
        return ABILITY1 == ability || ABILITY2 == ability;
    }

    /// <summary>
    /// The skill's level, 0 when the skill is not learned.
    /// </summary>
    public int GetSkillLV(string skill)
    {
        int i = ABILITIES.IndexOf(skill);
        if (i == -1)
        {
            return 0;
        }
        return ABILITIES_LV[i];
    }

    /// <summary>
    /// Learns the skill at the given level, or sets the level of a skill already learned.
    /// </summary>
    public void AddSkill(string skill, int level)
    {
        int i = ABILITIES.IndexOf(skill);
        if (i == -1)
        {
            ABILITIES.Add(skill);
            ABILITIES_LV.Add(level);
            ABILITIES_XP.Add(0);
            return;
        }
        ABILITIES_LV[i] = level;
    }

    /// <summary>
    /// Practice: an unknown skill is learned at level 0, then each (LV+1)*350 XP gives a level.
    /// Level 99 is the top (ultimate) rank and takes no more XP.
    /// </summary>
    public void AddSkillXP(string skill, float xp)
    {
        int i = ABILITIES.IndexOf(skill);
        if (i == -1)
        {
            AddSkill(skill, 0);
            i = ABILITIES.Count - 1;
        }

        if (ABILITIES_LV[i] == 99)
        {
            return;
        }

        ABILITIES_XP[i] += (int)xp;

        while (ABILITIES_LV[i] < 99 && ABILITIES_XP[i] >= (ABILITIES_LV[i] + 1) * 350)
        {
            ABILITIES_XP[i] -= (ABILITIES_LV[i] + 1) * 350;
            ABILITIES_LV[i]++;
        }

        if (ABILITIES_LV[i] == 99)
        {
            ABILITIES_XP[i] = 0;
        }
    }

    /// <summary>
    /// Adds the condition for the given count of ticks; a condition already there gets the new count.
    /// </summary>
    public void AddCondition(string condition, int data)
    {
        int i = CONDITION.IndexOf(condition);
        if (i == -1)
        {
            CONDITION.Add(condition);
            CONDITION_DATA.Add(data);
            return;
        }
        CONDITION_DATA[i] = data;
    }

    public void RemoveCondition(string condition)
    {
        int i = CONDITION.IndexOf(condition);
        if (i == -1)
        {
            return;
        }
        CONDITION.RemoveAt(i);
        CONDITION_DATA.RemoveAt(i);
    }

    /// <summary>
    /// Adds delta to the score kept under the name, starting it at 0 when new.
    /// </summary>
    public void AddFriend(string name, int delta)
    {
        int i = FRIENDSHIP.IndexOf(name);
        if (i == -1)
        {
            FRIENDSHIP.Add(name);
            FRIENDSHIP_DATA.Add(delta);
            return;
        }
        FRIENDSHIP_DATA[i] += delta;
    }

    public int GetFriend(string name)
    {
        int i = FRIENDSHIP.IndexOf(name);
        if (i == -1)
        {
            return 0;
        }
        return FRIENDSHIP_DATA[i];
    }

    /// <summary>
    /// Rolls the named boost of the weapon Equips.ITEMS[item]: chance (plus chance_upgrade per upgrade
    /// level) in 100. On success returns data (plus data_upgrade per upgrade level), otherwise -1.
    /// </summary>
    public int GetBoost(string name, int item)
    {
        if (item < 0)
        {
            return -1;
        }

        PirateEquip equip = Engine.instance.Equips.ITEMS[item];
        for (int i = 0; i < equip.Boost.Count; i++)
        {
            WeaponBoost boost = equip.Boost[i];
            if (boost.index == name)
            {
                int chance = boost.chance + boost.chance_upgrade * equip.upgradelevel;
                if (Random.Range(0, 100) < chance)
                {
                    return boost.data + boost.data_upgrade * equip.upgradelevel;
                }
                return -1;
            }
        }
        return -1;
    }

    /// <summary>
    /// The passive item (index into Equips.PassiveItems) held by the EQUIP3 item, or -1.
    /// </summary>
    public int PassiveID()
    {
        if (EQUIP3 == -1)
        {
            return -1;
        }
        return Engine.instance.Equips.ITEMS[EQUIP3].passive;
    }

    /// <summary>
    /// The stat total (the "状态总值" the tavern shows), used to rank crew and price recruits.
    /// </summary>
    public float EXP()
    {
        return STR + VIT + INT + AGI + DEX + LUCK;
    }
}
