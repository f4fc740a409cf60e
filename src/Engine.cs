/*
 * Engine is the scene-wide singleton that holds prefabs, layer masks, UI panels, tile templates
 * and effect lists, and runs the per-frame player input. Each Update first casts the mouse ray and
 * handles camera keys and radial commands. It then runs the ship editor, positions hover overlays
 * for the ship item under the cursor, refreshes the shop activator list at most once a second, and
 * finally drags or drops a tactical order marker. Ship tiles are children of OurShip named "x_y_z"
 * from their rounded position, and every spot query finds them by rebuilding that name across a
 * window of z values. Placing, removing and rotating tiles keeps the tile inventory, the
 * pathfinding graph and the AllowedAreas build markers in step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.CodeDom;
using System.Linq;

public class Engine : MonoBehaviour
{
    /// <summary>
    /// Created in Start; nothing else in this class reads it.
    /// </summary>
    internal FriendSystem FRIEND;
    public ParticleSystem SailParticle;

    public GameObject prefab_WalkableTop;
    public Material rope_material;
    public GameObject SAILPREFAB;
    internal GameObject SailButton;
    public LayerMask piratelayermask;
    public LayerMask blocklayermask;
    public LayerMask villagelayermask;
    public LayerMask saillayermask;
    public LayerMask blockandvillagemask;
    public LayerMask destroymask;

    public GameObject HITZONE;

    public CC_PhotoFilter MAINCAMERA_PHOTOFILTER;
    public TweenPosition CAMERA_HOLDER;
    internal Vector3 old_camera_holder_pos;

    /// <summary>
    /// Assigned in Start, so anything reading Engine.instance before this component's Start has run
    /// gets null. Members below mostly go through instance, which is this same object once Start
    /// has run.
    /// </summary>
    public static Engine instance;
    public TextLibrary LIBRARY;
    public GameObject OurShip;
    internal ShipData OurShipDATA;
    public GameObject MAP;
    public GameObject MAP_LINUX;
    public Texture2D MAP_LINUX_TEX;
    public Equips Equips;

    public Material TileMaterial;
    public Material TileMaterialNonBlock;

    public GameObject PaintTile;
    public GameObject TilePrefab;
    public GameObject BloodCube;
    public GameObject DamageText;
    public GameObject MessageText;
    public GameObject MessageText2;

    public GameObject Graple;
    public GameObject Coin;
    public GameObject Emblem;

    public GameObject AllowArea;
    public List<GameObject> InnerShopActons;


    public List<string> ClassNames = new List<string>();
    public List<int> TavernClass = new List<int>();
    public List<TemplateSkills> SKILLS = new List<TemplateSkills>();
    internal List<GameObject> DroppedItems = new List<GameObject>();
    internal List<float> DroppedItemsCD = new List<float>();
    internal List<Grapple> Grapples = new List<Grapple>();

    public List<Effects> HitEffects = new List<Effects>();
    public List<Effects> DeathEffects = new List<Effects>();
    public List<Effects> BloodEffects = new List<Effects>();
    public List<Effects> OtherEffects = new List<Effects>();
    public List<Effects> Guts = new List<Effects>();
    public List<GameObject> Cannons = new List<GameObject>();
    public List<GameObject> RandomPrefabs = new List<GameObject>();
    /// <summary>
    /// Tile templates indexed by tile index. ShipItemData.TILE_INDEX and the builder brush
    /// tile_index both index into this list, and index 0 serves as the "nothing selected" brush.
    /// </summary>
    public List<Tile> Tiles = new List<Tile>();
    public List<PirateTemplate> Pirates = new List<PirateTemplate>();
    public List<string> Abilities = new List<string>();
    public List<GameObject> RangedBullets = new List<GameObject>();


    public UIPanel BarrelOverlay;
    public UIPanel CannonGunOverlay;
    public UIPanel CharOverlay;
    public UIPanel CharOverlay2;
    public UIPanel HullOverlay;
    public UIPanel FoodOverlay;
    public UIPanel CannonOverlay;
    public UIPanel ShopOverlay;
    public UIPanel MapOverlay;
    public UIPanel RadialOverlay;
    public UIPanel ShipBuildTooltipOverlay;

    public UIPanel CharSheet;
    public UILabel InfoLabelCharSheet;

    public Camera NGUICamera;
    public UICamera UICAMERA;

    public Camera MainCamera;
    public Camera MainCameraSail;
    public Camera PauseCamera;
    public TweenPosition MainCameraTweener;

    /// <summary>
    /// Current builder brush, an index into Tiles. It is reset to 0 when the build menu closes,
    /// when the inventory stack for the brush runs out, or when a right click removes nothing.
    /// </summary>
    internal int tile_index = 0;
    /// <summary>
    /// World point under the cursor. MouseController stores it with z flattened to 0; ShipBuilder
    /// later in the same frame overwrites it with the full hit point while the build menu is open.
    /// </summary>
    internal Vector3 mouseposition;
    /// <summary>
    /// Position passed to the most recent ConstructTile call.
    /// </summary>
    internal Vector3 lastps;
    /// <summary>
    /// Marker object being dragged for a tactical order; non-null only from SelectTacticalCommand
    /// until the mouse button is released.
    /// </summary>
    private GameObject tacticalcurrent;
    /// <summary>
    /// Crew index parsed from the name of the button that started the tactical drag.
    /// </summary>
    private int tactical_id;
    /// <summary>
    /// Time after which ShopActions next rebuilds shop_activators.
    /// </summary>
    private float shop_del;

    /// <summary>
    /// Index into OurShipDATA.Crew of the selected pirate; -1 means none is selected and blocks the
    /// immediate radial commands.
    /// </summary>
    internal int selected_pirate = -1;
    internal float max_skillpoints = 500;
    /// <summary>
    /// Rebuilt from scratch once a second by ShopActions, so entries can be up to a second old when
    /// Opens counts them.
    /// </summary>
    internal List<ShopActivator> shop_activators = new List<ShopActivator>();

    /// <summary>
    /// Object hit by the mouse ray this frame. It is cleared at the start of MouseController and
    /// stays null when the ray hits nothing, which hides every hover overlay.
    /// </summary>
    internal GameObject collidedobject;
    internal bool DEPTH = true;
    /// <summary>
    /// One shared material per tile index, each named with its index as a string so GetMaterial can
    /// find it again.
    /// </summary>
    private List<Material> instancedMaterials = new List<Material>();



    /// <summary>
    /// Scales the object named "SHOP.POINT" down to a thousandth, builds the ship data reference
    /// and sets the fixed starting camera tilt and zoom. GameObject.Find returns null when no such
    /// object exists, so that first line needs the object in the scene.
    /// </summary>
    private void Start()
    {
        GameObject.Find("SHOP.POINT").transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        FRIEND = new FriendSystem();
        OurShipDATA = OurShip.GetComponentInChildren<ShipData>();
        // instance is set after OurShipDATA, so by the time other code can reach Engine.instance
        // the ship data reference is already filled.
        instance = this;
        MainCamera.transform.eulerAngles = new Vector3(0, 359, 339);
        MainCamera.orthographicSize = 7;
        InitExtraContent();
    }

    private void InitExtraContent()
    {

    }
    /// <summary>
    /// Name-edit callback. An empty string leaves the current name unchanged; any other value
    /// replaces the name of the crew member at PauseMenu.instance.lastindex.
    /// </summary>
    private void OnChangeName(string pirate)
    {
        if (pirate != string.Empty)
        {
            instance.OurShipDATA.Crew[PauseMenu.instance.lastindex].name = pirate;
        }
    }

    /// <summary>
    /// Call order matters: MouseController fills mouseposition and collidedobject first,
    /// ShipBuilder may then replace mouseposition with the unflattened hit, and
    /// ShipItemInfoController reads both afterwards.
    /// </summary>
    private void Update()
    {

        MouseController();
        ShipBuilder();
        ShipItemInfoController();
        ShopActions();

        // While the left button is held the marker follows the cursor at z -10. On the first frame
        // the button is up, MoveTactical issues the order for the stored crew index and the marker
        // reference is dropped.
        if (tacticalcurrent != null && Input.GetMouseButton(0))
        {
            tacticalcurrent.transform.position = new Vector3(mouseposition.x, mouseposition.y, -10);

        }
        else
        {
            if (tacticalcurrent != null)
                MoveTactical(tactical_id);

            tacticalcurrent = null;
        }
    }

    /// <summary>
    /// Turns a dropped tactical marker into an order for crew member tac. If the cursor is within 1
    /// unit in x and 2 in y of a crew member whose TEAM is 2, that member becomes the target and
    /// the method returns. Otherwise it finds a standable point below the cursor, nudges it onto a
    /// walkable pathfinding node and sends the unit there.
    /// </summary>
    private void MoveTactical(int tac)
    {
        // Clears the talk target before either branch so a new order always cancels a
        // conversation.
        instance.OurShipDATA.Crew[tac].STATS.talk_target = -1;
        for (int i = 0; i < instance.OurShipDATA.Crew.size; i++)
        {
            if (instance.OurShipDATA.Crew[i].STATS.TEAM == 2)
            {
                if (Mathf.Abs(instance.OurShipDATA.Crew[i].prefab.transform.position.x - mouseposition.x) < 1)
                    if (Mathf.Abs(instance.OurShipDATA.Crew[i].prefab.transform.position.y - mouseposition.y) < 2)
                    {
                        // An attack order sets a 5 second grace period but zeroes dontattack, so
                        // the unit may strike at once.
                        instance.OurShipDATA.Crew[tac].graceperiod = Time.time + 5;
                        instance.OurShipDATA.Crew[tac].dontattack = 0;
                        instance.OurShipDATA.Crew[tac].path = null;
                        instance.OurShipDATA.Crew[tac].STATS.TARGET = null;
                        instance.OurShipDATA.Crew[tac].STATS.TARGET = instance.OurShipDATA.Crew[i];
                        tacticalcurrent.transform.position = instance.OurShipDATA.Crew[i].prefab.transform.position;
                        instance.OtherEffect(instance.OurShipDATA.Crew[i].prefab.transform.position + new Vector3(0, 0, -10), 56);
                        return;
                    }
            }
        }
        Vector3 newp = new Vector3(mouseposition.x, mouseposition.y, 0);
        RaycastHit hit2;
        // Casts down from half a unit above the cursor, trying village colliders first and block
        // colliders second, and lifts the point 1 unit above the surface hit. For example, with
        // the cursor at y 3.2 and a floor hit at y 1, newp.y becomes 2. If neither ray hits, the
        // cursor point is used as it is.
        if (Physics.Raycast(newp + new Vector3(0, 0.5f, 0), -Vector3.up, out hit2, 200.0f, instance.villagelayermask))
        {
            newp = hit2.point + new Vector3(0, 1f, 0);
        }
        else
            if (Physics.Raycast(newp + new Vector3(0, 0.5f, 0), -Vector3.up, out hit2, 200.0f, instance.blocklayermask))
            {
                newp = hit2.point + new Vector3(0, 1f, 0);
            }

        // Forces z back to 0 because the raycast hit point may carry the collider's depth.
        newp = new Vector3(newp.x, newp.y, 0);

        // Tries vertical offsets i/4 for i from -5 to 4, that is -1.25 up to +1.0 in steps of
        // 0.25, and keeps the first offset whose nearest node is walkable. Because the search
        // starts from the bottom, the lowest walkable offset wins. A unit that is TakingDamage
        // skips every adjustment and keeps the raw point.
        for (var i = -5; i < 5; i++)
        {

            if (AstarPath.active.GetNearest(newp + new Vector3(0, i / 4f, 0)).node.walkable == true && instance.OurShipDATA.Crew[tac].STATS.TakingDamage == false)
            {
                newp += new Vector3(0, i / 4f, 0);
                break;
            }
        }
        // A move order sets both the grace period and dontattack 10 seconds ahead, so the unit
        // walks without stopping to fight.
        instance.OurShipDATA.Crew[tac].graceperiod = Time.time + 10;
        instance.OurShipDATA.Crew[tac].dontattack = Time.time + 10;
        instance.OurShipDATA.Crew[tac].path = null;
        instance.OurShipDATA.Crew[tac].STATS.TARGET = null;
        instance.OurShipDATA.Crew[tac].GOTO(newp);
        // The same point is also passed to the radial controller's grapple command together with
        // the crew index.
        instance.RadialOverlay.GetComponent<RadialController>().COMMAND_GRAPPLE(newp, tac);


        tacticalcurrent.transform.position = newp;
        instance.OtherEffect(newp + new Vector3(0, 0, -10), 56);
    }
    /// <summary>
    /// The caller's name must start with a numeric crew index before its first underscore, such as
    /// "3_move"; otherwise int.Parse throws. The spawned marker comes from OtherEffects index 55,
    /// and Update then drags it.
    /// </summary>
    private void SelectTacticalCommand(Transform caller)
    {
        tactical_id = int.Parse(caller.name.Split('_')[0]);
        tacticalcurrent = Instantiate(instance.OtherEffects[55].Effect, new Vector3(mouseposition.x, mouseposition.y, -10), Quaternion.identity) as GameObject;
    }

    /// <summary>
    /// Picks a link by the caller transform's name, opens it in the browser and logs a matching
    /// design analytics event. A name matching none of the three cases does nothing.
    /// </summary>
    public void socialmedia(Transform soc)
    {
        if (soc.transform.name == "twitter")
        {
            Application.OpenURL("https://twitter.com/ExampleStudio");
            GA.API.Design.NewEvent("SOCIAL:TWITTER");
        }
        else if (soc.transform.name == "fb")
        {
            Application.OpenURL("https://www.facebook.com/ExampleStudio");
            GA.API.Design.NewEvent("SOCIAL:FACEBOOK");
        }
        else if (soc.transform.name == "iki")
        {
            Application.OpenURL("http://studio-wiki.example/wiki/Main_Page");
            GA.API.Design.NewEvent("SOCIAL:IKI");
        }

    }

    /// <summary>
    /// Counts activators whose open flag is set. It reads the list ShopActions rebuilds once a
    /// second, so the count can lag behind a shop that has just opened or closed.
    /// </summary>
    public int Opens()
    {
        int r = 0;
        for (int i = 0; i < instance.shop_activators.Count; i++)
        {
            if (instance.shop_activators[i].open == true)
                r++;
        }
        return r;
    }

    /// <summary>
    /// Rebuilds the activator list from every object tagged "shop_action", at most once per second,
    /// to avoid a scene-wide tag search each frame. An object with the tag but no ShopActivator
    /// adds a null entry.
    /// </summary>
    private void ShopActions()
    {

        if (shop_del < Time.time)
        {
            GameObject[] g = GameObject.FindGameObjectsWithTag("shop_action");
            shop_activators.Clear();
            for (int i = 0; i < g.Length; i++)
            {
                shop_activators.Add(g[i].GetComponent<ShopActivator>());
            }

            shop_del = Time.time + 1;
        }


    }

    /// <summary>
    /// Shows hover overlays for the ship item currently under the mouse. It matches collidedobject
    /// against OurShipDATA.ShipItems, fills the bars and labels of each overlay that applies, and
    /// places them beside the cursor. Any overlay that did not apply this frame is parked at
    /// 1000,1000,1000 so it leaves the view.
    /// </summary>
    private void ShipItemInfoController()
    {
        if (OurShipDATA == null)
        {
            return;
        }

        bool foundhull = false;
        bool foundfood = false;
        bool foundcannon = false;
        bool foundGun = false;
        bool foundBarrel = false;

        for (var i2 = -3; i2 < 3; i2++)
        {
            Vector3 newPosition = new Vector3(mouseposition.x, mouseposition.y, 0);
            newPosition.x = Mathf.Round(newPosition.x / 1) * 1;
            newPosition.y = Mathf.Round(newPosition.y / 1) * 1;
            newPosition.z = Mathf.Round(newPosition.z / 1) * 1 + i2;
            string finalp = newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + newPosition.z.ToString();


            // Returning here also skips the parking block at the end, so the overlays stay
            // wherever they were last placed.
            if (OurShipDATA.ShipItems == null)
                return;

            for (var i = 0; i < OurShipDATA.ShipItems.Length; i++)
            {
                if (OurShipDATA.ShipItems[i] != null)
                    if (OurShipDATA.ShipItems[i].gameObject == collidedobject)
                    {

                        // The hull bar appears only for solid items (non-trigger colliders) that
                        // still have HP above 0.
                        if (OurShipDATA.ShipItems[i].collider != null)
                            if (OurShipDATA.ShipItems[i].collider.isTrigger == false)
                                if (OurShipDATA.ShipItems[i].HP > 0)
                                {


                                    var over = HullOverlay.GetComponent<Overlay>();

                                    // The bar width is the HP fraction times 2.5, plus a tiny term
                                    // so the scale never becomes exactly zero.
                                    float ffa = ((OurShipDATA.ShipItems[i].HP / OurShipDATA.ShipItems[i].MAXHP) * 2.5f) + 0.0001f;
                                    over.Life.transform.localScale = new Vector3(ffa, over.Life.transform.localScale.y, over.Life.transform.localScale.z);
                                    // Overlays sit 4 units right of the cursor, and one unit lower
                                    // when the character overlay is showing so the two do not
                                    // overlap. z -190 puts them in front of the scene.
                                    if (instance.CharOverlay.enabled == false)
                                    {
                                        HullOverlay.transform.position = mouseposition + new Vector3(4, -0.5f, -190);
                                    }
                                    else
                                    {
                                        HullOverlay.transform.position = mouseposition + new Vector3(4, -1.5f, -190);
                                    }
                                    foundhull = true;
                                }

                        // For items with cannon slots, the tile's CANNON flag chooses the overlay:
                        // without it a fill bar shows loaded versus maximum slots, and with it the
                        // gun overlay shows YES or NO.
                        if (OurShipDATA.ShipItems[i].CANNONS_MAX > 0)
                            if (instance.Tiles[OurShipDATA.ShipItems[i].TILE_INDEX].CANNON == false)
                            {

                                var over = CannonOverlay.GetComponent<Overlay>();

                                // The float cast keeps the division fractional. For example, 2 of
                                // 4 slots gives 0.5 * 2.5 + 0.01 = 1.26.
                                float ffa = ((OurShipDATA.ShipItems[i].CANNONS / (float)OurShipDATA.ShipItems[i].CANNONS_MAX) * 2.5f) + 0.01f;
                                over.Life.transform.localScale = new Vector3(ffa, over.Life.transform.localScale.y, over.Life.transform.localScale.z);
                                if (instance.CharOverlay.enabled == false)
                                {
                                    CannonOverlay.transform.position = mouseposition + new Vector3(4, -0.5f, -190);
                                }
                                else
                                {
                                    CannonOverlay.transform.position = mouseposition + new Vector3(4, -1.5f, -190);
                                }
                                foundcannon = true;
                            }

                        if (OurShipDATA.ShipItems[i].CANNONS_MAX > 0)
                            if (instance.Tiles[OurShipDATA.ShipItems[i].TILE_INDEX].CANNON == true)
                            {

                                var over = CannonGunOverlay.GetComponent<Overlay>();




                                if (OurShipDATA.ShipItems[i].CANNONS > 0)
                                    over.Nimi.text = "YES";
                                else
                                    over.Nimi.text = "NO";

                                if (instance.CharOverlay.enabled == false)
                                {
                                    CannonGunOverlay.transform.position = mouseposition + new Vector3(4, -0.5f, -190);
                                }
                                else
                                {
                                    CannonGunOverlay.transform.position = mouseposition + new Vector3(4, -1.5f, -190);
                                }
                                foundGun = true;
                            }

                        // Food items other than barrels show their FOOD fraction on the Life bar
                        // and HP over FOODMAX on the Hunger bar, with the raw FOOD value as text.
                        if (OurShipDATA.ShipItems[i].FOODMAX > 0)
                            if (instance.Tiles[OurShipDATA.ShipItems[i].TILE_INDEX].BARREL == false)
                            {

                                var over = FoodOverlay.GetComponent<Overlay>();

                                float ffa = ((OurShipDATA.ShipItems[i].FOOD / OurShipDATA.ShipItems[i].FOODMAX) * 2.5f) + 0.0001f;
                                over.Life.transform.localScale = new Vector3(ffa, over.Life.transform.localScale.y, over.Life.transform.localScale.z);
                                ffa = ((OurShipDATA.ShipItems[i].HP / OurShipDATA.ShipItems[i].FOODMAX) * 2.5f) + 0.0001f;
                                over.Hunger.transform.localScale = new Vector3(ffa, over.Hunger.transform.localScale.y, over.Hunger.transform.localScale.z);
                                over.Nimi.text = OurShipDATA.ShipItems[i].FOOD.ToString();

                                if (instance.CharOverlay.enabled == false)
                                {
                                    FoodOverlay.transform.position = mouseposition + new Vector3(4, -0.5f, -190);
                                }
                                else
                                {
                                    FoodOverlay.transform.position = mouseposition + new Vector3(4, -1.5f, -190);
                                }
                                foundfood = true;
                            }



                        // Barrels show fill on the Life bar, forced to 0 when empty, and HP over
                        // FOODMAX on the Morale bar. FOODSTOCK holds the tile index of the stored
                        // food, set when food is poured in ShipBuilder, so its template name
                        // labels the contents; 0 is shown as empty.
                        if (instance.Tiles[OurShipDATA.ShipItems[i].TILE_INDEX].BARREL == true)
                        {
                            var over = BarrelOverlay.GetComponent<Overlay>();
                            float ffa = ((OurShipDATA.ShipItems[i].FOOD / OurShipDATA.ShipItems[i].FOODMAX) * 2.5f) + 0.0001f;
                            if (OurShipDATA.ShipItems[i].FOOD <= 0)
                                ffa = 0;

                            over.Life.transform.localScale = new Vector3(ffa, over.Life.transform.localScale.y, over.Life.transform.localScale.z);
                            ffa = ((OurShipDATA.ShipItems[i].HP / OurShipDATA.ShipItems[i].FOODMAX) * 2.5f) + 0.0001f;
                            over.Morale.transform.localScale = new Vector3(ffa, over.Morale.transform.localScale.y, over.Morale.transform.localScale.z);
                            over.Nimi.text = ((int)OurShipDATA.ShipItems[i].FOOD).ToString();
                            // The bracketed hex code and [-] are NGUI colour markup that tints
                            // only the leading word.
                            if (OurShipDATA.ShipItems[i].FOODSTOCK > 0)
                                over.GetComponentInChildren<UILabel>().text = "[FFFFCC]CONTAINS[-] " + instance.Tiles[(int)OurShipDATA.ShipItems[i].FOODSTOCK].NAME.ToUpper();
                            else
                                over.GetComponentInChildren<UILabel>().text = "[FFFFCC]EMPTY[-]";


                            if (instance.CharOverlay.enabled == false)
                            {
                                BarrelOverlay.transform.position = mouseposition + new Vector3(4, -0.5f, -190);
                            }
                            else
                            {
                                BarrelOverlay.transform.position = mouseposition + new Vector3(4, -1.5f, -190);
                            }
                            foundBarrel = true;
                        }
                    }
            }
        }

        // Parks each overlay that found no matching item this frame.
        if (foundcannon == false)
        {
            CannonOverlay.transform.position = new Vector3(1000, 1000, 1000);
        }
        if (foundhull == false)
        {
            HullOverlay.transform.position = new Vector3(1000, 1000, 1000);
        }
        if (foundfood == false)
        {
            FoodOverlay.transform.position = new Vector3(1000, 1000, 1000);
        }

        if (foundGun == false)
        {
            CannonGunOverlay.transform.position = new Vector3(1000, 1000, 1000);
        }


        if (foundBarrel == false)
        {
            BarrelOverlay.transform.position = new Vector3(1000, 1000, 1000);
        }
    }

    /// <summary>
    /// Stores the second underscore-separated part of the caller's name, so "command_move" selects
    /// "move". A name with no underscore throws IndexOutOfRange. MouseController consumes and
    /// clears this value.
    /// </summary>
    internal void SelectGeneralCommand(Transform caller)
    {
        var name = caller.gameObject.name.Split('_');
        selected_command = name[1];
    }

    internal string selected_command = string.Empty;


    public float dampTime = 0.15f;
    /// <summary>
    /// Target local position for CAMERA_HOLDER. Vector3.zero is the "no pending pan" value, so a
    /// pan can never aim at exactly the origin.
    /// </summary>
    internal Vector3 point = Vector3.zero;
    /// <summary>
    /// Velocity state that SmoothDamp carries between frames.
    /// </summary>
    private Vector3 velocity = Vector3.zero;

    internal bool dragging = false;
    internal float pressed;
    /// <summary>
    /// Time before which another radial command action is refused.
    /// </summary>
    private float raddelay;
    /// <summary>
    /// Half-scale copy of the selected command button that follows the cursor while a move or
    /// attack command is being dragged.
    /// </summary>
    internal GameObject commandpre;

    internal Vector3 oldmousepos;

    internal Vector3 olddragposcamera;
    /// <summary>
    /// Does nothing when the mouse ray hits no collider, leaving mouseposition at its last value
    /// and ignoring the camera keys for that frame. Radial commands run only outside the simulation
    /// menu and once the screen fader is fully clear.
    /// </summary>
    private void MouseController()
    {
        collidedobject = null;
        Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity))
        {
            mouseposition = new Vector3(hit.point.x, hit.point.y, 0);
            if (!Simulation.instance.menu)
                if (STATE.instance.FaderTweener.alpha == 0)
                {
                    // With the left button held, "move" and "attack" create a preview clone of the
                    // scene object "command_<name>", at most once per second. They keep it at the
                    // cursor and act only on release. Every other command acts on press, and its
                    // selection is cleared whether or not it was carried out.
                    if (selected_command != string.Empty && Input.GetMouseButton(0))
                        {
                            if (selected_command == "move")
                            {
                                if (commandpre == null && raddelay < Time.time)
                                {
                                    raddelay = Time.time + 1;
                                    GameObject go = Instantiate(GameObject.Find("command_" + selected_command).gameObject) as GameObject;
                                    // The clone's collider and scale tween are turned off so it
                                    // cannot catch the mouse ray or animate while it follows the
                                    // cursor.
                                    go.collider.enabled = false;
                                    go.GetComponent<TweenScale>().enabled = false;
                                    go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                                    commandpre = go;
                                }
                                else
                                    if (commandpre != null)
                                    {
                                        commandpre.transform.position = instance.mouseposition + new Vector3(0, 0, -17);
                                    }
                            }
                            else
                                if (selected_command == "attack")
                                {
                                    if (commandpre == null && raddelay < Time.time)
                                    {
                                        raddelay = Time.time + 1;
                                        GameObject go = Instantiate(GameObject.Find("command_" + selected_command).gameObject) as GameObject;
                                        go.collider.enabled = false;
                                        go.GetComponent<TweenScale>().enabled = false;
                                        go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                                        commandpre = go;
                                    }
                                    else
                                        if (commandpre != null)
                                        {
                                            commandpre.transform.position = instance.mouseposition + new Vector3(0, 0, -17);
                                        }
                                }
                                else
                                {
                                    // A leftover preview from an earlier drag is removed here with
                                    // the effect at OtherEffects index 18.
                                    if (commandpre != null)
                                    {
                                        OtherEffect(mouseposition + new Vector3(0, 0, -17), 18);
                                        Destroy(commandpre);
                                        commandpre = null;
                                    }
                                    // Immediate commands are throttled to one every half second
                                    // and need a selected pirate. The click sound's pitch varies
                                    // between 0.8 and 1.2.
                                    if (raddelay < Time.time)
                                        if (instance.selected_pirate != -1)
                                        {
                                            raddelay = Time.time + 0.5f;
                                            SFX.instance.PlaySound2("click", false, Vector3.zero, Random.Range(0.8f, 1.2f));

                                            var pirate = instance.OurShipDATA.Crew[instance.selected_pirate];

                                            // "interact" tries both the chest opening and the
                                            // general interaction at the selected pirate's
                                            // position.
                                            if (selected_command == "interact")
                                                if (pirate != null)
                                                {
                                                    IslandGenerator.instance.OpenChest(pirate.prefab.transform.position);
                                                    IslandGenerator.instance.Interact(pirate.prefab.transform.position);
                                                }
                                            if (selected_command == "plunder")
                                            {
                                                instance.RadialOverlay.GetComponent<RadialController>().COMMAND_PLUNDER();
                                            }
                                            if (selected_command == "capture")
                                            {
                                                instance.RadialOverlay.GetComponent<RadialController>().COMMAND_CAPTURE();
                                            }




                                        }


                                    selected_command = string.Empty;
                                }
                        }
                        else
                            if (commandpre != null)
                            {
                                OtherEffect(mouseposition + new Vector3(0, 0, -17), 18);
                                Destroy(commandpre);
                                commandpre = null;
                                if (selected_command == "move")
                                {
                                    instance.RadialOverlay.GetComponent<RadialController>().COMMAND_GRAPPLE(instance.mouseposition, -1);
                                    instance.RadialOverlay.GetComponent<RadialController>().COMMAND_MOVE(instance.mouseposition);
                                }
                                if (selected_command == "attack")
                                {
                                    instance.RadialOverlay.GetComponent<RadialController>().COMMAND_ATTACK();
                                }

                                selected_command = string.Empty;
                            }
                }


            // Set after the command handling, so collidedobject is valid for
            // ShipItemInfoController later in this Update.
            collidedobject = hit.collider.gameObject;


            // Keyboard camera control is skipped while the island generator menu is open or an
            // NGUI input field has focus.
            if (!IslandGenerator.instance.menu)
                if (!UICamera.inputHasFocus)
                {
                    // Each frame, Q moves zoom 20% of the way toward size 6 and camera y toward
                    // -3.5, and E moves them toward size 12 and y 0. For example, size 12 with Q
                    // held becomes 11.2, then 10.56.
                    if (Input.GetKey(KeyCode.Q))
                    {
                        instance.MainCamera.orthographicSize = Mathf.Lerp(instance.MainCamera.orthographicSize, 6, 0.2f);
                        instance.MainCamera.transform.position = Vector3.Lerp(instance.MainCamera.transform.position, new Vector3(instance.MainCamera.transform.position.x, -3.5f, instance.MainCamera.transform.position.z), 0.2f);
                    }
                    else if (Input.GetKey(KeyCode.E))
                    {
                        instance.MainCamera.orthographicSize = Mathf.Lerp(instance.MainCamera.orthographicSize, 12f, 0.2f);
                        instance.MainCamera.transform.position = Vector3.Lerp(instance.MainCamera.transform.position, new Vector3(instance.MainCamera.transform.position.x, 0, instance.MainCamera.transform.position.z), 0.2f);
                    }
                    // Each frame a pan key is held, the target moves 1500 local units. The first
                    // press starts from the holder's current local position because point is still
                    // zero.
                    float cameraadd = 1500;

                    if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
                    {
                        if (point != Vector3.zero)
                            point = point + new Vector3(cameraadd, 0, 0);
                        else
                            point = CAMERA_HOLDER.transform.localPosition + new Vector3(cameraadd, 0, 0);

                    }
                    else
                        if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
                        {
                            if (point != Vector3.zero)
                                point = point - new Vector3(cameraadd, 0, 0);
                            else
                                point = CAMERA_HOLDER.transform.localPosition - new Vector3(cameraadd, 0, 0);
                        }
                        else
                        {
                            dragging = false;
                        }
                }

            // While paused, the holder jumps to the target and the target is cleared. Otherwise
            // SmoothDamp eases toward it with a 0.05 second smooth time, and the target stays set
            // so the holder keeps closing in on later frames.
            if (point != Vector3.zero)
            {
                var newp = point;
                if (Simulation.instance.pause)
                {
                    CAMERA_HOLDER.transform.localPosition = newp;
                    point = Vector3.zero;
                }
                else
                    CAMERA_HOLDER.transform.localPosition = Vector3.SmoothDamp(CAMERA_HOLDER.transform.localPosition, newp, ref velocity, 0.05f);
            }
        }
    }


    /// <summary>
    /// Destroys every build marker and empties the list. It has to run before SetAllowedAreas,
    /// which only appends markers.
    /// </summary>
    public void ClearAllowedAreas()
    {

        for (int i = 0; i < AllowedAreas.Count; i++)
        {
            Destroy(AllowedAreas[i]);
        }
        AllowedAreas.Clear();
    }

    /// <summary>
    /// Build markers for the ship editor; AllowBuildHere accepts a click only where one of these
    /// sits.
    /// </summary>
    internal List<GameObject> AllowedAreas = new List<GameObject>();
    /// <summary>
    /// Rebuilds OurShipDATA.ShipItems from the ship's children, then places markers next to each
    /// tile that has no food and is neither crap nor web. A tile gets markers above and below if
    /// its template has EDITOR_TOPS, and left and right if it has EDITOR_SIDES. Neighbouring tiles
    /// can produce duplicate markers at one spot; AllowBuildHere only tests presence, so duplicates
    /// change nothing.
    /// </summary>
    public void SetAllowedAreas()
    {
        // The info label is hidden first and shown again below only when the ship has no
        // qualifying tiles.
        PauseMenu.instance.SHIPBUILD_INFOLABEL.transform.parent.transform.position = new Vector3(1000, 1000, 1000);
        instance.OurShipDATA.ShipItems = instance.OurShipDATA.GetComponentsInChildren<ShipItemData>();
        GameObject l = null;
        int free_tiles = 0;
        for (int i = 0; i < instance.OurShipDATA.ShipItems.Length; i++)
        {
            if (instance.OurShipDATA.ShipItems[i] != null)
                if (instance.Tiles[instance.OurShipDATA.ShipItems[i].TILE_INDEX].FOOD == 0)
                    if (instance.Tiles[instance.OurShipDATA.ShipItems[i].TILE_INDEX].CRAP == false)
                        if (instance.Tiles[instance.OurShipDATA.ShipItems[i].TILE_INDEX].WEB == false)
                        {
                            free_tiles++;

                            Vector3 newPosition = instance.OurShipDATA.ShipItems[i].ORIGINAL_POS;
                            int tile_index = instance.OurShipDATA.ShipItems[i].TILE_INDEX;

                            if (instance.Tiles[tile_index].EDITOR_TOPS)
                            {
                                l = Instantiate(AllowArea) as GameObject;
                                l.transform.localPosition = new Vector3(newPosition.x, newPosition.y - 1, 11);
                                AllowedAreas.Add(l);

                                l = Instantiate(AllowArea) as GameObject;
                                l.transform.localPosition = new Vector3(newPosition.x, newPosition.y + 1, 11);
                                AllowedAreas.Add(l);
                            }
                            if (instance.Tiles[tile_index].EDITOR_SIDES)
                            {
                                l = Instantiate(AllowArea) as GameObject;
                                l.transform.localPosition = new Vector3(newPosition.x - 1, newPosition.y, 11);
                                AllowedAreas.Add(l);

                                l = Instantiate(AllowArea) as GameObject;
                                l.transform.localPosition = new Vector3(newPosition.x + 1, newPosition.y, 11);
                                AllowedAreas.Add(l);
                            }
                        }
        }

        // An empty ship gets one starting marker at (-17, -7), with the info label moved there in
        // front at z -60.
        if (free_tiles == 0)
        {
            l = Instantiate(AllowArea) as GameObject;
            l.transform.localPosition = new Vector3(-17, -7, 11);
            AllowedAreas.Add(l);
            PauseMenu.instance.SHIPBUILD_INFOLABEL.transform.parent.transform.position = new Vector3(l.transform.localPosition.x, l.transform.localPosition.y, -60);
        }

        // Removes markers with x above -13, which limits building to that column and to the left.
        // For example, a marker at x -12 is removed and one at -13 stays. The i-- keeps the loop
        // index in step after RemoveAt shifts the list.
        for (int i = 0; i < AllowedAreas.Count; i++)
        {
            if (AllowedAreas[i].transform.localPosition.x > -13)
            {
                Destroy(AllowedAreas[i]);
                AllowedAreas.RemoveAt(i);
                i--;
            }
        }



    }

    /// <summary>
    /// Matches markers by truncated integer coordinates. Build positions are rounded to whole units
    /// before this call, so a click at (-15, 2) matches a marker placed at (-15, 2).
    /// </summary>
    private bool AllowBuildHere(int x, int y)
    {
        for (int i = 0; i < AllowedAreas.Count; i++)
        {
            if ((int)AllowedAreas[i].transform.localPosition.x == x)
            {
                if ((int)AllowedAreas[i].transform.localPosition.y == y)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Number of ShipItemData children seen at the last marker rebuild in ShipBuilder.
    /// </summary>
    int last = 0;
    /// <summary>
    /// Runs the ship editor only on the "SHIP SYSTEM" pause-menu page while the simulation is
    /// paused; otherwise it hides the brush preview and resets the brush to 0. Left clicks with a
    /// brush place or fill tiles, left clicks on an occupied spot rotate, and right clicks remove.
    /// </summary>
    private void ShipBuilder()
    {
        if (PauseMenu.instance.menu != "SHIP SYSTEM" || !Simulation.instance.pause)
        {
            PaintTile.transform.position = new Vector3(10000, 10000, 10000);
            if (tile_index != 0)
            {
                tile_index = 0;
                PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
            }
            return;
        }

        // Returns early when UICAMERA.selectedObject2() yields an object, so clicks meant for the
        // UI do not reach the editor.
        if (this.UICAMERA.selectedObject2() != null)



            return;

        // Rebuilds markers whenever the child tile count changes. Unity's Destroy takes effect at
        // the end of the frame, so a tile removed by DeleteAllTiles is still counted this frame
        // and triggers the rebuild on the next one.
        if (last != instance.OurShipDATA.GetComponentsInChildren<ShipItemData>().Length)
        {


            last = instance.OurShipDATA.GetComponentsInChildren<ShipItemData>().Length;
            ClearAllowedAreas();
            SetAllowedAreas();
        }

        bool found = false;
        Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity))
        {
            mouseposition = hit.point;

            // Snaps to the whole-unit grid and uses the brush's LAYER as depth. For example, a hit
            // at (3.4, -2.6) with LAYER 2 becomes (3, -3, 2), so the tile name is "3_-3_2".
            Vector3 newPosition = new Vector3(hit.point.x, hit.point.y, 0);
            newPosition.x = Mathf.Round(newPosition.x / 1) * 1;
            newPosition.y = Mathf.Round(newPosition.y / 1) * 1;
            newPosition.z = Mathf.Round(newPosition.z / 1) * 1 + Tiles[tile_index].LAYER;

            // Only colliders tagged "mask" count as editable ship area.
            if (hit.collider.tag == "mask")
            {
                // The brush preview floats 10 units in front of the cell at 0.4 scale and shows
                // the brush's sprite.
                PaintTile.transform.position = new Vector3(newPosition.x, newPosition.y, newPosition.z - 10);
                PaintTile.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();


                if (Input.GetMouseButtonDown(0) && tile_index == 0 && !Simulation.instance.menu)
                {
                    var maxcrew = -2 + (instance.OurShipDATA.Crew.size / 1000f);

                    instance.OurShipDATA.ourmaxhp = 0.1f;
                }

                // Checks run in this order: an existing tile with the exact same name, the build
                // marker, the four-sail limit and the gravity rule. Then the first of these that
                // applies is done: fill a barrel, place beside a solid block, place a non-block
                // tile in open space or at the starting cell, or rotate the existing tile.
                if (Input.GetMouseButtonDown(0) && tile_index > 0)
                {
                    Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + newPosition.z.ToString());
                    if (!AllowBuildHere((int)newPosition.x, (int)newPosition.y))
                        return;

                    // SailsAmount counts sails already on the ship, so a fifth sail is refused
                    // once four exist.
                    if (instance.Tiles[tile_index].NAME.Contains("SAIL") && this.SailsAmount() > 3)
                    {
                        this.DisplayText(Color.white, "ONLY 4 SAILS IS ALLOWED", 1, mouseposition + new Vector3(0, 0, -100), new Vector3(0, 0, 0));
                        return;
                    }
                    // A GRAVITY tile needs a table or a solid block in the cell directly below,
                    // one unit lower at the same depth.
                    if (instance.Tiles[tile_index].GRAVITY == true && this.HasTableOnSpot(new Vector3(newPosition.x, newPosition.y - 1, newPosition.z)) == false && this.HasBlockTileOnSpot(new Vector3(newPosition.x, newPosition.y - 1, newPosition.z)) == false)
                    {
                        this.DisplayText(Color.white, "THIS ITEM CANT FLOAT", 1, mouseposition + new Vector3(0, 0, -100), new Vector3(0, 0, 0));
                        return;
                    }

                    var FoodBarrel = this.GetBarrelOnSpot(newPosition);

                    // Food pours into a barrel that is empty (FOODSTOCK 0) or already holds this
                    // same tile, as long as it is not full. For example, FOOD 8 and FOODMAX 10
                    // plus a tile worth 5 gives 13, clamped to 10. AUTOPREPARE food also sets the
                    // barrel's HP to the new FOOD.
                    if (
                        (FoodBarrel != null && instance.Tiles[tile_index].FOOD > 0 && FoodBarrel.FOODSTOCK == tile_index && FoodBarrel.FOOD < FoodBarrel.FOODMAX) ||
                        (FoodBarrel != null && instance.Tiles[tile_index].FOOD > 0 && FoodBarrel.FOODSTOCK == 0 && FoodBarrel.FOOD < FoodBarrel.FOODMAX))
                    {
                        FoodBarrel.FOOD += instance.Tiles[tile_index].FOOD;
                        FoodBarrel.FOODSTOCK = tile_index;
                        if (FoodBarrel.FOODMAX < FoodBarrel.FOOD)
                            FoodBarrel.FOOD = FoodBarrel.FOODMAX;

                        if (instance.Tiles[tile_index].AUTOPREPARE == true)
                        {
                            FoodBarrel.HP = FoodBarrel.FOOD;
                        }

                        // Plays the click by invoking the sound component on the first ship item
                        // list entry.
                        STATE.instance.ShipItemsList[0].GetComponentInChildren<UIButtonSound>().OnClick();
                        // DeleteCurrentTileFromInventory returns true only when the stack ran out
                        // and was removed, so the brush is cleared only then and stays while more
                        // items remain.
                        bool ok = DeleteCurrentTileFromInventory(tile_index, 1);
                        if (ok)
                        {
                            tile_index = 0;
                            PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                            PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
                        }

                        PauseMenu.instance.DisplayCategory();
                    }
                    else
                        if (t == null && this.HasBlockTileOnSpot(newPosition) == false && this.HasBlocksNear(newPosition))
                        {
                            // Tile 16 can be placed only where a tile whose sprite value is 10
                            // already sits.
                            if (t == null && tile_index == 16 && !HasTileOnSpot(newPosition, 10))
                                return;

                            // Passing scan true makes ConstructTile rescan the pathfinding graph
                            // and start the tile at half HP.
                            GameObject n = ConstructTile(newPosition, tile_index, true, false);
                            var po = n.transform.localPosition;

                            // Markers are rebuilt at once so the next click already sees the new
                            // neighbours. last is not updated here, so the count check rebuilds
                            // once more on the next frame.
                            ClearAllowedAreas();
                            SetAllowedAreas();
                            if (tile_index != 16)
                            {

                                // Newly placed tiles drop in from 30 units above over 0.4 seconds.
                                // Tile 16 skips this because ConstructTile has already moved it to
                                // z -15.
                                var tw = n.AddComponent<TweenPosition>();
                                tw.from = po + new Vector3(0, 30, 0);
                                tw.to = po;

                                tw.duration = 0.4f;
                                tw.Play(true);
                                tw.enabled = true;
                            }

                            STATE.instance.ShipItemsList[0].GetComponentInChildren<UIButtonSound>().OnClick();
                            bool ok = DeleteCurrentTileFromInventory(tile_index, 1);
                            PauseMenu.instance.DisplayCategory();

                            // Tile 5 is flipped 180° around Y when a solid block sits to its
                            // right.
                            if (tile_index == 5)
                                if (this.HasBlockTileOnSpot(newPosition + new Vector3(1, 0, 0)) == true)
                                {
                                    n.transform.Rotate(new Vector3(0, 1, 0), 180, Space.Self);
                                }

                            if (ok)
                            {
                                tile_index = 0;
                                PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                                PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
                            }
                        }
                        else
                            if (t == null && this.HasBlockTileOnSpot(newPosition) == false && this.HasBlocksNear(newPosition) == false && this.Tiles[tile_index].BLOCK == false || t == null && this.HasBlockTileOnSpot(newPosition) == false && newPosition.x.ToString() == "-17" && newPosition.y.ToString() == "-7" || t == null && this.HasBlockTileOnSpot(newPosition) == false && newPosition.x.ToString() == "-17" && newPosition.y.ToString() == "-7")
                            {
                                if (t == null && tile_index == 16 && !HasTileOnSpot(newPosition, 10))
                                    return;

                                GameObject n = ConstructTile(newPosition, tile_index, true, false);
                                var po = n.transform.localPosition;

                                ClearAllowedAreas();
                                SetAllowedAreas();
                                if (tile_index != 16)
                                {
                                    var tw = n.AddComponent<TweenPosition>();
                                    tw.from = po + new Vector3(0, 30, 0);
                                    tw.to = po;


                                    tw.duration = 0.4f;
                                    tw.Play(true);
                                    tw.enabled = true;
                                }
                                STATE.instance.ShipItemsList[0].GetComponentInChildren<UIButtonSound>().OnClick();
                                bool ok = DeleteCurrentTileFromInventory(tile_index, 1);
                                PauseMenu.instance.DisplayCategory();

                                if (tile_index == 5)
                                    if (this.HasBlockTileOnSpot(newPosition + new Vector3(1, 0, 0)) == true)
                                    {
                                        n.transform.Rotate(new Vector3(0, 1, 0), 180, Space.Self);
                                    }

                                if (ok)
                                {
                                    tile_index = 0;
                                    PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                                    PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
                                }

                            }
                            else
                                if (t != null)
                                {
                                    if (t.collider.isTrigger == false)
                                    {
                                        t.transform.Rotate(new Vector3(0, 0, 1), 90, Space.Self);
                                    }
                                    else
                                    {
                                        t.transform.Rotate(new Vector3(0, 1, 0), 180, Space.Self);

                                    }
                                }
                }


                else
                    if (Input.GetMouseButtonDown(0) && IslandGenerator.instance.index != 0 && Simulation.instance.SAILING == 0)
                    {
                        Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + newPosition.z.ToString());
                        if (t != null)
                        {
                            if (t.collider.isTrigger == false)
                            {
                                t.transform.Rotate(new Vector3(0, 0, 1), 90, Space.Self);
                            }
                            else
                            {
                                t.transform.Rotate(new Vector3(0, 1, 0), 180, Space.Self);

                            }
                        }
                    }

                // A right click removes one tile from the cell under the same conditions. When
                // nothing was removed, the brush is cleared instead, and the category panel is
                // redrawn either way.
                if (Input.GetMouseButtonDown(1) && IslandGenerator.instance.index != 0 && Simulation.instance.SAILING == 0)
                {
                    bool ok = DeleteAllTiles(newPosition);

                    if (ok == false)
                    {
                        tile_index = 0;
                        PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
                        PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
                    }

                    PauseMenu.instance.DisplayCategory();
                }

            }
        }

    }

    /// <summary>
    /// Takes amount from the first "tiles" inventory entry with this index. It returns true only
    /// when that entry reaches zero or less and is removed. It returns false when some remain or
    /// when no entry exists. For example, a stack of 1 minus 1 is removed and returns true, while a
    /// stack of 3 minus 1 leaves 2 and returns false.
    /// </summary>
    internal bool DeleteCurrentTileFromInventory(int index, int amount)
    {
        for (int i = 0; i < OurShipDATA.ITEMS.size; i++)
        {
            if (OurShipDATA.ITEMS[i].index == index)
                if (OurShipDATA.ITEMS[i].category == "tiles")
                {
                    OurShipDATA.ITEMS[i].amount -= amount;
                    if (OurShipDATA.ITEMS[i].amount <= 0)
                    {
                        OurShipDATA.ITEMS.RemoveAt(i);
                        return true;
                    }
                    else
                        return false;
                }
        }

        return false;

    }

    /// <summary>
    /// Adds amount to an existing "tiles" entry and returns true. Otherwise it appends a new entry
    /// with that amount and returns false, so the result only tells whether a stack already
    /// existed.
    /// </summary>
    internal bool AddTileFromInventory(int index, int amount)
    {
        for (int i = 0; i < OurShipDATA.ITEMS.size; i++)
        {
            if (OurShipDATA.ITEMS[i].index == index)
                if (OurShipDATA.ITEMS[i].category == "tiles")
                {
                    OurShipDATA.ITEMS[i].amount += amount;
                    return true;
                }
        }
        var tile_item = new Item();
        tile_item.index = index;
        tile_item.category = "tiles";
        tile_item.amount = amount;
        OurShipDATA.ITEMS.Add(tile_item);
        return false;
    }

    /// <summary>
    /// Counts items whose template NAME contains "SAIL". It reads the ShipItems array cached by
    /// SetAllowedAreas rather than scanning the ship's children again.
    /// </summary>
    public int SailsAmount()
    {
        int amount = 0;
        for (var i = 0; i < OurShipDATA.ShipItems.Length; i++)
        {
            if (instance.Tiles[OurShipDATA.ShipItems[i].TILE_INDEX].NAME.Contains("SAIL"))
                amount++;
        }

        return amount;
    }

    /// <summary>
    /// Creates one ship tile under OurShip from template tile_index and returns it. The "x_y_z"
    /// name it gets is the key every Find-based spot query rebuilds. Layer and collider follow the
    /// template flags, stats are copied from the template, and scan or force applies the
    /// placed-by-player adjustments. Meal, crap and web tiles are renamed, which takes them out of
    /// those name lookups.
    /// </summary>
    public GameObject ConstructTile(Vector3 newPosition, int tile_index, bool scan, bool force)
    {

        GameObject tile = Instantiate(TilePrefab) as GameObject;
        tile.transform.parent = OurShip.transform;
        tile.transform.position = newPosition;
        tile.name = newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + newPosition.z.ToString();
        // Template flags decide the setup: a tile with none of block, walkable, ladder or
        // destroyed becomes a trigger on layer 10, as does a walkable one. A ladder becomes a
        // trigger on layer 12 with its box widened by 0.9 in x and y. A destroyed tile goes on
        // layer 21, and any other block stays solid on layer 11.
        if (Tiles[tile_index].BLOCK == false && Tiles[tile_index].WALKABLE == false && Tiles[tile_index].LADDER == false && Tiles[tile_index].DESTROYD == false)
        {

            GetMaterial(tile, tile_index);
            tile.collider.isTrigger = true;
            tile.layer = 10;
        }
        else
        {
            if (Tiles[tile_index].WALKABLE == true)
            {
                tile.layer = 10;
                tile.collider.isTrigger = true;
            }

            else
                if (Tiles[tile_index].LADDER == true)
                {
                    tile.layer = 12;
                    tile.collider.isTrigger = true;
                    (tile.collider as BoxCollider).size += new Vector3(0.9f, 0.9f, 0);
                }
                else
                    if (Tiles[tile_index].DESTROYD == true)
                    {
                        tile.layer = 21;
                    }
                    else
                    {
                        tile.layer = 11;
                    }
            GetMaterial(tile, tile_index);
        }
        // Stats start from the template, with food and cannon maxima equal to the template values.
        // Barrels then start empty, with FOOD, FOODSTOCK and HP all 0.
        var shipdata = tile.GetComponent<ShipItemData>();
        shipdata.HP = Tiles[tile_index].HP;
        shipdata.MAXHP = Tiles[tile_index].HP;
        shipdata.FOOD = Tiles[tile_index].FOOD;
        shipdata.FOODMAX = Tiles[tile_index].FOOD;
        shipdata.FOODSTOCK = 0;
        shipdata.CANNONS_MAX = Tiles[tile_index].CANNONS;
        shipdata.CANNONS = 0;
        shipdata.TILE_INDEX = tile_index;
        shipdata.ORIGINAL_POS = newPosition;
        shipdata.team = 0;
        if (Tiles[tile_index].BARREL == true)
        {
            shipdata.FOOD = 0;
            shipdata.FOODSTOCK = 0;
            shipdata.HP = 0;
        }

        // Tiles placed by the editor or forced start at half HP, so a template HP of 40 gives 20.
        // AUTOPREPARE food starts full with HP equal to its FOOD; other food starts at HP 0.
        // Cannon-slot tiles without the CANNON flag start fully loaded.
        if (scan == true || force == true)
        {
            shipdata.HP = shipdata.HP / 2;
            if (Tiles[tile_index].AUTOPREPARE == true)
            {
                shipdata.FOOD = shipdata.FOODMAX;
                shipdata.FOODSTOCK = 0;
                shipdata.HP = shipdata.FOOD;
            }
            else
                if (shipdata.FOOD > 0)
                    shipdata.HP = 0;

            if (Tiles[tile_index].CANNONS > 0 && Tiles[tile_index].CANNON == false)
                shipdata.CANNONS = shipdata.CANNONS_MAX;
        }

        tile.GetComponent<AnimateTiledTexture>()._sprite = Tiles[tile_index].INDEX;
        tile.GetComponent<AnimateTiledTexture>().enabled = true;



        // For tile 16 a sail prefab becomes a child at the tile's position and the tile's own
        // renderer is hidden. The tile is then moved to z -15, which carries the sail with it,
        // while the name keeps the original z.
        if (tile_index == 16)
        {
            GameObject sail = (Instantiate(instance.SAILPREFAB, newPosition, Quaternion.identity)) as GameObject;
            tile.renderer.enabled = false;
            sail.transform.position = newPosition;
            sail.transform.parent = tile.transform;
            tile.transform.position = new Vector3(newPosition.x, newPosition.y, -15);


        }

        // A template with a LightEmit prefab gets a copy of it centred on the tile.
        if (Tiles[tile_index].LightEmit != null)
        {
            GameObject lightemit = (Instantiate(Tiles[tile_index].LightEmit)) as GameObject;
            lightemit.transform.parent = tile.transform;
            lightemit.transform.localPosition = Vector3.zero;
        }

        // The pathfinding graph is rescanned only when scan is true.
        if (scan == true)
            AstarPath.active.Scan();

        // Meals become loose physics objects: a rigidbody, layer 13, a solid 0.7 box and
        // IfAboveThenSlow. A child from RandomPrefabs[3] is added unless the template is MORALE.
        // When not scanning, the meal is raised 0.6 units.
        if (Tiles[tile_index].MEAL)
        {

            tile.AddComponent<Rigidbody>();
            tile.layer = 13;
            (tile.collider as BoxCollider).size = new Vector3(0.7f, 0.7f, 0.7f);
            tile.collider.isTrigger = false;
            tile.AddComponent<IfAboveThenSlow>();
            if (Tiles[tile_index].MORALE == false)
            {
                GameObject knife = (Instantiate(RandomPrefabs[3])) as GameObject;
                knife.transform.parent = tile.transform;
                knife.transform.localPosition = Vector3.zero;
            }
            tile.name = "meal";
            if (scan == false)
                tile.transform.position += new Vector3(0, 0.6f, 0);
        }
        else
            if (Tiles[tile_index].CRAP)
            {
                tile.AddComponent<Rigidbody>();
                tile.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationZ;
                tile.layer = 13;
                (tile.collider as BoxCollider).size = new Vector3(0.7f, 0.7f, 0.7f);
                tile.collider.isTrigger = false;
                tile.AddComponent<IfAboveThenSlow>();
                GameObject knife = (Instantiate(RandomPrefabs[1])) as GameObject;
                knife.transform.parent = tile.transform;
                knife.transform.localPosition = Vector3.zero;
                tile.name = "crap";
                if (scan == false)
                    tile.transform.position += new Vector3(0, 0.6f, 0);
                shipdata.HP = 0;
                shipdata.FOODMAX = 0;
                shipdata.FOOD = 0;
            }

        // Block and ladder tiles get the walkable-top child.
        if (Tiles[tile_index].BLOCK || Tiles[tile_index].LADDER)
        {
            GameObject tileTop = (Instantiate(prefab_WalkableTop)) as GameObject;
            tileTop.transform.parent = tile.transform;
            tileTop.transform.localPosition = Vector3.zero;
        }
        if (Tiles[tile_index].SHACKLE)
            shipdata.SHACKLED = 1;
        // The "web" name is what HasWebsNear looks for.
        if (Tiles[tile_index].WEB)
        {
            tile.name = "web";
        }
        lastps = newPosition;

        return tile;
    }

    /// <summary>
    /// Copies the template's SLEEP_RECOVER, then gives the renderer the cached material for this
    /// tile index. If none exists yet, it creates a copy of TileMaterialNonBlock, names it with the
    /// index and caches it, so all tiles of one index share that material.
    /// </summary>
    public void GetMaterial(GameObject ob, int _tile_index)
    {
        var data = ob.GetComponent<ShipItemData>();
        data.SLEEP_RECOVER = Tiles[_tile_index].SLEEP_RECOVER;
        for (int i = 0; i < instancedMaterials.Count; i++)
        {
            if (instancedMaterials[i].name == _tile_index.ToString())
            {

                ob.renderer.material = instancedMaterials[i];
                return;
            }
        }


        if (Tiles[_tile_index].BLOCK == false)
            ob.renderer.material = new Material(TileMaterialNonBlock);
        else
        {
            ob.renderer.material = new Material(TileMaterialNonBlock);
        }

        ob.renderer.material.name = _tile_index.ToString();
        instancedMaterials.Add(ob.renderer.material);


    }

    /// <summary>
    /// Removes at most one tile in the cell, checking depths from newPosition.z - 5 to + 4.
    /// Barrels, and non-crap tiles whose FOOD equals FOODMAX, are refunded to the inventory.
    /// Non-crap tiles with partly eaten food are destroyed without refund. For example, a plain
    /// block has FOOD 0 = FOODMAX 0 and is refunded, while a meal at 3 of 5 is not. It returns
    /// false when nothing was removed.
    /// </summary>
    private bool DeleteAllTiles(Vector3 newPosition)
    {

        for (int i2 = -5; i2 < 5; i2++)
        {
            Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i2).ToString());
            if (t != null)
            {
                if (instance.Tiles[t.gameObject.GetComponent<ShipItemData>().TILE_INDEX].BARREL == true || (instance.Tiles[t.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP == false && t.gameObject.GetComponent<ShipItemData>().FOOD == t.gameObject.GetComponent<ShipItemData>().FOODMAX))
                {

                    // Crew heading to this tile's original position have their destination reset
                    // before it is destroyed.
                    OurShipDATA.ResetGoingTo(t.gameObject.GetComponent<ShipItemData>().ORIGINAL_POS);
                    AddTileFromInventory(t.gameObject.GetComponent<ShipItemData>().TILE_INDEX, 1);
                    Destroy(t.gameObject);
                    return true;
                }
                else
                    if (instance.Tiles[t.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP == false && t.gameObject.GetComponent<ShipItemData>().FOOD != t.gameObject.GetComponent<ShipItemData>().FOODMAX)
                    {
                        OurShipDATA.ResetGoingTo(t.gameObject.GetComponent<ShipItemData>().ORIGINAL_POS);
                        Destroy(t.gameObject);
                        return true;
                    }
            }
        }

        return false;

    }


    /// <summary>
    /// True if the cell holds a solid (non-trigger) tile that is not a web, anywhere in the z
    /// window from -5 to +4 around newPosition.z.
    /// </summary>
    internal bool HasBlockTileOnSpot(Vector3 newPosition)
    {
        for (int i2 = -5; i2 < 5; i2++)
        {
            Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i2).ToString());
            if (t != null)
                if (t.collider != null)
                    if (t.collider.isTrigger == false)
                        if (instance.Tiles[t.gameObject.GetComponent<ShipItemData>().TILE_INDEX].WEB == false)
                            return true;
        }

        return false;
    }
    /// <summary>
    /// True if a web lies within 1 unit in both x and y, or a light-emitting tile lies within 1 in
    /// x and 3 in y. It reads the cached ShipItems array, so tiles added since the last
    /// SetAllowedAreas are not seen.
    /// </summary>
    internal bool HasWebsNear(Vector3 newPosition)
    {
        for (int i = 0; i < instance.OurShipDATA.ShipItems.Length; i++)
        {
            if (instance.OurShipDATA.ShipItems[i] != null)
            {
                if (instance.OurShipDATA.ShipItems[i].name == "web")
                {
                    if (Mathf.Abs(newPosition.x - instance.OurShipDATA.ShipItems[i].transform.position.x) < 1)
                        if (Mathf.Abs(newPosition.y - instance.OurShipDATA.ShipItems[i].transform.position.y) < 1)

                            return true;
                }

                if (instance.Tiles[instance.OurShipDATA.ShipItems[i].TILE_INDEX].LightEmit != null)
                {
                    if (Mathf.Abs(newPosition.x - instance.OurShipDATA.ShipItems[i].transform.position.x) < 1)
                        if (Mathf.Abs(newPosition.y - instance.OurShipDATA.ShipItems[i].transform.position.y) < 3)
                            return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Returns the position of the first trigger tile within 0.7 units in both axes, or
    /// Vector3.zero when none is found.
    /// </summary>
    internal Vector3 GetPostionOfWall(Vector3 newPosition)
    {
        for (int i = 0; i < instance.OurShipDATA.ShipItems.Length; i++)
        {
            if (instance.OurShipDATA.ShipItems[i] != null)
                if (instance.OurShipDATA.ShipItems[i].collider != null)
                    if (instance.OurShipDATA.ShipItems[i].collider.isTrigger)
                    {
                        if (Mathf.Abs(newPosition.x - instance.OurShipDATA.ShipItems[i].transform.position.x) < 0.7f)
                            if (Mathf.Abs(newPosition.y - instance.OurShipDATA.ShipItems[i].transform.position.y) < 0.7f)

                                return instance.OurShipDATA.ShipItems[i].transform.position;
                    }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// True if any of the four orthogonal neighbours holds a solid, non-crap tile within the same
    /// -5 to +4 z window.
    /// </summary>
    private bool HasBlocksNear(Vector3 _newPosition)
    {
        Vector3 newPosition = new Vector3(_newPosition.x + 1, _newPosition.y, _newPosition.z);
        for (int i2 = -5; i2 < 5; i2++)
        {
            Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i2).ToString());
            if (t != null)
                if (t.collider != null)
                    if (t.collider.isTrigger == false)
                        if (instance.Tiles[t.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP == false)
                            return true;
        }
        newPosition = new Vector3(_newPosition.x - 1, _newPosition.y, newPosition.z);
        for (int i2 = -5; i2 < 5; i2++)
        {
            Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i2).ToString());
            if (t != null)
                if (t.collider != null)
                    if (t.collider.isTrigger == false)
                        if (instance.Tiles[t.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP == false)
                            return true;
        }
        newPosition = new Vector3(_newPosition.x, _newPosition.y + 1, newPosition.z);
        for (int i2 = -5; i2 < 5; i2++)
        {
            Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i2).ToString());
            if (t != null)
                if (t.collider != null)
                    if (t.collider.isTrigger == false)
                        if (instance.Tiles[t.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP == false)
                            return true;
        }
        newPosition = new Vector3(_newPosition.x, _newPosition.y - 1, newPosition.z);
        for (int i2 = -5; i2 < 5; i2++)
        {
            Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i2).ToString());
            if (t != null)
                if (t.collider != null)
                    if (t.collider.isTrigger == false)
                        if (instance.Tiles[t.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP == false)
                            return true;
        }


        return false;
    }
    /// <summary>
    /// True if the cell holds any non-crap tile, solid or not, within the -5 to +4 z window.
    /// </summary>
    private bool HasBAnyTileOnSpot(Vector3 newPosition)
    {
        for (int i2 = -5; i2 < 5; i2++)
        {
            Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i2).ToString());
            if (t != null)
                if (instance.Tiles[t.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP == false)
                    return true;
        }

        return false;
    }
    /// <summary>
    /// Uses a wider -8 to +7 window. It matches against the tile's sprite value, which
    /// ConstructTile sets from Tiles[..].INDEX, so _tileindex is compared with a template INDEX.
    /// </summary>
    private bool HasTileOnSpot(Vector3 newPosition, int _tileindex)
    {
        for (int i2 = -8; i2 < 8; i2++)
        {
            Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i2).ToString());
            if (t != null)
                if (t.GetComponent<AnimateTiledTexture>()._sprite == _tileindex)
                    if (instance.Tiles[t.gameObject.GetComponent<ShipItemData>().TILE_INDEX].CRAP == false)
                        return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first barrel found in the -8 to +7 window, or null.
    /// </summary>
    private ShipItemData GetBarrelOnSpot(Vector3 newPosition)
    {
        for (int i2 = -8; i2 < 8; i2++)
        {
            Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i2).ToString());
            if (t != null)
                if (instance.Tiles[t.gameObject.GetComponent<ShipItemData>().TILE_INDEX].BARREL == true)
                    return t.gameObject.GetComponent<ShipItemData>();
        }

        return null;
    }

    /// <summary>
    /// Indexes Tiles by the tile's sprite value and reports whether that template is a TABLE.
    /// </summary>
    private bool HasTableOnSpot(Vector3 newPosition)
    {
        for (int i2 = -8; i2 < 8; i2++)
        {
            Transform t = OurShip.transform.Find(newPosition.x.ToString() + "_" + newPosition.y.ToString() + "_" + (newPosition.z + i2).ToString());
            if (t != null)
                if (instance.Tiles[t.GetComponent<AnimateTiledTexture>()._sprite].TABLE)
                    return true;
        }

        return false;
    }

    //particle effect spawn
    internal void HitEffect(Vector3 pos)
    {
        // Range's integer form excludes its upper bound, so any entry of the list can be picked.
        if (HitEffects.Count > 0)
        {
            Instantiate(HitEffects[UnityEngine.Random.Range(0, HitEffects.Count)].Effect, pos, new Quaternion(0, 0, 0, 0));
        }
    }
    internal void DeathEffect(Vector3 pos)
    {
        if (DeathEffects.Count > 0)
        {
            Instantiate(DeathEffects[UnityEngine.Random.Range(0, DeathEffects.Count)].Effect, pos, new Quaternion(0, 0, 0, 0));
        }
    }

    /// <summary>
    /// Unlike the other spawners, the caller picks the entry. Only emptiness is checked, so index
    /// must be below the list count. It returns the spawned object, or null when the list is empty.
    /// </summary>
    internal GameObject OtherEffect(Vector3 pos, int index)
    {
        if (OtherEffects.Count > 0)
        {
            return Instantiate(OtherEffects[index].Effect, pos, new Quaternion(0, 0, 0, 0)) as GameObject;
        }
        return null;
    }
    internal void BloodEffect(Vector3 pos)
    {
        if (BloodEffects.Count > 0)
        {
            Instantiate(BloodEffects[UnityEngine.Random.Range(0, BloodEffects.Count)].Effect, pos, new Quaternion(0, 0, 0, 0));
        }
    }

    /// <summary>
    /// Spawns a random gut piece as a child of the ship so it moves with the ship, and pushes its
    /// rigidbody with expldirection.
    /// </summary>
    internal void GutsEffect(Vector3 pos, Vector3 expldirection, ShipData ship)
    {
        if (Guts.Count > 0)
        {
            GameObject guts = (Instantiate(Guts[UnityEngine.Random.Range(0, Guts.Count)].Effect)) as GameObject;
            guts.transform.position = pos;
            guts.transform.parent = ship.transform;

            guts.rigidbody.AddForce(expldirection, ForceMode.Force);
        }
    }
    internal void SpawnBloodCube(Vector3 pos, Vector3 expldirection, ShipData ship)
    {

        GameObject cube = (Instantiate(BloodCube, pos, new Quaternion(0, 0, 0, 0))) as GameObject;
        cube.transform.parent = ship.transform;
        cube.rigidbody.AddForce(expldirection, ForceMode.Force);


    }



    /// <summary>
    /// Does nothing while the simulation menu is open. Otherwise it spawns the damage number under
    /// the NGUI camera's anchor at half scale and pushes it with expldirection.
    /// </summary>
    internal void DisplayDamage(Color vari, int damage, Vector3 pos, Vector3 expldirection)
    {
        if (Simulation.instance.menu)
            return;


        GameObject mess = (Instantiate(DamageText, pos, new Quaternion(0, 0, 0, 0))) as GameObject;
        mess.transform.parent = NGUICamera.transform.FindChild("CenterAnochor").FindChild("GameObject");
        mess.GetComponentInChildren<UILabel>().color = vari;
        mess.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        mess.GetComponentInChildren<UILabel>().text = damage.ToString();
        mess.rigidbody.AddForce(expldirection, ForceMode.Force);


    }

    /// <summary>
    /// Same as DisplayDamage but with free text, and it sets the starting size through the
    /// TweenScale instead of the transform scale.
    /// </summary>
    internal void DisplayCombatMessage(Color vari, string damage, Vector3 pos, Vector3 expldirection)
    {
        if (Simulation.instance.menu)
            return;

        GameObject mess = (Instantiate(DamageText, pos, new Quaternion(0, 0, 0, 0))) as GameObject;
        mess.transform.parent = NGUICamera.transform.FindChild("CenterAnochor").FindChild("GameObject");
        mess.GetComponentInChildren<UILabel>().color = vari;
        mess.GetComponent<TweenScale>().from = new Vector3(0.5f, 0.5f, 0.5f);
        mess.GetComponentInChildren<UILabel>().text = damage.ToString();
        mess.rigidbody.AddForce(expldirection, ForceMode.Force);



    }
    /// <summary>
    /// Shows floating text for time seconds, even while a menu is open. A time below 99 drifts the
    /// text by expldirection and destroys it after time seconds, so time 1 lasts one second. A time
    /// of 99 or more removes the destroyer and skips the drift, so the caller owns the message.
    /// </summary>
    internal GameObject DisplayText(Color vari, string _text, float time, Vector3 pos, Vector3 expldirection)
    {
        GameObject mess = (Instantiate(MessageText, pos, new Quaternion(0, 0, 0, 0))) as GameObject;
        mess.transform.parent = NGUICamera.transform.FindChild("CenterAnochor").FindChild("GameObject");
        mess.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        mess.GetComponentInChildren<UILabel>().text = _text.ToString();

        mess.GetComponentInChildren<UILabel>().GetComponent<TweenScale>().duration = time;
        mess.GetComponentInChildren<UILabel>().GetComponent<TweenScale>().Play(true);
        mess.GetComponentInChildren<UILabel>().color = vari;
        mess.GetComponent<DestroyAfterSomeTime>().manual = true;
        mess.GetComponent<DestroyAfterSomeTime>().del2 = Time.time + time;

        if (time < 99)
        {
            var tw = mess.GetComponentInChildren<TweenPosition>();
            tw.duration = time;
            tw.Reset();
            tw.to += expldirection;
            tw.enabled = true;
            tw.Play(true);
        }
        else
        {
            Destroy(mess.GetComponent<DestroyAfterSomeTime>());
        }

        return mess;

    }

    /// <summary>
    /// Messages made by DisplayText2. Destroyed ones compare equal to null under Unity's rules and
    /// are removed on the next call.
    /// </summary>
    internal List<GameObject> spawnedmessages = new List<GameObject>();

    /// <summary>
    /// Shows a captioned message for time seconds. Before spawning, it pushes nearby earlier
    /// messages out of the way and stacks the new one in depth.
    /// </summary>
    internal GameObject DisplayText2(Color vari, string cap, string _text, float time, Vector3 pos, Vector3 expldirection)
    {
        for (int i = 0; i < spawnedmessages.Count; i++)
        {

            if (spawnedmessages[i] == null)
            {
                spawnedmessages.RemoveAt(i);
                i--;
            }
            else
                if (Mathf.Abs(pos.y - spawnedmessages[i].transform.position.y) < 0.5f)
                    if (Mathf.Abs(pos.x - spawnedmessages[i].transform.position.x) < 1.2f)
                    {

                        // Any earlier message within 1.2 units in x and 0.5 in y is pushed up 2
                        // units and sideways by twice the x gap. An old message at x 1 and a new
                        // one at x 1.5 moves the old one 1 unit left. Its tween is shortened to
                        // the remaining time: one spawned at t 10 with time 3 gets 2 seconds at t
                        // 11.
                        var tw = spawnedmessages[i].GetComponentInChildren<TweenPosition>();
                        tw.enabled = false;

                        tw.duration = time - (Time.time - float.Parse(spawnedmessages[i].name));
                        tw.from = tw.transform.localPosition + new Vector3(0, 0, 0);
                        tw.to += new Vector3(-(pos.x - spawnedmessages[i].transform.position.x) * 2, 2, 0);
                        tw.Reset();
                        tw.Play(true);
                    }
        }

        // Each new message sits one z unit lower for each message still tracked.
        pos = pos + new Vector3(0, 0, -spawnedmessages.Count);

        GameObject mess = (Instantiate(MessageText2, pos, new Quaternion(0, 0, 0, 0))) as GameObject;
        // The spawn time is stored as the name, and the float.Parse above reads it back.
        mess.name = Time.time.ToString();
        mess.transform.parent = NGUICamera.transform.FindChild("CenterAnochor").FindChild("GameObject");
        mess.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        var mess2 = mess.transform.FindChild("Label").transform.FindChild("message").GetComponent<UILabel>();
        mess2.text = _text.ToString();
        mess2.GetComponent<TweenScale>().duration = time;
        mess2.GetComponent<TweenScale>().Play(true);

        mess2.color = vari;
        mess2 = mess.transform.FindChild("Label").transform.FindChild("captain").GetComponent<UILabel>();
        mess2.text = cap.ToString();
        mess2.GetComponent<TweenScale>().duration = time;
        mess2.GetComponent<TweenScale>().Play(true);

        mess.GetComponent<DestroyAfterSomeTime>().manual = true;
        mess.GetComponent<DestroyAfterSomeTime>().del2 = Time.time + time;
        if (time < 99)
        {
            var tw = mess.GetComponentInChildren<TweenPosition>();
            tw.duration = time;
            tw.Reset();
            tw.to += expldirection;
            tw.enabled = true;
            tw.Play(true);
        }
        else
        {
            Destroy(mess.GetComponent<DestroyAfterSomeTime>());
        }

        spawnedmessages.Add(mess);

        return mess;

    }
    /// <summary>
    /// Tweens the main camera from an x offset of pos.x back to the origin; only pos.x is used.
    /// </summary>
    internal void ShakeMainCamera(Vector3 pos)
    {
        MainCameraTweener.from = new Vector3(pos.x, 0, 0);
        MainCameraTweener.to = new Vector3(0, 0, 0);
        MainCameraTweener.Reset();
        MainCameraTweener.enabled = true;
        MainCameraTweener.Play(true);

    }

}
