/*
 * Runs the scene's game controller. It keeps the planets and the current one, wires the tap,
 * collect, enemy and expedition buttons to whichever planet is current, and refreshes the score,
 * buy buttons, enemy and expedition UI after each change. Awake publishes the instance. Start
 * loads artefact bonuses, initialises the planets and the enemy, selects the planet in curPlanetId
 * and only then hides the loading screen. Purchases, score effects and expeditions act on
 * curPlanet, while the artefact bonus totals are shared by every planet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class @base : MonoBehaviour {

public static @base script;
public static Transform ui_tmp_lower;
public static GameObject LoadingScreen;
/// <summary>
/// Start selects this planet and SetCurrentPlanet stores each new choice here, so as a static it
/// outlives the instance.
/// </summary>
public static int curPlanetId;

public Planet[] planets;
public Planet curPlanet;
public PlanetID[] planetButtons;
/// <summary>
/// Each button's id indexes the current planet's price, icon and count arrays in
/// UpdateBuildingsButtons.
/// </summary>
public ButtonHandler[] buyButtons;
public PlanetEnemy planetEnemy;

public Text ScoreText;
public Text DPSText;
public Slider StorageSlider;
public Text StorageValue;
public Text StorageText;

public Button TapButton;
public Button CollectButton;
public Button EnemyButton;
public Button ExpeditionButton;

public GameObject StartupInfoWindow;
public GameObject ExpeditionPanel;
public GameObject NewArtefactWindow;
public GameObject ShopPanel;
public GameObject DoubleOfferPanel;
public GameObject ProtectionHint;

public GameObject number_source;
public GameObject rocket_source;
public GameObject landing_fx_source;

public Color[] planets_colors;
public string[] civilizations_names;
public Sprite[] civilizations_sprites;
public int player_avatar_id;

public AudioSource audioSource;
public AudioClip audioClip_alarm;
public AudioClip audioClip_alien_die;
public AudioClip audioClip_blast;
public AudioClip audioClip_bubble;
public AudioClip audioClip_building_drop;
public AudioClip audioClip_button;
public AudioClip audioClip_coin;
public AudioClip audioClip_heavy_swing;
public AudioClip audioClip_levelup;
public AudioClip audioClip_radar_pulse;

//no purchase code exists: these stay off
public bool shield;
public bool shieldForever;
public DateTime shieldEndTime;
public bool boost;
public bool premiumRocket;

public string double_offer_save_str = "doubleOffer";
public Action ungui_func;

//EXPEDITIONS
public int ExpeditionsBuldingNeedID;
public Artefact[] artefacts;
/// <summary>
/// ShowNewArtefactsWindow only peeks at the top id and never pops it; Stack.Peek throws
/// InvalidOperationException when the stack is empty.
/// </summary>
public Stack<int> newArtefacts = new Stack<int>();
public float DPSbonusTotal;
public float KILLbonusTotal;
public float STORAGEbonusTotal;


public void Awake () {
	script = this;
	ui_tmp_lower = GameObject.Find("ui_tmp_lower").transform;
	flyingBuilding.fx_source = landing_fx_source;
}


public void Start () {
	// Artefacts load and the totals are summed before any planet's Init runs, so the totals
	// already hold the saved amounts by then.
	foreach(var a in artefacts) a.Load();
	UpdateBonuses();

	for(var i=0; i<planets.Length; i++) planets[i].Init(i);
	if(!planets[0].unlocked) planets[0].Unlock();

	planetEnemy.Init();
	planetEnemy.buildings_root.gameObject.SetActive(true);

	// Runtime listeners are cleared first so that a second Start doesn't stack duplicate handlers.
	// Inspector listeners survive RemoveAllListeners. The lambdas read curPlanet at click time, so
	// they follow planet switches.
	TapButton.onClick.RemoveAllListeners();
	TapButton.onClick.AddListener(() => {curPlanet.Tap(); curPlanet.AddScore((long)curPlanet.click_dps);});
	CollectButton.onClick.RemoveAllListeners();
	CollectButton.onClick.AddListener(() => curPlanet.CollectStorage());
	EnemyButton.onClick.RemoveAllListeners();
	EnemyButton.onClick.AddListener(() => curPlanet.EnemyHit(10, true, true));
	ExpeditionButton.onClick.RemoveAllListeners();
	ExpeditionButton.onClick.AddListener(OpenExpeditionPanel);

	SetCurrentPlanet(curPlanetId);
	LoadingScreen.SetActive(false);
}


public void OnGUI () {
	if(ungui_func != null) ungui_func();
}


/// <summary>
/// A locked planet is paid for from the current planet's own score. With 6000 against an unlock
/// price of 5000, the old planet keeps 1000. If the score is short, the method returns and nothing
/// changes.
/// </summary>
public void SetCurrentPlanet (int id) {
	var p = planets[id];
	if(!p.unlocked) {
		if(curPlanet.score < p.unlock_price) return;
		curPlanet.AddScore(-p.unlock_price, false);
		p.Unlock();
	}
	if(curPlanet) curPlanet.SetCurrent(false);
	curPlanetId = id;
	curPlanet = p;
	p.SetCurrent(true);

	// Runs after curPlanet has changed, so its early-return check sees the new planet's enemy.
	HideCurEnemy();
	if(p.enemy.spawned) ShowEnemy(id);
	UpdateBuildingsButtons();
	p.UpdateExpeditionNewMark();
	SetNewExpeditionMark();
}


public void UpdateScoreBar () {
	ScoreText.text = FormatCurrency(curPlanet.score);
	((ScalingFx)ScoreText.GetComponent(typeof(ScalingFx))).PlayPop(1.2f);
	UpdateBuildingsButtons();
}


public void UpdateDPSBar (float dps) {
	DPSText.text = FormatCurrency((long)dps) + "/s";
}


/// <summary>
/// Divides by 1000 until the value is below 1000 or the unit reaches "Q". 1500 gives "1.5K", -2500
/// gives "-2.5K" and 1234567 gives "1.23M". Rounding can turn 999999 into "1000K".
/// </summary>
public string FormatCurrency (long s) {
	string[] units = {"", "K", "M", "B", "T", "Q"};
	double val = s;
	var u = 0;
	while(Math.Abs(val) >= 1000 && u < units.Length-1) {
		val /= 1000;
		u++;
	}
	if(u == 0) return s.ToString();
	return val.ToString("0.##") + units[u];
}


public void PopScoreText (int s) {
	PopScoreText(s, TapButton.transform.position, 1, true);
}

public void PopScoreText (int s, float size) {
	PopScoreText(s, StorageSlider.transform.position, size, true);
}

public void PopScoreText (int s, bool toScore) {
	PopScoreText(s, TapButton.transform.position, 1, toScore);
}

public void PopScoreText (int s, Vector3 from) {
	PopScoreText(s, from, 1, true);
}

/// <summary>
/// Negative amounts only show their signed text and animate back. Zero and positive ones get a "+"
/// and also launch a currency image toward the score text, or toward the storage slider when
/// toScore is false.
/// </summary>
public void PopScoreText (int s, Vector3 from, float size, bool toScore) {
	var num = (GameObject)Instantiate(number_source, from, Quaternion.identity);
	num.transform.SetParent(ui_tmp_lower);
	num.transform.localScale = Vector3.one * size;
	var txt = (Text)num.GetComponent(typeof(Text));
	var fn = (flyingNumber)num.GetComponent(typeof(flyingNumber));
	if(s < 0) {
		txt.text = FormatCurrency(s);
		fn.AnimateBack();
		return;
	}
	txt.text = "+" + FormatCurrency(s);
	fn.Animate();

	var to = toScore ? ScoreText.rectTransform.position : StorageSlider.transform.position;
	var img = Instantiate(curPlanet.currency_source);
	((FlyingImage)img.GetComponent(typeof(FlyingImage))).Launch(from, to, 1000, 30);
}


public void PlayButtonSound () {
	audioSource.PlayOneShot(audioClip_button);
}


/// <summary>
/// An unaffordable id returns silently. Otherwise the price is deducted, the count is saved, and
/// the highest id is saved only when exceeded; then the model, size, prices and income are rebuilt.
/// For example, a score of 15 against a price of 10 leaves 5.
/// </summary>
public void ButtonClick (int id) {
	var p = curPlanet;
	var price = p.buildings_price[id];
	if(p.score < price) return;

	p.AddScore(-price, false);
	p.buildings_number[id]++;
	p.SaveBuildingsNumber(id);
	if(id > p.max_building_id) p.SaveMaxBuildingId(id);
	p.AddBulding(id);
	p.SetPlanetSize(true);
	p.UpdatePrices();
	p.UpdateDPS();
	UpdateBuildingsButtons();
}


/// <summary>
/// A button shows for ids up to one past the highest owned, so with max_building_id 0 the ids 0 and
/// 1 are active. Each button needs children named Image, Price and Count.
/// </summary>
public void UpdateBuildingsButtons () {
	var p = curPlanet;
	foreach(var b in buyButtons) {
		b.gameObject.SetActive(b.id <= p.max_building_id + 1);
		((Button)b.GetComponent(typeof(Button))).interactable = p.score >= p.buildings_price[b.id];
		((Image)b.transform.FindChild("Image").GetComponent(typeof(Image))).sprite = p.buildings_icons[b.id];
		((Text)b.transform.FindChild("Price").GetComponent(typeof(Text))).text = FormatCurrency(p.buildings_price[b.id]);
		((Text)b.transform.FindChild("Count").GetComponent(typeof(Text))).text = "" + p.buildings_number[b.id];
	}
}


//enemies
public void ShowEnemy (int id) {
	var e = planets[id].enemy;
	EnemyButton.gameObject.SetActive(true);
	((Text)EnemyButton.transform.FindChild("Text").GetComponent(typeof(Text))).text = e.title;
	((Image)EnemyButton.transform.FindChild("Image").GetComponent(typeof(Image))).sprite = e.sprite;
	planetEnemy.gameObject.SetActive(true);
}


/// <summary>
/// Also refreshes every planet button. The attack mark shows on non-current planets with a spawned
/// enemy, and the label shows the planet's name or its formatted unlock price. The enemy UI is
/// hidden only when the current planet has no enemy.
/// </summary>
public void HideCurEnemy () {
	foreach(var b in planetButtons) {
		var p = planets[b.id];
		b.transform.FindChild("AttackMark").gameObject.SetActive(p.enemy.spawned && !p.is_current);
		((Text)b.transform.FindChild("Text").GetComponent(typeof(Text))).text = p.unlocked ? p.planetName : FormatCurrency(p.unlock_price);
	}
	if(curPlanet.enemy.spawned) return;
	EnemyButton.gameObject.SetActive(false);
	planetEnemy.gameObject.SetActive(false);
}


public void EnemyAnimUpdate (float t) {
	((Text)EnemyButton.transform.FindChild("Timer").GetComponent(typeof(Text))).text = Mathf.Max(t, 0).ToString("0.0");
}


public void SetAttackMarkAtPlanetId (int id) {
	planetButtons[id].transform.FindChild("AttackMark").gameObject.SetActive(true);
}


public void ShowProtectionHint_Delayed () {
	// Invoke finds the method by name after one second of scaled time. Renaming ShowProtectionHint
	// breaks it silently, and a time scale of 0 holds it back.
	Invoke("ShowProtectionHint", 1);
}


public void ShowProtectionHint_FirstTime_Delayed () {
	if(PlayerPrefs.GetInt("protectionHint") == 1) return;
	PlayerPrefs.SetInt("protectionHint", 1);
	ShowProtectionHint_Delayed();
}


public void ShowProtectionHint () {
	ProtectionHint.SetActive(true);
}


//shop and offers
public void OpenShop () {
	ShopPanel.SetActive(true);
}


public void ShowDoubleOffer () {
	PlayerPrefs.SetInt(double_offer_save_str, 1);
	DoubleOfferPanel.SetActive(true);
}


public void DoubleOfferEnd () {
	PlayerPrefs.SetInt(double_offer_save_str, 0);
	DoubleOfferPanel.SetActive(false);
}


public void Pause () {
	Time.timeScale = 0;
}


public string TimeSpanToString (TimeSpan t) {
	// Uses the total hours, so spans past a day don't wrap: 26 h 5 min gives "26:05:00".
	return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds);
}


//EXPEDITIONS
public void OpenExpeditionPanel () {
	var p = curPlanet;
	var timeLeft = p.ExpeditionTimeLeft();
	ExpeditionPanel.SetActive(true);
	p.expedition_new_mark = false;
	SetNewExpeditionMark();

	var info = (Text)ExpeditionPanel.transform.FindChild("Text").GetComponent(typeof(Text));
	var btn = (Button)ExpeditionPanel.transform.FindChild("StartButton").GetComponent(typeof(Button));
	btn.gameObject.SetActive(false);

	if(p.buildings_number[ExpeditionsBuldingNeedID] == 0) {
		info.text = Localizatron.Instance.Translate("Expeditions need a building");
	}
	else if(!p.ExpeditionAvailable()) {
		info.text = Localizatron.Instance.Translate("Time Left:") + " " + TimeSpanToString(timeLeft);
	}
	else {
		p.GetExpeditionPrice();
		info.text = Localizatron.Instance.Translate("Expedition price:") + " " + FormatCurrency(p.expedition_price);
		btn.gameObject.SetActive(true);
		btn.interactable = p.score >= p.expedition_price;
		btn.onClick.RemoveAllListeners();
		// The handler captures p, so it charges the planet the panel was opened on. Listeners are
		// reset on each open so that clicks don't repeat.
		btn.onClick.AddListener(() => {
			p.AddScore(-p.expedition_price, false);
			p.SaveExpeditionTime();
			Instantiate(rocket_source, p.transform.position, Quaternion.identity);
			OpenExpeditionPanel();
		});
	}
}


public void SetNewExpeditionMark () {
	ExpeditionButton.transform.FindChild("NewMark").gameObject.SetActive(curPlanet.expedition_new_mark);
}


public int GiveRandomArtefact () {
	var a = artefacts[UnityEngine.Random.Range(0, artefacts.Length)];
	a.AddOne();
	UpdateBonuses();
	foreach(var p in planets) p.UpdateDPS();
	UpdateDPSBar(curPlanet.dps);
	return a.id;
}


/// <summary>
/// Each total is bonus times amount, summed over all artefacts. Bonuses of 0.1 with amount 2 and
/// 0.05 with amount 1 give 0.25.
/// </summary>
public void UpdateBonuses () {
	DPSbonusTotal = 0;
	KILLbonusTotal = 0;
	STORAGEbonusTotal = 0;
	foreach(var a in artefacts) {
		DPSbonusTotal += a.DPSbonus * a.amount;
		KILLbonusTotal += a.KILLbonus * a.amount;
		STORAGEbonusTotal += a.STORAGEbonus * a.amount;
	}
}


public void ShowNewArtefactsWindow () {
	var a = artefacts[newArtefacts.Peek()];
	NewArtefactWindow.SetActive(true);
	((Text)NewArtefactWindow.transform.FindChild("Title").GetComponent(typeof(Text))).text = Localizatron.Instance.Translate(a.title);
	((Text)NewArtefactWindow.transform.FindChild("Desc").GetComponent(typeof(Text))).text = Localizatron.Instance.Translate(a.desc);
	((Image)NewArtefactWindow.transform.FindChild("Image").GetComponent(typeof(Image))).sprite = a.sprite;
}


}
