/*
 * Holds the runtime state of one character, crew member or enemy, and advances it each frame
 * through Update, which returns true only while the mouse hovers the character and its info
 * overlay has been filled. Init must run after prefab, prefab_index and STATS.TEAM are set,
 * because it looks up child components and picks the emblem sprite and group from the team. Update
 * handles water and ground detection, the life bar, shackles, carried items and pirates, idle and
 * move state, and facing. It calls ProcessMovement to follow the Path that GOTO requests from the
 * Seeker and that OnPathComplete stores. Most timers are absolute Time.time deadlines, and several
 * treat 0 as "not started". The Make, Look and Face methods all write tween_rotate, so the last
 * one called in a frame decides the pose.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using Pathfinding;
using System.Linq;


public class Pirate {
	
	
	internal float ultimate_delay;
	internal int ultimate;
	internal string ultimate_name = string.Empty;
	

	internal bool _remove;
	internal Stats STATS = new Stats();
	
	/// <summary>
	/// Compared against "HOOK", "IDLE" and "MOVE". While it is "HOOK", GOTO is ignored and Update
	/// neither sets IDLE nor moves the character.
	/// </summary>
	internal string STATE;
	
	internal LineRenderer fishingpole;
	
	/// <summary>
	/// Deadline that blocks ProcessMovement and the facing logic in Update; both resume once
	/// Time.time passes it.
	/// </summary>
	internal float stuntime;
	
	internal float avenger;
	internal float maniac;
	
	/// <summary>
	/// While this deadline lies in the future, Update returns false at once and all per-frame logic
	/// is frozen.
	/// </summary>
	internal float undersea;
	
	internal bool attackplayership;
	/// <summary>
	/// Set every frame by the pirate dragging this one. While it is true, the shackle search in
	/// Update is skipped.
	/// </summary>
	internal bool carried;
	
	internal Vector3 GRAPPLESHOOTLOCATION;
	
	
	/// <summary>
	/// Item held in front of the character. Update eats it if it has FOOD and HP; otherwise it
	/// throws it away once the path ends.
	/// </summary>
	internal ShipItemData DragObject;
	internal Pirate DragPirate;
	internal GameObject DragCannon;
	
	
	/// <summary>
	/// Item the character steers toward. Update drops it when it becomes unreachable, when
	/// actionDelay lapses, or while an item is being dragged.
	/// </summary>
	internal ShipItemData SimulationTarget;
	
	
	internal string name;
	internal int prefab_index;
	internal GameObject prefab;
	
	internal PirateLadderLogic ladderLogic;
	
	public float speed = 3f;
	public float nextWaypointDistance = 0.1f;
	
	// PATHFINDING
	
	internal bool block_randompath;
	
	internal Vector3 goingto;
	
    internal Path path;

    /// <summary>
    /// Index into path.vectorPath. OnPathComplete resets it to 0, and ProcessMovement advances it
    /// when a waypoint is reached.
    /// </summary>
    private int currentWaypoint = 0;
	
	private Vector3 oldposmov = Vector3.zero;
	
	/// <summary>
	/// Update resets this to 0 after the character has been idle for two seconds.
	/// </summary>
	internal float pathdelay = 0f;
	internal float friendsimulatedelay;
    /// <summary>
    /// Deadline for reaching the current waypoint, pushed one second ahead whenever a path arrives
    /// or a waypoint is reached. If it lapses, ProcessMovement drops the path.
    /// </summary>
    internal float timetonextwaypoint;

    private float bubbledelay = 0f;
	
	internal float GrappleToIsland;
	
	internal TweenRotation tween_rotate;
	
	internal Sliceable SPRITE_SLICE;
	
	
	// EMBLEM
	
	internal GameObject emblem;
	internal AnimateTiledTexture emblemtile;
	
	internal GameObject Weapon;
	internal TweenPosition WeaponPosTween;
	internal TweenRotation WeaponRotTween;
	
	// DELAYS
	
	internal float graceperiod;
	internal float dontattack;
	
	internal float cookDelay;
	
	internal float actionDelay;
	/// <summary>
	/// Shared 0.1 second gate for ConditionUpdate's effects and expiry checks. It is refreshed at
	/// the end of each call that found it expired.
	/// </summary>
	private float delay;
	
	internal float fish_delay;
	
	/// <summary>
	/// Local z captured by Update two seconds after Init and reapplied every frame by AmISleepy. A
	/// value of 0 means nothing was captured.
	/// </summary>
	private float kept_z;
	
	private float idleanimationtimer;
	private bool idleanimationstage;
	
	/// <summary>
	/// Drowning deadline, set 5 seconds ahead when the character sinks below y -7. A value of 0
	/// means the character is not in water.
	/// </summary>
	private float inwatertime;
	/// <summary>
	/// Two-phase timer for leaving a shackle: 0 means not started, otherwise it holds a deadline
	/// two seconds ahead.
	/// </summary>
	private float freedelay;
	
	/// <summary>
	/// Two-phase bite timer: 0 means idle, otherwise it holds the time of the next bite.
	/// </summary>
	internal float eatdelay;
	
	private GameObject light;
	
	/// <summary>
	/// Update clears this whenever there is no path and it lies less than 56 seconds in the future.
	/// </summary>
	internal float blocksimulation;
	/// <summary>
	/// Time.time at which the character last became idle; it is 0 while moving.
	/// </summary>
	internal float idled;
	
	internal float kept_z_time;
	
	internal float targetdelay;
	internal float lastGOTO;
	
	internal float impressedelay2;
	internal float impressedelay;
	
	internal float mindsetdelay;
	internal float hungerdelay;
	
	private float dustdelay;
	
	private float jump_delay;
	
	/// <summary>
	/// Walks the parallel CONDITION names and CONDITION_DATA counters. When decrease is true, each
	/// counter drops by one (floored at 0) and damage conditions hurt on every call. Effects,
	/// paralysis and expiry run only once the shared delay gate has passed.
	/// </summary>
	internal void ConditionUpdate(bool decrease) {
		
			for(int i=0; i<STATS.CONDITION_DATA.Count; i++) {
				
				if(decrease) {
					// Because this check sits inside the loop, the seasick damage and line repeat
					// once per condition entry while the character is on our ship; with no
					// conditions it never runs. Integer Random.Range(1,3) yields 1 or 2, and
					// Random.Range(1,4)==1 is a one-in-three chance.
					if(prefab.transform.parent == Engine.instance.OurShipDATA.transform && STATS.HasAbility("晕船")) {
						STATS.LIFE -= Random.Range(1,3);
						if(Random.Range(1,4)==1) {
							Talk ("我晕船了……",30,60);
						}
					}
					STATS.CONDITION_DATA[i]--;
					if(STATS.CONDITION_DATA[i] < 0) {
						STATS.CONDITION_DATA[i] = 0;
					}
				}
				
				if(STATS.CONDITION[i] == "spider poison"&& decrease) {
					// Integer Random.Range excludes its maximum, so this always takes exactly 2
					// life. Bleed below takes 3 to 5.
					STATS.LIFE -= Random.Range(2,3);
				}
				if(STATS.CONDITION[i] == "bleed"&& decrease) {
					STATS.LIFE -= Random.Range(3,6);
				}
				if(delay < Time.time) {
					if(STATS.CONDITION[i] == "paralyze") {
						Engine.instance.OtherEffect(prefab.transform.position, 33);
						
						// Paralysis keeps the character asleep while its counter is above 0. The
						// call that finds the counter at 0 removes the condition and wakes the
						// character.
						if(STATS.CONDITION_DATA[i] <= 0) {
							STATS.RemoveCondition("paralyze");
							// Stepping the index back makes the next iteration look at this same
							// index again after the entry is removed.
							i--;
							MakeAwake();
						}
						else MakeSleep();
						
					}
					else
						if(STATS.CONDITION[i] == "spider poison") {
						Engine.instance.OtherEffect(prefab.transform.position + new Vector3(0,0,0.5f), 34);
						
					}
					else
						if(STATS.CONDITION[i] == "ultimate") {
						Engine.instance.OtherEffect(prefab.transform.position + new Vector3(0,0,0.5f), 52);
						if(STATS.CONDITION_DATA[i] <= 0) {
							STATS.RemoveCondition("ultimate");
							i--;
						}
					}
					else
					if(STATS.CONDITION[i] == "bleed") {
						Engine.instance.OtherEffect(prefab.transform.position + new Vector3(0,0,0.5f), 36);
						if(STATS.CONDITION_DATA[i] <= 0) {
							STATS.RemoveCondition("bleed");
							i--;
						}
					}
					
				}
			}
		
		// Refreshed after the loop, so every entry in one call sees the same gate. As a result,
		// effects repeat at most every 0.1 seconds.
		if(delay < Time.time) {
			delay = Time.time + 0.1f;
		}
		
	}
	
	/// <summary>
	/// Links STATS back to this object and staggers the first talk, mindset, hunger and friend
	/// checks by random offsets. It also caches the Weapon child's tweens and spawns an emblem.
	/// </summary>
	internal void Init() {
		kept_z_time = Time.time + 2;
		
		STATS.pi = this;
		

		AddTalkDelay(15,50);
		
		mindsetdelay = Time.time + Random.Range(1,2.0f);
		hungerdelay = Time.time + Random.Range(1,2.0f);
		friendsimulatedelay = Time.time + Random.Range(1.5f,2f);
		
		ladderLogic = prefab.GetComponent<PirateLadderLogic>();
		
		Weapon = prefab.transform.FindChild("Weapon").gameObject;
		WeaponRotTween = Weapon.GetComponent<TweenRotation>();
		WeaponPosTween = Weapon.GetComponent<TweenPosition>();
		emblem = Object.Instantiate(Engine.instance.Emblem) as GameObject;
		emblemtile = emblem.GetComponentInChildren<AnimateTiledTexture>();
		
		// The team decides the emblem sprite and group: team 0 keeps its own GROUP, team 1 maps to
		// 0, team 2 maps to 1, and team 3 maps to 9 with a random BASE_GROUP drawn from
		// TavernClass.
		if(STATS.TEAM == 0) {
			emblemtile._sprite = STATS.GROUP; 
			emblemtile.name = STATS.GROUP.ToString();
		}
		else if(STATS.TEAM == 1) {
			emblemtile._sprite = 0; 
			STATS.GROUP = 0;
			STATS.BASE_GROUP = 0;
		}
		else if(STATS.TEAM == 2) {
			emblemtile._sprite = 1; 
			STATS.GROUP = 1;
			STATS.BASE_GROUP = 1;
		}
		else if(STATS.TEAM == 3) {
			emblemtile._sprite = 9; 
			STATS.GROUP = 9;
			STATS.BASE_GROUP = Engine.instance.TavernClass[Random.Range(0,Engine.instance.TavernClass.Count)];
		}
		
		// These prefab indices override the team's sprite and group, so they must come after the
		// team mapping.
		if(prefab_index == 16) {
			emblemtile._sprite = 18;
			STATS.GROUP = 18;
		}
		if(prefab_index == 22) {
			emblemtile._sprite = 19;
			STATS.GROUP = 19;
		}
		if(prefab_index == 23) {
			emblemtile._sprite = 20;
			STATS.GROUP = 20;
		}
		if(prefab_index == 24) {
			emblemtile._sprite = 21;
			STATS.GROUP = 21;
		}
		
		
		
		// Called once, after all sprite assignments, so the final index is the one applied.
		emblemtile.ApplyOffset();
		
	}
	
	/// <summary>
	/// Turns this character into team 2, with sprite and group 1 (or 18 for prefab 16). With
	/// others_too, a non-animal that lacks the ability checked here spreads hostility to every crew
	/// member within 9 units in x that is not team 0, not team 2, not an animal and not this one.
	/// TEAM is set to 2 before the loop, so recursive calls skip characters already converted and
	/// the spread ends.
	/// </summary>
	internal void MakeHostile(bool others_too) {
		
		STATS.TEAM = 2;
		emblemtile._sprite = 1; 
		STATS.GROUP = 1;
		if(prefab_index == 16) {
			emblemtile._sprite = 18;
			STATS.GROUP = 18;
		}
		emblemtile.ApplyOffset();
		
		if(others_too) {
		if(STATS.ANIMAL == 0 && !STATS.HasAbility("盗贼")) {
			for(int i=0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
				if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM != 0 && Engine.instance.OurShipDATA.Crew[i] != this && Engine.instance.OurShipDATA.Crew[i].STATS.TEAM != 2 && Engine.instance.OurShipDATA.Crew[i].STATS.ANIMAL == 0) {
					if(Mathf.Abs(prefab.transform.position.x - Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x) < 9) {
						Engine.instance.OurShipDATA.Crew[i].MakeHostile(true);
					}
				}
			}
		}
		}
	}
	
	/// <summary>
	/// Prefab 16 gets group 18 whatever g is. Without an emblem, the group is left unchanged.
	/// </summary>
	internal void SetGroup(int g) {
		if(prefab_index == 16) {
			g = 18;
		}
		if(emblemtile != null) {
			STATS.GROUP = g;
			emblemtile._sprite = g; 
			emblemtile.ApplyOffset();
		}
	}
	
	/// <summary>
	/// Sets the next allowed talk time to a random a to b seconds ahead; for example, (15,50) as
	/// used in Init gives 15 to 50 seconds.
	/// </summary>
	internal void AddTalkDelay(float a, float b) {
		STATS.TalkDelay = Time.time + Random.Range(a,b);
	}
	
	/// <summary>
	/// A "..." message shows briefly for any character, even an animal, and leaves the talk delay
	/// alone. Other messages are dropped for animals. For everyone else they are shown, with voice,
	/// only when a pirate is selected and stands within 5 units in x, but the talk delay is reset
	/// either way.
	/// </summary>
	internal void Talk(string message, float a, float b) {
		
		if(message == "...") {
			Engine.instance.DisplayText(Color.white, message, 1.0f,prefab.transform.position, Vector3.zero);	
			return;
		}
		
		if(STATS.ANIMAL > 0) {
			return;
		}

		if(Engine.instance.selected_pirate != -1)
		if(Mathf.Abs(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position.x-prefab.transform.position.x) < 5.0f) {
			
			if(STATS.voice != string.Empty && STATS.voice != "none"){
				SFX.instance.PlaySound2(STATS.voice, false, Vector3.zero, STATS.voice_pitch);
			}
				Engine.instance.DisplayText2(Color.white, name, message, 3f,prefab.transform.position, Vector3.zero + new Vector3(0,Random.Range(2f,4f),0));
		}
		
		AddTalkDelay(a,b);
	}
	
	internal void Talk2(string message, float a, float b) {
		
		if(message == "...") {
			Engine.instance.DisplayText(Color.white, message, 2.0f,prefab.transform.position, Vector3.zero);	
			return;
		}
		
		// Prefabs 19 and 20 talk even though they count as animals.
		if(STATS.ANIMAL > 0 && prefab_index != 19 && prefab_index != 20) {
			return;
		}

		if(Engine.instance.selected_pirate != -1)
		if(Mathf.Abs(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position.x-prefab.transform.position.x) < 5.0f) {
			
			// && binds tighter than ||, so this reads (has voice && a 12-in-101 roll) || prefab 19
			// or 20. Those two prefabs voice every shown line; others do so about 12% of the time.
			if(STATS.voice != string.Empty && STATS.voice != "none" && Random.Range(0,101) < 12 || (prefab_index == 19 || prefab_index == 20)){
				SFX.instance.PlaySound2(STATS.voice, false, Vector3.zero, STATS.voice_pitch);
			}
				Engine.instance.DisplayText2(Color.white, name, message, 2.5f,prefab.transform.position, Vector3.zero + new Vector3(0,Random.Range(2f,4f),0));
		}
		
		AddTalkDelay(a,b);
	}
	
	internal void Decay() {
		STATS.decay_eat ++;
	}
	
	/// <summary>
	/// Calling Reset before Play restarts both tweens from their start on each call, even
	/// mid-swing. While WeaponRotTween is enabled, Update's idle facing and FaceLastPointWhenTarget
	/// leave tween_rotate untouched.
	/// </summary>
	internal void MakeWeaponAnimation() { // WEAPON //
		if(STATS.ANIMAL > 0) {
			return;
		}
		
		
		WeaponRotTween.enabled = true;
		WeaponRotTween.Reset();
		WeaponRotTween.Play(true);
		
		WeaponPosTween.enabled = true;
		WeaponPosTween.Reset();
		WeaponPosTween.Play(true);
		
		
	}
	
	/// <summary>
	/// Frees the preferred ship item when its index is in range, lifts the character 0.25 units and
	/// kicks it upward. It then sets the walking wobble between 350 and 10 degrees, which is 10
	/// degrees either side of upright.
	/// </summary>
	internal void MakeAwake() {
		
		if(STATS.PREFFERED_SHIPITEM != -1) {
			if(Engine.instance.OurShipDATA.ShipItems.Length > STATS.PREFFERED_SHIPITEM)
				Engine.instance.OurShipDATA.ShipItems[STATS.PREFFERED_SHIPITEM].INUSEBY = -1;
			STATS.PREFFERED_SHIPITEM = -1;
		}
		
		prefab.transform.position += new Vector3(0,0.25f,0);
		prefab.rigidbody.AddForce(new Vector3(0f, 10.3f,0),ForceMode.Impulse);
		STATS.SLEEPING = false;
		
		tween_rotate.from = new Vector3(0f, 0f, 350);
		tween_rotate.to = new Vector3(0f, 0f, 10);
	}
	
	/// <summary>
	/// The lying pose, 90 or 270 degrees with equal from and to so the body does not rock, is
	/// chosen only on the first call; repeated calls from shackles or carrying therefore keep the
	/// same side. The path is cleared on every call, which stops ProcessMovement.
	/// </summary>
	internal void MakeSleep() {
		if(!STATS.SLEEPING) {
		if(Random.Range(1,3)==2) {
			tween_rotate.from = new Vector3(0f, 0f, 90);
			tween_rotate.to = new Vector3(0f, 0f, 90f);
		}
		else {
			tween_rotate.from = new Vector3(0f, 0f, 270);
			tween_rotate.to = new Vector3(0f, 0f, 270f);
		}
		}
		path = null;
		
		STATS.SLEEPING = true;
	}
	
	/// <summary>
	/// Tilts the character sideways for climbing: it rocks between 80 and 100 degrees when left is
	/// false, and between 280 and 260 when left is true.
	/// </summary>
	internal void MakeClimb(bool left) {
		if(!left) {
			tween_rotate.from = new Vector3(0f, 0f, 80f);
			tween_rotate.to = new Vector3(0f, 0f, 100f);
		}
		else {
			tween_rotate.from = new Vector3(0f, 0f, 280f);
			tween_rotate.to = new Vector3(0f, 0f, 260f);
		}
	}
	
	/// <summary>
	/// Tries ShipCenter parameters from 1.0 downward in steps of 0.02 over 15 tries (the last is 1
	/// - 14/50 = 0.72) and walks to the first one reachable from here. If none is reachable,
	/// nothing happens.
	/// </summary>
	internal void WalkOverEdge() {
		
		
		for(int i=0; i<15; i++) {
			
			Vector3 tar = Engine.instance.OurShipDATA.ShipCenter(1 - i/50.0f);
			if(Engine.instance.OurShipDATA.CanTravelTo( prefab.transform.position, tar)) {
				GOTO(tar);
				goingto = tar;
				break;
			}
		}
		
	}
	
	/// <summary>
	/// Pins the local z to the captured kept_z each frame, so physics and lerps cannot drift the
	/// depth.
	/// </summary>
	private void AmISleepy() {
		if(prefab == null)
			return;
		if(kept_z == 0) {
			return;
		}
		
		prefab.transform.localPosition = new Vector3(prefab.transform.localPosition.x,prefab.transform.localPosition.y,kept_z);
	}
	
	/// <summary>
	/// Returns true only once the hover overlay has been filled for this character. Every other
	/// exit, including the undersea freeze and the surfacing teleports, returns false.
	/// </summary>
	public bool Update () { // UPDATE //
		
		if(undersea > Time.time) {
			return false;
		}
		
		// Two seconds after Init, the first non-zero local z is stored for AmISleepy. kept_z_time
		// then becomes 0, so this runs once.
		if(kept_z_time != 0 && prefab.transform.localPosition.z != 0) {
			if(kept_z_time < Time.time) {
				kept_z_time = 0f;
				kept_z = prefab.transform.localPosition.z;
			}
		}

		// Characters in group 10 mark their target with an effect every 0.25 seconds.
		if(STATS.GROUP == 10 && STATS.TARGET != null) {
			if(targetdelay < Time.time) {
				targetdelay = Time.time + 0.25f;
				Engine.instance.OtherEffect(STATS.TARGET.prefab.transform.position +new Vector3(0,0,-1), 57);
			}
		}

		if(path == null && Time.time+56f > blocksimulation) {
			blocksimulation = 0;
		}

		// While idle near the simulation target (within Simulation.closeby on both axes), the
		// character slides 20% of the remaining x gap toward it each frame.
		if(SimulationTarget != null && path == null) {
			if(Mathf.Abs(prefab.transform.position.x - SimulationTarget.transform.position.x) < Simulation.instance.closeby) {
				if(Mathf.Abs(prefab.transform.position.y - SimulationTarget.transform.position.y) < Simulation.instance.closeby) {
					prefab.transform.position = Vector3.Lerp(prefab.transform.position, new Vector3(SimulationTarget.transform.position.x, prefab.transform.position.y, prefab.transform.position.z), 0.2f);
				}
			}
			
			if(CanTravelTo(SimulationTarget.transform.position) == false) {
				SimulationTarget = null;
			}

            // Drops the target once actionDelay is more than a second old, and postpones the next
            // action by half a second.
            if (actionDelay + 1 < Time.time)
            {
                actionDelay = Time.time + 0.5f;
                SimulationTarget = null;
            }
		}

		Transform li = emblemtile.transform.FindChild("life");
		// The bar is hidden by pushing it to z 9005 when life is full or the character is on
		// neither team 0 nor team 2. Otherwise its width is 2.8 times the life fraction; for
		// example, 30 of 60 life gives 1.4. Team 2 bars are yellow; others blend from red to green
		// by the same fraction.
		if((int)STATS.LIFE >= (int)STATS.LIFE_MAX || (STATS.TEAM != 0 && STATS.TEAM != 2)) {
			li.transform.position = new Vector3(li.transform.position.x, li.transform.position.y, 9005f);
		}
		else {
			Transform lifebar = emblemtile.transform.FindChild("life").FindChild("value");
			li.transform.position = new Vector3(li.transform.position.x, li.transform.position.y, 0);
			lifebar.transform.localScale = new Vector3(2.8f * (STATS.LIFE/STATS.LIFE_MAX), 0.4f, 1);
			if(STATS.TEAM == 2) lifebar.GetComponent<UISprite>().color = Color.yellow;
			else
			lifebar.GetComponent<UISprite>().color = Color.Lerp(Color.red, Color.green, STATS.LIFE/STATS.LIFE_MAX);
		}
		
		AmISleepy();
		
		RaycastHit hit;
		
		if(STATS.OnHook == null) {
		// Below y -7 the character counts as in water: it is detached, gets a 5 second timer and
		// emits bubbles every 0.1 seconds.
		if(prefab.transform.position.y < -7f) {
			
			prefab.transform.parent = null;
			STATS.INWATER = true;
			
			if(inwatertime == 0f) {
				inwatertime = Time.time + 5f;
			}
			
			if(bubbledelay < Time.time) {
				bubbledelay = Time.time + 0.1f;
				Engine.instance.OtherEffect(prefab.transform.position +new Vector3(0,0,-2), 8);
			}
			
			// Drag 1.5 is the value the ground branch sets, so seeing it here means the character
			// has just entered the water. The splash plays once and drag switches to 10.
			if(prefab.rigidbody.drag == 1.5f) {
				Engine.instance.OtherEffect(prefab.transform.position, 6);
				prefab.rigidbody.drag = 10f;
			}
			
			// After 5 seconds, passive 26 (which also clears EQUIP3) and then the swim ability try
			// to surface the character on the ship centre, then on an island centre; a zero vector
			// means no spot, and the next option is tried. Otherwise the character loses one life
			// per frame.
			if(inwatertime < Time.time && inwatertime != 0) {
				if(STATS.PassiveID() == 26) {
					
					STATS.EQUIP3 = -1;
					
					Vector3 z = Engine.instance.OurShipDATA.ShipCenter(0.5f);
					if(z != Vector3.zero) {
					SFX.instance.PlaySound2("dive", false, Vector3.zero, Random.Range(0.8f, 1.2f));
					prefab.transform.position = new Vector3(z.x,z.y,prefab.transform.position.z);
						return false;
					}
					
				z = Engine.instance.OurShipDATA.IslandCenter(0.1f);
					if(z != Vector3.zero) {
					SFX.instance.PlaySound2("dive", false, Vector3.zero, Random.Range(0.8f, 1.2f));
					prefab.transform.position = new Vector3(z.x,z.y,prefab.transform.position.z);
					return false;
					}
				}
				if(STATS.HasAbility("游泳")) {
					
					Vector3 z = Engine.instance.OurShipDATA.ShipCenter(0.5f);
					if(z != Vector3.zero) {
					SFX.instance.PlaySound2("dive", false, Vector3.zero, Random.Range(0.8f, 1.2f));
					prefab.transform.position = new Vector3(z.x,z.y,prefab.transform.position.z);
						return false;
					}
					
				z = Engine.instance.OurShipDATA.IslandCenter(0.2f);
					if(z != Vector3.zero) {
					SFX.instance.PlaySound2("dive", false, Vector3.zero, Random.Range(0.8f, 1.2f));
					prefab.transform.position = new Vector3(z.x,z.y,prefab.transform.position.z);
					return false;
					}
				}

				STATS.LIFE--;
			}

			// On drowning, the ship removes this character, which is then woken and has its path
			// cleared.
			if(STATS.LIFE <= 0) {
				GA.API.Design.NewEvent("GAME:STATS:DEATHS:DROWNED");
				Engine.instance.OurShipDATA.KillPirate(this);
				MakeAwake();
				path = null;
			}
			
			if(Physics.Raycast(prefab.transform.position-new Vector3(0,1,0), prefab.transform.right, out hit, 1.5f))
			{
			}
			
			if(path != null) {
			if(path.vectorPath.Count <= currentWaypoint) {
				path = null;
				return false;
			}
			Vector3 dir = path.vectorPath[currentWaypoint];
			
				if(timetonextwaypoint < Time.time+0.85f) {
			if(Mathf.Abs(dir.x - prefab.transform.position.x) > 0.04f)
				Debug.DrawLine (prefab.transform.position, hit.point, Color.red);
				}
			}
		}
		else
			if(!Physics.Raycast(prefab.transform.position, -Vector3.up, out hit, Mathf.Infinity, Engine.instance.blocklayermask) &&
			  !Physics.Raycast(prefab.transform.position, -Vector3.up, out hit, Mathf.Infinity, Engine.instance.villagelayermask) && !Physics.Raycast(prefab.transform.position, -Vector3.up, out hit, Mathf.Infinity, Engine.instance.destroymask)) {
			// Having nothing on the block, village or destroy layers below also counts as water,
			// but without the drowning timer.
			prefab.transform.parent = null;
			STATS.INWATER = true;
			
		}
		else {
			
			// For our team, standing on layer 11 or 21 parents the character to our ship so it
			// moves with the ship; any other ground unparents it.
			if(STATS.TEAM == 0) {
				Physics.Raycast(prefab.transform.position, -Vector3.up, out hit, 200, Engine.instance.blocklayermask);
				if(hit.collider == null)
					Physics.Raycast(prefab.transform.position, -Vector3.up, out hit, 200, Engine.instance.destroymask);
				
				
				if(hit.collider != null) {
				if(hit.collider.gameObject.layer == 11 || hit.collider.gameObject.layer == 21) {
					if(Engine.instance.OurShipDATA.transform != prefab.transform.parent) {
						prefab.transform.parent = Engine.instance.OurShipDATA.transform;
					}
				}
				else
				if(prefab.transform.parent != null) {
					prefab.transform.parent = null;
				}
				}
			}
			
			// On solid ground the drowning timer resets. While idle, the normal drag, angular drag
			// and gravity are restored.
			inwatertime = 0f;
			STATS.INWATER = false;
			
			if(path == null) {
					prefab.rigidbody.drag = 1.5f;
					
				prefab.rigidbody.angularDrag = 0.05f;
				prefab.rigidbody.useGravity = true;
			}
		}
		}
		
		if(DragCannon != null) {
			
			// The cannon is held half a unit ahead in the facing direction, 0.8 units below and
			// one unit nearer in z.
			DragCannon.transform.position = prefab.transform.position + new Vector3(prefab.transform.right.x/2,-0.8f,-1f);
		}
		
		// An occupied shackle within 0.8 units in x and 2.4 in y holds the character asleep and
		// pulls it 10% per frame to just below the shackle. It also registers the character on the
		// item and shows the rope and group 11.
		if(STATS.shacklepos != Vector3.zero && !carried) {
			bool f = true;
		for(int i=0; i<Engine.instance.OurShipDATA.ShipItems.Length; i++) {
			if(Engine.instance.OurShipDATA.ShipItems[i].SHACKLED > 0) {
			if(Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.x - prefab.transform.position.x) < 0.8f) {
			if(Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.y - prefab.transform.position.y) < 2.4f) {
					f = false;
					Engine.instance.OurShipDATA.ShipItems[i].shackledpirate = this;
					STATS.shacklepos = Engine.instance.OurShipDATA.ShipItems[i].transform.position;
					prefab.transform.position = Vector3.Lerp(prefab.transform.position, STATS.shacklepos + new Vector3(0,-0.4f,0.4f), 0.1f);
					MakeSleep();
					freedelay = 0;
					break;
			}
			}
			}
			}
			
			// With no shackle nearby, the first frame lifts the character 0.6 units and starts a 2
			// second timer. When the timer lapses, the shackle state is cleared, group 1 is
			// restored and z is set to -2 plus crew size / 1000; 20 crew gives -1.98.
			if(f) {
				if(freedelay != 0 && freedelay < Time.time) {
				carried = false;
				STATS.shacklepos = Vector3.zero;
				prefab.GetComponentInChildren<Renderer>().material.SetTexture ("_Acc2", Engine.instance.Equips.EMPTY);
				SetGroup(1);
					if(STATS.SLEEPING)
						MakeAwake();
				prefab.transform.position = new Vector3(prefab.transform.position.x, prefab.transform.position.y, -2 + Engine.instance.OurShipDATA.Crew.size /1000.0f);
				}
				else {
					if(freedelay == 0) {
						prefab.transform.position += new Vector3(0,0.6f,0);
						freedelay = Time.time + 2;
					}
					if(STATS.SLEEPING) {
						MakeAwake();
					}
				}
				
			}
			else {
				
				prefab.GetComponentInChildren<Renderer>().material.SetTexture ("_Acc2", Engine.instance.Equips.ROPE);
				SetGroup(11);
			}
		}
		
		// Held items sit just ahead of and below the character, turned to 180 degrees, and cancel
		// any simulation target.
		if(DragObject != null) {
			
			DragObject.transform.eulerAngles = new Vector3(0,180,0);
			
			SimulationTarget = null;
			
			DragObject.transform.position = prefab.transform.position + new Vector3(prefab.transform.right.x/2,-0.4f,-1f);
			
			// Eating uses eatdelay in two phases: 0 starts a 2 second wait, and once that lapses
			// one HP is consumed and the timer returns to 0. This gives one bite about every two
			// seconds.
			if(DragObject.FOOD > 0 && DragObject.HP > 0) {
				Engine.instance.OurShipDATA.SwitchToUnarmed(this);
				if(eatdelay < Time.time && eatdelay != 0) {
					
					DragObject.HP--;
					
					eatdelay = 0;
					
					// Items whose tile has MORALE are drinks: medicine heals 2 life, and others
					// add FOOD*100 to morale and drink. Food adds FOOD*300 hunger, or FOOD*150
					// with the skill checked here; for example, FOOD 2 gives 600 or 300. All three
					// values are capped at their maxima below.
					if(Engine.instance.Tiles[DragObject.TILE_INDEX].MORALE) {
						
						SFX.instance.PlaySound2("drink" + Random.Range(1,4), false, Vector3.zero, Random.Range(0.9f, 1.1f));
						
						if(DragObject.name == "medicine") {
							STATS.LIFE += 2;
							if(STATS.LIFE > STATS.LIFE_MAX) {
								STATS.LIFE = STATS.LIFE_MAX;
							}
						}
						else {
							STATS.MORALE += DragObject.FOOD*100;
							STATS.DRINK += DragObject.FOOD*100;
						}
					}
					else {
						SFX.instance.PlaySound2("eating" + Random.Range(1,3), false, Vector3.zero, Random.Range(0.6f, 1.4f));
						if(STATS.GetSkillLV("大肚子") == 0){
							STATS.HUNGER += DragObject.FOOD*300;
						}
						else {
							STATS.HUNGER += DragObject.FOOD*150;
						}
						Engine.instance.OtherEffect(DragObject.transform.position, 5);
					}
					
					if(STATS.HUNGER > STATS.HUNGER_MAX)
						STATS.HUNGER = STATS.HUNGER_MAX;
					
					if(STATS.MORALE > STATS.MORALE_MAX)
						STATS.MORALE = STATS.MORALE_MAX;
					
					if(STATS.DRINK > STATS.DRINK_MAX)
						STATS.DRINK = STATS.DRINK_MAX;
					
					// An empty drink container gets physics and a toss with x impulse (-3 to
					// 4)*3.5, because integer Random.Range(-4,4) gives -4 to 3. It follows the
					// character's parent or, when loose, destroys itself after 20 seconds. Other
					// empty items are destroyed.
					if(DragObject.HP <= 0) {
						
						DragObject.FOOD = 0;
						DragObject.HP = 0;
						DragObject.INUSEBY = -1;
						
						if(Engine.instance.Tiles[DragObject.TILE_INDEX].MORALE) {
							
							if(DragObject.gameObject.rigidbody == null)
								DragObject.gameObject.AddComponent<Rigidbody>();
							
							DragObject.transform.rigidbody.AddForce(new Vector3((Random.Range(-4,4)+1)*3.5f, 7, 0), ForceMode.Impulse);
							
							
							DragObject.transform.parent = prefab.transform.parent;
							
							if(DragObject.transform.parent == null) {
								DestroyAfterSomeTime d = DragObject.gameObject.AddComponent<DestroyAfterSomeTime>();
								d.del2 = Time.time + 20f;
								d.manual = true;
								
								DragObject.gameObject.AddComponent<IfAboveThenSlow>();
							}

							DragObject = null;
						}
						else {
							Object.Destroy(DragObject.gameObject);
							DragObject = null;
							
						}
						
						// Restores the equipped weapon's skin and sets melee mode after the item
						// is used up.
						int i = Engine.instance.Equips.ITEMS[STATS.EQUIP1].SKIN;
						Material m = Weapon.GetComponent<Renderer>().material;
						m.SetTexture ("_MainTex", Engine.instance.Equips.WeaponSkins[i]);
						STATS.Ranged = false;
		
						SimulationTarget = null;
					}
				}
				else {
					if(eatdelay == 0f)
						eatdelay = Time.time + 2f;
				}
			}
			else
			if(path == null) { // I'd throw it away if I only could
				if(!Physics.Raycast(prefab.transform.position, Vector3.up, out hit, Mathf.Infinity, Engine.instance.blocklayermask)) {
					Engine.instance.ShakeMainCamera(new Vector3(0.3f,0,0));
					SFX.instance.PlaySound2("rock", false, Vector3.zero, Random.Range(3, 4));
					
					DragObject.gameObject.AddComponent<Rigidbody>();
					
					if(DragObject.gameObject.GetComponent<IfAboveThenSlow>() == null) {
						DragObject.gameObject.AddComponent<IfAboveThenSlow>();
					}
					
					DragObject.transform.rigidbody.AddForce(new Vector3(19f, 17f,0), ForceMode.Impulse);
					DragObject.transform.parent = null;
					Object.Destroy(DragObject.collider);
					
					DestroyAfterSomeTime d = DragObject.gameObject.AddComponent<DestroyAfterSomeTime>();
					d.del2 = Time.time + 20f;
					d.manual = true;
					DragObject = null;
					
					SimulationTarget = null;
				}
				else
					WalkOverEdge();
			}
		}
		
		// A carried pirate whose prefab is gone is dropped. Otherwise it is held one unit above,
		// kept asleep with no target, shown with the rope and marked carried every frame.
		if(DragPirate != null) {
			if(DragPirate.prefab == null) {
				DragPirate = null;
			}
			else {
			DragPirate.prefab.GetComponentInChildren<Renderer>().material.SetTexture ("_Acc2", Engine.instance.Equips.ROPE);
			
			DragPirate.prefab.transform.position = prefab.transform.position + new Vector3(0,1f,-1f);
			
			DragPirate.STATS.TARGET = null;
			DragPirate.carried = true;
			DragPirate.MakeSleep();
			
			// Once idle, only the first shackle with SHACKLED 1 is considered. If it is within 0.8
			// units on both axes, it becomes 2 and the carried pirate is let go; if farther, this
			// character walks to it.
			if(path == null) {
			for(int i=0; i<Engine.instance.OurShipDATA.ShipItems.Length; i++) {
				if(Engine.instance.OurShipDATA.ShipItems[i].SHACKLED == 1) {
					if(Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.x - prefab.transform.position.x) < 0.8f) {
					if(Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.y - prefab.transform.position.y) < 0.8f) {
							Engine.instance.OurShipDATA.ShipItems[i].SHACKLED = 2;
						
						
						DragPirate.carried = false;
						DragPirate = null;
							
							SFX.instance.PlaySound2("lock", false, Vector3.zero, Random.Range(0.8f, 1.2f));
						
						break;
					}
					}
					
					GOTO(Engine.instance.OurShipDATA.ShipItems[i].transform.position);
					goingto = Engine.instance.OurShipDATA.ShipItems[i].transform.position;
					break;
					
				}
			}
			}
			}
		}
		
		// The emblem follows one unit above the character, except while the menu is open.
		if(emblem != null)
		if(!Simulation.instance.menu) {
			emblem.transform.position = prefab.transform.position + new Vector3(0, 1, 0);
		}
		
		LightUpdate();
		
		// Outside the HOOK state, having no path means IDLE, and after two seconds idle pathdelay
		// is reset. With a path, movement runs only when the character is not stunned.
		if(STATE != "HOOK") {
		if(path == null) {
			STATE = "IDLE";
			if(idled == 0f) {
				idled = Time.time;
			}
			else {
			if(idled + 2 < Time.time) {
				pathdelay = 0f;
			}
			}
		}
		else {
			if(stuntime < Time.time)
				ProcessMovement();
		}
		}
		
		if(stuntime < Time.time) {
		// Facing applies to animal types 0 and 2 while awake, off the hook and not stunned. When
		// idle with no target, the character alternates facing every 1 to 3 seconds unless the
		// weapon tween is playing; immobile prefabs keep facing 180.
		if(STATS.ANIMAL == 0 || STATS.ANIMAL == 2) {
		if(STATS.SLEEPING == false && STATS.OnHook == null) {
		if(path == null) {
			if(STATS.TARGET == null) {
				if(WeaponRotTween.enabled == false) {
				if(idleanimationstage || Engine.instance.Pirates[prefab_index].immobile) {
					tween_rotate.from = new Vector3(0f, 180, 0);
					tween_rotate.to = new Vector3(0f, 180, 0);
				}
				else {
						tween_rotate.from = new Vector3(0f, 0f, 0);
						tween_rotate.to = new Vector3(0f, 0f, 0);
				}
				}
				
				if(idleanimationtimer < Time.time) {
					if(idleanimationstage){
						
						
						idleanimationstage = false;
					}
					else {
						idleanimationstage = true;
					}
					
					idleanimationtimer = Time.time + Random.Range(1.0f, 3.0f);
				}
			}
			else {
					LookAtTarget();
			}
		}
		else {
			if(path.vectorPath.Count > currentWaypoint) {
				FaceLastPointWhenTarget();
			}
		}
				
		}
		
		}
		}
		
		bool show = true;
		
		// The selected pirate never shows the hover overlay.
		if(Engine.instance.selected_pirate != -1)
			if(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate] == this)
				show = false;
					
		if(Engine.instance.MainCamera != null && show) {
		
		Ray ray = Engine.instance.MainCamera.ScreenPointToRay(Input.mousePosition);
		
		// Hovering within 0.6 units of the mouse on both axes fills CharOverlay2 for other teams
		// or CharOverlay for our team, and parks the unused overlay at (100,100,100). The life bar
		// scales to 2.5 times the life fraction.
		if(!Simulation.instance.menu && !Simulation.instance.pause && !Engine.instance.dragging) {
						if(Mathf.Abs(prefab.transform.position.x - Engine.instance.mouseposition.x) < 0.6f) {
						if(Mathf.Abs(prefab.transform.position.y - Engine.instance.mouseposition.y) < 0.6f) {
								if(STATS.TEAM != 0) {
									Engine.instance.CharOverlay2.enabled = true;
									Engine.instance.CharOverlay.enabled = false;
									
									Engine.instance.CharOverlay2.transform.position = new Vector3(
									Engine.instance.mouseposition.x, 
									Engine.instance.mouseposition.y ,-190)  + new Vector3(4f,-0.5f,0);
									Engine.instance.CharOverlay.transform.position = new Vector3(100, 100,100);
									
									Overlay o = Engine.instance.CharOverlay2.GetComponent<Overlay>();
									o.Life.transform.localScale = new Vector3(STATS.LIFE/STATS.LIFE_MAX * 2.5f, o.Life.transform.localScale.y, o.Life.transform.localScale.z);
										o.Nimi.text = name;
										
										o.Morale.GetComponent<UILabel>().text = ((int)STATS.LIFE).ToString();
									Engine.instance.CharOverlay2.DrawUpdate();
								}
								else {
									// The CharOverlay rotation tween restarts only when the
									// overlay sits at (1000,1000,1000) and the tween is idle.
									if(Engine.instance.CharOverlay.transform.position == new Vector3(1000, 1000, 1000) && !Engine.instance.CharOverlay.GetComponent<TweenRotation>().enabled) {
										Engine.instance.CharOverlay.GetComponent<TweenRotation>().Reset();
										Engine.instance.CharOverlay.GetComponent<TweenRotation>().enabled = true;
										Engine.instance.CharOverlay.GetComponent<TweenRotation>().Play(true);
									}
									Engine.instance.CharOverlay2.enabled = false;
									Engine.instance.CharOverlay.enabled = true;
									
									Engine.instance.CharOverlay2.transform.position = new Vector3(100, 100,100);
									Engine.instance.CharOverlay.transform.position = new Vector3(
									Engine.instance.mouseposition.x, 
									Engine.instance.mouseposition.y ,-190)  + new Vector3(4f,-0.5f,0);
									
									Overlay o = Engine.instance.CharOverlay.GetComponent<Overlay>();
									o.Life.transform.localScale = new Vector3(STATS.LIFE/STATS.LIFE_MAX * 2.5f, o.Life.transform.localScale.y, o.Life.transform.localScale.z);
									
										o.Morale.GetComponent<UILabel>().text = ((int)STATS.LIFE).ToString();
										
										o.Nimi.text = name;
								}
							
							return true;
						}
					}
		}
		}

		return false;
	}
	
	/// <summary>
	/// Keeps a light on the weapon only while the equipped item's WEAPON_NAME contains the text
	/// checked here. The light is spawned from OtherEffects[35] under Weapon, its world rotation is
	/// zeroed each frame, and it is destroyed when the weapon changes. With no equipment or an
	/// out-of-range index, any existing light is left as is.
	/// </summary>
	public void LightUpdate() {
		
		if(STATS.EQUIP1 == -1 || Engine.instance.Equips.ITEMS.Count <= STATS.EQUIP1)
			return;

		if(light != null) {
			if(Engine.instance.Equips.ITEMS[STATS.EQUIP1].WEAPON_NAME.Contains("火把")) {
				light.transform.eulerAngles = Vector3.zero;
			}
			else {
				Object.Destroy(light);
				light = null;
			}
		}
		else {
			if(Engine.instance.Equips.ITEMS[STATS.EQUIP1].WEAPON_NAME.Contains("火把")) {
				light = Object.Instantiate(Engine.instance.OtherEffects[35].Effect) as GameObject;
				light.transform.parent = Weapon.transform;
				light.transform.localPosition = Vector3.zero;
				light.transform.eulerAngles = Vector3.zero;
			}
		}
	}
	
	/// <summary>
	/// Faces y 0 when the target is to the right, and y 180 otherwise, including when x is equal.
	/// </summary>
	public void LookAtTarget() {
		
		if(STATS.TARGET != null)
		if(STATS.TARGET.prefab != null)
		if(prefab != null) {
			if(STATS.TARGET.prefab.transform.position.x > prefab.transform.position.x)
			{
				tween_rotate.from = new Vector3(0f, 0f, 0);
				tween_rotate.to = new Vector3(0f, 0f, 0);
			} else {
				tween_rotate.from = new Vector3(0f, 180, 0);
				tween_rotate.to = new Vector3(0f, 180, 0);
			}
		}
	}
	
	/// <summary>
	/// Faces the current waypoint with the 350 to 10 degree walking wobble, unless the weapon tween
	/// is playing.
	/// </summary>
	public void FaceLastPointWhenTarget() {
		
		if(path != null)
		if(path.vectorPath.Count > currentWaypoint)
		if(WeaponRotTween.enabled == false) {
			if(path.vectorPath[currentWaypoint].x > prefab.transform.position.x)
			{
				tween_rotate.from = new Vector3(0f, 0f, 350);
				tween_rotate.to = new Vector3(0f, 0f, 10);
			} else {

				tween_rotate.from = new Vector3(0f, 180, 350);
				tween_rotate.to = new Vector3(0f, 180, 10);
			}
		}
		
	}
	
	/// <summary>
	/// Ignored while on a hook. The selected pirate is woken first, so an order wakes it. Any other
	/// sleeper, a zero target, an unwalkable nearest node or an unreachable node causes the request
	/// to be rejected.
	/// </summary>
	public void GOTO(Vector3 pos) {
		
		if(STATE == "HOOK")
			return;
		
		if(Engine.instance.selected_pirate != -1)
		if(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate] == this)
		if(STATS.SLEEPING) {
			MakeAwake();
		}
		
		if(pos == Vector3.zero || STATS.SLEEPING)
			return;
		
		if(AstarPath.active.GetNearest(pos).node.walkable == false)
			return;
		if(CanTravelTo(pos) == false) {
			return;
		}
		
		Seeker seeker = prefab.GetComponent<Seeker>();
		
		// The new path starts from the next waypoint, else the current one, else the character's
		// position, so movement continues without turning back. The old path stays in use until
		// OnPathComplete delivers the new one.
		if(path != null && currentWaypoint+1 < path.vectorPath.Count)
			seeker.StartPath(path.vectorPath[currentWaypoint+1], pos, OnPathComplete);
		else
		if(path != null && currentWaypoint < path.vectorPath.Count)
			seeker.StartPath(path.vectorPath[currentWaypoint], pos, OnPathComplete);
		else
			seeker.StartPath (prefab.transform.position, pos, OnPathComplete);
		
		
		GrappleToIsland = 0f;
		
		
		goingto = pos;
		
		lastGOTO = Time.time + 1f;
		
	}
	
	/// <summary>
	/// Faces left or right with even odds, since integer Random.Range(1,3) gives 1 or 2.
	/// </summary>
	internal void RandomRotate() {
		if(Random.Range(1,3)==2) {
			tween_rotate.from = new Vector3(0f, 180, 0);
			tween_rotate.to = new Vector3(0f, 180, 0);
		}
		else {
			tween_rotate.from = new Vector3(0f, 0f, 0);
			tween_rotate.to = new Vector3(0f, 0f, 0);
		}
	}

	
	/// <summary>
	/// Each call moves toward path.vectorPath[currentWaypoint]. The path is dropped when it is
	/// finished, when the one second waypoint deadline lapses, when the character is near its talk
	/// partner, or when it is near its target.
	/// </summary>
	private void ProcessMovement () {
		if (path == null || STATS.SLEEPING || STATS.TakingDamage == true) {
			return;
		}

		if (currentWaypoint >= path.vectorPath.Count || (timetonextwaypoint != 0f && timetonextwaypoint < Time.time)) {
            path = null;
            return;
		}



        // Applies only while some pirate is selected, this character is not that one and no
        // simulation target is set: movement stops within 1.4 units in x of the talk target.
        if (Engine.instance.selected_pirate != -1 && SimulationTarget == null)
            if (STATS.talk_target != -1 && STATS.talk_target < Engine.instance.OurShipDATA.Crew.size)
                if (this != Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate])
                    if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[STATS.talk_target].prefab.transform.position.x - prefab.transform.position.x) < 1.4f)
                    {
                        path = null;
                        return;
                    }

        if (STATS.TARGET != null) {
            if (Mathf.Abs(prefab.transform.position.x - STATS.TARGET.prefab.transform.position.x) < 0.6f) {
                if (Mathf.Abs(prefab.transform.position.y - STATS.TARGET.prefab.transform.position.y) < 1.4f) {
						path = null;
						return;
                    
                }
            }
        }

        STATE = "MOVE";
       
        idled = 0;
        
        
        Vector3 tar2 = path.vectorPath[currentWaypoint];

        float baseYpos = prefab.transform.position.y;
        float wayDelta = 0.45f;
        bool move = true;
        
        // On a ladder, the character aims half a unit above the waypoint and needs a tighter 0.25
        // vertical match. Otherwise baseYpos is the current y, so there is no vertical movement.
        if (ladderLogic.onladder) 
        {
            baseYpos = tar2.y + 0.5f;
            wayDelta = 0.25f;
        }




        // Speed is a lerp fraction per call: 0.12 times the prefab base speed plus AGI/2000, then
        // scaled below. For example, base 1 and AGI 20 give 0.13; with one 1.25 boost that becomes
        // 0.1625 of the remaining x gap per frame.
        float base_speed = 0.12f*Engine.instance.Pirates[prefab_index].base_speed;
        base_speed += STATS.AGI / 10.0f / 200.0f;
        if (STATS.PassiveID() == 9) {
            base_speed *= 1.25f;
        }

        if (STATS.HasAbility("快")) {
            base_speed *= 1.25f;
        }
        if (STATS.HasAbility("慢")) {
            base_speed *= 0.75f;
        }
        if (STATS.GetSkillLV("肥胖") > 0) {
            base_speed *= 0.7f;
        }
        if (STATS.HasAbility("老")) {
            base_speed *= 0.75f;
        }
        if (STATS.PassiveID() == 41) {
            base_speed *= 0.75f;
        }
		
		// A forward ray of 0.15 units checks village colliders, then block colliders. If clear,
		// the character moves and kicks up dust every 0.1 s, but only off our ship, on a non-zero
		// island index and for prefabs other than 13. If blocked, it hops up 1.1 units at most
		// every 0.4 s, when the waypoint is within 3.3 vertically and no ladder is in use or
		// cooling down.
		if(STATS.TakingDamage == false && STATS.INWATER == false)
		{
        RaycastHit hit = new RaycastHit();
		Physics.Raycast(prefab.transform.position, prefab.transform.right, out hit, 0.15f, Engine.instance.villagelayermask);

		if(hit.collider == null)
			Physics.Raycast(prefab.transform.position, prefab.transform.right, out hit, 0.15f, Engine.instance.blocklayermask);
		
        if (hit.collider == null)
        {
			if(prefab.transform.parent != Engine.instance.OurShipDATA.transform)
			if(IslandGenerator.instance.index != 0)
			if(prefab_index != 13)
			if(dustdelay < Time.time) {
				dustdelay = Time.time + 0.1f;
				Engine.instance.OtherEffect(prefab.transform.position + new Vector3(0,-0.6f,1), 30);
			}
						prefab.transform.position = Vector3.Lerp(
									prefab.transform.position,
									new Vector3(tar2.x, prefab.transform.position.y, prefab.transform.position.z),
									base_speed);
        }
        else
        {
            if (jump_delay < Time.time &&
                Mathf.Abs(tar2.y - baseYpos) < 3.3f &&
                ladderLogic.onladder == false &&
                ladderLogic.onladderdelay < Time.time)
            {
                jump_delay = Time.time + 0.4f;
                prefab.transform.position = prefab.transform.position + new Vector3(0, 1.1f, 0);
            }
            return;
        }
		}

        // Within 0.2 units in x and wayDelta in y the waypoint counts as reached, and the next one
        // gets a fresh one second deadline.
        if (Mathf.Abs(prefab.transform.position.x - tar2.x) < 0.2f)
        {
            if (Mathf.Abs(prefab.transform.position.y - baseYpos) < wayDelta) {
				currentWaypoint++;
				timetonextwaypoint = Time.time + 1f;
				return;
			}
        }

		// Pulls the character 10% toward baseYpos per call, which only has an effect on a ladder.
		if(STATS.TakingDamage == false && STATS.INWATER == false) {
        if(move)
		prefab.transform.position = Vector3.Lerp(prefab.transform.position, 
		                                         new Vector3(prefab.transform.position.x, baseYpos, prefab.transform.position.z), 0.1f);
		}
    }
	
	/// <summary>
	/// Uses the A* graph to check whether the nearest nodes to here and to pos are connected. With
	/// no prefab it returns false; if either nearest node is missing, it returns true.
	/// </summary>
	public bool CanTravelTo(Vector3 pos) {
		
		
		if(prefab == null)
			return false;
		
		Pathfinding.NNInfo start = AstarPath.active.GetNearest(prefab.transform.position,NNConstraint.Default);
		Pathfinding.NNInfo end = AstarPath.active.GetNearest(pos,NNConstraint.Default);
		
		if(end.node != null && start.node != null)
		if(!PathUtilities.IsPathPossible(start.node, end.node)) {
			return false;
		}
		
		return true;
	}
	
    /// <summary>
    /// Errored paths are ignored and the previous path is kept. A good path replaces it, restarts
    /// at waypoint 0 and gets a one second first deadline.
    /// </summary>
    public void OnPathComplete (Path p) 
	{
        if (p.error == false)
        {
            timetonextwaypoint = Time.time + 1f;
            path = p;
            currentWaypoint = 0;
        }
    }


    /// <summary>
    /// Coroutine that fades a hit tint over 0.25 seconds: red for other teams, blue for team 0.
    /// Alpha is Lerp(1,0,1 - remaining*4), so 0.25 s left gives 1 and 0.125 s left gives 0.5.
    /// Afterwards the tint is cleared and TakingDamage is reset, which lets ProcessMovement run
    /// again.
    /// </summary>
    internal IEnumerator DamageEffect() {
		
		Material ma = prefab.GetComponentInChildren<Renderer>().material;
		
		float delay = Time.time + 0.25f;
		
		while(delay > Time.time) {
			
			if(STATS.TEAM != 0)
				ma.SetColor("_Hit", new Color(1,0,0,Mathf.Lerp(1f,0f,1 - ((delay - Time.time)*4))));
			else
				ma.SetColor("_Hit", new Color(0,0,1,Mathf.Lerp(1f,0f,1 - ((delay - Time.time)*4))));
			
			yield return new WaitForSeconds(0.01f);
			
		}
		
		
		
		ma.SetColor("_Hit", new Color(1,0,0,0));
		STATS.TakingDamage = false;
	}
}
