/*
 * Shows hover information on the crew character sheet. Each frame it casts a ray from the NGUI
 * camera through the mouse position, and when that ray hits this object's collider it fills shared
 * UI based on the object's name. Equipment slots hide the shared COMMANDS object, pop up the
 * equipment panel when the hover begins, and write the selected crew member's weapon stats, skin
 * and upgrade stars. Stat bars choose one of four lines for the shared character-sheet label from
 * their "value" child's x scale. STATE.instance.commandsshowdelay is shared by every instance as a
 * deadline that hovered equip slots keep pushing forward.
 */
using UnityEngine;

public class InfoLabel : MonoBehaviour {
	 /// <summary>
	 /// Panel whose children atk_text, spd_text, knokback_text, range_text and star1 to star6 are
	 /// filled in while an equip slot is hovered.
	 /// </summary>
	 public GameObject EquipInfoLabel;
	 /// <summary>
	 /// Its renderer receives the hovered weapon's skin texture.
	 /// </summary>
	 public GameObject maWeapon;

	// Update is called once per frame
	void Update () {


		// Once no equip slot has renewed the deadline for 0.1 seconds, any instance of this script
		// restores COMMANDS, so it returns soon after the pointer leaves every slot.
		if (STATE.instance.commandsshowdelay<Time.time) {
			STATE.instance.COMMANDS.transform.localScale = new Vector3(1,1,1);
		}

					// Only the nearest collider along the ray counts, so a collider in front of
					// this one stops it from reacting.
					Ray ray = Engine.instance.NGUICamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit = new RaycastHit();
					 if (Physics.Raycast(ray, out hit)) {
						        if (hit.collider.gameObject==gameObject){
			// Any name containing "equip" enters here, but below only "equip1" reads EQUIP1; every
			// other equip name reads EQUIP2.
			if (gameObject.name.Contains("equip")) {
				// Requires a selected crew member whose index is inside the crew list; -1 means
				// nothing is selected.
				if (Engine.instance.selected_pirate!=-1 && Engine.instance.selected_pirate<Engine.instance.OurShipDATA.Crew.size) {
					// COMMANDS is shrunk rather than deactivated, so resetting its scale at the
					// top of Update is enough to bring it back.
					STATE.instance.COMMANDS.transform.localScale = new Vector3(0.001f,0.001f,0.001f);
					// A passed deadline means the pointer has only now come onto a slot.
					bool popup = STATE.instance.commandsshowdelay<Time.time;
					// Renewing the deadline on every hovered frame keeps popup false for the rest
					// of the hover, so the tween plays once per entry, unless a single frame takes
					// longer than 0.1 seconds.
					STATE.instance.commandsshowdelay=Time.time+0.1f;

					if (popup) {
					// Disabling, resetting and re-enabling restarts the tween from the beginning,
					// and setting the scale to its start value avoids one frame drawn at the old
					// size.
					EquipInfoLabel.GetComponent<TweenScale>().enabled=false;
					EquipInfoLabel.GetComponent<TweenScale>().Reset();
					EquipInfoLabel.GetComponent<TweenScale>().enabled=true;
					EquipInfoLabel.GetComponent<TweenScale>().Play(true);
					EquipInfoLabel.transform.localScale = EquipInfoLabel.GetComponent<TweenScale>().from;
					}
					
					// An id of -1 marks an empty slot; the panel then keeps whatever stats it last
					// showed.
					var id= -1;
					if (gameObject.name=="equip1") {
						id = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.EQUIP1;
					}else{
						id = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.EQUIP2;
					}

					if (id!=(-1)) {
						// Higher agility and a longer item delay both lower the value; for
						// example, AGI 120 and DELAY 2 give 35 - 10 - 6 = 19, which is shown as
						// 1.90.
						var speed = (35f-Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.AGI/12f)-Engine.instance.Equips.ITEMS[id].DELAY*3f;
						speed=((speed)/10f);
						UILabel atk = EquipInfoLabel.transform.FindChild("atk_text").GetComponent<UILabel>();
						// The cast to int drops any fractional damage, so 12.7 shows as 12.
						atk.text=""+((int)Engine.instance.Equips.ITEMS[id].DAMAGE);
						
						atk = EquipInfoLabel.transform.FindChild("spd_text").GetComponent<UILabel>();
						atk.text=""+string.Format("{0:0.00}", speed);

						atk = EquipInfoLabel.transform.FindChild("knokback_text").GetComponent<UILabel>();
						// Knockback and range are stored in hundredths, so a stored 150 shows as
						// 1.50.
						atk.text=""+string.Format("{0:0.00}", Engine.instance.Equips.ITEMS[id].KNOK/100f);

						atk = EquipInfoLabel.transform.FindChild("range_text").GetComponent<UILabel>();
						atk.text=""+string.Format("{0:0.00}", Engine.instance.Equips.ITEMS[id].RANGE/100f);


						// SKIN indexes WeaponSkins and selects the texture for the weapon preview.
						var picID = Engine.instance.Equips.ITEMS[id].SKIN;
						maWeapon.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[picID]);

						// All six stars are whitened first so a weapon with fewer upgrades doesn't
						// keep yellow stars from the last one shown.
						for (var i=1;i<7;i++){
							EquipInfoLabel.transform.FindChild("star"+i).GetComponent<UISprite>().color=Color.white;
						}

						// Stars 1 through upgradelevel turn yellow; level 0 leaves all of them
						// white and level 3 colours star1 to star3.
						for (var y=1;y<Engine.instance.Equips.ITEMS[id].upgradelevel+1;y++){
							EquipInfoLabel.transform.FindChild("star"+y).GetComponent<UISprite>().color=Color.yellow;
						}

					}
				}
			}

			// Each stat bar treats the x scale of its "value" child as the level: 3 or more picks
			// the first line, 2 or more the second, 1 or more the third, anything lower the last,
			// so 2.5 gives the second line. Each name is tested on its own, and at most one
			// matches.
			if (gameObject.name=="life") {
				if (gameObject.transform.FindChild("value").localScale.x>=3) {
					Engine.instance.InfoLabelCharSheet.text = "I am in great condition!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=2) {
					Engine.instance.InfoLabelCharSheet.text = "I took some damage but you can count me in!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=1) {
					Engine.instance.InfoLabelCharSheet.text = "I should be carefull or i might die!";
				}else{
					Engine.instance.InfoLabelCharSheet.text = "The Reaper is close! I am scared!";
				}
			}

			// Same thresholds as life, applied to the combat bar.
			if (gameObject.name=="combat") {
				if (gameObject.transform.FindChild("value").localScale.x>=3) {
					Engine.instance.InfoLabelCharSheet.text = "Nobody will defeat me!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=2) {
					Engine.instance.InfoLabelCharSheet.text = "I am veteran!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=1) {
					Engine.instance.InfoLabelCharSheet.text = "I know how to use this sword!";
				}else{
					Engine.instance.InfoLabelCharSheet.text = "Sword?! What is that!";
				}
			}

			if (gameObject.name=="guns") {
				if (gameObject.transform.FindChild("value").localScale.x>=3) {
					Engine.instance.InfoLabelCharSheet.text = "My aim is steady!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=2) {
					Engine.instance.InfoLabelCharSheet.text = "I saw few ships sink!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=1) {
					Engine.instance.InfoLabelCharSheet.text = "Ignite & fire? Got it!";
				}else{
					Engine.instance.InfoLabelCharSheet.text = "So.. how do i use those cannons?";
				}
			}


			// A higher scale means happier, and the lowest band refuses orders.
			if (gameObject.name=="morale") {
				if (gameObject.transform.FindChild("value").localScale.x>=3) {
					Engine.instance.InfoLabelCharSheet.text = "I enjoy my time on this ship!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=2) {
					Engine.instance.InfoLabelCharSheet.text = "It's fine.";
				}else if (gameObject.transform.FindChild("value").localScale.x>=1) {
					Engine.instance.InfoLabelCharSheet.text = "It could be better...";
				}else{
					Engine.instance.InfoLabelCharSheet.text = "There is no way i am obeying you!";
				}
			}

			if (gameObject.name=="sailing") {
				if (gameObject.transform.FindChild("value").localScale.x>=3) {
					Engine.instance.InfoLabelCharSheet.text = "I am very good at navigating the seas!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=2) {
					Engine.instance.InfoLabelCharSheet.text = "I know basics of sailing";
				}else if (gameObject.transform.FindChild("value").localScale.x>=1) {
					Engine.instance.InfoLabelCharSheet.text = "I can try but don't blame me!";
				}else{
					Engine.instance.InfoLabelCharSheet.text = "Sorry cap, i can't spin the sail wheel!";
				}
			}

			if (gameObject.name=="rigging") {
				if (gameObject.transform.FindChild("value").localScale.x>=3) {
					Engine.instance.InfoLabelCharSheet.text = "Ship is operating at full potential cap!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=2) {
					Engine.instance.InfoLabelCharSheet.text = "I know few tricks!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=1) {
					Engine.instance.InfoLabelCharSheet.text = "I can try setting sails!";
				}else{
					Engine.instance.InfoLabelCharSheet.text = "I can mop!";
				}
			}

			if (gameObject.name=="cooking") {
				if (gameObject.transform.FindChild("value").localScale.x>=3) {
					Engine.instance.InfoLabelCharSheet.text = "Everyone loves my food! Sea Biscuits is my signature dish!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=2) {
					Engine.instance.InfoLabelCharSheet.text = "I am good cook!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=1) {
					Engine.instance.InfoLabelCharSheet.text = "I can boil few potatoes!";
				}else{
					Engine.instance.InfoLabelCharSheet.text = "I never made any food, my wife does all the cooking cap!";
				}
			}

			if (gameObject.name=="survival") {
				if (gameObject.transform.FindChild("value").localScale.x>=3) {
					Engine.instance.InfoLabelCharSheet.text = "With my tactics and tricks we will prevail any nasty situation!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=2) {
					Engine.instance.InfoLabelCharSheet.text = "I survived 1 week in a wilderness!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=1) {
					Engine.instance.InfoLabelCharSheet.text = "Yeah.. i can fish!";
				}else{
					Engine.instance.InfoLabelCharSheet.text = "I don't know how to survive and i don't know how to fish.";
				}
			}

			if (gameObject.name=="speech") {
				if (gameObject.transform.FindChild("value").localScale.x>=3) {
					Engine.instance.InfoLabelCharSheet.text = "I am born to lead, i handle any situation with my tongue!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=2) {
					Engine.instance.InfoLabelCharSheet.text = "You can realy on me most of the time!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=1) {
					Engine.instance.InfoLabelCharSheet.text = "I can solve some problems with my speech!";
				}else{
					Engine.instance.InfoLabelCharSheet.text = "Don't let me communicate with people!";
				}
			}

			// For hunger a higher scale means a fuller stomach, so the lowest band warns of
			// starving.
			if (gameObject.name=="hunger") {
				if (gameObject.transform.FindChild("value").localScale.x>=3) {
					Engine.instance.InfoLabelCharSheet.text = "My stomach is full!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=2) {
					Engine.instance.InfoLabelCharSheet.text = "My belly is fine!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=1) {
					Engine.instance.InfoLabelCharSheet.text = "I really could eat something!";
				}else{
					Engine.instance.InfoLabelCharSheet.text = "I am hungry, feed me or i will die!";
				}
			}

			// Same four-band lookup; the text goes to the shared
			// Engine.instance.InfoLabelCharSheet, so whichever bar was hovered last stays shown.
			if (gameObject.name=="carpentry") {
				if (gameObject.transform.FindChild("value").localScale.x>=3) {
					Engine.instance.InfoLabelCharSheet.text = "Our ship was never damaged!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=2) {
					Engine.instance.InfoLabelCharSheet.text = "I can stop sinking!";
				}else if (gameObject.transform.FindChild("value").localScale.x>=1) {
					Engine.instance.InfoLabelCharSheet.text = "I can try to repair something, but it will take some time.";
				}else{
					Engine.instance.InfoLabelCharSheet.text = "Hammer and nails? Never used those...";
				}
			}
		}					        }

	}
}
