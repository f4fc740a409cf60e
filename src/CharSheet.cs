/*
 * Holds only inspector-assigned widget references and has no behaviour of its own, so code that
 * fills the sheet reads and writes these fields directly.
 */
using UnityEngine;

/// <summary>
/// The widgets of the character sheet that ShipData.ShowFullCharCard fills: bars scaled on x and
/// the texts next to them.
/// </summary>
public class CharSheet : MonoBehaviour
{
    /// <summary>
    /// These two are whole objects rather than UISprite fields; their values appear as the
    /// STAT_TEXT_HUNGER and STAT_TEXT_MORALE labels below.
    /// </summary>
    public GameObject Hunger;
    public GameObject Morale;

    /// <summary>
    /// Each sprite pairs by suffix with the STAT_TEXT label of the same stat.
    /// </summary>
    public UISprite STAT_SPRITE_LEVEL;
    public UISprite STAT_SPRITE_SALARY;
    public UISprite STAT_SPRITE_STR;
    public UISprite STAT_SPRITE_VIT;
    public UISprite STAT_SPRITE_INT;
    public UISprite STAT_SPRITE_AGI;
    public UISprite STAT_SPRITE_DEX;
    public UISprite STAT_SPRITE_LUCK;
    public UISprite STAT_SPRITE_LIFE;

    public UILabel STAT_TEXT_LEVEL;
    public UILabel STAT_TEXT_SALARY;
    public UILabel STAT_TEXT_STR;
    public UILabel STAT_TEXT_VIT;
    public UILabel STAT_TEXT_INT;
    public UILabel STAT_TEXT_AGI;
    public UILabel STAT_TEXT_DEX;
    public UILabel STAT_TEXT_LUCK;
    public UILabel STAT_TEXT_LIFE;
    public UILabel STAT_TEXT_MORALE;
    public UILabel STAT_TEXT_HUNGER;

    public UILabel Equip1;
    public UILabel Equip2;
    public UILabel Equip3;
    public UILabel Equip4;
    public UILabel Nimi;
    public UILabel AgeSalary;
}
