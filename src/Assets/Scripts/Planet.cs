/*
 * An idle-economy planet keeps a spendable score and a separate storage that fills each second
 * from a per-second rate derived from building counts, and it saves both to PlayerPrefs under keys
 * unique to the planet. Init builds those keys and loads the saved building counts. It then
 * respawns the building objects, recomputes the rate and prices, and starts the one-second tick.
 * Last, it applies offline storage gain and simulated attack losses measured from a saved
 * timestamp. The tick fills storage, redraws bubbles and checks expeditions, while Update drives
 * rotation and the enemy timer, whose strike drains storage and then score. Most bonuses, flags,
 * audio and UI come from the shared @base.script object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class Planet : MonoBehaviour {

public int planetId;
public string planetName;

public float planetSizeInitial;
/// <summary>
/// Current scale factor; SetPlanetSize derives it from planetSizeInitial and caps it at 2.
/// AddBulding also uses it to place buildings at radius 4.95 times this value.
/// </summary>
public float planetSize;

/// <summary>
/// Cap on spawned building objects, not on owned counts; once reached, AddBulding removes an
/// existing object before it adds a new one.
/// </summary>
public int maxBuildingsTotal;

public bool unlocked;
/// <summary>
/// Spendable total, kept at zero or above by AddScore and saved as a string.
/// </summary>
public long score;
public float dps;
/// <summary>
/// Uncollected amount, kept between 0 and StorageMax by AddScoreToStorage and by the offline load.
/// </summary>
public long storage_score;
/// <summary>
/// Seconds of dps that storage can hold; Init sets it to 4 hours when shielded and 2 hours
/// otherwise.
/// </summary>
public int storageTimeToFull;
public float click_dps;
public float click_dps_mult;
/// <summary>
/// Growth factor applied once per owned building of a type in UpdatePrices.
/// </summary>
public float buildings_price_mult;

/// <summary>
/// The arrays below are indexed by building id. Init allocates buildings_price and buildings_number
/// with 10 slots, and loops use those lengths, so the other arrays need at least 10 entries.
/// </summary>
public GameObject[] buildings_sources;
public Sprite[] buildings_icons;
public long[] buildings_base_price;
public long[] buildings_price;
public int[] buildings_number;
public int[] buildings_dps;
/// <summary>
/// Spawned building objects, with one list per building id; RebuildAllBuildings refills it.
/// </summary>
public List<List<GameObject>> buildings = new List<List<GameObject>>();

public long unlock_price;

public int max_building_id;

public Transform buildings_root;
public Transform bubbles_root;

public GameObject bubble_source;

public GameObject currency_source;
public Sprite currency_sprite;

/// <summary>
/// Ensures the offline report window is shown at most once for this instance.
/// </summary>
public bool infoWindowAlreadyShown;

public bool is_current;


//keys
string storage_amount_save_str;
/// <summary>
/// Init fills these keys as "p" + id + suffix, so each planet has its own entries; the
/// building-count key also gets the building index appended.
/// </summary>
string storage_start_time_save_str;
string buildings_number_save_str;
string score_save_str;
string lock_save_str;
string max_building_id_save_str;
string expedition_time_save_str;
string expedition_price_save_str;


/// <summary>
/// Fixed bubble slots; bubbles_num counts the live ones, and PopBubble divides storage by it.
/// </summary>
public GameObject[] bubbles;
public int bubbles_max;
public int bubbles_num;


//EXPEDITIONS
public int expedition_first_collect_time;
/// <summary>
/// Both collect times are in seconds and are multiplied by dps to price an expedition.
/// </summary>
public int expedition_collect_time;
/// <summary>
/// Start time of the running expedition, filled by GetExpeditionTime.
/// </summary>
public DateTime expedition_time;
public long expedition_price;
public bool expedition_new_mark;
public int new_artefact;

//durations in minutes
int premium_expedition_duration;
int basic_expedition_duration;

public Enemy enemy;
/// <summary>
/// Where EnemyButton sits at startup; KillEnemy moves the button back here.
/// </summary>
public Vector3 enemyStartPos;

public Transform model;
public ParticleSystem surfaceFx;
/// <summary>
/// Spin speed in degrees per second; Update eases it toward 1, and Tap adds 3.
/// </summary>
float rotSpd;

public UnityEngine.UI.Text infoBtnText;
 
/// <summary>
/// Order matters here: the keys must exist before any load, and buildings_number must be loaded
/// before SetPlanetSize and RebuildAllBuildings read it. Score and dps must be ready before
/// LoadStorageOnINIT, which uses dps for offline gain and the storage cap. The enemy is created
/// last, and Update skips enemy logic while it is null.
/// </summary>
public void Init (int id) {
	planetId = id;
    score_save_str = "p"+id+"Score";
    lock_save_str = "p"+id+"Unlock";
    storage_amount_save_str = "p" + id + "StorageAmnt";
    storage_start_time_save_str = "p" + id + "StorageTime";
    buildings_number_save_str = "p"+id+"BldNum";
    max_building_id_save_str = "p"+id+"maxBldId";
    expedition_time_save_str = "p"+id+"expedition";
    expedition_price_save_str = "p"+id+"expeditionPrice";
	
    if(@base.script.shield) storageTimeToFull = 4*3600;
    else storageTimeToFull = 2*3600;

    expedition_first_collect_time = 3600;
    expedition_collect_time = 3600 ;
    premium_expedition_duration = 10;
    basic_expedition_duration = 120;
    
    // Captured before any enemy moves the button, so KillEnemy can restore it.
    enemyStartPos = @base.script.EnemyButton.transform.position;
    
    
    ReadLockState();

    is_current = false;

    // Needs child objects named "buildings" and "planetSphere"; the sphere's first child must
    // carry the surface particle system.
    buildings_root = transform.FindChild("buildings");
    buildings_root.gameObject.SetActive(false);
    model = transform.FindChild("planetSphere");
    surfaceFx = model.GetChild(0).GetComponent(typeof(ParticleSystem)) as ParticleSystem;

    // Ten building types; SetPlanetSize indexes up to 9.
    buildings_price = new long[10];
    buildings_number = new int[10];
    bubbles_num = 0;
    bubbles_max = 10;
	bubbles = new GameObject[bubbles_max];
	// Leaves counts without a saved key at 0, since GetInt defaults to 0.
	LoadBuildingsNumbers();

	SetPlanetSize(false);
	RebuildAllBuildings();
	
	GetScore();
	UpdateDPS();
	UpdatePrices();
	StartTickUpdate();
	LoadStorageOnINIT();
    
    enemy = new Enemy(planetId);
}


/// <summary>
/// Only the current planet shows its buildings and bubbles. On activation it rereads the score so
/// the shared score bar updates, recomputes dps for the dps bar, and redraws the bubbles.
/// </summary>
public void SetCurrent(bool state) {
	is_current = state;
	if(state) {
		buildings_root.gameObject.SetActive(true);
		bubbles_root.gameObject.SetActive(true);
		GetScore();
		UpdateDPS();
		SpawnBubbles();
	}
	else {
		buildings_root.gameObject.SetActive(false);
		bubbles_root.gameObject.SetActive(false);
	}
}


/// <summary>
/// Runs every frame for every planet, but rotation only animates on the current one.
/// </summary>
public void Update () {
	//animation of rotation
	if(is_current) {
		// Eases speed back toward 1; after a Tap raises it to 4, the extra speed fades over a few
		// seconds.
		rotSpd = Mathf.Lerp (rotSpd, 1, Time.deltaTime);
		
		var rotZ = transform.eulerAngles.z + Time.deltaTime * rotSpd;

		Vector3 tempVect = transform.eulerAngles;
		tempVect.z = rotZ;
		transform.eulerAngles = tempVect;	
	}
	
	
	
	//attacks!
	if(unlocked && enemy != null) {
		// Enemies act on every unlocked planet, current or not, so background planets can be
		// struck.
		EnemyUpdate();
	}
}


/// <summary>
/// Called once a second for every planet by InvokeRepeating, whether or not it is current. Boost
/// doubles the gain, and the cast truncates: dps 12.7 with boost adds 25.
/// </summary>
public void OneSecongTickUpdate () {
    var score_added = (long)((@base.script.boost)?(dps*2):(dps));
	AddScoreToStorage(score_added);
	if(is_current && unlocked) {
		if(dps>0) {
			@base.script.UpdateBuildingsButtons();
			
			SpawnBubbles(score_added);
			
			// The income popup appears only while storage still has room.
			if(storage_score<StorageMax()) @base.script.PopScoreText((int)score_added, false);

		}
	}
	
	// Called for its side effect: it completes a finished expedition.
	ExpeditionTimeLeft();
}


/// <summary>
/// The guard prevents a second repeating invocation, which would double income.
/// </summary>
public void StartTickUpdate () {
	if(!IsInvoking("OneSecongTickUpdate")) {
		InvokeRepeating ("OneSecongTickUpdate", 1, 1);
	}
}


/// <summary>
/// Clamps storage to the range 0 to StorageMax and saves it, which also restamps the storage time.
/// A zero amount skips the save.
/// </summary>
public void AddScoreToStorage (long s) {
	if((int)s!=0) {
	
	    var storageMax = StorageMax();
	    
		storage_score += s;
		
		if(storage_score<0) storage_score = 0;
		if(storage_score>storageMax) storage_score = storageMax;

		SaveStorageAmount();
	}
}


/// <summary>
/// dps is floored at 1 so the cap is never zero. Example: dps 50, 7200 s and a bonus of 0.5 give
/// 50*7200*1.5 = 540000.
/// </summary>
public long StorageMax () {
	var dps_tmp = (dps>0)?(dps):(1);
	return (long)(dps_tmp * storageTimeToFull * (1 + @base.script.STORAGEbonusTotal));
}

/// <summary>
/// Each save also resets the start time, so offline gain is counted from the last storage change.
/// </summary>
public void SaveStorageAmount () {
	PlayerPrefs.SetString (storage_amount_save_str, storage_score.ToString()); 
	SaveStorageStartTime();
}


public void SaveStorageStartTime () {
	
	// Stored as DateTime text and read back by DateTime.TryParse in GetStorageStartTime.
	PlayerPrefs.SetString (storage_start_time_save_str, DateTime.UtcNow.ToString()); 
	
}








/// <summary>
/// When the key is missing, this returns now and saves it. When parsing fails, it logs an error and
/// returns the value TryParse left, which is DateTime.MinValue.
/// </summary>
public DateTime GetStorageStartTime() {
	var s = new DateTime();
	if (!PlayerPrefs.HasKey (storage_start_time_save_str)) {
		s = DateTime.UtcNow;
		SaveStorageStartTime();
	}else {
        if (DateTime.TryParse( PlayerPrefs.GetString( storage_start_time_save_str ), out s )) {
        	return s;
        }
        else {
        	Debug.LogError("Trouble loading GetStorageStartTime");
        	return s;
        }
	}
    return s;
}




/// <summary>
/// On first run, this stores zero storage. Otherwise it adds dps times the seconds away (doubled by
/// boost) and clamps to StorageMax, then simulates attacks. Example: 600 s away, dps 20, no shield
/// gives a gain of 12000 under a cap of 144000. The damage is 20*600 = 12000, which empties
/// storage, and the report shows 10 to 15 attacks.
/// </summary>
public void LoadStorageOnINIT () {
		
	
	

    if (!PlayerPrefs.HasKey (storage_amount_save_str)) {
        storage_score = 0; 
        SaveStorageAmount();
    }
    else {
        if (!long.TryParse(PlayerPrefs.GetString(storage_amount_save_str), out storage_score)) {
            Debug.LogError("Error reading storage_amount_save_str");
		}
	
		// Snapshot of score before damage; the report's total line compares against it.
		var scoreStart = score;
		

	    // Measured from the time stamped by the last storage save.
	    TimeSpan elapsedTime = (DateTime.UtcNow - GetStorageStartTime());


        //storage
        var storage_elapsed = (long)(elapsedTime.TotalSeconds * dps );
        if(@base.script.boost) storage_elapsed *= 2;
        var storageMax = StorageMax();

		long resource_lost = 0;
		var storage_new = storage_score + storage_elapsed; 
		if(storage_new>storageMax) {
			storage_score = storageMax;
			resource_lost = storage_new - storage_score;
		}
		else {
			storage_score += storage_elapsed;
		}


		//storage update
		var storage_final = storage_score;
		
		
		
		//check enemy
	    var shielded = @base.script.shield;

        // One attack per whole second away, and none if away under 10 s.
        var attacks = (int)elapsedTime.TotalSeconds;
        if (elapsedTime.TotalSeconds < 10) attacks = 0; //10 seconds required

		// A shield makes offline attacks harmless; otherwise each one takes one second of dps.
		long d_strike_per_second;
		if(shielded) d_strike_per_second = 0;
		else d_strike_per_second = (long)dps;

		var damaged = d_strike_per_second * attacks;

		//cap large attacks just below storage max
		if(damaged >= storageMax*0.95f) damaged = (long)(storageMax*UnityEngine.Random.Range(0.95f,0.99f)); //just some visual

		//makes damage
		if(attacks>0) ApplyEnemyDamageToPlanet(damaged, false);
        
        SpawnBubbles();
            

		// Shown attack count is about one per 40 to 59 seconds away, and at least 1 or 2 when any
		// attack happened.
		int killtime = attacks / UnityEngine.Random.Range(40,60);
		if(killtime < 1 && attacks>0) killtime = UnityEngine.Random.Range(1,3);


		var activePlanet = @base.curPlanetId == planetId;


		if(attacks>0) {

		    // Report appears only for the active planet, only once at least one building of id 0
		    // exists, and only once per instance.
		    if(activePlanet&&buildings_number[0]>0 && !infoWindowAlreadyShown) {
		    if(PlayerPrefs.GetInt(@base.script.double_offer_save_str)==1) @base.script.DoubleOfferEnd();
				//main info box
				string atk = killtime.ToString();
				if(killtime > 999) atk = ">999";
				
				int time_left = 0;
				string time_type = null;
				
				// Picks the unit: over 48 h shows days, over 120 min hours, over 120 s minutes,
				// else seconds. Example: 3 h is 180 min, which shows "3" Hours.
				if(elapsedTime.TotalHours > 48) {
				    time_left = (int)elapsedTime.TotalDays;
				    time_type = Localizatron.Instance.Translate("Days");
				}
				else if(elapsedTime.TotalMinutes > 120) {
				    time_left = (int)elapsedTime.TotalHours;
				    time_type = Localizatron.Instance.Translate("Hours");
				}
				else if(elapsedTime.TotalSeconds > 120) {
				    time_left = (int)elapsedTime.TotalMinutes;
				    time_type = Localizatron.Instance.Translate("Minutes");
				}
				else {
				    time_left = (int)elapsedTime.TotalSeconds;
				    time_type = Localizatron.Instance.Translate("Seconds");
				}
				
				
				// CloseStartupWindow later sets Time.timeScale back to 1.
				@base.script.Pause();
				
				var pwindow = @base.script.StartupInfoWindow;
				pwindow.SetActive(true);
				((pwindow.transform.FindChild("Title")).GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text).text = ""+Localizatron.Instance.Translate("planet")+" "+planetName+" "+Localizatron.Instance.Translate("survived for")+"\n"+time_left+time_type;

				var colorRed = Color.red;
				var colorGreen = new Color(18f/255f,156f/255f,0,1);


				((pwindow.transform.FindChild("Attacks")).GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text).text = ""+atk; 
				((pwindow.transform.FindChild("Attacks")).GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text).color = colorRed;
			
			
				((pwindow.transform.FindChild("Collected")).GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text).text = @base.script.FormatCurrency(storage_final);
				((pwindow.transform.FindChild("Collected")).GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text).color = colorGreen;
				((pwindow.transform.FindChild("ResLost")).GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text).text = @base.script.FormatCurrency(damaged);
				((pwindow.transform.FindChild("ResLost")).GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text).color = (damaged<=0)?colorGreen:colorRed;

				// Total counts score plus storage; it is green with a plus sign when above
				// scoreStart and red otherwise.
				var total_res_text = ((pwindow.transform.FindChild("TRes")).GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text);
				var total_res_now = score+storage_score;
				var total_res_difference = total_res_now - scoreStart;
				if(total_res_difference>0) {
                    total_res_text.color = colorGreen;
				    total_res_text.text = @base.script.FormatCurrency(total_res_now)+ " (+"+ @base.script.FormatCurrency(total_res_difference) + ")";
				}
				else {
                    total_res_text.color = colorRed;
				    total_res_text.text = @base.script.FormatCurrency(total_res_now)+ " ("+ @base.script.FormatCurrency(total_res_difference) + ")";
				}

				var pwindow_button_close = ((pwindow.transform.FindChild("Button")).GetComponent(typeof(UnityEngine.UI.Button)) as UnityEngine.UI.Button);
				// Listeners are cleared before adding, so repeated showings don't stack close
				// handlers.
				pwindow_button_close.onClick.RemoveAllListeners();	
					pwindow_button_close.onClick.AddListener(() => {CloseStartupWindow(); @base.script.PlayButtonSound();});
				pwindow_button_close.gameObject.SetActive(true);
				var pwindow_button_getpro = ((pwindow.transform.FindChild("GetProtectionButton")).GetComponent(typeof(UnityEngine.UI.Button)) as UnityEngine.UI.Button);
				pwindow_button_getpro.onClick.RemoveAllListeners();	
				
				pwindow_button_getpro.onClick.AddListener(() => {
				@base.script.OpenShop();
				CloseStartupWindow(); @base.script.PlayButtonSound();});
				
				
				infoBtnText = ((pwindow_button_getpro.transform.FindChild("Text")).GetComponent(typeof(UnityEngine.UI.Text)) as UnityEngine.UI.Text);
				// A permanent shield hides the protection button and warning. A timed shield turns
				// the button text into a countdown through ungui_func. With no shield, the warning
				// shows and the button also opens the double offer.
				if(@base.script.shieldForever) {
				    pwindow_button_getpro.gameObject.SetActive(false);
				    (pwindow.transform.FindChild("TextWarning")).gameObject.SetActive(false);
				}
				else {
				    pwindow_button_getpro.gameObject.SetActive(true);
				    if(@base.script.shield) {
                        @base.script.ungui_func = UpdateInfoTimer;
                        (pwindow.transform.FindChild("TextWarning")).gameObject.SetActive(false);
				    }
				    else {
				        infoBtnText.text = Localizatron.Instance.Translate("PROTECT YOUR PLANETS");
                        (pwindow.transform.FindChild("TextWarning")).gameObject.SetActive(true);
				        pwindow_button_getpro.onClick.AddListener(() => @base.script.ShowDoubleOffer());
				   }
				}

				var pwindow_button_getpro_move = ((pwindow_button_getpro.transform.FindChild("Image")).GetComponent(typeof(SmoothRandomMove)) as SmoothRandomMove);
				pwindow_button_getpro_move.StartMoving(2, 50, 3);
				
				
				infoWindowAlreadyShown = true;
				@base.script.audioSource.PlayOneShot( @base.script.audioClip_levelup );
				
			}

		}
		
	}
	
}



/// <summary>
/// Storage absorbs damage first, and any excess comes out of score. Example: storage 300 and damage
/// 500 take 200 from score and leave storage 0; damage 100 leaves storage 200.
/// </summary>
public void ApplyEnemyDamageToPlanet (long damage, bool showfx) {
	//overflow damages the planet
    if(damage >= storage_score) {
       var overdamage = (damage - storage_score);
       
       AddScore(-overdamage, showfx);
       
       damage = storage_score + overdamage;
       
       storage_score = 0;
    }
	else storage_score -= damage;
	
	if(storage_score < 0) storage_score = 0;
	
	SaveStorageAmount();
	
}





/// <summary>
/// Clears the countdown hook set for the report's shield timer and restores normal time flow.
/// </summary>
public void CloseStartupWindow () {
	@base.script.StartupInfoWindow.SetActive(false);
	@base.script.ungui_func = null;
	Time.timeScale = 1;
}


/// <summary>
/// The null check covers calls before the report window has set the text reference.
/// </summary>
public void UpdateInfoTimer () {
    if(infoBtnText) infoBtnText.text = ""+Localizatron.Instance.Translate("Time Left:") +" "+@base.script.TimeSpanToString(@base.script.shieldEndTime - DateTime.UtcNow);
}



/// <summary>
/// Moves all storage into score and resets the storage stamp; empty storage only restamps the time.
/// </summary>
public void CollectStorage () {
	if(storage_score <= 0) {
		SaveStorageAmount();
	}
	else {
		var collected = storage_score;
		AddScore(collected);
		storage_score = 0;
		SaveStorageAmount();
		@base.script.UpdateBuildingsButtons();
		
		AllFxFlyToScore();
        
        // Storage is already zero here, so the pops inside move nothing more into score.
        KillAllBubbles();
                
        if(collected > 0) @base.script.PopScoreText((int)collected, 2f);
        
	}
}



public void AddScore (long s) {
	AddScore(s, true);
}


/// <summary>
/// Keeps score at zero or above and saves on every change. The bar and popup are touched only for
/// the current planet, so background planets never spawn effects.
/// </summary>
public void AddScore (long s, bool spawnFx) {
	if((int)s!=0) {
		score += s;
		if(score<0) score = 0;
		
		SaveScore();

		if(is_current) @base.script.UpdateScoreBar();
		else spawnFx = false;
		
		if(spawnFx) @base.script.PopScoreText((int)s);
	}
}


/// <summary>
/// Counts spawned objects, not owned counts; AddBulding compares this with maxBuildingsTotal.
/// </summary>
public int TotalBuildings () {
	var val = 0;
	for(var i=0;i<buildings.Count;i++) {
		val = val + buildings[i].Count;
	}
	return val;
}


public void AddBulding (int id) {
	AddBulding(id, true);
}


/// <summary>
/// Spawns one visual building of type id and needs buildings[id] to exist. At the cap, it first
/// removes a random object of the lowest building id that has any. It also scales surface particles
/// by the fill ratio measured before the add: 15 of 30 gives half of maxParticles.
/// </summary>
public void AddBulding (int id, bool playLanding) {
	var total = TotalBuildings();
	if(total >= maxBuildingsTotal) {
		var foundMax = 0;
		// Scanning downward leaves foundMax at the lowest non-empty index.
		for(var i=buildings.Count-1;i>=0;i--) {
			if(buildings[i].Count>0) foundMax = i;
		}

		if(foundMax>=0) {
			if(buildings[foundMax].Count>0) {
				var randId = UnityEngine.Random.Range(0,buildings[foundMax].Count-1);
				var remObj = buildings[foundMax][randId];
				buildings[foundMax].Remove(remObj);
				if(remObj) UnityEngine.Object.Destroy(remObj.gameObject);
			}
		}
	}
	







	GameObject obj = Instantiate(buildings_sources[id]);
	buildings[id].Add(obj);
	
	obj.transform.SetParent(buildings_root);
	
	((obj.transform.GetChild(0)).GetComponent<Renderer>()).materials[1].SetColor("_diffuseColor",@base.script.planets_colors[planetId]);

	// Starts straight above the root at the surface radius; the two RotateAround calls then
	// scatter it over the upper hemisphere.
	obj.transform.position = new Vector3(buildings_root.position.x, 4.95f*planetSize, buildings_root.position.z);
	obj.transform.RotateAround(buildings_root.position, Vector3.left, UnityEngine.Random.Range(0f,180f));
	obj.transform.RotateAround(buildings_root.position, Vector3.up,   UnityEngine.Random.Range(-90f,90f));

	if(playLanding) obj.SendMessage("PlayLanding");
	
	
	//surface fx
	var emission = surfaceFx.emission;
	var curve = new ParticleSystem.MinMaxCurve();
	curve.constantMax = surfaceFx.maxParticles * (1f*total/maxBuildingsTotal);
	emission.rate = curve;

}


public void SaveBuildingsNumber (int id) {
	PlayerPrefs.SetInt(buildings_number_save_str+id, buildings_number[id]);
}


/// <summary>
/// Clears the lists without destroying objects; SetPlanetSize destroys the old children itself
/// before calling this. Each id's list is added before its AddBulding calls, which index it, and
/// landing animations are skipped.
/// </summary>
public void RebuildAllBuildings () {
	buildings.Clear();
	for (var i = 0; i < buildings_number.Length; i++) {
		buildings.Add(new List<GameObject>());
		if(buildings_number[i]>0) {
			for(var b = 0; b < buildings_number[i]; b++) {
				AddBulding(i, false);
			}
		}
	}
}




/// <summary>
/// A missing or unparsable saved value gives 0.
/// </summary>
public void GetScore () {
	if (!long.TryParse (PlayerPrefs.GetString (score_save_str), out score)) {
		score = 0;
	}
	
	if(is_current) @base.script.UpdateScoreBar();
}

public void SaveScore () {
	PlayerPrefs.SetString (score_save_str, score.ToString());
}


/// <summary>
/// Sends every object tagged flyingRes toward the on-screen score text.
/// </summary>
public void AllFxFlyToScore () {
	var target = @base.script.ScoreText.rectTransform.position;
	var Fxs = GameObject.FindGameObjectsWithTag("flyingRes");
	foreach(var s in Fxs) {
		if(s) (((s.GetComponent(typeof(FlyingImage))) as FlyingImage)).SetTarget(target);
	}
}







public void Tap () {
	rotSpd = rotSpd + 3;
	ShakePlanet(1.01f);
}


/// <summary>
/// A quick pulse that restores scale after 0.05 s; cancelling the pending reset lets overlapping
/// shakes restart the timer.
/// </summary>
public void ShakePlanet (float size) {
	transform.localScale = Vector3.one * size;
	if(IsInvoking("PlanetScaleReset")) CancelInvoke("PlanetScaleReset");
	Invoke("PlanetScaleReset", 0.05f);
}


public void PlanetScaleReset () {
	transform.localScale = Vector3.one;
}


/// <summary>
/// Example: counts [3,1] with dps [2,10] give 16, and a bonus of 0.25 makes 20. A click then earns
/// 1 + 20*click_dps_mult.
/// </summary>
public void UpdateDPS () {
	var dpsTmp = 0;
			
	for(var i=0; i<buildings_number.Length;i++) {
		dpsTmp = dpsTmp + (buildings_dps[i] * buildings_number[i]);
	}
	
	dps = dpsTmp * (1 + @base.script.DPSbonusTotal);
	
	click_dps = 1 + dps * click_dps_mult;
	
	@base.script.UpdateDPSBar(dps);
}



public void SpawnBubbles () {
	SpawnBubbles(0);
}


/// <summary>
/// Updates the storage slider, the percent label and the full-storage label. It then aims for a
/// bubble count proportional to the fill ratio of 10 slots: 30% full targets 3. Each bubble's label
/// shows storage divided by that target.
/// </summary>
public void SpawnBubbles (long s) {
	if(!is_current) return;

	float storage_score_Fl = storage_score;
	float storageMaxFl = StorageMax();
	var procentage = storage_score_Fl/storageMaxFl ;
	@base.script.StorageSlider.maxValue = storageMaxFl;
	@base.script.StorageSlider.value = storage_score_Fl;
	
	var procentage_int = (int)(procentage*100);
	
	@base.script.StorageValue.text = procentage_int+"%";
	
	if(storage_score_Fl >= storageMaxFl) @base.script.StorageText.gameObject.SetActive(true);
	else @base.script.StorageText.gameObject.SetActive(false);
	
	var num = (int)(bubbles_max * procentage);
	
	// Below 10% full, storage over 7 seconds of dps still shows 2 bubbles and over 2 seconds shows
	// 1.
	if(num == 0) {
		if(storage_score > dps*7) num = 2;
		else if(storage_score > dps*2) num = 1;
	}
	
	if(num>0) {
		
		var val = storage_score / num;

		for(var i=0; i<bubbles_max; i++) {
			
			var spawnedNew = false;
			
			// Fills empty slots while num exceeds bubbles_num; each spawn raises bubbles_num and
			// lowers num.
			if(num>bubbles_num && !bubbles[i]) {
				bubbles[i] = AddBubble(i);
				bubbles_num++;
				num--;
				spawnedNew = true;
				
				@base.script.audioSource.PlayOneShot( @base.script.audioClip_bubble );
			}
			if(bubbles[i]) {
				bubbles[i].SendMessage("UpdateText", val);
				
				
				//bubbles scaled to show storage level
				var bubbleScaleCal = 0.5f + 0.5f*procentage;
				// Existing bubbles only grow toward the fill scale of 0.5 to 1, while new ones are
				// set to it.
				if(bubbles[i].transform.localScale.magnitude <= bubbleScaleCal || spawnedNew) {
					bubbles[i].transform.localScale = Vector3.one*bubbleScaleCal;
				}
			}
		}
		

	}
	else {
		// Popping moves the remaining storage into score without popups.
		KillAllBubbles(false);
	}
}


/// <summary>
/// Places the bubble at a random screen point within 10–65% of the width and 20–50% of the height.
/// It hands the bubble this planet and its slot index for the later PopBubble call.
/// </summary>
public GameObject AddBubble (int id) {
	GameObject obj = Instantiate(bubble_source);
	obj.transform.SetParent(bubbles_root, false);
    obj.transform.position = new Vector3((UnityEngine.Random.Range(UnityEngine.Screen.width*0.1f, UnityEngine.Screen.width*0.65f)), (UnityEngine.Random.Range(UnityEngine.Screen.height*0.2f, UnityEngine.Screen.height*0.5f)), bubbles_root.position.z);

	((obj.GetComponent(typeof(moneyBubble))) as moneyBubble).Create(this, id);
	((obj.GetComponent(typeof(SmoothRandomMove))) as SmoothRandomMove).StartMoving(2,100,3);

	return obj;
}


/// <summary>
/// Each pop takes an equal share computed before the count drops. With 900 in storage and 3
/// bubbles, pops move 900/3, then 600/2, then 300/1, which empties storage into score.
/// </summary>
public void PopBubble (Vector3 pos, int id, bool spawnScoreFx) {
	var popvalue = storage_score / bubbles_num;
	bubbles[id] = null;
	bubbles_num--;
	
	AddScoreToStorage(-popvalue);
	AddScore(popvalue, false);
	if(spawnScoreFx) @base.script.PopScoreText((int)popvalue, pos);
}


public void KillAllBubbles () {
	KillAllBubbles(true);
}


/// <summary>
/// Destroys every live bubble and pops it, so the whole storage ends up in score.
/// </summary>
public void KillAllBubbles (bool spawnScoreFx) {
	if(bubbles==null) return;
	
	for(var i = 0; i<bubbles.Length; i++) {
		if(bubbles[i]) {
			
			var posTmp = bubbles[i].transform.position;
			
			UnityEngine.Object.Destroy(bubbles[i]);
			PopBubble(posTmp, i, false);
			
		}
	}
}


/// <summary>
/// Example: a base price of 100 with a mult of 1.15 and 3 owned gives 100*1.15^3 ≈ 152.
/// </summary>
public void UpdatePrices () {
	for(var i=0; i<buildings_price.Length;i++) {
		buildings_price[i] = (long)(buildings_base_price[i] * Mathf.Pow(buildings_price_mult, buildings_number[i]));
	}
}



/// <summary>
/// A missing key reads as 0, so planets start locked.
/// </summary>
public void ReadLockState () {
	if (PlayerPrefs.GetInt(lock_save_str) == 1) unlocked = true;
	else unlocked = false;

}

/// <summary>
/// Saves at once so the unlock survives a crash.
/// </summary>
public void Unlock () {
	PlayerPrefs.SetInt(lock_save_str, 1);
	unlocked = true;
	PlayerPrefs.Save();
}




//funny math continues :D
public void EnemyUpdate () {
	// While spawned, the enemy counts down to strike_time; otherwise a new one spawns once
	// arrive_delay seconds have passed since last_seen.
	if(enemy.spawned) {
		var t = enemy.strike_time - Time.time;
		
		if(is_current) @base.script.EnemyAnimUpdate(t);
		
		if(t<=0) {
			//strike!
			EnemyStrike();
		}
	}
	else {
		
		var t_next_spawn = enemy.arrive_delay - (Time.time - enemy.last_seen);
		if(t_next_spawn<=0) {
			//spawn!
            EnemySpawn();
		}
		
	}
}

/// <summary>
/// Picks a random civilization other than the player's avatar, falling back to 0, or 1 when the
/// avatar is 0. Off-screen unshielded planets get 1.5 s more before the strike and a map attack
/// mark.
/// </summary>
public void EnemySpawn () {
	
	var id_new = UnityEngine.Random.Range(0, @base.script.civilizations_sprites.Length);
	if(id_new == @base.script.player_avatar_id) id_new = ((@base.script.player_avatar_id!=0)?(0):(1));
	
	enemy.title = @base.script.civilizations_names[id_new];
	enemy.sprite = @base.script.civilizations_sprites[id_new];
	
	enemy.spawned = true;
    enemy.hp_max = 100;
    enemy.hp = enemy.hp_max;
    enemy.give_reward = false;
	enemy.spawn_time = Time.time;
    if(is_current) {
		enemy.strike_time = Time.time + enemy.strike_delay;
		@base.script.ShowEnemy(planetId);
		if(!@base.script.shield) @base.script.audioSource.PlayOneShot( @base.script.audioClip_alarm );
        else @base.script.audioSource.PlayOneShot( @base.script.audioClip_alarm , 0.5f);
		
	}
    else {
        enemy.strike_time = Time.time + enemy.strike_delay;
        if(!@base.script.shield) {
            enemy.strike_time = enemy.strike_time + 1.5f; //extra time to prepare "your time is up!"
            @base.script.SetAttackMarkAtPlanetId(planetId);
            @base.script.audioSource.PlayOneShot( @base.script.audioClip_radar_pulse );
        }
	}

}

public void EnemyStrike () {
    EnemyStrike(0);
}

/// <summary>
/// Under shield, the enemy dies at full damage with no reward. Otherwise the damage is an explicit
/// amount or, for a live enemy, all storage plus a share of score: 5–10% on planet 0, 20–50% on
/// planet 1 and 50–70% on others. Example: storage 1000 and score 10000 on planet 0 give 1500–2000.
/// </summary>
public void EnemyStrike (long amount) {
    if(@base.script.shield) {
        EnemyHit(enemy.hp_max, false, false);
    }
    else {
		long hitdmg;
		hitdmg  = 0; //default - passing parameters
		if(amount==0 && enemy!=null && enemy.spawned) {
			hitdmg = storage_score;
			
			if(planetId==0) hitdmg += (long)(score * UnityEngine.Random.Range(0.05f,0.1f));
    		else if(planetId==1) hitdmg += (long)(score * UnityEngine.Random.Range(0.2f,0.5f));
    		else hitdmg += (long)(score * UnityEngine.Random.Range(0.5f,0.7f));
		}
		else hitdmg = amount;
        
		if(hitdmg>0) {
			// Popping the bubbles first moves storage into score, so the hit then falls on score.
			if(hitdmg >= storage_score) KillAllBubbles(false);
			ApplyEnemyDamageToPlanet(hitdmg, false);
		}
        
        if(enemy!=null && enemy.spawned) KillEnemy();
        
        
        if(is_current) {
            @base.script.PopScoreText((int)(-hitdmg), 2f);
			ShakePlanet(1.1f);
            @base.script.audioSource.PlayOneShot( @base.script.audioClip_blast );
            @base.script.ShowProtectionHint_Delayed();
        }
        else {
			@base.script.audioSource.PlayOneShot( @base.script.audioClip_blast, 0.3f );
		}
		
		@base.script.UpdateBuildingsButtons();
    }
}

/// <summary>
/// A player hit marks the enemy for reward and triples damage under shield. A kill pays dps times 1
/// or 2 times (1 + KILLbonusTotal), doubled by boost: dps 100 with a bonus of 0.5 pays 150 or 300.
/// A non-lethal slowing hit pushes the strike back 0.1 s when over 2 s remain, or 0.05 s when over
/// 1 s remains.
/// </summary>
public void EnemyHit (float dmg, bool slowDown, bool hitByPlayer) {
    if(hitByPlayer) {
        enemy.give_reward = true;
        if(@base.script.shield) dmg *= 3;
    }
    
    enemy.hp -= dmg;
    if(enemy.hp<=0) {
        var bonus_time = dps * UnityEngine.Random.Range(1,3) * (1 + @base.script.KILLbonusTotal);
        if(@base.script.boost) bonus_time *= 2;
        if(enemy.give_reward) {
            AddScore((long)bonus_time);
            if(is_current) @base.script.PopScoreText((int)bonus_time, @base.script.EnemyButton.transform.position, 2f, true); //enemy dead FX 
        }
        
        if(is_current) @base.script.audioSource.PlayOneShot( @base.script.audioClip_alien_die );
		else @base.script.audioSource.PlayOneShot( @base.script.audioClip_alien_die, 0.3f );
		
		@base.script.UpdateBuildingsButtons();
		
        KillEnemy();
        
        if(!@base.script.shield) @base.script.ShowProtectionHint_FirstTime_Delayed();
    }
    else if(slowDown) {
        var t = enemy.strike_time - Time.time;
        if(t>2) enemy.strike_time = enemy.strike_time + 0.10f;
        else if(t>1) enemy.strike_time = enemy.strike_time + 0.05f;
    }
}

/// <summary>
/// Resets the enemy and the shared enemy button; Update then waits for the next arrival.
/// </summary>
public void KillEnemy () {
    enemy.spawned = false;
    enemy.Save();
    enemy.Reset();
    @base.script.EnemyButton.transform.position = enemyStartPos;
    @base.script.HideCurEnemy();
}








public void SaveMaxBuildingId(int id) {
	max_building_id = id;
	PlayerPrefs.SetInt(max_building_id_save_str, max_building_id);
}



/// <summary>
/// Saves the current max id when no key exists, so later loads read a stored value.
/// </summary>
public void LoadBuildingsNumbers () {
    if(!PlayerPrefs.HasKey(max_building_id_save_str)) SaveMaxBuildingId(max_building_id);
    else max_building_id = PlayerPrefs.GetInt(max_building_id_save_str);
	for(var i = 0; i < buildings_number.Length; i++) {
		buildings_number[i] = PlayerPrefs.GetInt(buildings_number_save_str+i);
	}
}


/// <summary>
/// Adds 0.2 for each owned type among ids 2 and 4–9, capped at 2: an initial size of 1 with types 2
/// and 4 owned gives 1.4. Buildings are destroyed and respawned at the new radius only when rebuild
/// is requested and the size changed.
/// </summary>
public void SetPlanetSize (bool rebuild) {
	var sizeAdd = 0.0f;
	if(buildings_number[2] > 0 ) {
		sizeAdd = sizeAdd + 0.2f; // 1m
	}
	if(buildings_number[4] > 0 ) {
		sizeAdd = sizeAdd + 0.2f; // 3m
	}
	if(buildings_number[5] > 0 ) {
		sizeAdd = sizeAdd + 0.2f; //8m
	}
	if(buildings_number[6] > 0 ) {
		sizeAdd = sizeAdd + 0.2f; //16m
	}
	if(buildings_number[7] > 0 ) {
		sizeAdd = sizeAdd + 0.2f; //15m
	}
	if(buildings_number[8] > 0 ) {
		sizeAdd = sizeAdd + 0.2f; //17m
	}
	if(buildings_number[9] > 0 ) {
		sizeAdd = sizeAdd + 0.2f; //19m
	}

	
	var sizeCal = planetSizeInitial + sizeAdd;
	if(sizeCal>2) sizeCal = 2;
	
	var rebuildNow = false;
	if(sizeCal != planetSize) {
		if(rebuild) rebuildNow = true;
	}
	
	
	planetSize = sizeCal;
	
	
	
	
	model.localScale = (Vector3.one * planetSize);
	
	if(rebuildNow) {
		foreach(Transform b in  buildings_root) {
			if(b) {
			    UnityEngine.Object.Destroy(b.gameObject);
			}
		}
		RebuildAllBuildings();
	}
}


public void SaveExpeditionTime () {
	PlayerPrefs.SetString (expedition_time_save_str, DateTime.UtcNow.ToString()); 
}



/// <summary>
/// A stored start time means an expedition is running; an unparsable value logs an error and counts
/// as none.
/// </summary>
public bool GetExpeditionTime () {
	if (!PlayerPrefs.HasKey(expedition_time_save_str)) return false; 
	else {
        if (DateTime.TryParse( PlayerPrefs.GetString(expedition_time_save_str), out expedition_time )) return true;
        else {
        	Debug.LogError("Trouble loading Expedition Time for "+planetName);
        	return false;
        }
	}
}


/// <summary>
/// True exactly when no expedition start time can be read.
/// </summary>
public bool ExpeditionAvailable () {
	if(!GetExpeditionTime()) return true;
	return false;
}



/// <summary>
/// Deleting the key stops later ticks from completing the same expedition again. It then grants and
/// queues an artefact, resets the price from the current dps and saves.
/// </summary>
public void ExpeditionComplete () {
	Debug.Log("Expedition complete");
    PlayerPrefs.DeleteKey(expedition_time_save_str);
    new_artefact = @base.script.GiveRandomArtefact();
    @base.script.newArtefacts.Push(new_artefact);
    
    
    //expedition price calculation
    SaveNewExpeditionPrice();


	PlayerPrefs.Save();
    
    if(@base.script.ExpeditionPanel.activeSelf) @base.script.OpenExpeditionPanel();
    @base.script.ShowNewArtefactsWindow();
    
    UpdateExpeditionNewMark();
    if(this == @base.script.curPlanet) @base.script.SetNewExpeditionMark();
    
    @base.script.audioSource.PlayOneShot( @base.script.audioClip_levelup );
 }





//check if epe is ready and handle its format of return values
public TimeSpan ExpeditionTimeLeft () {
    // With no expedition running, this returns an empty TimeSpan. Otherwise the end is the start
    // plus ExpeditionDuration minutes, and reaching it completes the expedition and returns zero.
    if(!GetExpeditionTime()) {
		return new TimeSpan();
    }

    var ET = expedition_time.AddMinutes(ExpeditionDuration());
    var t = ET - DateTime.UtcNow;
    
    if(ET <= DateTime.UtcNow) {
        ExpeditionComplete();
        return TimeSpan.Zero;
    }
    else return t;
}



/// <summary>
/// Minutes: 10 with the premium rocket, 120 otherwise.
/// </summary>
public int ExpeditionDuration () {
	var t = 0;
	if(@base.script.premiumRocket) t = premium_expedition_duration;
	else t = basic_expedition_duration;
	return t;
}


public void SaveNewExpeditionPrice () {
	SaveNewExpeditionPrice(0);
}

/// <summary>
/// A positive price is kept as given; otherwise the price is one hour of current dps. Example: dps
/// 20 gives 72000.
/// </summary>
public void SaveNewExpeditionPrice (long new_price) {
	if(new_price>0) expedition_price = new_price;
	else expedition_price = (long)(dps*expedition_collect_time);
	
	PlayerPrefs.SetString(expedition_price_save_str, expedition_price.ToString());
}


/// <summary>
/// A missing or unparsable price falls back to one hour of dps and is saved.
/// </summary>
public void GetExpeditionPrice () {
	var s = long.TryParse(PlayerPrefs.GetString(expedition_price_save_str), out expedition_price);
	if(!s || !PlayerPrefs.HasKey(expedition_price_save_str)) {
		var p = (long)(dps*expedition_first_collect_time);
		SaveNewExpeditionPrice(p);
	}
}


/// <summary>
/// The mark shows once the planet owns the building type that expeditions need.
/// </summary>
public bool UpdateExpeditionNewMark () {
	if (buildings_number[@base.script.ExpeditionsBuldingNeedID] > 0) expedition_new_mark = true;
    else expedition_new_mark = false;
	
	return expedition_new_mark;
}



}
