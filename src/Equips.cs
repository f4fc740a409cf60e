/*
 * Holds the serialized texture pools, weapon and passive templates and progression tables for
 * equipment, and keeps a growing ITEMS list of generated PirateEquip objects. Both generators
 * build a new PirateEquip, append it to ITEMS and return its index, so callers refer to items by
 * their position in that list. GenerateWeapon filters WeaponProgression by required level and tag,
 * then lets a randomizer index and after that the unit type override the pick. It copies stats, a
 * random skin and boosts from the matching template on Engine.instance.Equips.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Equips 
{
	public List<Texture2D> Monkeys = new List<Texture2D>();
	public List<Texture2D> Parrots = new List<Texture2D>();
	public List<Texture2D> Dogs = new List<Texture2D>();
	public List<Texture2D> Cats = new List<Texture2D>();
	public List<Texture2D> Boars = new List<Texture2D>();
	public List<Texture2D> Boss = new List<Texture2D>();
	public List<Texture2D> Spiders = new List<Texture2D>();
	public List<Texture2D> BigSpiders = new List<Texture2D>();
	public List<Texture2D> Crabs = new List<Texture2D>();
	public List<Texture2D> Chicken = new List<Texture2D>();
	public List<Texture2D> Oyster = new List<Texture2D>();
	public List<Texture2D> Crate = new List<Texture2D>();
	public List<Texture2D> Tortoise = new List<Texture2D>();
	
	public List<Texture2D> Face = new List<Texture2D>();
	public List<Texture2D> Face_Tribe = new List<Texture2D>();
	public List<Texture2D> Face_Female = new List<Texture2D>();
	
	public List<Texture2D> Hair = new List<Texture2D>();
	public List<Texture2D> Hair_Female = new List<Texture2D>();
	public List<Texture2D> Hair_Skeleton = new List<Texture2D>();
	
	public List<Texture2D> Imperial_Heads = new List<Texture2D>();
	public List<Texture2D> Chinese_Heads = new List<Texture2D>();
	public List<Texture2D> Spanish_Heads = new List<Texture2D>();
	public List<Texture2D> Viking_Heads = new List<Texture2D>();
	
	public List<Texture2D> Shirt = new List<Texture2D>();
	public List<Texture2D> Jacket = new List<Texture2D>();
	public List<Texture2D> Acc1 = new List<Texture2D>();
	public List<Texture2D> Acc2 = new List<Texture2D>();
	
	public List<WeaponTemplate> Weapons = new List<WeaponTemplate>();
	public List<WeaponTemplate> RangedWeapons = new List<WeaponTemplate>();
	public List<PassiveTemplate> PassiveItems = new List<PassiveTemplate>();
	
	public Texture2D ROPE;
	public Texture2D EMPTY;
	
	public List<Texture2D> WeaponSkins = new List<Texture2D>();
	public List<Texture2D> PassiveItemSkins = new List<Texture2D>();
	public List<Texture2D> Blood = new List<Texture2D>();
	
	public List<int> FoodPointers = new List<int>();
	public List<int> ShipPointers = new List<int>();
	public List<int> GoodsPointers = new List<int>();
	
	/// <summary>
	/// Every generated item is added here, and the int the generators return is its index; nothing
	/// in this class removes entries, so stored indices keep pointing at the same item.
	/// </summary>
	public List<PirateEquip>ITEMS = new List<PirateEquip>();
	
	/// <summary>
	/// GenerateWeapon scans these rows: a row is a candidate when its LV_REQUIRED is at most the
	/// rarity argument and its TAG is exactly "melee" or "ranged". Its WEAPON_ID then indexes
	/// Weapons or RangedWeapons.
	/// </summary>
	public List<WeaponProgression> WeaponProgression = new List<WeaponProgression>();
	public List<WeaponProgression> TileProgression = new List<WeaponProgression>();
	public List<WeaponProgression> PassiveProgression = new List<WeaponProgression>();
	
	/// <summary>
	/// Wraps a passive index in a new PirateEquip and returns its ITEMS index; for example, with
	/// three items already stored the result is 3.
	/// </summary>
	public int GeneratePassiveItem(int _in){
		
		PirateEquip _P = new PirateEquip();
		
		_P.passive = _in;
		
		ITEMS.Add(_P);
		
		return ITEMS.Count - 1;
	}

	/// <summary>
	/// rarity caps the LV_REQUIRED of candidates, and randomizer, when zero or more, is used
	/// directly as the template index. On the melee side unit_type may replace the choice; on the
	/// ranged side a unit_type of 1 forces -1. Returns the ITEMS index, or -1 when no ranged weapon
	/// is produced.
	/// </summary>
	public int GenerateWeapon(bool melee,int rarity, int unit_type, int randomizer){
		
		PirateEquip NEW_WEAPON = new PirateEquip();	
		
		if(melee){
			
			List<int> POSSIBLE_WEAPONS = new List<int>();
			
			for(int i = 0;i<WeaponProgression.Count;i++){
				
				if(WeaponProgression[i].LV_REQUIRED <= rarity && WeaponProgression[i].TAG == "melee"){
					POSSIBLE_WEAPONS.Add(WeaponProgression[i].WEAPON_ID);				
				}
		
				
			}
			
			
			// Random.Range with ints excludes the upper bound, so each candidate from index 0 to
			// Count-1 is equally likely.
			int weapon_to_spawn = POSSIBLE_WEAPONS[Random.Range(0,POSSIBLE_WEAPONS.Count)];
			
			// The unit-type checks below run after this one, so a matching unit type takes
			// precedence over randomizer.
			if(randomizer >=0){
				weapon_to_spawn = randomizer;				
			}
			
			
			// Each check tests a different unit type, so at most one of these overrides applies,
			// and it sets the template index regardless of rarity.
			if(unit_type ==1){
				weapon_to_spawn = 5;	
			}
			
			if(unit_type ==5){
				List<int> LIST = new List<int>();
				LIST.Add(30);LIST.Add(31);LIST.Add(32);
				
				weapon_to_spawn = LIST[Random.Range(0,LIST.Count)];
			}
			
			
			if(unit_type ==14){
				weapon_to_spawn = 23;
			}
			
			if(unit_type ==4){
				weapon_to_spawn = 28;
			}
			
			if(unit_type ==3){
				weapon_to_spawn = 7;
			}
			
			if(unit_type ==15){
				weapon_to_spawn = 14;
			}
			
			if(unit_type ==21){
				weapon_to_spawn = 39;
			}
			
			if(unit_type ==18){
				weapon_to_spawn = 29;
			}
			
			if(unit_type ==19||unit_type ==20){
				weapon_to_spawn = 33;
			}
			
			if(unit_type ==16){
				
				int[] LIST = {24,26,51};
				
				weapon_to_spawn = LIST[Random.Range(0,LIST.Length)];
				
			}
			
			if(unit_type ==22){
				
				int[] LIST = {46,19};
				
				weapon_to_spawn = LIST[Random.Range(0,LIST.Length)];
				
			}
			
			if(unit_type ==23){
				
				int[] LIST = {50,48,47};
				
				weapon_to_spawn = LIST[Random.Range(0,LIST.Length)];
				
			}
			
			if(unit_type ==24){
				
				int[] LIST = {3,12};
				
				weapon_to_spawn = LIST[Random.Range(0,LIST.Length)];
				
			}
			
			// Random.Range(0,5) yields 0 to 4, so index 27 replaces 26 one time in five.
			if(unit_type ==17){
				weapon_to_spawn = 26;
				
				if(Random.Range(0,5)==3){
					weapon_to_spawn = 27;
				}
				
			}
			
			// The template is read from Engine.instance.Equips, and the skin is one of its
			// textures chosen uniformly.
			NEW_WEAPON.SKIN = Engine.instance.Equips.Weapons[weapon_to_spawn].textures[Random.Range(0,Engine.instance.Equips.Weapons[weapon_to_spawn].textures.Length)];
			NEW_WEAPON.WEAPON_NAME = Engine.instance.Equips.Weapons[weapon_to_spawn].TAG;
			// Both bounds of each range are the template's first entry, so these stats take
			// exactly that entry's value.
			NEW_WEAPON.DELAY = Random.Range(Engine.instance.Equips.Weapons[weapon_to_spawn].DELAY[0],Engine.instance.Equips.Weapons[weapon_to_spawn].DELAY[0]);
	    	NEW_WEAPON.DAMAGE = Random.Range(Engine.instance.Equips.Weapons[weapon_to_spawn].DAMAGE[0],Engine.instance.Equips.Weapons[weapon_to_spawn].DAMAGE[0]);		
			NEW_WEAPON.KNOK = Random.Range(Engine.instance.Equips.Weapons[weapon_to_spawn].KNOK[0],Engine.instance.Equips.Weapons[weapon_to_spawn].KNOK[0]);
			NEW_WEAPON.DELAY_DAMAGE = Engine.instance.Equips.Weapons[weapon_to_spawn].DELAY_DAMAGE;
			NEW_WEAPON.RANGE = Random.Range(Engine.instance.Equips.Weapons[weapon_to_spawn].RANGE[0],Engine.instance.Equips.Weapons[weapon_to_spawn].RANGE[0]);
				
				// The template's boosts are appended to the item's own Boost list.
				foreach(WeaponBoost _B in Engine.instance.Equips.Weapons[weapon_to_spawn].Boost){
					NEW_WEAPON.Boost.Add(_B);
				}
	
		}else{
			
			
			List<int> POSSIBLE_WEAPONS = new List<int>();
			
			for(int i = 0;i<WeaponProgression.Count;i++){
				
				if(WeaponProgression[i].LV_REQUIRED <= rarity && WeaponProgression[i].TAG == "ranged"){
					POSSIBLE_WEAPONS.Add(WeaponProgression[i].WEAPON_ID);				
				}
		
				
			}
					
			// && binds before ||, so this reads as (no candidates and randomizer is -1) or unit
			// type 1. In either case nothing is added to ITEMS.
			if(POSSIBLE_WEAPONS.Count == 0 && randomizer == -1 ||unit_type ==1){
				return -1;
			}
			
			int weapon_to_spawn = 0;
			
			if(randomizer>=0){
				weapon_to_spawn = randomizer;	
			}else{
				weapon_to_spawn = POSSIBLE_WEAPONS[Random.Range(0,POSSIBLE_WEAPONS.Count)];
			}
			
			
			NEW_WEAPON.SKIN = Engine.instance.Equips.RangedWeapons[weapon_to_spawn].textures[Random.Range(0,Engine.instance.Equips.RangedWeapons[weapon_to_spawn].textures.Length)];
			NEW_WEAPON.WEAPON_NAME = Engine.instance.Equips.RangedWeapons[weapon_to_spawn].TAG;
			NEW_WEAPON.DELAY = Random.Range(Engine.instance.Equips.RangedWeapons[weapon_to_spawn].DELAY[0],Engine.instance.Equips.RangedWeapons[weapon_to_spawn].DELAY[0]);
	    	NEW_WEAPON.DAMAGE = Random.Range(Engine.instance.Equips.RangedWeapons[weapon_to_spawn].DAMAGE[0],Engine.instance.Equips.RangedWeapons[weapon_to_spawn].DAMAGE[0]);		
			NEW_WEAPON.KNOK = Random.Range(Engine.instance.Equips.RangedWeapons[weapon_to_spawn].KNOK[0],Engine.instance.Equips.RangedWeapons[weapon_to_spawn].KNOK[0]);
			NEW_WEAPON.DELAY_DAMAGE = Engine.instance.Equips.RangedWeapons[weapon_to_spawn].DELAY_DAMAGE;
			NEW_WEAPON.RANGE = Random.Range(Engine.instance.Equips.RangedWeapons[weapon_to_spawn].RANGE[0],Engine.instance.Equips.RangedWeapons[weapon_to_spawn].RANGE[0]);
				
				
				// ammo_max takes the template's first AMMO entry, and the current ammo is drawn at
				// random between 0 and that maximum.
				NEW_WEAPON.ammo_max = Random.Range(Engine.instance.Equips.RangedWeapons[weapon_to_spawn].AMMO[0],Engine.instance.Equips.RangedWeapons[weapon_to_spawn].AMMO[0]);	
				NEW_WEAPON.ammo = Random.Range(0,NEW_WEAPON.ammo_max);
				
				foreach(WeaponBoost _B in Engine.instance.Equips.RangedWeapons[weapon_to_spawn].Boost){
					NEW_WEAPON.Boost.Add(_B);
				}
				
		}
		
		// Both branches end here, so melee weapons, ranged weapons and passive items share one
		// ITEMS index space.
		ITEMS.Add(NEW_WEAPON);
		
		return ITEMS.Count - 1;
	}	
}
