/*
 * Drives the paused-game screens: a crew roster grid and per-pirate detail card built under POINT,
 * and a world map built under POINT2 from sea points, island rows and ships. A Seeker plots a
 * route between map positions, and OnPathComplete turns its waypoints back into grid names stored
 * in Simulation.SAIL_PATH. Update sends each frame to crew hover and command handling, or to
 * world-map panning, hovering and destination picking, depending on pause state and the menu
 * string. The map view shares mapbackinstance, corepo and locc, so ShowWorldMap must run before
 * UpdateWorldMapLogic or a path request uses them. ClearPoint is expected before each rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

/// <summary>
/// Single live copy reached through the static instance set in Start; other code calls into it as
/// PauseMenu.instance.
/// </summary>
public class PauseMenu : MonoBehaviour {
	/// <summary>
	/// Selects the per-frame logic in Update while paused: empty runs crew hover and selection,
	/// "PIRATE CREW" runs the crew menu hook, "WORLD MAP" runs map logic.
	/// </summary>
	internal string menu = string.Empty;

	public GameObject PauseStats;
	/// <summary>
	/// The first RawIslandData.size entries line up by index with island rows, so hover can use its
	/// loop index as the island row; visible ships are appended after them.
	/// </summary>
	public List<GameObject> MapLocations = new List<GameObject>();
	/// <summary>
	/// One empty object per sea grid point, named "x_y", used by OnPathComplete to turn path
	/// waypoints back into grid names.
	/// </summary>
	public List<GameObject> MapLocationsPoints = new List<GameObject>();
	public List<Texture2D> AiCommandTextures;
	public GameObject PirateCardPrefab;
	public GameObject ShowEquipInfo;
	public GameObject ShowPassiveItemInfo;
	public GameObject ShowStatsInfo;
	public GameObject ShowTacticalInfo;
	/// <summary>
	/// Set by UpdateGraph once a graph scan has been requested.
	/// </summary>
	internal bool generatedonce = false;
	/// <summary>
	/// Last successful route from the Seeker; null means no trail is animated and ResetTrail does
	/// nothing.
	/// </summary>
	internal Path path_destionation;
	/// <summary>
	/// Index into path_destionation.vectorPath that the trail head moves toward; forward gives the
	/// direction of the back-and-forth walk.
	/// </summary>
	int currentWaypoint = 0;
	bool forward;

	/// <summary>
	/// Both timers hold DateTime.ToBinary values, and later code compares differences against raw
	/// tick counts.
	/// </summary>
	void Start() {
		delayer2 = DateTime.Now.ToBinary();
		delayer_ins = DateTime.Now.ToBinary();
		instance = this;
		
		// Parking the radial menu at (10000,10000,10000) marks it as hidden; UpdateSelectPirate
		// tests the distance to this point to decide whether the radial is open.
		Engine.instance.RadialOverlay.transform.position = new Vector3(10000, 10000, 10000);
	}

	public UILabel SHIPBUILD_INFOLABEL;
	public UILabel info;
	
	public UIPanel panel;
	public UILabel SAILPERCENT;
	public UILabel SAILSPEED;

	public TrailRenderer TravelPoint;
	public GameObject TravelDot;
	internal TrailRenderer insTravelPoint;
	/// <summary>
	/// Parent for the roster, the pirate card and the map background; ClearPoint empties it.
	/// </summary>
	public GameObject POINT;
	/// <summary>
	/// Parent for every map marker; dragging the map moves it together with mapbackinstance.
	/// </summary>
	public GameObject POINT2;
	public GameObject ActionTrail;
	public GameObject ActionTrailEnd;
	public UIPanel MAIN_PANEL;
	public GameObject PauseText;
	public GameObject ActivePauseText;
	public GameObject MAP_BACK;
	public GameObject MAP_BACK2;
	public List<GameObject> WorldMapTiles;
	internal GameObject mapbackinstance;
	public Material backmat;
	public static PauseMenu instance;
	internal List<GameObject> objs = new List<GameObject>();

	/// <summary>
	/// Collapses the four info popups to a near-zero scale rather than deactivating them, going
	/// through the static instance so the live menu is reached from any caller.
	/// </summary>
	public void HideInfo(Transform caller) {
		instance.ShowEquipInfo.transform.localScale = new Vector3(0.001f,0.001f,0.01f);
		instance.ShowPassiveItemInfo.transform.localScale = new Vector3(0.001f,0.001f,0.01f);
		instance.ShowStatsInfo.transform.localScale = new Vector3(0.001f,0.001f,0.01f);
		instance.ShowTacticalInfo.transform.localScale = new Vector3(0.001f,0.001f,0.01f);
	}
	
	/// <summary>
	/// Builds the 36-slot roster grid, six per row. Each slot is a filled crew slot, a locked slot
	/// showing a level, or an empty slot, depending on captain level and crew count.
	/// </summary>
	public void ShowCrewNew() {
		GameObject OBJ = (GameObject)Instantiate(MAP_BACK);
		OBJ.renderer.enabled = true;
		// Local start of the background under POINT; the map code later measures panning as
		// localPosition minus this value.
		corepo = new Vector3(1.899214f,-1.897987f,-0.900f);
		OBJ.transform.parent = POINT.transform;
		OBJ.transform.localPosition = corepo;
		OBJ.name = "popo";
		
		corepo2 = OBJ.transform.position;
		// The background's own _Loc is set apart from its first child, which receives the
		// background's world x; locc keeps that x for later materials.
		OBJ.renderer.material.SetFloat("_Loc",-1000);
		OBJ.transform.GetChild(0).renderer.material.SetFloat("_Loc",OBJ.transform.position.x);
		mapbackinstance = OBJ;
		locc = OBJ.transform.position.x;
		
		// Number of slots open to crew. Integer division: captain level 7 gives 1 + 3 = 4.
		int maxcount = 1 + Engine.instance.OurShipDATA.SIM_LOGIC.GetCaptainLevel() / 2;
		
		// Crew indexes including the captain; position in this list decides which slot a member
		// fills.
		List<int> Indexes = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(0);
		int x = 0;
		int y = 0;
		for (int i = 0; i < 36; i++) {
			OBJ = (GameObject)Instantiate(Engine.instance.RandomPrefabs[(int)Prefab_List.RANDOM_SLOT]);
			OBJ.transform.parent = POINT.transform;
			OBJ.transform.name = "none";
			// Slot i sits at column x and row y with 0.310 spacing; slot 7 lands at x=1, y=1,
			// local (0.362, -0.364).
			OBJ.transform.localPosition = new Vector3(0.052f+(float)x*0.310f,-(float)y*0.310f-0.054f,-1f);
			// A slot is locked only when it is past maxcount and no crew member fills it. The
			// plain slot stays with its collider off and a locked overlay goes on top.
			if (maxcount < 1 + i && Indexes.Count <= i) {
				OBJ.collider.enabled = false;
				OBJ = (GameObject)Instantiate(Engine.instance.RandomPrefabs[(int)Prefab_List.RANDOM_LOCKED]);
				OBJ.transform.parent = POINT.transform;
				OBJ.transform.localPosition = new Vector3(0.056f+(float)x*0.310f,-(float)y*0.310f-0.012f,-1.1f);
				UILabel ll = OBJ.transform.FindChild("LV").GetComponent<UILabel>();
				// Shows the level that unlocks the slot as i*2, padded to two digits: i=4 gives
				// "08", i=6 gives "12".
				ll.text = (i*2).ToString();
				if ((i*2) < 10) ll.text = "0"+i*2;
			}
			else if (Indexes.Count > i) {
				// The slot object is named after the crew index, and its button message goes to
				// the Engine object.
				OBJ.name = Indexes[i].ToString();
				OBJ.GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
				List<string> skills = new List<string>();
				// Four icon passes. Each pass shows the first skill, in the fixed order cooking,
				// cleaning, cannon mastery, fishing, that the member has and that is not yet
				// shown; the skills list stops repeats. With two skills, passes three and four
				// match nothing and leave those icons alone.
				for (int j = 0; j < 4; j++) {
					if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.GetSkillLV("COOKING") > 0 && !skills.Contains("COOKING")) {
						skills.Add("COOKING");
						AnimateTiledTexture ASSS = OBJ.transform.FindChild(j.ToString()).GetComponent<AnimateTiledTexture>();
							ASSS._sprite = 3;
							ASSS.ApplyOffset();
						ASSS.renderer.enabled = true;
					}
					else if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.GetSkillLV("CLEANING") > 0 && !skills.Contains("CLEANING")) {
						skills.Add("CLEANING");
						AnimateTiledTexture ASSS = OBJ.transform.FindChild(j.ToString()).GetComponent<AnimateTiledTexture>();
							ASSS._sprite = 14;
							ASSS.ApplyOffset();
						ASSS.renderer.enabled = true;
					}
					else if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.GetSkillLV("CANNON MASTERY") > 0 && !skills.Contains("CANNON MASTERY")) {
						skills.Add("CANNON MASTERY");
						AnimateTiledTexture ASSS = OBJ.transform.FindChild(j.ToString()).GetComponent<AnimateTiledTexture>();
							ASSS._sprite = 7;
							ASSS.ApplyOffset();
						ASSS.renderer.enabled = true;
					}
					else if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.GetSkillLV("FISHING") > 0 && !skills.Contains("FISHING")) {
						skills.Add("FISHING");
						AnimateTiledTexture ASSS = OBJ.transform.FindChild(j.ToString()).GetComponent<AnimateTiledTexture>();
							ASSS._sprite = 8;
							ASSS.ApplyOffset();
						ASSS.renderer.enabled = true;
					}
				}
				
				
				// Ends as the number of members with strictly more EXP than this one: it starts at
				// the list size and drops once for every member not above, self included. With EXP
				// 80, 50 and 30, the member at 50 gets 3 - 2 = 1.
				int myplaceonAGE = Indexes.Count;
				for (int j = 0; j < Indexes.Count; j++) {
					if (Engine.instance.OurShipDATA.Crew[Indexes[j]].STATS.EXP() > Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.EXP()) {
					} else myplaceonAGE--;
				}
				
				// Zero members above gives the first star sprite and one member above gives the
				// second; ties share the top place.
				if (myplaceonAGE <= 0) {
					AnimateTiledTexture ASS = OBJ.transform.FindChild("STAR").GetComponent<AnimateTiledTexture>();
						ASS._sprite = 24;
						ASS.ApplyOffset();
					ASS.renderer.enabled = true;
				} else if (myplaceonAGE <= 1) {
					AnimateTiledTexture ASS = OBJ.transform.FindChild("STAR").GetComponent<AnimateTiledTexture>();
						ASS._sprite = 25;
						ASS.ApplyOffset();
					ASS.renderer.enabled = true;
				}
				
				
				OBJ.transform.FindChild("SPRITE").renderer.enabled = true;
				// Reuses the material of the crew member's in-world "Sprite" child so the slot
				// shows the same character art.
				OBJ.transform.FindChild("SPRITE").renderer.material = Engine.instance.OurShipDATA.Crew[Indexes[i]].prefab.transform.FindChild("Sprite").transform.renderer.material;
				// Spaces become line breaks so a multi-word name stacks on separate lines.
				OBJ.transform.FindChild("NAME").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[Indexes[i]].name.Replace(" ","\n").ToUpper();
				OBJ.transform.FindChild("LEVEL").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.AGE.ToString();
				// Members with GROUP 10 get a yellow name.
				if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.GROUP == 10) {
					OBJ.transform.FindChild("NAME").GetComponent<UILabel>().color = Color.yellow;
				}
				// Life as a percentage of LIFE_MAX, printed with at least two digits, so 7 becomes
				// "07".
				OBJ.transform.FindChild("HP").GetComponent<UILabel>().text = "" + String.Format("{0:00}",(Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.LIFE/Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.LIFE_MAX*100)) + "%";
				// The same life ratio blends the text from red at zero to green at full;
				// Color.Lerp clamps the ratio to 0–1.
				OBJ.transform.FindChild("HP").GetComponent<UILabel>().color = Color.Lerp(Color.red, Color.green, Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.LIFE/Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.LIFE_MAX);
				
				
				// The hunger icon is switched on only below half of HUNGER_MAX.
				if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.HUNGER_MAX*0.5f > Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.HUNGER) {
					OBJ.transform.FindChild("hunger").GetComponent<AnimateTiledTexture>().enabled = true;
					OBJ.transform.FindChild("hunger").GetComponent<AnimateTiledTexture>()._sprite = 4;
					OBJ.transform.FindChild("hunger").GetComponent<AnimateTiledTexture>().ApplyOffset();
				}
				// Morale icon by thresholds: above 60% of MORALE_MAX, above 30%, or lower. With
				// MORALE_MAX 100 and morale 45 the middle branch is chosen.
				if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.MORALE_MAX*0.6f < Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.MORALE) {
					OBJ.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().enabled = true;
					OBJ.transform.FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 2;
					OBJ.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().ApplyOffset();
				} else if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.MORALE_MAX*0.3f < Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.MORALE) {
					OBJ.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().enabled = true;
					OBJ.transform.FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 3;
					OBJ.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().ApplyOffset();
				} else {
					OBJ.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().enabled = true;
					OBJ.transform.FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 1;
					OBJ.transform.FindChild("morale").GetComponent<AnimateTiledTexture>().ApplyOffset();
				}
			} else {
				// An open slot with nobody in it: the click is turned off and an empty-slot
				// overlay is placed over it.
				OBJ.collider.enabled = false;
				OBJ = (GameObject)Instantiate(Engine.instance.RandomPrefabs[(int)Prefab_List.RANDOM_EMPTY]);
				OBJ.transform.parent = POINT.transform;
				OBJ.transform.localPosition = new Vector3(0.056f+(float)x*0.310f,-(float)y*0.310f-0.012f,-1.1f);
			}

			
			// Wraps after the sixth column, so slot 6 starts row 1.
			x++;
			if (x > 5) {
				x = 0;
				y++;
			}
		}
		
	}
	
	/// <summary>
	/// Crew index of the card shown most recently.
	/// </summary>
	internal int lastindex = 0;

	/// <summary>
	/// Builds the detail card for Crew[index] in front of the roster at z -7. It fills bars and
	/// labels from STATS, wires buttons, lays out abilities, colours stats by rank in the crew, and
	/// shows bio and equipment.
	/// </summary>
	public void ShowPirateCard(int index) {
		lastindex = index;

		Pirate pi = Engine.instance.OurShipDATA.Crew[index];
		GameObject OBJ = (GameObject)Instantiate(PirateCardPrefab);
		OBJ.transform.parent = POINT.transform;
		OBJ.transform.name = index.ToString();
		OBJ.transform.localPosition = new Vector3(-0.100f,0.059f,-7f);
		
		// XP needed for the next level is AGE*(BASE_XP + AGE*10); AGE 5 with BASE_XP 100 gives
		// 5*(100+50) = 750. The bar is 4 units at full, so 375 XP draws width 2.
		float xpneeded = (pi.STATS.AGE) * (pi.STATS.BASE_XP + (pi.STATS.AGE)*10);
		OBJ.transform.FindChild("stat_XP").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.XP).ToString();
		OBJ.transform.FindChild("stat_XP").FindChild("value").transform.localScale = new Vector3(4*(pi.STATS.XP / xpneeded),OBJ.transform.FindChild("stat_XP").FindChild("value").transform.localScale.y,OBJ.transform.FindChild("stat_XP").FindChild("value").transform.localScale.z);
		// stat_XP
		
		OBJ.transform.FindChild("name").GetComponent<UILabel>().text = pi.name.ToUpper();
		OBJ.transform.FindChild("name").GetComponent<UIInput>().eventReceiver = Engine.instance.gameObject;
		
		// The level bar is scaled against 99 as its full width.
		OBJ.transform.FindChild("stat_LV").FindChild("value").transform.localScale = new Vector3((pi.STATS.AGE)/99 * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_LV").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.AGE).ToString();
		
		// The TP bar is capped at full width once TP exceeds three points per AGE. With AGE 4 the
		// cap is 12, so TP 6 draws width 2.
		if (pi.STATS.TP > (pi.STATS.AGE)*3) {
			OBJ.transform.FindChild("stat_TP").FindChild("value").transform.localScale = new Vector3(4,0.1f,1f);
		} else {
			OBJ.transform.FindChild("stat_TP").FindChild("value").transform.localScale = new Vector3((pi.STATS.TP)/((pi.STATS.AGE)*3) * 4f,0.1f,1f);
		}
		OBJ.transform.FindChild("stat_TP").FindChild("txt_value").GetComponent<UILabel>().text = pi.STATS.TP.ToString();
		
		OBJ.transform.FindChild("stat_HUNG").FindChild("value").transform.localScale = new Vector3(pi.STATS.HUNGER/pi.STATS.HUNGER_MAX * 4,0.1f,1f);
		OBJ.transform.FindChild("stat_HUNG").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.HUNGER).ToString();
		
		OBJ.transform.FindChild("stat_MORALE").FindChild("value").transform.localScale = new Vector3(pi.STATS.MORALE/pi.STATS.MORALE_MAX * 4,0.1f,1f);
		OBJ.transform.FindChild("stat_MORALE").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.MORALE).ToString();
		
		OBJ.transform.FindChild("stat_HP").FindChild("value").transform.localScale = new Vector3(pi.STATS.LIFE/pi.STATS.LIFE_MAX * 4,0.1f,1f);
		// NGUI colour tags grey out the slash between life and max life; "[-]" returns to the
		// previous colour.
		OBJ.transform.FindChild("stat_HP").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.LIFE).ToString() + "[aaaaaa]/[-]" + ((int)pi.STATS.LIFE_MAX).ToString();
		
		// Same morale thresholds as the roster, applied to the pay panel icon.
		if (pi.STATS.MORALE_MAX * 0.6f < pi.STATS.MORALE) {
			OBJ.transform.FindChild("pay").FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 2;
		} else if (pi.STATS.MORALE_MAX * 0.3f < pi.STATS.MORALE) {
			OBJ.transform.FindChild("pay").FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 3;
		} else {
			OBJ.transform.FindChild("pay").FindChild("morale").GetComponent<AnimateTiledTexture>()._sprite = 1;
		}
		OBJ.transform.FindChild("pay").FindChild("morale").GetComponent<AnimateTiledTexture>().ApplyOffset();
		OBJ.transform.FindChild("pay").FindChild("AMOUNT").GetComponent<UILabel>().text = ((int)pi.STATS.SALARY).ToString();
		// Pay buttons message the Engine, and their objects are renamed "<index>_pay", e.g.
		// "3_pay", tying each one to this crew member.
		UIButtonMessage[] ras = OBJ.transform.FindChild("pay").GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < ras.Length; i++) {
			ras[i].target = Engine.instance.gameObject;
			ras[i].name = index + "_pay";
		}
		
		// Exit buttons message this menu instead of the Engine.
		ras = OBJ.transform.FindChild("exit").gameObject.GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < ras.Length; i++) {
			ras[i].target = instance.gameObject;
		}
		
		OBJ.transform.FindChild("PERK1").FindChild("text").GetComponent<UILabel>().text = pi.STATS.ABILITY1.ToString();
		OBJ.transform.FindChild("PERK2").FindChild("text").GetComponent<UILabel>().text = pi.STATS.ABILITY2.ToString();
		
		
		// Stat boost buttons are wired only while TP is above zero; otherwise they are destroyed
		// so no boost can be pressed.
		if (pi.STATS.TP > 0) {
			OBJ.transform.FindChild("boost_str").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;
			OBJ.transform.FindChild("boost_dex").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;
			OBJ.transform.FindChild("boost_agi").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;
			OBJ.transform.FindChild("boost_vit").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;
			OBJ.transform.FindChild("boost_int").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;
			OBJ.transform.FindChild("boost_luck").GetComponentInChildren<UIButtonMessage>().target = Engine.instance.gameObject;
		} else {
			Destroy(OBJ.transform.FindChild("boost_str").gameObject);
			Destroy(OBJ.transform.FindChild("boost_dex").gameObject);
			Destroy(OBJ.transform.FindChild("boost_agi").gameObject);
			Destroy(OBJ.transform.FindChild("boost_int").gameObject);
			Destroy(OBJ.transform.FindChild("boost_vit").gameObject);
			Destroy(OBJ.transform.FindChild("boost_luck").gameObject);
		}
		
		
		// Primary stat bars are scaled against Engine.max_skillpoints, with 4 units as full width.
		OBJ.transform.FindChild("stat_STR").FindChild("value").transform.localScale = new Vector3(pi.STATS.STR/Engine.instance.max_skillpoints * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_STR").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.STR).ToString();
		OBJ.transform.FindChild("stat_VIT").FindChild("value").transform.localScale = new Vector3(pi.STATS.VIT/Engine.instance.max_skillpoints * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_VIT").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.VIT).ToString();
		OBJ.transform.FindChild("stat_LUCK").FindChild("value").transform.localScale = new Vector3(pi.STATS.LUCK/Engine.instance.max_skillpoints * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_LUCK").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.LUCK).ToString();
		OBJ.transform.FindChild("stat_INT").FindChild("value").transform.localScale = new Vector3(pi.STATS.INT/Engine.instance.max_skillpoints * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_INT").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.INT).ToString();
		OBJ.transform.FindChild("stat_AGI").FindChild("value").transform.localScale = new Vector3(pi.STATS.AGI/Engine.instance.max_skillpoints * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_AGI").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.AGI).ToString();
		OBJ.transform.FindChild("stat_DEX").FindChild("value").transform.localScale = new Vector3(pi.STATS.DEX/Engine.instance.max_skillpoints * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_DEX").FindChild("txt_value").GetComponent<UILabel>().text = ((int)pi.STATS.DEX).ToString();
		
		//CAROUSEL//
		int x = 0;
		int y = 0;
		// Ability tiles start at the card's ABILITY.POINT. x counts rows downward and y counts
		// columns, four rows per column, so ability 5 sits at offset (0.395, -0.090).
		Vector3 points = OBJ.transform.FindChild("ABILITY.POINT").transform.localPosition;
		for (int i = 0; i < pi.STATS.ABILITIES.Count; i++) {
			GameObject ABILITY = (GameObject)Instantiate(Engine.instance.RandomPrefabs[(int)Prefab_List.ABILITIES]);
			ABILITY.transform.parent = OBJ.transform;
			ABILITY.transform.localPosition = points + new Vector3((float)y*0.395f, -(float)x*0.090f, -0f);
			ABILITY.transform.name = "ability_"+pi.STATS.ABILITIES[i];
			
			// Every button inside an ability tile messages the Engine.
			UIButtonMessage[] ass = ABILITY.GetComponentsInChildren<UIButtonMessage>();
			for (int j = 0; j < ass.Length; j++) {
				ass[j].target = Engine.instance.gameObject;
			}
			
			ABILITY.transform.FindChild("NAME").GetComponent<UILabel>().text = pi.STATS.ABILITIES[i];
			ABILITY.transform.FindChild("RANK").GetComponent<UILabel>().text = "[ffffaa]L[-]" + pi.STATS.ABILITIES_LV[i];
			// Ability XP bar: 5 units at full against (LV+1)*350. At LV 2 with 525 XP that is
			// 525/1050, width 2.5.
			ABILITY.transform.FindChild("xp").transform.localScale = new Vector3(5*(pi.STATS.ABILITIES_XP[i]/((float)(pi.STATS.ABILITIES_LV[i]+1)*350)),ABILITY.transform.FindChild("xp").transform.localScale.y,ABILITY.transform.FindChild("xp").transform.localScale.z);
			
			// Level 99 abilities keep the "ultimate" part and lose the xp bar, back and skin;
			// other levels lose "ultimate".
			if (pi.STATS.ABILITIES_LV[i] != 99) {
				Destroy(ABILITY.transform.FindChild("ultimate").gameObject);
			} else {
				Destroy(ABILITY.transform.FindChild("xp").gameObject);
				Destroy(ABILITY.transform.FindChild("back").gameObject);
				Destroy(ABILITY.transform.FindChild("skin").gameObject);
			}
			
			x++;
			if (x > 3) {
				x = 0;
				y++;
			}
		}
		//CAROUSEL//
		
		List<int> Indexes = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(0);
		
		// For each stat, counts crew members at or below this pirate's value, the pirate included.
		// If all are counted, the value is the highest, ties included, and gets full yellow; if
		// one member is above, it gets a half white-yellow blend. With values 10, 12 and 15, the
		// pirate at 12 counts 2 of 3 and gets the half blend.
		int not_beaten = 0;
		for (int i = 0; i < Indexes.Count; i++) { // AGI
			if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.AGI <= pi.STATS.AGI) {
				not_beaten++;
			}
		}
		if (not_beaten == Indexes.Count) {
			OBJ.transform.FindChild("stat_AGI").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 1f);
		} else if (not_beaten+1 == Indexes.Count) {
			OBJ.transform.FindChild("stat_AGI").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 0.5f);
		}
		
		not_beaten = 0;
		for (int i = 0; i < Indexes.Count; i++) { // STR
			if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.STR <= pi.STATS.STR) {
				not_beaten++;
			}
		}
		if (not_beaten == Indexes.Count) {
			OBJ.transform.FindChild("stat_STR").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 1f);
		} else if (not_beaten+1 == Indexes.Count) {
			OBJ.transform.FindChild("stat_STR").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 0.5f);
		}
		
		not_beaten = 0;
		for (int i = 0; i < Indexes.Count; i++) { // DEX
			if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.DEX <= pi.STATS.DEX) {
				not_beaten++;
			}
		}
		if (not_beaten == Indexes.Count) {
			OBJ.transform.FindChild("stat_DEX").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 1f);
		} else if (not_beaten+1 == Indexes.Count) {
			OBJ.transform.FindChild("stat_DEX").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 0.5f);
		}
		
		not_beaten = 0;
		for (int i = 0; i < Indexes.Count; i++) { // INT
			if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.INT <= pi.STATS.INT) {
				not_beaten++;
			}
		}
		if (not_beaten == Indexes.Count) {
			OBJ.transform.FindChild("stat_INT").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 1f);
		} else if (not_beaten+1 == Indexes.Count) {
			OBJ.transform.FindChild("stat_INT").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 0.5f);
		}
		
		not_beaten = 0;
		for (int i = 0; i < Indexes.Count; i++) { // LUCK
			if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.LUCK <= pi.STATS.LUCK) {
				not_beaten++;
			}
		}
		if (not_beaten == Indexes.Count) {
			OBJ.transform.FindChild("stat_LUCK").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 1f);
		} else if (not_beaten+1 == Indexes.Count) {
			OBJ.transform.FindChild("stat_LUCK").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 0.5f);
		}
		
		not_beaten = 0;
		for (int i = 0; i < Indexes.Count; i++) { // VIT
			if (Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.VIT <= pi.STATS.VIT) {
				not_beaten++;
			}
		}
		if (not_beaten == Indexes.Count) {
			OBJ.transform.FindChild("stat_VIT").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 1f);
		} else if (not_beaten+1 == Indexes.Count) {
			OBJ.transform.FindChild("stat_VIT").FindChild("txt_value").GetComponent<UILabel>().color = Color.Lerp( Color.white, Color.yellow, 0.5f);
		}
		
		ras = OBJ.transform.FindChild("ai.grapple").GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < ras.Length; i++) {
			ras[i].target = Engine.instance.gameObject;
		}
		
		UILabel label = OBJ.transform.FindChild("ai.grapple").FindChild("INFO").GetComponent<UILabel>();
		// AI toggles: a flag of 1 shows a green YES, any other value a red NO.
		if (pi.STATS.AI_GRAPPLE == 1) {
			label.text = "[55FF55]YES";
		} else {
			label.text = "[FF5555]NO";
		}
		
		ras = OBJ.transform.FindChild("ai.cannon").GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < ras.Length; i++) {
			ras[i].target = Engine.instance.gameObject;
		}
		
		label = OBJ.transform.FindChild("ai.cannon").FindChild("INFO").GetComponent<UILabel>();
		if (pi.STATS.AI_CANNON == 1) {
			label.text = "[55FF55]YES";
		} else {
			label.text = "[FF5555]NO";
		}
		
		// Three bio lines in different colours, each taken from a LIBRARY array by the index
		// stored in STATS.
		OBJ.transform.FindChild("BIO").FindChild("past").GetComponent<UILabel>().text = "[77ff77]" + Engine.instance.LIBRARY.bio_attitude[pi.STATS.BIO_ATTITUDE].ToUpper();
		OBJ.transform.FindChild("BIO").FindChild("past").GetComponent<UILabel>().text += "\n[ff8888]" + Engine.instance.LIBRARY.bio_build[pi.STATS.BIO_BUILD].ToUpper();
		OBJ.transform.FindChild("BIO").FindChild("past").GetComponent<UILabel>().text += "\n[9999ff]" + Engine.instance.LIBRARY.bio_past[pi.STATS.BIO_PAST].ToUpper();
		
		// Derived stats shown as a truncated fraction of a primary stat: LUCK 65 gives 65/20,
		// shown as 3. The bars below follow the same pattern with other divisors.
		OBJ.transform.FindChild("stat_extra_CRIT").FindChild("value").transform.localScale = new Vector3(pi.STATS.LUCK/20/100 * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_extra_CRIT").FindChild("txt_value").GetComponent<UILabel>().text = ((int)(pi.STATS.LUCK/20)).ToString();
		
		OBJ.transform.FindChild("stat_extra_DMG").FindChild("value").transform.localScale = new Vector3(pi.STATS.STR/10/100 * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_extra_DMG").FindChild("txt_value").GetComponent<UILabel>().text = ((int)(pi.STATS.STR/10)).ToString();
		
		OBJ.transform.FindChild("stat_extra_DMGR").FindChild("value").transform.localScale = new Vector3(pi.STATS.DEX/20/100 * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_extra_DMGR").FindChild("txt_value").GetComponent<UILabel>().text = ((int)(pi.STATS.DEX/20)).ToString();
		
		OBJ.transform.FindChild("stat_extra_HPREGEN").FindChild("value").transform.localScale = new Vector3(pi.STATS.VIT/20/100 * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_extra_HPREGEN").FindChild("txt_value").GetComponent<UILabel>().text = ((int)(pi.STATS.VIT/20)).ToString();
		
		
		OBJ.transform.FindChild("stat_extra_ARMOR").FindChild("value").transform.localScale = new Vector3(pi.STATS.VIT/35/100 * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_extra_ARMOR").FindChild("txt_value").GetComponent<UILabel>().text = ((int)(pi.STATS.VIT/35)).ToString();
		OBJ.transform.FindChild("stat_extra_DODGE").FindChild("value").transform.localScale = new Vector3(pi.STATS.AGI/15/100 * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_extra_DODGE").FindChild("txt_value").GetComponent<UILabel>().text = ((int)(pi.STATS.AGI/15)).ToString();
		OBJ.transform.FindChild("stat_extra_MOVE").FindChild("value").transform.localScale = new Vector3(pi.STATS.AGI/10/100 * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_extra_MOVE").FindChild("txt_value").GetComponent<UILabel>().text = ((int)(pi.STATS.AGI/10)).ToString();
		OBJ.transform.FindChild("stat_extra_XP").FindChild("value").transform.localScale = new Vector3(pi.STATS.DEX/10/100 * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_extra_XP").FindChild("txt_value").GetComponent<UILabel>().text = ((int)(pi.STATS.DEX/10)).ToString();
		
		OBJ.transform.FindChild("stat_extra_TP").FindChild("value").transform.localScale = new Vector3(pi.STATS.INT/15/100 * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_extra_TP").FindChild("txt_value").GetComponent<UILabel>().text = ((int)(pi.STATS.INT/15)).ToString();
		
		OBJ.transform.FindChild("stat_extra_EVENTS").FindChild("value").transform.localScale = new Vector3(pi.STATS.LUCK/40/100 * 4f,0.1f,1f);
		OBJ.transform.FindChild("stat_extra_EVENTS").FindChild("txt_value").GetComponent<UILabel>().text = ((int)(pi.STATS.LUCK/40)).ToString();
		
		
		// EQUIPMENT
		OBJ.transform.FindChild("eq1").FindChild("NAME").GetComponent<UILabel>().text = "-";
		OBJ.transform.FindChild("eq2").FindChild("NAME").GetComponent<UILabel>().text = "-";
		OBJ.transform.FindChild("eq3").FindChild("NAME").GetComponent<UILabel>().text = "-";
		
		// An EQUIP value of -1 is an empty slot. Otherwise it indexes Equips.ITEMS, whose SKIN
		// picks the texture from WeaponSkins.
		if (pi.STATS.EQUIP1 != -1) {
			OBJ.transform.FindChild("eq1").FindChild("NAME").GetComponent<UILabel>().text = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP1].WEAPON_NAME.ToUpper();
			int mesh = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP1].SKIN; // MESH
			OBJ.transform.FindChild("eq1").FindChild("weapon").renderer.enabled = true;
			OBJ.transform.FindChild("eq1").FindChild("weapon").renderer.material.SetTexture("_MainTex",Engine.instance.Equips.WeaponSkins[mesh]);
		} else {
			OBJ.transform.FindChild("eq1").FindChild("weapon").renderer.enabled = false;
		}
		if (pi.STATS.EQUIP2 != -1) {
			int mesh = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP2].SKIN; // MESH
			OBJ.transform.FindChild("eq2").FindChild("weapon").renderer.enabled = true;
			OBJ.transform.FindChild("eq2").FindChild("weapon").renderer.material.SetTexture("_MainTex",Engine.instance.Equips.WeaponSkins[mesh]);
			OBJ.transform.FindChild("eq2").FindChild("NAME").GetComponent<UILabel>().text = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP2].WEAPON_NAME.ToUpper();
		} else {
			OBJ.transform.FindChild("eq2").FindChild("weapon").renderer.enabled = false;
		}
		// The third slot is tested on EQUIP3 but draws its data through PassiveID() from
		// PassiveItems and PassiveItemSkins.
		if (pi.STATS.EQUIP3 != -1) {
			int passive = Engine.instance.Equips.PassiveItems[pi.STATS.PassiveID()].texture;// MESH
			OBJ.transform.FindChild("eq3").FindChild("weapon").renderer.enabled = true;
			OBJ.transform.FindChild("eq3").FindChild("weapon").renderer.material.SetTexture("_MainTex",Engine.instance.Equips.PassiveItemSkins[passive]);
			OBJ.transform.FindChild("eq3").FindChild("NAME").GetComponent<UILabel>().text = Engine.instance.Equips.PassiveItems[pi.STATS.PassiveID()].TAG.ToUpper();
		} else {
			OBJ.transform.FindChild("eq3").FindChild("weapon").renderer.enabled = false;
		}
		
		// Slot buttons are renamed "<index>_<slot>", e.g. "3_2" for crew 3's second slot, and
		// message the Engine.
		ras = OBJ.transform.FindChild("eq1").GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < ras.Length; i++) {
			ras[i].target = Engine.instance.gameObject;
			ras[i].name = index + "_" + 1;
		}
		
		ras = OBJ.transform.FindChild("eq2").GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < ras.Length; i++) {
			ras[i].target = Engine.instance.gameObject;
			ras[i].name = index + "_" + 2;
		}
		
		ras = OBJ.transform.FindChild("eq3").GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < ras.Length; i++) {
			ras[i].target = Engine.instance.gameObject;
			ras[i].name = index + "_" + 3;
		}
	}
	
	
	/// <summary>
	/// Clears both view anchors and then builds the roster. The melee equip tween is reset and
	/// played backward whenever it sits away from its start position.
	/// </summary>
	public void ShowCrew() {
		ClearPoint();
		
		Transform OBJ2 = STATE.instance.MeleeEquip.transform.FindChild("ITEM_POINTER");
		if (STATE.instance.MeleeEquip.transform.localPosition != (STATE.instance.MeleeEquip.from)) {
			STATE.instance.MeleeEquip.Reset();
			STATE.instance.MeleeEquip.Play(false);
		}
		// Destroy takes effect at the end of the frame, so childCount does not shrink while this
		// loop runs.
		for (int i = 0; i < OBJ2.childCount; i++) {
			if (i < OBJ2.childCount) {
				Destroy(OBJ2.GetChild(i).gameObject);
			}
		}


		ShowCrewNew();
	}
	/// <summary>
	/// Rebuilds the world map: background copies, sea points, island markers, the own-ship marker
	/// with its sight ring, and ship markers within range. It ends by setting up a one-time
	/// recentring on the ship.
	/// </summary>
	public void ShowWorldMap() {
		GameObject.Find("WORLDMAP_STATS").GetComponent<TweenPosition>().Play(true);
		GameObject.Find("RENOWN").GetComponent<UILabel>().text = STATE.instance.Renown.ToString();
		
		ClearPoint();
		
		// max is the sight box half-size: 35 plus 5 per MAP AWARENESS level summed over the crew.
		// max2 is the reading range: 20 plus 30 per MAP READING level. Awareness 1 and 2 on two
		// members gives 50.
		float max = 35f;
		float max2 = 20f;
		List<int> Indexes = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(0);
		for (int i = 0; i < Indexes.Count; i++) {
			float skillcount = Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.GetSkillLV("MAP AWARENESS");
			max += 5f * skillcount;
		}
		for (int i = 0; i < Indexes.Count; i++) {
			float skillcount = Engine.instance.OurShipDATA.Crew[Indexes[i]].STATS.GetSkillLV("MAP READING");
			max2 += skillcount * 30f;
		}
		
		
		
		
		GameObject OBJ = (GameObject)Instantiate(MAP_BACK);
		OBJ.renderer.enabled = true;
		
		Texture2D mapTexture;
		// Point filtering keeps the copied map texture's pixels sharp when scaled.
		mapTexture = (Texture2D)Instantiate(Engine.instance.MAP_LINUX_TEX);
		mapTexture.filterMode = FilterMode.Point;
		corepo = new Vector3(1.899214f,-1.897987f,-0.900f);
		OBJ.renderer.material.SetTexture("_MainTex",mapTexture);
		
		OBJ.transform.parent = POINT.transform;
		OBJ.transform.localPosition = corepo;
		
		// Recorded positions are shared with the path and pan code, which need the background's
		// start values.
		corepo2 = OBJ.transform.position;
		OBJ.renderer.material.SetFloat("_Loc",OBJ.transform.position.x);
		OBJ.transform.GetChild(0).renderer.material.SetFloat("_Loc",OBJ.transform.position.x);
		mapbackinstance = OBJ;
		locc = OBJ.transform.position.x;
		
		
		// A second copy sits 0.44 units nearer the camera with backmat and without the first
		// child, as a backing layer.
		GameObject OBJ2 = (GameObject)Instantiate(OBJ);
		OBJ2.transform.parent = POINT.transform;
		OBJ2.transform.position = OBJ.transform.position + new Vector3(0,0,  -0.4408677f);
		OBJ2.renderer.material = backmat;
		Destroy(OBJ2.transform.GetChild(0).gameObject);	
		
		
		
		// Both lists are rebuilt from scratch for each view, so their indexes match this build
		// only.
		MapLocations.Clear();
		MapLocationsPoints.Clear();
		
		for (int i = 0; i < STATE.instance.SeaPoints.size; i++) {
			OBJ = new GameObject("sea_point");

			OBJ.tag = "water_point";
			OBJ.transform.parent = POINT2.transform;
			// Grid to map conversion used throughout: x*0.00777 - 0.0835, with y negated plus
			// 0.0847. Point (10,20) lands near (-0.0058, -0.0707).
			OBJ.transform.localPosition = new Vector3(STATE.instance.SeaPoints[i].x*0.00777f-0.08348244f, -STATE.instance.SeaPoints[i].y*0.00777f+0.084683f, -1f);
			OBJ.transform.name = STATE.instance.SeaPoints[i].x+"_"+STATE.instance.SeaPoints[i].y;

			MapLocationsPoints.Add(OBJ);
		}
		
		// Column 1 of an island row is "x_y". The island at the ship's own position gets a bare
		// "test" object instead of a marker, which keeps MapLocations indexes equal to row
		// numbers.
		for (int i = 0; i < IslandGenerator.instance.RawIslandData.size; i++) {
			string[] coords = IslandGenerator.instance.RawIslandData[i][1].Split('_');
			if (Mathf.Abs(Simulation.instance.X - int.Parse(coords[0])) != 0 || Mathf.Abs(Simulation.instance.Y - int.Parse(coords[1])) != 0) {
				OBJ = (GameObject)Instantiate(WorldMapTiles[0]);
				OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 3;
				OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
				OBJ.transform.parent = POINT2.transform;
				OBJ.transform.localPosition = new Vector3(float.Parse(coords[0])*0.00777f-0.08348244f, -float.Parse(coords[1])*0.00777f+0.084683f, -2f);
				OBJ.transform.localScale = new Vector3(0.085f,0.085f,0.05f);
				OBJ.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc",locc);
				OBJ.transform.name = (float.Parse(coords[0]))+"_"+(float.Parse(coords[1]));
				
				// Explored islands stop rotating, take a sprite from the type code in column 5,
				// and get a pulsing ring. A smaller overlay tile goes on top, and that overlay is
				// the object added to MapLocations.
				if (IslandGenerator.instance.RawIslandData[i][4] == "explored") {
					OBJ.GetComponent<TweenRotation>().enabled = false;
					if (IslandGenerator.instance.RawIslandData[i][5] == "0") {
						OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 3;
						OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					} else if (IslandGenerator.instance.RawIslandData[i][5] == "1") {
						OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
						OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					} else if (IslandGenerator.instance.RawIslandData[i][5] == "3") {
						OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 21;
						OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					} else if (IslandGenerator.instance.RawIslandData[i][5] == "999") {
						OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
						OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					}
					OBJ.GetComponentInChildren<AnimateTiledTexture>().gameObject.renderer.material.SetFloat("_Alpa",0.7f);
					
					
					float marker_size = 8f;
					// Copies the scene object named RADIUS. Its scale tweens between 8/5.1 and
					// 8/4.9, a narrow pulse around 1.6.
					GameObject KV = (GameObject)Instantiate(GameObject.Find("RADIUS"));
					KV.transform.parent = OBJ.transform;
					KV.transform.localPosition = Vector3.zero + new Vector3(0,0,7f);
					KV.transform.localScale = new Vector3(marker_size/5,marker_size/5,1);
					KV.GetComponent<TweenScale>().from = new Vector3(marker_size/5.1f,marker_size/5.1f,1f);
					KV.GetComponent<TweenScale>().to = new Vector3(marker_size/4.9f,marker_size/4.9f,1);
					Destroy(KV.transform.GetChild(0).gameObject);
					KV.transform.GetChild(0).renderer.material.SetFloat("_Loc",locc);
					KV.renderer.materials[0].SetFloat("_Loc",locc);
					
					OBJ = (GameObject)Instantiate(WorldMapTiles[0]);
					OBJ.transform.parent = POINT2.transform;
					OBJ.transform.localPosition = new Vector3(float.Parse(coords[0])*0.00777f-0.08348244f, -float.Parse(coords[1])*0.00777f+0.084683f, -1.99f);
					OBJ.transform.localScale = new Vector3(0.070f,0.070f,0.05f);
					OBJ.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc",locc);
					OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 20;
					OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
				} else if (IslandGenerator.instance.RawIslandData[i][4] == "unexplored") {
					if (Mathf.Abs(Simulation.instance.X - int.Parse(coords[0])) + Mathf.Abs(Simulation.instance.Y - int.Parse(coords[1])) > max2) {
						OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 22;
						OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
						OBJ.GetComponent<TweenRotation>().enabled = false;
					} else if (IslandGenerator.instance.RawIslandData[i][5] == "0") {
						OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 3;
						OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					} else if (IslandGenerator.instance.RawIslandData[i][5] == "1") {
						OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
						OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					} else if (IslandGenerator.instance.RawIslandData[i][5] == "3") {
						OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 21;
						OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					} else if (IslandGenerator.instance.RawIslandData[i][5] == "999") {
						OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
						OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					}
					
					// Outside the sight box on either axis the marker shrinks to 0.007; hover
					// skips markers at exactly that scale.
					if (Mathf.Abs(Simulation.instance.X - int.Parse(coords[0])) >= max || Mathf.Abs(Simulation.instance.Y - int.Parse(coords[1])) >= max) {
						OBJ.transform.localScale = new Vector3(0.007f,0.007f,0.05f);
					}
				}
				MapLocations.Add(OBJ);
			} else MapLocations.Add(new GameObject("test"));
		}
		
		Vector3 posz = new Vector3();
		// Own-ship marker at the current position, at z -2.1 so it draws in front of the other
		// markers.
		OBJ = (GameObject)Instantiate(WorldMapTiles[0]);
		OBJ.transform.parent = POINT2.transform;
		OBJ.transform.localPosition = new Vector3(Simulation.instance.X*0.00777f-0.08348244f, -Simulation.instance.Y*0.00777f+0.084683f, -2.1f);
		OBJ.transform.localScale = new Vector3(0.085f,0.085f,0.05f);
		OBJ.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc",locc);
		OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 0;
		OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
		OBJ.GetComponent<TweenRotation>().enabled = false;
		posz = OBJ.transform.localPosition;
		
		
		float sight = max;

		
		// Sight ring scale is sight/5, tweening between sight/6.4 and sight/6. With sight 35 that
		// is 7, pulsing from about 5.47 to 5.83.
		GameObject OBJX = (GameObject)Instantiate(GameObject.Find("RADIUS"));
		OBJX.transform.parent = OBJ.transform;
		OBJX.transform.localPosition = Vector3.zero + new Vector3(0,0,11f);
		OBJX.transform.localScale = new Vector3(sight/5,sight/5,1);
		OBJX.GetComponent<TweenScale>().from = new Vector3(sight/6.4f,sight/6.4f,1f);
		OBJX.GetComponent<TweenScale>().to = new Vector3(sight/6f,sight/6f,1);
		OBJX.transform.GetChild(0).renderer.material.SetFloat("_Loc",locc);
		OBJX.renderer.materials[0].SetFloat("_Loc",locc);
		
		
		for (int i = 0; i < STATE.instance.SHIPS.size; i++) {
			float[] position = new float[] {STATE.instance.SHIPS[i].location.x,STATE.instance.SHIPS[i].location.y};
			// && binds tighter than ||, so a ship shows when it is inside the sight box on both
			// axes, or whenever dificulty exceeds 999.
			if (Mathf.Abs(Simulation.instance.X - position[0]) < sight && Mathf.Abs(Simulation.instance.Y - position[1]) < sight || STATE.instance.SHIPS[i].dificulty > 999) {
				OBJ = (GameObject)Instantiate(WorldMapTiles[0]);
				OBJ.transform.parent = POINT2.transform;
				OBJ.transform.localPosition = new Vector3(position[0]*0.00777f-0.08348244f, -position[1]*0.00777f+0.084683f, -2f);
				OBJ.transform.localScale = new Vector3(0.085f,0.085f,0.05f);
				OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 1;
				
				// Beyond reading range a ship gets the unreadable sprite whatever its crew;
				// otherwise crew_name picks the sprite, and unknown names keep sprite 1.
				if (Mathf.Abs(Simulation.instance.X - position[0]) + Mathf.Abs(Simulation.instance.Y - position[1]) > max2) {
					OBJ.GetComponent<TweenRotation>().enabled = false;
					OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 22;
				}
				else if (STATE.instance.SHIPS[i].crew_name == "Empire") {
					OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 6;
				}
				else if (STATE.instance.SHIPS[i].crew_name == "Republic") {
					OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 8;
				}
				else if (STATE.instance.SHIPS[i].crew_name == "Order") {
					OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 9;
				}
				else if (STATE.instance.SHIPS[i].crew_name == "Dynasty") {
					OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 7;
				}
				else if (STATE.instance.SHIPS[i].crew_name == "Neutral") {
					OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 10;
				}
				else if (STATE.instance.SHIPS[i].crew_name == "Event") {
					OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 23;
				}
				// The name packs "x_y_label". Hover splits it on '_' and reads parts 0–2, so a
				// crew name must not contain an underscore. "DANGER", "危险" (legendary) or "Event"
				// in the name marks a ship for the hover code.
				string extra = ((int)position[0]).ToString() + "_" + ((int)position[1]).ToString() + "_[FF9999]" + STATE.instance.SHIPS[i].crew_name + "[-]\n[FFFFFF]DANGER [-][FF5544]" + STATE.instance.SHIPS[i].dificulty.ToString() + "[-]";
				// Event ships swap the danger line for a fixed text but keep "Event" in the name,
				// which the hover check looks for.
				if (STATE.instance.SHIPS[i].crew_name == "Event") {
					extra = ((int)position[0]).ToString() + "_" + ((int)position[1]).ToString() + "_[FF9999]" + STATE.instance.SHIPS[i].crew_name + "[-]\n[FFFFFF]可能出\n什么事！";
				}

				
				// Ships above 999 difficulty override any earlier sprite, rotate, and get the
				// small pulsing ring. Their name is replaced by a fixed label holding the danger
				// keyword that hover checks.
				if (STATE.instance.SHIPS[i].dificulty > 999) {
					OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = 17;
					OBJ.GetComponent<TweenRotation>().enabled = true;
					
					
					float marker_size = 8f;
					GameObject KV = (GameObject)Instantiate(GameObject.Find("RADIUS"));
					KV.transform.parent = OBJ.transform;
					KV.transform.localPosition = Vector3.zero + new Vector3(0,0,7f);
					KV.transform.localScale = new Vector3(marker_size/5,marker_size/5,1);
					KV.GetComponent<TweenScale>().from = new Vector3(marker_size/5.1f,marker_size/5.1f,1f);
					KV.GetComponent<TweenScale>().to = new Vector3(marker_size/4.9f,marker_size/4.9f,1);
					Destroy(KV.transform.GetChild(0).gameObject);
					
					extra = ((int)position[0]).ToString() + "_" + ((int)position[1]).ToString() + "_[FF9999]传奇敌人[-]\n[FFFFFF]危险 [-][FF5544]10.000[-]";
				}	
				
				OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
				OBJ.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc",locc);
				OBJ.transform.name = extra;
				
				MapLocations.Add(OBJ);
			}
		}
		
		
		
		// Offset from POINT2's local origin to the own-ship marker; ClearPoint has just zeroed
		// POINT2. Delayer later moves the map by half of it.
		jumpto = new Vector3(posz.x - POINT2.transform.localPosition.x, posz.y - POINT2.transform.localPosition.y, 0);
		currentDate  = DateTime.Now.ToBinary();
	}
	Vector3 jumpto = Vector3.zero;
	
	/// <summary>
	/// Half a second after ShowWorldMap (5,000,000 ticks), shifts the map and background by half of
	/// jumpto toward the ship marker. Zeroing jumpto makes this run once; a marker exactly at the
	/// origin never moves the map.
	/// </summary>
	void Delayer() {
		
		if (jumpto != Vector3.zero) {
			if (currentDate + 5000000 < DateTime.Now.ToBinary()) {
				POINT2.transform.localPosition -= jumpto/2;
				mapbackinstance.transform.localPosition -= jumpto/2;
				jumpto = Vector3.zero;
			}
		}
	}
	
	/// <summary>
	/// Rescans the A* graph and asks for a route from the ship to the sail target when both are
	/// positive and the map exists. The pan offset is taken off both endpoints, and OnPathComplete
	/// and ResetTrail add it back.
	/// </summary>
	private void UpdateGraph() {
		generatedonce = true;
		AstarPath.active.Scan();
		if (Simulation.instance.X > 0 && Simulation.instance.Y > 0 && Simulation.instance.SAIL_y > 0 && Simulation.instance.SAIL_x > 0 && mapbackinstance != null) {
			Seeker seeker = GetComponent<Seeker>();
			seeker.StartPath (POINT2.transform.position + new Vector3(Simulation.instance.X*0.00777f-0.08348244f, 
			-Simulation.instance.Y*0.00777f+0.084683f, -1f)-(mapbackinstance.transform.localPosition-corepo), 
			POINT2.transform.position + new Vector3(Simulation.instance.SAIL_x*0.00777f-0.08348244f, 
			-Simulation.instance.SAIL_y*0.00777f+0.084683f, -1f)-(mapbackinstance.transform.localPosition-corepo), OnPathComplete);
		}
	}
	
	Vector3 first;
	bool firsted = false;
	bool seconded = false;
	GameObject actioner = null;
	
	internal float delayright = 0f;
	internal float pressed = 0f;
	internal Vector3 initial_radial = Vector3.zero;
	
	/// <summary>
	/// Open Engine windows freeze this menu and clear the press timer. While unpaused, trail dots
	/// are destroyed and only crew selection runs. While paused, the menu string picks the view,
	/// and map logic runs only when not sailing.
	/// </summary>
	private void Update() {
		if (Engine.instance.Opens() > 0) {
			pressed = 0;
			return;
		}
		if (!Simulation.instance.pause) {
			
			for (int i = 0; i < objs.Count; i++) {
				Destroy(objs[i]);
			}
			objs.Clear();
			
			UpdateSelectPirate();
			return;
		}
		
		if (menu == string.Empty) {
			
			if (Engine.instance.CharSheet.enabled) {
				Engine.instance.CharSheet.DrawUpdate();
			}
			
			UpdateSelectPirate();
		}
		if ("PIRATE CREW" == menu) {
			UpdateCrewMenu();
		}
		if (menu == "WORLD MAP" && Simulation.instance.SAILING <= 0) {
			UpdateWorldMapLogic();
		}
	}
	
	public void UpdateCrewMenu() {
	}
	
	float del2 = 0f;
	float pathdelay;
	int enc_x;
	int enc_y;
	int map_id;
	
	/// <summary>
	/// Handles pointer hover over crew and the mouse commands for the selected pirate. A crew
	/// member counts as under the cursor within 0.6 units on both x and y.
	/// </summary>
	public void UpdateSelectPirate() {
		
		// Becomes true when any crew member, of any team, is under the cursor; otherwise the hover
		// overlay is moved away at the end.
		bool notthetop = false;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew[i] != null) {
				if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x - Engine.instance.mouseposition.x) < 0.6f) {
					if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y - Engine.instance.mouseposition.y) < 0.6f) {
						notthetop = true;
					}
				}
				
				if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0) {
					
					Color hit = Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.GetColor("_Hit");
					
					// Hover highlight applies only to team 0 members in GROUP 10 who are not the
					// selected pirate.
					if (Engine.instance.OurShipDATA.Crew[i].STATS.GROUP == 10 && Engine.instance.selected_pirate != i) {
						if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x - Engine.instance.mouseposition.x) < 0.6f) {
							if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y - Engine.instance.mouseposition.y) < 0.6f) {
								
								if (Simulation.instance.pause) {
									Engine.instance.CharOverlay2.enabled = true;
									Engine.instance.CharOverlay2.transform.position = new Vector3(Engine.instance.mouseposition.x,
									   Engine.instance.mouseposition.y,-190f) + new Vector3(4f,-0.5f,0);
									
									
									Overlay LIFEBAR = Engine.instance.CharOverlay2.GetComponent<Overlay>();
									
									// Life bar width is LIFE/LIFE_MAX * 2.5, and the overlay's
									// Morale label shows the whole-number life value.
									LIFEBAR.Life.transform.localScale = new Vector3(Engine.instance.OurShipDATA.Crew[i].STATS.LIFE
									                                                /Engine.instance.OurShipDATA.Crew[i].STATS.LIFE_MAX*2.5f,LIFEBAR.Life.transform.localScale.y,LIFEBAR.Life.transform.localScale.z);
									LIFEBAR.Nimi.text = Engine.instance.OurShipDATA.Crew[i].name;
									
									LIFEBAR.Morale.GetComponent<UILabel>().text = ((int)Engine.instance.OurShipDATA.Crew[i].STATS.LIFE).ToString();
									
									Engine.instance.CharOverlay2.DrawUpdate();
								}
								// Holding the right button on such a member opens the character
								// sheet and makes that member the selected pirate, but only while
								// selected_pi is -1.
								if (Input.GetMouseButton(1) && selected_pi == -1) {
									Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
									Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(true);
									Engine.instance.selected_pirate = i;
									Engine.instance.OurShipDATA.ShowFullCharCard(i);
								}
								// The hit glow rises by 0.05 alpha per frame up to 0.4, reached
								// after 8 frames. continue skips the fade-out below.
								hit.a += 0.05f;
								if (hit.a > 0.4f) hit.a = 0.4f;
								Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.SetColor("_Hit",hit);
								
								continue;
							}
						}
					}
					// Every other team 0 member fades back by 0.05 per frame toward zero.
					hit.a -= 0.05f;
					if (hit.a < 0.0f) hit.a = 0.0f;
					Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.SetColor("_Hit",hit);
					
				}
			}
		}
		if (!notthetop) {
			Engine.instance.CharOverlay2.transform.position = new Vector3(1000f,1000f,1000f);
			Engine.instance.CharOverlay2.DrawUpdate();
		}
		
		
		
		// Commands need a selected pirate and no island menu open; otherwise the radial menu is
		// parked and the press timer cleared.
		if (!IslandGenerator.instance.menu && Engine.instance.selected_pirate != -1) {
			// Records the time of the first mouse release while unpaused; later presses reset it
			// to 0.
			if (Input.GetMouseButtonUp(0) && !Simulation.instance.pause && pressed == 0f || Input.GetMouseButtonUp(1) && !Simulation.instance.pause && pressed == 0f) {
				pressed = Time.time;
			}
			if (Input.GetMouseButtonDown(0) && !Simulation.instance.pause) {
				// A left click not on layer 19 issues a move or target action only if the radial
				// menu is parked within 10 units of its hidden spot, then parks it.
				if (Engine.instance.collidedobject.layer != 19 && Engine.instance.selected_pirate != -1) {
					if (Vector3.Distance(Engine.instance.RadialOverlay.transform.position, new Vector3(10000f,10000f,10000f)) < 10) {
						PirataAction(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate], Engine.instance.selected_pirate, Engine.instance.mouseposition);
					}
					Engine.instance.RadialOverlay.transform.position = new Vector3(10000,10000,10000);
				}
				pressed = 0f;
			} 
			else if ((Input.GetMouseButtonDown(1)) && !Simulation.instance.pause && delayright < Time.time) {
				if (Vector3.Distance(Engine.instance.RadialOverlay.transform.position, new Vector3(10000f,10000f,10000f)) < 1f) {
					if (Engine.instance.collidedobject.layer != 19) {
						delayright = Time.time+1;
						Engine.instance.OtherEffect(Engine.instance.mouseposition+new Vector3(0f,0f,-17f),18);
						RadialController myradial = Engine.instance.RadialOverlay.GetComponent<RadialController>();
						myradial.COMMAND_GRAPPLE(Engine.instance.mouseposition, -1);
						myradial.COMMAND_MOVE(Engine.instance.mouseposition);

					}
					pressed = 0f;
				} else {
					Engine.instance.RadialOverlay.transform.position = new Vector3(10000,10000,10000);
					pressed = 0f;
				}
			}
		} else {
			Engine.instance.RadialOverlay.transform.position = new Vector3(10000,10000,10000);
			pressed = 0f;
		}
	}
	
	/// <summary>
	/// Enters ship editing: pushes HITZONE to z -100, turns off the main panel's collider until map
	/// logic turns it back on, zeroes the ship parent's transform, and lists hull items.
	/// </summary>
	public void ShipSystem() {
		Engine.instance.HITZONE.transform.position = new Vector3(Engine.instance.HITZONE.transform.position.x,Engine.instance.HITZONE.transform.position.y,-100f);
		MAIN_PANEL.collider.enabled = false;
		
		Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
		Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
		Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;
		
		STATE.instance.SHIPITEMS_category = "hull";
		DisplayCategory();
	}
	
	
	/// <summary>
	/// Replaces the ship item list for the current category. Hull, decor and special items are
	/// blocked when IslandGenerator.index is 0: a single message entry shows instead and the method
	/// returns.
	/// </summary>
	internal void DisplayCategory() {
		int grid_x = 0;
		int grid_y = 0;
		for (int i = 0; i < STATE.instance.ShipItemsList.Count; i++) {
			Destroy(STATE.instance.ShipItemsList[i]);
		}
		STATE.instance.ShipItemsList.Clear();
		if ((STATE.instance.SHIPITEMS_category == "hull" || STATE.instance.SHIPITEMS_category == "decor" || STATE.instance.SHIPITEMS_category == "special") && IslandGenerator.instance.index == 0) {
			GameObject OBJZ = (GameObject)Instantiate(STATE.instance.SHIPITEM_PREFAB);
			OBJZ.transform.parent = STATE.instance.SHIPITEMPOINTER.transform;
			OBJZ.transform.localPosition = new Vector3(6,-grid_y*2,0f);
			OBJZ.transform.localScale = new Vector3(14.28571f,14.28571f,14.28571f);
			OBJZ.transform.name = "block";
			OBJZ.GetComponentInChildren<BoxCollider>().enabled = false;
			OBJZ.GetComponentInChildren<MeshRenderer>().enabled = false;
			OBJZ.GetComponentInChildren<UISprite>().enabled = false;
			OBJZ.GetComponentInChildren<UILabel>().text = "停好你的船！";
			STATE.instance.ShipItemsList.Add(OBJZ);
			return;
		}
		// Only "tiles" items whose tile CATEGORY matches are listed, four per row at 2-unit
		// spacing; the fifth match lands at (0,-2). Each entry is named and drawn by its tile
		// index and labelled with its amount.
		for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++) {
			if (Engine.instance.OurShipDATA.ITEMS[i].category == "tiles") {
				if (Engine.instance.Tiles[Engine.instance.OurShipDATA.ITEMS[i].index].CATEGORY == STATE.instance.SHIPITEMS_category) {
					GameObject OBJ = (GameObject)Instantiate(STATE.instance.SHIPITEM_PREFAB);
					OBJ.transform.parent = STATE.instance.SHIPITEMPOINTER.transform;
					OBJ.transform.localPosition = new Vector3(grid_x*2,-grid_y*2,0f);
					OBJ.transform.localScale = new Vector3(14.28571f,14.28571f,14.28571f);
					OBJ.transform.name = Engine.instance.OurShipDATA.ITEMS[i].index.ToString();
					STATE.instance.ShipItemsList.Add(OBJ);
					
					UIButtonMessage[] ras = OBJ.GetComponentsInChildren<UIButtonMessage>();
					for (int j = 0; j < ras.Length; j++) {
						ras[j].target = Engine.instance.gameObject;
					}
					
					OBJ.GetComponentInChildren<AnimateTiledTexture>()._sprite = Engine.instance.OurShipDATA.ITEMS[i].index;
					OBJ.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					
					OBJ.GetComponentInChildren<UILabel>().text = Engine.instance.OurShipDATA.ITEMS[i].amount.ToString();
					
					grid_x++;
					if (grid_x > 3) {
						grid_x = 0;
						grid_y++;
					}
				}
			}
		}
		
	}
	
	
	/// <summary>
	/// Turns a left click into an order for the selected pirate. The checks run in a fixed order:
	/// enemy target under the cursor, a crossing between village-layer and block-layer ground, then
	/// a plain walk to the nearest walkable node.
	/// </summary>
	public void PirataAction(Pirate pi, int index, Vector3 pos) {
		if (Engine.instance.selected_pirate == -1) return;
		if (Engine.instance.selected_pirate >= Engine.instance.OurShipDATA.Crew.size) return;
		if (Simulation.instance.gameover != 0) return;
		if (Simulation.instance.afterdeathdelay != 0) return;
		Vector3 pos_2 = pos;
		// Clicks at y -7 or below are ignored, as are clicks while story text is writing or the
		// fader is active or not fully clear.
		if (pos.y <= -7f) {
			return;
		}

		if (STATE.instance.story.writing || STATE.instance.FaderTweener.enabled || STATE.instance.FaderTweener.alpha != 0f) {
			Engine.instance.RadialOverlay.transform.position = new Vector3(10000,10000,10000);
			return;
		}
		
		
		// A team 2 crew member within 1.2 units of the cursor becomes the target. Path and
		// simulation state are reset only when the target changes, and the enemy sprite's scale
		// tween replays.
		for (int pie = 0; pie < Engine.instance.OurShipDATA.Crew.size; pie++) {
			if (pie != index && Engine.instance.OurShipDATA.Crew[pie].STATS.TEAM == 2) {
				if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[pie].prefab.transform.position.x - Engine.instance.mouseposition.x) < 1.2f) {
					if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[pie].prefab.transform.position.y - Engine.instance.mouseposition.y) < 1.2f) {

						Engine.instance.OtherEffect(pos_2+new Vector3(0,0,-3),16);
						
						if (pi.STATS.TARGET != Engine.instance.OurShipDATA.Crew[pie]) {
							Debug.Log("目标已选定！");
							pi.SimulationTarget = null;
							pi.blocksimulation = Time.time + 60;
							pi.pathdelay = 0;
							pi.path = null;
							pi.STATS.TARGET = Engine.instance.OurShipDATA.Crew[pie];
							Engine.instance.OurShipDATA.Crew[pie].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Reset();
							Engine.instance.OurShipDATA.Crew[pie].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Play(true);
						}
						
						Destroy(ActivePauseText);
						return;
					}
				}
			}
		}
		
		
		// Stops the selected pirate from attacking for one second.
		Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].dontattack = Time.time + 1;
		
		RaycastHit Pirata;
		Pirata = new RaycastHit();
		// Casts straight down from the click and replaces pos with the hit point; with no hit,
		// Pirata.collider stays null and the final walk step is skipped.
		Physics.Raycast(pos+new Vector3(0,0,0), -Vector3.up, out Pirata, Mathf.Infinity);
		pos = Pirata.point+new Vector3(0,0,0);
		
		// A paralysed pirate can still pick a target but not move.
		if (Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.CONDITION.Contains("paralyze")) {
			return;
		}
		
		RaycastHit HIT2;
		HIT2 = new RaycastHit();
		// The pirate stands on the village layer (ray from 100 above, 200 long) and the click
		// lands on the block layer. This case returns once ShipEnd is non-zero, whether or not a
		// reachable point is found.
		if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0,100,0), -Vector3.up, out HIT2, 200, Engine.instance.villagelayermask)) {
			
			Vector3 OldEnd = Vector3.zero;
			RaycastHit HIT;
			HIT = new RaycastHit();
			if (Physics.Raycast(pos_2 + new Vector3(0,100, 0), -Vector3.up, out HIT, Mathf.Infinity, Engine.instance.blocklayermask)) {
				OldEnd = Engine.instance.OurShipDATA.ShipEnd();
				if (OldEnd != Vector3.zero) {
					
					Vector3 old0 = Engine.instance.OurShipDATA.IslandCenter(0.01f);
					Vector3 old = Engine.instance.OurShipDATA.IslandCenter(0f);
					if (old != Vector3.zero) {
						// Tries IslandCenter at parameters 0, 0.02 … 0.28 and sends the pirate to
						// the first one it can reach, with a 60 s grapple window and a 6 s path
						// delay; its preferred ship item is freed.
						for (int iq = 0; iq < 15; iq++) {
							OldEnd = Engine.instance.OurShipDATA.IslandCenter(0f + ((float)iq/50));
							
							if (Engine.instance.OurShipDATA.CanTravelTo(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position, OldEnd)) {
								
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GOTO(OldEnd);
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].goingto = OldEnd;
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GRAPPLESHOOTLOCATION = OldEnd;
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland = Time.time + 60;
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].pathdelay = Time.time + 6;
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].block_randompath = true;
								Engine.instance.OtherEffect(pos_2+new Vector3(0,0,-3),15);
								
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].SimulationTarget = null;
								pi.blocksimulation = Time.time + 60;
								
								if (Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM != -1) {
									Engine.instance.OurShipDATA.ShipItems[Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM].INUSEBY = -1;
									Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM = -1;
								}
								break;
							}
						}
						
						return;
					}
					
					return;
				}
			}}
		
		else {
			// Reverse case: the pirate stands on the block layer and the click lands on the
			// village layer.
			RaycastHit HIT3;
			HIT3 = new RaycastHit();
			if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0,100,0), -Vector3.up, out HIT3, 200, Engine.instance.blocklayermask)) {
				RaycastHit HIT;
				HIT = new RaycastHit();
				if (Physics.Raycast(pos_2 + new Vector3(0,100, 0), -Vector3.up, out HIT, Mathf.Infinity, Engine.instance.villagelayermask)) {
					Vector3 OldCent = Engine.instance.OurShipDATA.IslandCenter(0f);
					if (OldCent != Vector3.zero) {
						// Tries ShipCenter at parameters 1.0, 0.98 … 0.72 for the first reachable
						// point. If IslandCenter(0) was zero, control falls through to the plain
						// walk.
						for (int iq = 0; iq < 15; iq++) {
							Vector3 NewCent = Engine.instance.OurShipDATA.ShipCenter(1f - ((float)iq/50));
							if (Engine.instance.OurShipDATA.CanTravelTo(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position, NewCent)) {
								
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GOTO(NewCent);
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].goingto = NewCent;
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GRAPPLESHOOTLOCATION = NewCent;
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland = Time.time + 60;
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].pathdelay = Time.time + 6;
								
								
								Engine.instance.OtherEffect(pos_2+new Vector3(0,0,-3),15);
								
								Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].SimulationTarget = null;
								pi.blocksimulation = Time.time + 60;
								if (Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM != -1) {
									Engine.instance.OurShipDATA.ShipItems[Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM].INUSEBY = -1;
									Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM = -1;
								}
								break;
							}
						}
						return;
					}
				}
			}
		}
		
		if (Pirata.collider != null) {
			// Probes ten heights around the ground point: iq 0–5 give offsets 0 to 1.25 in 0.25
			// steps, and iq 6–9 give -0.25 to -1. The first whose nearest A* node is walkable is
			// used, unless the pirate is taking damage.
			for (int iq = 0; iq < 10; iq++) {
				int addz = iq;
				if (iq > 5) {
					addz = -(iq-5);
				}
				
				
				if (AstarPath.active.GetNearest(pos + new Vector3(0,addz/(float)4,0)).node.walkable && !pi.STATS.TakingDamage) {
					
					Engine.instance.OtherEffect(pos_2+new Vector3(0,0,-3),15);
					
					Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].SimulationTarget = null;
					pi.blocksimulation = Time.time + 60;
					
					pi.block_randompath = true;
					pi.path = null;
					pi.STATS.TARGET = null;
					pi.GOTO(pos + new Vector3(0,addz/(float)4,0)+ new Vector3(0,0,-0));
					
					GameObject tradespawn = (GameObject)Instantiate(ActionTrailEnd);
					tradespawn.transform.position = Engine.instance.mouseposition-new Vector3(0,0,30);
					TrailEnd TE = tradespawn.GetComponent<TrailEnd>();
					// Both trail ends are tinted blue while keeping their current alpha.
					TE.Trail1.renderer.material.SetColor("_TintColor", new Color(0,0,1,TE.Trail1.renderer.material.GetColor("_TintColor").a));
					TE.Trail2.renderer.material.SetColor("_TintColor", new Color(0,0,1,TE.Trail2.renderer.material.GetColor("_TintColor").a));
					
					
					Destroy(ActivePauseText);
					
					if (Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM != -1) {
						Engine.instance.OurShipDATA.ShipItems[Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM].INUSEBY = -1;
						Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM = -1;
					}
					
					return;
				}
			}
		}
		Destroy(ActivePauseText);
	}
	
	/// <summary>
	/// Rebuilds the travel trail at the route's first waypoint with the pan offset added back, and
	/// restarts the walk forward. It needs a route and a non-zero sail target.
	/// </summary>
	private void ResetTrail() {
		if (path_destionation == null) return;
		if (Simulation.instance.SAIL_x == 0 && Simulation.instance.SAIL_y == 0) return;
		if (insTravelPoint != null) Destroy(insTravelPoint.gameObject);
		Debug.Log("try");
		
		
		insTravelPoint = ((GameObject)Instantiate(TravelPoint.gameObject)).GetComponent<TrailRenderer>();
		insTravelPoint.transform.position = path_destionation.vectorPath[0] + (mapbackinstance.transform.localPosition - corepo) + new Vector3(0,0,-0) ;
		insTravelPoint.transform.parent = POINT2.transform;
		currentWaypoint = 0;
		forward = true;
	}
	
	
	/// <summary>
	/// Seeker callback. On success it stores the route, rebuilds the trail, and rebuilds SAIL_PATH
	/// from grid names. A failed request leaves the previous route and SAIL_PATH in place.
	/// </summary>
	public void OnPathComplete (Path p) {
		Debug.Log (p.vectorPath.Count);
		if (!p.error) {
			
			Simulation.instance.SAIL_PATH.Clear();
			path_destionation = p;
			ResetTrail();
			// While already sailing, a route with more than two nodes sets SAILING back to 1.
			if (Simulation.instance.SAILING > 0 && path_destionation.path.Count > 2) {
				Simulation.instance.SAILING = 1;
			}
			for (int i = 0; i < path_destionation.vectorPath.Count; i++) {
				bool objectfound = false;
				
				// Each waypoint is moved back into the panned frame and matched within 0.1 units
				// on x and y only, first against sea points, then against map markers. Waypoints
				// matching nothing are dropped, so SAIL_PATH can be shorter than vectorPath.
				Vector3 path_c = path_destionation.vectorPath[i] + (mapbackinstance.transform.localPosition-corepo) + new Vector3(0,0,0);
				for (int j = 0; j < MapLocationsPoints.Count; j++) {
					if (Vector3.Distance(MapLocationsPoints[j].transform.position,new Vector3(path_c.x,path_c.y,MapLocationsPoints[j].transform.position.z)) <= 0.1f) {
						objectfound = true;
						Simulation.instance.SAIL_PATH.Add(MapLocationsPoints[j].transform.name);
						break;
					}
				}
				if (!objectfound) {
				for (int j = 0; j < MapLocations.Count; j++) {
					if (Vector3.Distance(MapLocations[j].transform.position,new Vector3(path_c.x,path_c.y,MapLocations[j].transform.position.z)) <= 0.1f) {
						Simulation.instance.SAIL_PATH.Add(MapLocations[j].transform.name);
						break;
					}
				}}
			}
			Debug.Log("Total Sail Path: " + Simulation.instance.SAIL_PATH.Count);
		}
	}
	
	/// <summary>
	/// Per-frame map logic while paused and not sailing: recentring, trail animation, destination
	/// picking, the destination marker, drag panning, and throttled hover info.
	/// </summary>
	public void UpdateWorldMapLogic() {
		Delayer();
		if (insTravelPoint != null && path_destionation != null) {
		// The sail panel slides in only when not sailing and with no ship encounter pending, and
		// shows the route length as the number of names in SAIL_PATH.
		if (Simulation.instance.SAILING == 0 && ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1) {
			GameObject.Find("MAP.SAIL").GetComponent<TweenPosition>().Play(true);
			GameObject.Find("MAP.SAIL").transform.FindChild("DISTANCE").GetComponent<UILabel>().text = "距离 [FFFF55]" + Simulation.instance.SAIL_PATH.Count;
		} else {
			GameObject.Find("MAP.SAIL").GetComponent<TweenPosition>().Play(false);
		}
		
		
		// The trail head closes 20% of the gap to the current waypoint each frame.
		insTravelPoint.transform.position = Vector3.Lerp(insTravelPoint.transform.position,path_destionation.vectorPath[currentWaypoint] + (mapbackinstance.transform.localPosition-corepo) + new Vector3(0,0,-0.1f),0.2f);
		// A fading dot drops roughly every 300,000 ticks, named with its timestamp so its age can
		// be read back from the name. Each dot's _Alpa eases 6% toward zero per frame, and a dot
		// is removed once it is 30,000,000 ticks old.
		if (delayer_ins + 300000 < DateTime.Now.ToBinary()) {
			delayer_ins  = DateTime.Now.ToBinary();
			GameObject travel_dot = (GameObject)Instantiate (TravelDot, 
			                                          insTravelPoint.transform.position + new Vector3(0,0,-0.9f), Quaternion.identity);
			travel_dot.transform.name = delayer_ins.ToString();
			objs.Add(travel_dot);
		}
		for (int i = 0; i < objs.Count; i++) {
			
			objs[i].renderer.material.SetFloat("_Alpa", Mathf.Lerp(objs[i].renderer.material.GetFloat("_Alpa"),0,0.06f));
			if (long.Parse(objs[i].transform.name) + 30000000 < DateTime.Now.ToBinary()) {
				Destroy(objs[i]);
				objs.RemoveAt(i);
			}
		}
		// Every 1,200,000 ticks the waypoint index steps back and forth. With three waypoints it
		// runs 0,1,2,2,1,0,0,1…, pausing one step at each end while the direction flips.
		if (delayer2 + 1200000 < DateTime.Now.ToBinary()) {
			delayer2  = DateTime.Now.ToBinary();
			if (currentWaypoint < path_destionation.vectorPath.Count && forward) {
				if (currentWaypoint+1 == path_destionation.vectorPath.Count) {
					forward = false;
				} else
					currentWaypoint++;
			} else
			if (currentWaypoint-1 == -1) {
				forward = true;
			} else
				currentWaypoint--;
		}
		
		}
		
		
		// Holding the left button over a hovered marker sets the sail target, unless the UI's
		// selected object is named "SAIL". It applies only when no target is set, the ship is not
		// sailing, or IslandGenerator.index is non-zero.
		if (Engine.instance.UICAMERA.selectedObject2() == null || Engine.instance.UICAMERA.selectedObject2() != null && Engine.instance.UICAMERA.selectedObject2().name != "SAIL") {
			if ((Input.GetMouseButton(0)) && ((map_id >= 0) && (Simulation.instance.SAIL_x <= 0f && Simulation.instance.SAIL_y <= 0f)
				|| ((Input.GetMouseButton(0)) && ((map_id >= 0) && (Simulation.instance.SAILING == 0))) 
				|| ((Input.GetMouseButton(0)) && ((map_id >= 0) && (IslandGenerator.instance.index != 0)))
				)) {
				// map_id above 10000 means a ship marker, whose coordinates were parsed into enc_x
				// and enc_y during hover; lower values are island rows. The old route is cleared
				// and a new one requested in the unpanned frame.
				if (map_id > 10000) {
					string[] coords = new string[] {enc_x.ToString(), enc_y.ToString()};
					Simulation.instance.SAIL_x = float.Parse(coords[0]);
					Simulation.instance.SAIL_y = float.Parse(coords[1]);
					
					TravelPoint.time = 0f;
					path_destionation = null;
					Seeker seeker = GetComponent<Seeker>();
					seeker.StartPath (POINT2.transform.position + new Vector3(Simulation.instance.X*0.00777f-0.08348244f, 
				    	-Simulation.instance.Y*0.00777f+0.084683f, -1f)-(mapbackinstance.transform.localPosition-corepo), 
						POINT2.transform.position + new Vector3(float.Parse(coords[0])*0.00777f-0.08348244f, 
				  		-(float.Parse(coords[1]))*0.00777f+0.084683f, -1f)-(mapbackinstance.transform.localPosition-corepo), OnPathComplete);
				} else {
					string[] coords = IslandGenerator.instance.RawIslandData[map_id][1].Split('_');
				
					// Clicking the island at the current position does not start a route.
					if (float.Parse(coords[0]) != Simulation.instance.X || float.Parse(coords[1]) != Simulation.instance.Y) {
						Simulation.instance.SAIL_x = float.Parse(coords[0]);
						Simulation.instance.SAIL_y = float.Parse(coords[1]);
					
						TravelPoint.time = 0f;
						path_destionation = null;
						Seeker seeker = GetComponent<Seeker>();
						seeker.StartPath (POINT2.transform.position + new Vector3(Simulation.instance.X*0.00777f-0.08348244f, 
				    	-Simulation.instance.Y*0.00777f+0.084683f, -1f)-(mapbackinstance.transform.localPosition-corepo), 
						POINT2.transform.position + new Vector3(float.Parse(coords[0])*0.00777f-0.08348244f, 
				  		-(float.Parse(coords[1]))*0.00777f+0.084683f, -1f)-(mapbackinstance.transform.localPosition-corepo), OnPathComplete);
					}
				}
			}
		}
		// The destination marker is created once and placed at the sail target every frame. Once
		// the target is no longer positive, the marker and the route are dropped.
		if (Simulation.instance.SAIL_x > 0f && Simulation.instance.SAIL_y > 0f) {
			if (instanceDestination == null) {
				instanceDestination = (GameObject)Instantiate (WorldMapTiles[0]);
				
			}
			instanceDestination.transform.parent = POINT2.transform;
			instanceDestination.transform.localScale = new Vector3(0.07f,0.07f,0.07f);
			instanceDestination.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc",locc);
			instanceDestination.GetComponentInChildren<AnimateTiledTexture>()._sprite = 5;
			instanceDestination.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
			instanceDestination.transform.localPosition = new Vector3(Simulation.instance.SAIL_x*0.00777f-0.08348244f, -Simulation.instance.SAIL_y*0.00777f+0.084683f, -3f);
			
		} else if (instanceDestination != null) {
			Destroy(instanceDestination);
			instanceDestination = null;
			path_destionation = null;
		}
		
		MAIN_PANEL.collider.enabled = true;
		
		// Drag panning: ray from the NGUI camera. While the button is held on the "world_map"
		// surface, the map moves by the hit delta and the anchor resets; an anchor at x 1.00 with
		// the hit at 1.05 moves the map 0.05. seconded skips the first frame back on the map so
		// the stale anchor causes no jump.
		Ray ray = Engine.instance.NGUICamera.camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000))
		{
			if (hit.collider.gameObject.tag == "world_map") {
				if (Input.GetMouseButton(0)) {
					if (!firsted) {
						first = hit.point;
						firsted = true;
					}
				    
					if (!seconded) {
						POINT2.transform.localPosition += new Vector3(hit.point.x - first.x ,
				    	hit.point.y - first.y,0);
						mapbackinstance.transform.localPosition += new Vector3(hit.point.x - first.x ,
				    	hit.point.y - first.y,0);
						ResetTrail();
					}
					seconded = false;
						
						first = hit.point;
				} else {
					firsted = false;
				}
			} else {
				
				// Off the map surface, one more drag step is applied and seconded is then set,
				// stopping further movement until the pointer is back on the map.
				if (Input.GetMouseButton(0) && !seconded) {
					POINT2.transform.localPosition += new Vector3(hit.point.x - first.x ,
				    hit.point.y - first.y,0);
					mapbackinstance.transform.localPosition += new Vector3(hit.point.x - first.x ,
				    hit.point.y - first.y,0); 
						ResetTrail();
					}
				seconded = true;
					
					first = hit.point;
			}
		} else {
					seconded = true;
		}
		
		bool seen = false;
		// Hover runs every third frame; del2 counts 1, 2, 3 and then resets.
		del2 += 1;
		if (del2 > 2) {
		del2 = 0f;
		for (int i = 0; i < MapLocations.Count; i++) {
			// A marker counts as hovered within 0.03 units on x and y, unless it is at the shrunk
			// out-of-sight scale. Later matches overwrite earlier ones.
			if (Mathf.Abs(MapLocations[i].transform.position.x - hit.point.x) < 0.03f) {
				if (Mathf.Abs(MapLocations[i].transform.position.y - hit.point.y) < 0.03f && MapLocations[i].transform.localScale != new Vector3(0.007f,0.007f,0.05f)) {
					seen = true;
					float offset_x = 0.040f;
					float offset_y = 0;
					// The overlay opens to the right of the marker, or 0.46 units to its left when
					// the cursor is in the right half of the screen.
					if (Screen.width/2 < Input.mousePosition.x) {
						offset_x = -0.460f;
					}
					
					Engine.instance.MapOverlay.transform.position = MapLocations[i].transform.position + new Vector3(offset_x,-0.01f+offset_y,-2);
					if (MapLocations[i].GetComponentInChildren<AnimateTiledTexture>() != null) {
					// Ships are told apart from islands by keywords in the object name. The name's
					// first two parts give the encounter coordinates and the third part gives the
					// label text.
					if (MapLocations[i].transform.name.Contains("DANGER") 
					    || MapLocations[i].transform.name.Contains("危险")
					    || MapLocations[i].transform.name.Contains("Event")
						) {
						string[] coords = MapLocations[i].transform.name.Split('_');
						enc_x = int.Parse(coords[0]);
						enc_y = int.Parse(coords[1]);
						map_id = 10000 + i;
						if (MapLocations[i].GetComponentInChildren<AnimateTiledTexture>()._sprite == 22) {
							Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = "[FFFF66]无信息\n[aaaaaa]未能阅读地图";
						} else
						Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = "" + coords[2] + "";
					} else {

						
						// The label kind depends on the type code in column 5: "1" or "999" picks
						// the second label.
						string kind = "岛屿";
						if (IslandGenerator.instance.RawIslandData[i][5] == "1" || IslandGenerator.instance.RawIslandData[i][5] == "999") {
							kind = "城镇";
						}
						if (MapLocations[i].GetComponentInChildren<AnimateTiledTexture>()._sprite == 22) {
							Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = "[FFFF66]无信息\n[aaaaaa]未能阅读地图";
						} else if (IslandGenerator.instance.RawIslandData[i][4] == "explored") {
							Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = "[FFFF66]" + kind + "[-] [66FF66](已探索) [-] \n" + IslandGenerator.instance.RawIslandData[i][0];
							// Rows longer than 9 fields add a population count, taken as the
							// number of non-empty "?"-separated entries in column 3. Each entry of
							// column 6's comma list follows, with "empty," removed and "mayor"
							// shown as "skills".
							if (IslandGenerator.instance.RawIslandData[i].size > 9) {
								string[] aasaa = IslandGenerator.instance.RawIslandData[i][3].Split(new string[] {"?"}, StringSplitOptions.RemoveEmptyEntries);
								string[] asj = IslandGenerator.instance.RawIslandData[i][6].Replace("empty,",String.Empty).Split(',');
								Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text += "\n[bbbbbb]人口：[ffff88] " + aasaa.Length;
								for (int o = 0; o < asj.Length; o++) {
									Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text += "\n[777777]" + asj[o].Replace("mayor","skills").Replace("empty","");
								}
							}
						} else {
							
							Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = "[FFFF66]" + kind + "[-]\n" + IslandGenerator.instance.RawIslandData[i][0];
						}
						map_id = i;
					}}
					continue;
				}
			}
			// No hovered marker hides the overlay and sets map_id to -1, which blocks destination
			// clicks.
			if (!seen) {
				Engine.instance.MapOverlay.transform.position = new Vector3(1000f,1000f,1000f);
				map_id = -1;
			}
		}
		
		Engine.instance.MapOverlay.DrawUpdate();
		}
	}
	
	/// <summary>
	/// Fills the map overlay's icons from column 6 of an island row. "empty,tavern,shop" becomes
	/// icons "map_tavern" and "map_shop", with the rest "map_empty". Extra entries beyond the icon
	/// count and blank entries are skipped; rows of 9 fields or fewer show question marks.
	/// </summary>
	public void SetMapIcons(int index) {
		Overlay LIFEBAR = Engine.instance.MapOverlay.GetComponent<Overlay>();
		if (IslandGenerator.instance.RawIslandData[index].size > 9) {
			for (int i = 0; i < LIFEBAR.Icons.Count; i++) {
				LIFEBAR.Icons[i].spriteName = "map_empty";
			}
			string[] asj = IslandGenerator.instance.RawIslandData[index][6].Replace("empty,",String.Empty).Split(',');
			for (int i = 0; i < asj.Length; i++) {
				if (LIFEBAR.Icons.Count > i)
				if (asj[i] != string.Empty) {
					LIFEBAR.Icons[i].spriteName = "map_" + asj[i];
				}
			}
		} else {
			for (int i = 0; i < LIFEBAR.Icons.Count; i++) {
				LIFEBAR.Icons[i].spriteName = "question_mark";
			}
		}
	}
	
	/// <summary>
	/// Destroys every object under POINT that carries a TrailRenderer, nested ones included, and
	/// leaves the rest.
	/// </summary>
	public void ClearTrailsOnly() {
		TrailRenderer[] OBJS = POINT.GetComponentsInChildren<TrailRenderer>();
		for (int i = 0; i < OBJS.Length; i++) {
			Destroy(OBJS[i].gameObject);
		}
	}
	
	public void ClearPoint() {
		// The map's texture is a copy made for each view.
		if (mapbackinstance != null) Destroy(mapbackinstance.renderer.material.GetTexture("_MainTex"));
		// Destroy is deferred to the end of the frame, so the child count stays fixed while both
		// loops run.
		for (int i = 0; i < POINT.transform.GetChildCount(); i++) {
			Destroy(POINT.transform.GetChild(i).gameObject);
		}
		for (int i = 0; i < POINT2.transform.GetChildCount(); i++) {
			Destroy(POINT2.transform.GetChild(i).gameObject);
		}
		// Undoes any map panning so a rebuilt view starts at the origin.
		POINT2.transform.localPosition = new Vector3(0,0,0);
		
		ClearPirateColor();
	}
	
	/// <summary>
	/// Must be -1 for a right-button hold to open the character sheet; ClearPirateColor resets it.
	/// </summary>
	int selected_pi = -1;
	Vector3 mousepos = Vector3.zero;
	
	/// <summary>
	/// Resets selected_pi and sets the hit-glow alpha to zero for each team 0 crew member.
	/// </summary>
	public void ClearPirateColor() {
		selected_pi = -1;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0) {
				
				Color hit = Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.GetColor("_Hit");
				hit.a = 0f;
                Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.SetColor("_Hit",hit);
				
			}
		}
	}
	
	/// <summary>
	/// Marker at the chosen sail target, kept across frames by UpdateWorldMapLogic.
	/// </summary>
	internal GameObject instanceDestination;
	
	/// <summary>
	/// World x of the map background when the view was built; it is passed as "_Loc" to the
	/// materials of the markers and rings.
	/// </summary>
	float locc = 0f;
	/// <summary>
	/// The background's starting local position; mapbackinstance.localPosition minus corepo is the
	/// pan offset removed for path queries and added back for display.
	/// </summary>
	Vector3 corepo = Vector3.zero;
	/// <summary>
	/// The background's world position right after it was placed.
	/// </summary>
	Vector3 corepo2 = Vector3.zero;
	
	/// <summary>
	/// ToBinary timestamp taken when ShowWorldMap finishes; Delayer waits 5,000,000 ticks past it.
	/// </summary>
	long currentDate;
	
	/// <summary>
	/// Timestamp of the last waypoint step in the trail walk.
	/// </summary>
	long delayer2;
	/// <summary>
	/// Timestamp of the last trail dot spawn; dots are also named with this value.
	/// </summary>
	long delayer_ins;
}
