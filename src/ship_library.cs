/*
 * Builds a procedural enemy ship for the encounter STATE.instance.SHIPS[SHIP_ENCOUNTER_ID].
 * CreateShip clears the tiles from its previous call and lays out a stepped hull row by row. It
 * then adds cannon columns, deck pieces, chests and rigging, rescans the A* graph, and spawns
 * crew, goods, a boss and loose chests at spawn points gathered while building. Every tile goes
 * through ProcessTile, which parents it to the ship, sets its layer and team, and records it in
 * ITEMS; HasBlockTileOnSpot finds solid tiles by child name to guide placement. Words in the crew
 * name pick tile variants, crew type and extra enemies.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pathfinding;
using UnityEngine;

public class ShipLibrary : MonoBehaviour
{
	public static ShipLibrary instance;
	public List<ShipItemData> ITEMS=new List<ShipItemData>();
	public List<ShipLibraryItem> ShipPrefabs=new List<ShipLibraryItem>();
	/// <summary>
	/// While set, FixedUpdate sinks the island root; while clear, the root is pinned at its resting
	/// height.
	/// </summary>
	internal bool ship_sink;
	/// <summary>
	/// -1 means no encounter: CreateShip then only clears old tiles.
	/// </summary>
	internal int SHIP_ENCOUNTER_ID=-1;
	internal string last_ship_name=string.Empty;
	internal int temp_ship_encounter_id=-1;
	
	private void Start()
	{
		instance = this;
	}
	
	/// <summary>
	/// Runs every physics step. With ship_sink set, the island root moves 0.05% of the way toward
	/// local y -24 each step, so it sinks slowly and ever slower; otherwise it is set to y -4.0007
	/// at once.
	/// </summary>
	private void FixedUpdate()
	{
		if(ship_sink)
		{
			IslandGenerator.instance.gameObject.transform.localPosition = new Vector3(IslandGenerator.instance.gameObject.transform.localPosition.x,Mathf.Lerp(IslandGenerator.instance.gameObject.transform.localPosition.y,-24,0.0005f),IslandGenerator.instance.gameObject.transform.localPosition.z);
		}else{
			IslandGenerator.instance.gameObject.transform.localPosition = new Vector3(IslandGenerator.instance.gameObject.transform.localPosition.x,-4.0007f,IslandGenerator.instance.gameObject.transform.localPosition.z);	
		}
	}
	
	internal void CreateShip(int special_index)
	{
		Light2D light2D = Simulation.instance.SunLight;
		light2D.ShadowLayer = (LayerMask)((int)light2D.ShadowLayer + (int)Engine.instance.villagelayermask);
		// Destroys every tile that ProcessTile recorded on the previous call, skipping entries
		// whose objects are already gone, before the list is emptied.
		for (var k = 0; k < ITEMS.Count; k++)
		{
			if(ITEMS[k]!=null && ITEMS[k].gameObject!=null)
			{
				Destroy(ITEMS[k].gameObject);
			}
		}
		
		ITEMS.Clear();
			
		// With no encounter selected, the old tiles are cleared and nothing new is built.
		if(instance.SHIP_ENCOUNTER_ID==-1)
		{
			return;
		}
		
	    int dificulty = STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].dificulty;
	    // A stored difficulty of 1000 or more carries boss_level = difficulty - 1000. For example, 1002
	    // gives boss_level 2 and an effective difficulty of 5 + 2 = 7. Only these ships have boss_level >= 0,
	    // which fixes the crew count and adds the boss below.
	    int boss_level = STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].dificulty-1000;
		// Ordinary ships keep their stored difficulty and have a negative boss_level.
		if(dificulty>20)
		{
			dificulty = 5 + boss_level;
		}
		
		// Random.Range with int arguments excludes the upper bound, so the factor is 1 or 2:
		// difficulty 3 gives 3 or 6 enemies before faction bonuses.
		int enemy_count = dificulty * UnityEngine.Random.Range(1,3);
	
		// A difficulty-1 ship met on day 2 or earlier by a one-person crew brings exactly one
		// enemy before faction bonuses.
		if(dificulty==1 && Simulation.instance.day<=2 && Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize()==1)
		{
			enemy_count = 1;
		}
		
		// Boss ships drop the random factor, so boss_level 2 (difficulty 7) gives 7 crew plus
		// faction bonuses, with the boss added separately.
		if(boss_level>=0)
		{
			enemy_count = dificulty * 1;
		}
		
		List<Vector3> positions = new List<Vector3>();
		List<Vector3> positions_end = new List<Vector3>();
		
		// Tile IDs that may be dropped as boxes in front of the lower hull rows.
		List<int> waterTileGOs = new List<int>();
		waterTileGOs.Add(19);
		waterTileGOs.Add(20);
		waterTileGOs.Add(21);
	
		// ship_add widens every row and ship_sub shortens the hull. Difficulty 2 gives ship_add 8
		// and ship_sub -1, so height = 1+2-1 = 2 and the bottom row spans x 0..12; difficulty 5
		// keeps ship_add 1 and ship_sub 0, giving height 6 and a bottom row 0..8.
		int ship_add = 1;
		int ship_sub = 0;
		if(dificulty<4)
		{
			ship_add=0+(dificulty*4);
			if(dificulty>1)
			{
				ship_sub=-1;
			}

		}
		
		// Order ships get three more columns and one fewer row; at difficulty 1 that is ship_add 7
		// and height 1.
		if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Order"))
		{
			ship_add+=3;
			ship_sub=-1;
		}

		// 0 or 1, drawn once per ship. For Neutral crews, 0 means boxes on deck and armed fishers,
		// and 1 means gravity-free Goods units are spawned instead.
		int neutral_goods=Random.Range(0,2);
		Vector3 pos = Vector3.zero;
		GameObject tile =null;
		
		
		
		//SHIP 1
		GameObject ship = Instantiate(ShipPrefabs[0].Prefab) as GameObject;
		ship.transform.parent = IslandGenerator.instance.transform;
		ship.transform.position = new Vector3(5,0,0);
		int ship_type = Random.Range(0,1);
		
		if(ship_type==0)
		{
			List<int> collums = new List<int>();
			List<int> rows = new List<int>();
			
			List<string> weaponPositions = new List<string>();
			int middle=0;
			int height= 1+dificulty+ship_sub;
			
			int incline=0;
			
			int role_middle=-999;
			int stair_middle=-999;
			
			int ship_middle = 0;
			
			// Row y runs from the bottom (0) to the deck (height-1); each row spans x from -y to
			// 2+difficulty+y+ship_add, so the hull widens by one tile on each side per row. Tiles
			// go at (x, y-7, 2).
			for (var y = 0; y < height; y++)
			{
				int x_range = 2+dificulty+y+ship_add;
				int x_range_neg=0-y;	
			
				role_middle=999;
				stair_middle=999;
				
				// Rows 2, 5, 8, 11 or 14 from the top, counting the deck as 1, are mast rows. For
				// each, one random column from 0 to 1+difficulty+ship_add is picked and stored
				// with its row for the later passes.
				if(((y+2)==height) || ((y+5)==height) || ((y+8)==height) || ((y+11)==height) || ((y+14)==height))
				{
					ship_middle = Random.Range(x_range_neg+y,x_range-y);
					collums.Add(ship_middle);
					rows.Add(y);
				}
				
				// x counts downward, so the right end of each row is built first; ProcessTile's
				// flip of side tiles depends on this order.
				for (var x = x_range; x >= x_range_neg; x--)
				{
					int ID=3;
					
					// When the crew name holds several faction words, the later check wins:
					// Republic over Empire over Order over Dynasty.
					if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Dynasty"))
					{
						ID=69;
					}
					
					if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Order"))
					{
						ID=78;
					}
					
					if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Empire"))
					{
						ID=80;
					}
					
					if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Republic"))
					{
						ID=82;
					}
					
					if(y+1==height)
					{
						ID=2;
						
						if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Dynasty"))
						{
							ID=70;
						}
						
						if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Order"))
						{
							ID=79;
						}
						
						if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Empire"))
						{
							ID=81;
						}
						
						if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Republic"))
						{
							ID=83;
						}
					}else{
						if(collums.Count>0)
						{
							// On rows 4, 7, 9, 12 or 15 from the top, a column gets ID 47 with a
							// one-in-four chance (Random.Range(1,5) yields 1 to 4). It must be
							// more than two columns from the latest mast and more than one from
							// the previous ID 47 in this row. Its x_y key is reserved in
							// weaponPositions.
							if((y+4)==height || ((y+7)==height) || ((y+9)==height) || ((y+12)==height) || ((y+15)==height))
							{
								if(Random.Range(1,5)==3)
								{
									if (Mathf.Abs(collums[collums.Count-1]-x) > 2)
									{
										if(Mathf.Abs(stair_middle-x) > 1)
										{
											stair_middle = x;
											ID=47;
											weaponPositions.Add(x+"_"+y);
										}
									}
								}
							}
						}
					}
					
					
					// On mast rows above y 2, every column more than one away from ship_middle is
					// set to 1, so only the three columns around the mast keep their earlier ID.
					if(((y+2)==height) || ((y+5)==height) || ((y+8)==height) || ((y+11)==height) || ((y+14)==height))
					{
						if(y-2>0)
						{
							if(Mathf.Abs(ship_middle-x) > 1)
							{
								ID=1;
							}
						}
					}
					
					
					//SIDES
					if(((x+1)==x_range || (x-1)==x_range_neg))
					{
						// The second column in from either end becomes 1. The branches below make
						// both ends 5 and the rest of the bottom row 1, overriding every choice
						// above.
						ID=1;
					}else if (x==x_range_neg || x==x_range)
					{
						ID=5;
					}else if (x==x_range_neg || x==x_range)
					{
						ID=5;
					}else if(y==0)
					{
						ID=1;
					}
					
					// Faction variants replace only IDs 1 and 5; with several faction words,
					// Empire, checked last, wins.
					if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Dynasty"))
					{
						if(ID==1)
						{
							ID=68;
						}
						
						if(ID==5)
						{
							ID=71;
						}
					}
					
					if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Order"))
					{
						if(ID==1)
						{
							ID=72;
						}
						
						if(ID==5)
						{
							ID=73;
						}
					}
					
					if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Republic"))
					{
						if(ID==1)
						{
							ID=74;
						}
						
						if(ID==5)
						{
							ID=75;
						}
					}
					
					if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Empire"))
					{
						if(ID==1)
						{
							ID=76;
						}
						
						if(ID==5)
						{
							ID=77;
						}
					}

					
					
					// Hull tiles sit at depth 2, and later passes remove spawn points by
					// rebuilding this exact vector.
					pos = new Vector3(x,y-7,2);
					tile = Engine.instance.ConstructTile(pos, ID,false,true);
					ProcessTile(tile,ship,ID,pos);
					
					

					// Only interior and deck IDs qualify, and only at least three columns in from
					// either end.
					if(ID==2 || ID==47 || ID==3 || ID==69 ||ID==70|| ID==78 || ID==79 || ID==80|| ID==81|| ID==82|| ID==83|| ID==84)
					{
						if((x-2)>x_range_neg && (x+2)<x_range)
						{
							//ENEMIES
							if( y<2 || (Mathf.Abs(collums[collums.Count-1]-x) > 2)   )
							{
								// Enemy spawn points come from the two bottom rows, or from
								// columns more than two away from the latest mast.
								positions.Add(pos);
							}
							
							// Rows below 4 also feed positions_end, which the loose-chest pass
							// uses.
							if(y<4)
							{
								//ROWING
								positions_end.Add(pos);
								
								
								// Neutral ships with neutral_goods 0 get box ID 20 on half of
								// these spots. All others get a random ID from waterTileGOs on a
								// quarter of them.
								if((STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Neutral")) && neutral_goods==0)
								{
									if (Random.Range(0,2)==1)
									{
										//BOXES
										pos=pos+new Vector3(0,0,-1);
										tile = Engine.instance.ConstructTile(pos, 20,false,true);
										ProcessTile(tile,ship,ID,pos);
									}
								}else{
									if(Random.Range(0,4)==2)
									{
										//BOXES
										pos=pos+new Vector3(0,0,-1);
										tile = Engine.instance.ConstructTile(pos, waterTileGOs[Random.Range(0,waterTileGOs.Count)],false,true);
										ProcessTile(tile,ship,ID,pos);
									}
								}
								
							}
						}
					}
					
				
				}
				
				
				
			}
			
			
			
			// Difficulty above 3 adds cannon columns, only on the deck row; the loop runs once,
			// with y = height-1.
			if(dificulty>3)
			{
				int fight_middle = 999;
				// 2 to 4 attempts. An attempt succeeds only if its x lies 3 columns inside both
				// ends, more than 4 from the previous accepted column, and at least 6 from the
				// latest mast; the inner loop looks at that mast alone.
				int fights = UnityEngine.Random.Range(2,5);
				for (var y = height-1; y < height; y++)
				{
					int x_range = 2+dificulty+y+ship_add;
					int x_range_neg=0-y;
					
					for (var x = 0; x < fights; x++)
					{
						int similar=0;

						pos = new Vector3(UnityEngine.Random.Range(x_range_neg+3,x_range-3),y-7,0);
						for (var c = collums.Count-1; c < collums.Count; c++)
						{
							if(Mathf.Abs(collums[c]-pos.x)<6)
							{
								similar++;
							}
						}

						if(Mathf.Abs(fight_middle-pos.x) > 4 && similar==0)
						{
							fight_middle = (int)pos.x;
							
							int CANNON = 7;
							// 8 to 10 tiles stack upward: ID 7 below, and at the top ID 16 at
							// depth -1 with ID 10 at depth 0.
							int TYPE = UnityEngine.Random.Range(8,11);
							
							for (var z = 0; z < TYPE; z++)
							{
								if((z+1)==TYPE)
								{
									CANNON=16;
									pos = new Vector3(fight_middle,y-7+z,-1);
									tile = Engine.instance.ConstructTile(pos, CANNON,false,true);
								ProcessTile(tile,ship,CANNON,pos);
									CANNON=10;
								}
									pos = new Vector3(fight_middle,y-7+z,-0);
									tile = Engine.instance.ConstructTile(pos, CANNON,false,true);
								ProcessTile(tile,ship,CANNON,pos);
							}
						}
					}
				}
			}
			
			
			//UPGRADE BRIDGE WALL
			if(dificulty>3)
			{
				int bridge_middle = 999;
				
				// Random.Range(2,3) on ints returns 2, so there are difficulty+2 attempts and
				// middle is positive here.
				int bridge_number = UnityEngine.Random.Range(2,3)+dificulty;
				middle = bridge_number;
				for (var y = height-1; y < height; y++)
				{
					int x_range = 2+dificulty+y+ship_add;
					int x_range_neg=0-y;	
					
					for (var x = 0; x < bridge_number; x++)
					{
						int similar=0;
						
						// Candidates lie 2 columns inside both ends, at least 2 from the latest
						// mast, and more than 1 from the previous accepted one.
						pos = new Vector3(UnityEngine.Random.Range(x_range_neg+2,x_range-2),y-7,0);
						for (var s = collums.Count-1; s < collums.Count; s++)
						{
							if(Mathf.Abs(collums[s]-pos.x)<2)
							{
								similar++;
							}
						}
						
						if(Mathf.Abs(bridge_middle-pos.x) > 1 && similar==0)
						{
							bridge_middle = (int)pos.x;

							int CANNON = 46;
							
							int TYPE = 1;
							
							for (var z = 0; z < TYPE; z++)
							{
								pos = new Vector3(bridge_middle,y-7+z,-1);
								tile = Engine.instance.ConstructTile(pos, CANNON,false,true);
								ProcessTile(tile,ship,CANNON,pos);
								
								// ID 46 sits at depth -1, so the deck tile under it is found by
								// rebuilding its depth-2 vector and dropped from both spawn lists.
								positions_end.Remove(new Vector3(pos.x,pos.y,2));
								positions.Remove(new Vector3(pos.x,pos.y,2));
							}
						}
					}
				}
				
				if(middle>0)
				{
					int chest_tile=15;
					// 2 to 6 chest tiles (ID 15). Each tries up to 10 random spawn points and
					// takes the first with a blocking tile one row below; setting its to -10 ends
					// the search. The chosen spot is removed from both lists, so no enemy or loose
					// chest lands there.
					int multi = Random.Range(2,7);
					for (var m = 0; m < multi; m++)
					{
						int its=10;

						while(its>0)
						{
							its--;
							
							pos = positions[UnityEngine.Random.Range(0,positions.Count)];
							
							if(HasBlockTileOnSpot(ship,pos+new Vector3(0,-1,0)))
							{
								positions_end.Remove(pos);
								positions.Remove(pos);
								its=-10;
								
								pos = new Vector3(pos.x,pos.y,-2);
								tile = Engine.instance.ConstructTile(pos, chest_tile,false,true);
								ProcessTile(tile,ship,chest_tile,pos);
							}
						}
					}
					
				}

			}

			
			int mast_middle = 999;
			
			//UPGRADE UNDER MAST ROPE SIDES
			if(height>4)
			{
				for (var c = 0; c < collums.Count; c++)
				{
					for (var y = 0; y < height; y++)
					{
						mast_middle = 999;
						int x_range = 2+dificulty+y+ship_add;
						int x_range_neg=0-y;	
						
						for (var x = x_range_neg; x < x_range; x++)
						{
							if (Mathf.Abs(rows[c]-y) < 4
							    && Mathf.Abs(collums[c]-x) <= 1
							    && !weaponPositions.Contains(x+"_"+y))
							{
								pos = new Vector3(x,y-7,-0);
								if(!HasBlockTileOnSpot(ship,pos))
								{

									weaponPositions.Add(x+"_"+y);

									int ROPE = 4;

									tile = Engine.instance.ConstructTile(pos, ROPE,false,true);
									ProcessTile(tile,ship,ROPE,pos);
								}
							}else if (rows[c]-1==y &&
							          Mathf.Abs(collums[c]-x) > 1
							          && y>0
							          && Mathf.Abs(mast_middle-x) > 3
							          && Mathf.Abs(collums[c]-x) > 1
							          && !weaponPositions.Contains(x+"_"+y)
							          )
							{
								pos = new Vector3(x,y-7,-0);
								if(!HasBlockTileOnSpot(ship,pos))
								{
									weaponPositions.Add(x+"_"+y);
									
									mast_middle = x;
									
									int ROPE = 6;

									tile = Engine.instance.ConstructTile(pos, ROPE,false,true);
									ProcessTile(tile,ship,ROPE,pos);
								}
							}
						}
					}
				}

			}


			
		}else
		{
			//SNEAK BRIDGE
			for (var y = 0; y < (dificulty*2); y++)
			{
				int x_range = dificulty*4;
				for (var x =x_range; x >=0; x--)
				{
					int ID=1;
					
					if(x==0 || x==x_range)
					{
						ID=5;
					}
					
					pos = new Vector3(x,y-7,0);
					tile = Engine.instance.ConstructTile(pos, ID,false,true);
					ProcessTile(tile,ship,ID,pos);
				}
			}
		}
	
		{
		
			// The ship bobs between 0.2 and 0.4 below its current local position; both tweens are
			// enabled only after all tiles are placed.
			ship.GetComponent<TweenPosition>().from = ship.transform.localPosition+new Vector3(0,-0.2f,0);
			ship.GetComponent<TweenPosition>().to= ship.transform.localPosition+new Vector3(0,-0.4f,0);
			
			ship.GetComponent<TweenRotation>().enabled=true;
			ship.GetComponent<TweenPosition>().enabled=true;
		}
		
		
		// The pathfinding graph is rescanned after the hull is complete and before crew are
		// spawned on it.
		AstarPath.active.Scan();
		
		// Faction bonus enemies: Empire +1, Dynasty +2, Republic +1, Order +3. They apply to boss
		// ships too.
		if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Empire"))
		{
			enemy_count++;
		}
		if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Dynasty"))
		{
			enemy_count+=2;
		}
		if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Republic"))
		{
			enemy_count++;
		}
		
		if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Order"))
		{
			enemy_count+=3;
		}
		
		//ENEMIES!!!!! FACTIONS OR NEUTRAL
		for (var y = 0; y < enemy_count; y++)
		{
			// Spawn points may repeat. Units appear two rows above their floor tile at depth -2
			// plus crew size/1000, so with 12 crew the depth is -1.988.
			Vector3 item = positions[UnityEngine.Random.Range(0,positions.Count)];
			float row = -2+Engine.instance.OurShipDATA.Crew.size/1000f;
			item = new Vector3(item.x,item.y+2,row);
			
			// Faction precedence here is Empire, Dynasty, Republic, Order, unlike the tile checks.
			// The third AddCrew argument is 1 when the relation with that faction is 0 or more and
			// 2 otherwise. The level is difficulty² plus -2 to 3, so difficulty 4 gives 14 to 19.
			if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Empire"))
			{
				if(STATE.instance.Relation_Empire>=0)
				{
					Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),16,1,item,true, dificulty*dificulty+UnityEngine.Random.Range(-2,4));
					PIRATE.prefab.transform.parent=ship.transform;
					PIRATE.STATS.AddSkill("CANNON MASTERY",1);
				}else{
					Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),16,2,item,true, dificulty*dificulty+UnityEngine.Random.Range(-2,4));
					PIRATE.prefab.transform.parent=ship.transform;
					PIRATE.STATS.AddSkill("CANNON MASTERY",1);
				}

			}else if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Dynasty"))
			{
				if(STATE.instance.Relation_Dynasty>=0)
				{
					Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),22,1,item,true, dificulty*dificulty+UnityEngine.Random.Range(-2,4));
					PIRATE.prefab.transform.parent=ship.transform;
					PIRATE.STATS.AddSkill("CANNON MASTERY",1);
				}else{
					Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),22,2,item,true, dificulty*dificulty+UnityEngine.Random.Range(-2,4));
					PIRATE.prefab.transform.parent=ship.transform;
					PIRATE.STATS.AddSkill("CANNON MASTERY",1);
				}
			}else if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Republic"))
			{
				if(STATE.instance.Relation_Republic>=0)
				{
					Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),24,1,item,true, dificulty*dificulty+UnityEngine.Random.Range(-2,4));
					PIRATE.prefab.transform.parent=ship.transform;
					PIRATE.STATS.AddSkill("CANNON MASTERY",1);
				}else{
					Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),24,2,item,true, dificulty*dificulty+UnityEngine.Random.Range(-2,4));
					PIRATE.prefab.transform.parent=ship.transform;
					PIRATE.STATS.AddSkill("CANNON MASTERY",1);
				}
			}else if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Order"))
			{
				if(STATE.instance.Relation_Order>=0)
				{
					Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),23,1,item,true, dificulty*dificulty+UnityEngine.Random.Range(-2,4));
					PIRATE.prefab.transform.parent=ship.transform;
					PIRATE.STATS.AddSkill("CANNON MASTERY",1);
				}else{
					Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),23,2,item,true, dificulty*dificulty+UnityEngine.Random.Range(-2,4));
					PIRATE.prefab.transform.parent=ship.transform;
					PIRATE.STATS.AddSkill("CANNON MASTERY",1);
				}
			}else{
				
				// Neutral crews get 1 as the third argument. With neutral_goods 0, each also gets
				// fishing skill 10, a generated weapon and melee mode.
				if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Neutral"))
				{
					Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),0,1,item,true, dificulty*dificulty+UnityEngine.Random.Range(-2,4));
					PIRATE.prefab.transform.parent=ship.transform;
					
					if(neutral_goods==0)
					{
						PIRATE.STATS.AddSkill("FISHING",10);
						PIRATE.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true,0,0,16);
						Engine.instance.OurShipDATA.SwitchToMelee(PIRATE,true);
					}

					
				}else{
					// Crews with no faction word that are not Neutral get 2 as the third argument.
					if(boss_level>=0)
					{
						// Boss-encounter crews get a fixed level of 10 + 2·boss_level, so boss_level 3 gives 16.
						Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),0,2,item,true, 10+2*boss_level);
						PIRATE.prefab.transform.parent=ship.transform;
						PIRATE.STATS.AddSkill("CANNON MASTERY",1);
					}else{
						Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),0,2,item,true, dificulty*dificulty+UnityEngine.Random.Range(-2,4));
						PIRATE.prefab.transform.parent=ship.transform;
						PIRATE.STATS.AddSkill("CANNON MASTERY",1);
					}
					

				}
				
				
				
			}

		}
		
		last_ship_name=STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name;
		
		//LOOT
		if(neutral_goods==1 && STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Neutral"))
		{
			for (var y = 0; y < 1+(enemy_count/2); y++)
			{
				Vector3 item = positions[UnityEngine.Random.Range(0,positions.Count)];
				float row = -2+Engine.instance.OurShipDATA.Crew.size/1000f;
				item = new Vector3(item.x,item.y+2,row);
				Pirate PIRATE = Engine.instance.OurShipDATA.AddCrew("Goods",11,2,item,true);
				PIRATE.STATS.GROUP=13;
				PIRATE.SetGroup(13);
				PIRATE.prefab.rigidbody.useGravity=false;
				PIRATE.STATS.ANIMAL=2;
			}
		}
		
		//HELLVATROLLER !!!!
		if(boss_level>=0)
		{
			// The boss takes a random enemy spawn point, lifted two rows like the crew.
			Vector3 boss_position = positions[UnityEngine.Random.Range(0,positions.Count)];
			float row = -2+Engine.instance.OurShipDATA.Crew.size/1000f;
			boss_position = new Vector3(boss_position.x,boss_position.y+2,row);
			// Level 20 + 10·boss_level; for example, boss_level 2 gives 40.
			Pirate BOSS = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),5,2,boss_position,true, 20+(10*boss_level));
			BOSS.prefab.transform.parent=ship.transform;
		}
		
		//DROP CHEST IN RANDOM PLACES
		int chests =UnityEngine.Random.Range(1,3);
		if(dificulty<=2)
		{
			chests =UnityEngine.Random.Range(0,2);
		}
		
		if(STATE.instance.SHIPS[instance.SHIP_ENCOUNTER_ID].crew_name.Contains("Neutral"))
		{
			chests=0;
		}
		
		for (var z = 0; z < chests; z++)
		{
			Vector3 pos2 = positions_end[UnityEngine.Random.Range(0,positions_end.Count)];
			
			int spot=20;
			
			// Rerolls up to 20 times for a point with a blocking tile one row below. When the
			// budget runs out, spot is 0 and this chest is skipped, even if the last reroll fit.
			while(!HasBlockTileOnSpot(ship,pos2+new Vector3(0,-1,0)) && spot>0)
			{
				pos2 = positions_end[UnityEngine.Random.Range(0,positions_end.Count)];
				spot--;
			}
			
			if(spot>0)
			{
				
				pos2 = new Vector3(pos2.x,pos2.y,-2);
				
				// A random prefab from island tile set 9 is parented to the ship and placed half a
				// tile low at depth -2, on layer 12, tagged chest.
				int chest = UnityEngine.Random.Range(0,IslandGenerator.instance.IslandTile[9].Prefab.Count);
				GameObject gObj = (GameObject)Instantiate(IslandGenerator.instance.IslandTile[9].Prefab[chest]);
				gObj.transform.parent = transform;
				gObj.transform.rotation = Quaternion.identity;
				gObj.transform.localRotation = Quaternion.identity;
				gObj.transform.eulerAngles = new Vector3(0,0,0);
				
				gObj.transform.parent = ship.transform;
				gObj.transform.position = pos2+new Vector3(0,-0.5f,0);
				gObj.layer =12;
				
				gObj.tag="chest";
			}
		}
	}
	
	/// <summary>
	/// Parents a new tile to the ship root. It sets layer 15 unless the tile is on layer 10, then
	/// layer 12 for ladder sprites whatever came before. It marks the tile's ShipItemData as team 2
	/// and records it in ITEMS for removal on the next CreateShip, so every tile passed here must
	/// carry ShipItemData.
	/// </summary>
	private void ProcessTile(GameObject TILE, GameObject ob, int sprite, Vector3 pos)
	{
		TILE.transform.parent = ob.transform;
		if(TILE.layer!=10)
		{
			TILE.layer = 15;
		}
		
		if(Engine.instance.Tiles[sprite].LADDER)
		{
			TILE.layer = 12;
		}
		
		ShipItemData script = TILE.GetComponent<ShipItemData>();
		
		script.team = 2;
		
		// Side tiles (5 and its faction variants) turn 180° about world Y when a blocking tile
		// lies one column to the right. Because the hull loop builds x downward, that holds for
		// the left end, whose neighbours already exist.
		if(sprite==5 || sprite==71 || sprite==73 || sprite==75 || sprite==77)
		{
			if(HasBlockTileOnSpot(ob,pos+new Vector3(1,0,0)))
			{
				TILE.transform.Rotate(new Vector3(0, 1), 180, Space.World);
			}
		}
		
		ITEMS.Add(script);
	}
	
	/// <summary>
	/// Looks for direct children named x_y_i for depths i from -5 to 4, using float ToString for x
	/// and y (for example "3_-5_2"); newPosition.z is ignored. Returns true only if such a child
	/// has AnimateTiledTexture and a non-trigger collider.
	/// </summary>
	internal  bool HasBlockTileOnSpot(GameObject ob2, Vector3 newPosition)
	{
		for (int i = -5; i < 5; i++)
		{
			Transform tile = ob2.transform.Find(newPosition.x.ToString()+"_"+newPosition.y.ToString()+"_"+i.ToString());
			
			if ( tile!=null && tile.GetComponent<AnimateTiledTexture>() != null && tile.collider!=null && !tile.collider.isTrigger)
			{
				return true;
			}
		}
		
		return false;
	}
}

/// <summary>
/// An Inspector-editable entry; CreateShip uses only Prefab, from the first entry.
/// </summary>
[System.Serializable]
public class ShipLibraryItem
{
	public string TAG;
	public int boss=-1;
	public GameObject Prefab;
	public int rank;
}
