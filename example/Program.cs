// The engine's part of the game: builds the two scenes as Unity's inspector would hold them,
// runs frames and plays a player's clicks and waits. Usage: [--prefs FILE] [wait SECONDS | click NAME-OR-PATH | screen]...
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game headless from the command line. Main reads an optional prefs file and a list of
/// commands, and Start resets the engine host and runs scene 0. Each command then advances time in
/// 0.02-second frames, presses a button through its onClick listeners, or prints every visible
/// text. Register runs once per process: it builds the building prefabs and the small prefabs that
/// scenes spawn from, then hands the host the two scene builders. Scene0 and Scene1 rebuild their
/// objects each time the host loads that scene, wiring components to each other as serialized
/// inspector fields would. Make, Label, Panel, Get and Asset are the helpers they build with.
/// </summary>
public static class Game {

/// <summary>
/// Ten building prefabs, indexes 0 to 9. Every planet's buildings_sources points at this same
/// array.
/// </summary>
static GameObject[] buildings = new GameObject[10];
/// <summary>
/// These prefabs are built once in Register and reused by Scene1 on every load. An unset bubble
/// also tells Start that Register has not run yet.
/// </summary>
static GameObject bubble, coin, number, rocket, landingFx;

public static void Main (string[] args) {
	var prefs = "game.prefs";
	// The prefs option counts only as the first two arguments. The pair is then dropped, so the
	// loop sees only commands.
	if(args.Length > 1 && args[0] == "--prefs") {
		prefs = args[1];
		args = args.Skip(2).ToArray();
	}
	Start(prefs);
	// Commands run in order. A wait takes the next argument as seconds, rounded to whole
	// 0.02-second frames (1.5 becomes 75 steps). A click takes the next argument as a name or
	// path. Any other word is skipped.
	for(var i=0; i<args.Length; i++) {
		if(args[i] == "wait") Host.Wait(float.Parse(args[++i]));
		else if(args[i] == "click" && !Click(args[++i])) Console.WriteLine("cannot click " + args[i]);
		else if(args[i] == "screen") Console.WriteLine(Screen());
	}
	// The final screen is printed even when no screen command was given, and Quit writes the prefs
	// back to the same file.
	Console.WriteLine(Screen());
	Host.Quit();
}


public static void Start (string prefs) {
	// Scene objects are rebuilt on every load, but prefabs and scene builders must be registered
	// only once.
	if(!bubble) Register();
	Host.Start(prefs);
	// Five frames let Start and the first Updates run in scene 0 before any command is played.
	Host.Wait(0.1f);
}


public static bool Click (string nameOrPath) {
	// Find matches the given path against the end of each object's hierarchy path, takes the first
	// match and skips inactive objects. So a button inside a hidden panel cannot be clicked, and a
	// repeated name such as Close needs its parent, as in ShopPanel/Close.
	var go = GameObject.Find(nameOrPath);
	var btn = go ? (Button)go.GetComponent(typeof(Button)) : null;
	if(!btn || !btn.enabled || !btn.interactable) return false;
	// Listeners run at once, outside any frame. One frame is then stepped so that Updates and due
	// timers see the click before the next command.
	btn.onClick.Invoke();
	Host.Step();
	return true;
}


public static string Screen () {
	// Lists only texts that are non-empty, on active objects, with an enabled Text component, each
	// as object name and text. The GUI.Box labels drawn in the last frame's OnGUI follow.
	var lines = Host.Active<Text>().Where(t => t.text != "").Select(t => t.name + ": " + t.text);
	return "--- screen\n" + string.Join("\n", lines.Concat(Host.guiLabels.Select(l => "GUI.Box: " + l)));
}


/// <summary>
/// Components are added in the given order, and none is awoken while the host is building a scene.
/// SetParent with false keeps the new object's local values under its parent.
/// </summary>
static GameObject Make (string name, Transform parent, params Type[] components) {
	var go = new GameObject(name);
	if(parent) go.transform.SetParent(parent, false);
	foreach(var c in components) go.AddComponent(c);
	return go;
}


static Text Label (string name, Transform parent, string text) {
	var t = (Text)Make(name, parent, typeof(Text)).GetComponent(typeof(Text));
	t.text = text;
	return t;
}


/// <summary>
/// Returns the first component assignable to T, or null when there is none.
/// </summary>
static T Get<T> (GameObject go) where T : Component {
	return (T)go.GetComponent(typeof(T));
}


/// <summary>
/// Every panel gets a Text label and a Close button that hides it. It starts hidden, so it shows
/// only once game code activates it.
/// </summary>
static GameObject Panel (string name, Transform parent, string text) {
	var panel = Make(name, parent);
	Label("Text", panel.transform, text);
	var close = Make("Close", panel.transform, typeof(Button));
	Get<Button>(close).onClick.AddListener(() => panel.SetActive(false));
	panel.SetActive(false);
	return panel;
}


/// <summary>
/// Creates an object whose only content is its name, for example Asset&lt;Sprite&gt;("coin0").
/// </summary>
static T Asset<T> (string name) where T : UnityEngine.Object, new() {
	return new T { name = name };
}


static void Register () {
	for(var i=0; i<10; i++) {
		buildings[i] = Make("building" + i, null, typeof(flyingBuilding));
		// Each building has a model child whose renderer holds two materials, walls then roof.
		Get<Renderer>(Make("model", buildings[i].transform, typeof(Renderer))).materials = new[] {Asset<Material>("walls"), Asset<Material>("roof")};
		// All ten share one resource path, so loading that path yields them in registration order.
		// Registering also removes them from the scene roots, which leaves them inactive and
		// untouched by frames.
		Host.RegisterAsset("Buildings/planet00", buildings[i]);
	}
	// The bubble prefab is a button, so spawned copies, named bubble(Clone), can be clicked like
	// any other button.
	bubble = Make("bubble", null, typeof(Button), typeof(moneyBubble), typeof(SmoothRandomMove), typeof(bubbleShake));
	Make("Image", bubble.transform, typeof(Image));
	Make("Text", bubble.transform, typeof(Text));
	coin = Make("coin", null, typeof(Image), typeof(FlyingImage));
	number = Make("number", null, typeof(Text), typeof(flyingNumber));
	rocket = Make("rocket", null, typeof(Rocket));
	landingFx = Make("landingFx", null, typeof(ParticleSystem));
	foreach(var prefab in new[] {bubble, coin, number, rocket, landingFx}) Host.RegisterAsset("Prefabs", prefab);

	// The host calls these builders by index whenever it loads a scene, after destroying the
	// previous scene's objects.
	Host.RegisterScene(0, Scene0);
	Host.RegisterScene(1, Scene1);
}


/// <summary>
/// Scene 0 holds a hidden loading screen with a text and an icon, plus an object carrying the
/// startup component.
/// </summary>
static void Scene0 () {
	var canvas = Make("CanvasLoading", null);
	var loading = Make("LoadingScreen", canvas.transform);
	Label("Text", loading.transform, "Loading...");
	Make("Icon", loading.transform, typeof(Image), typeof(objRotate));
	loading.SetActive(false);
	Make("startup", null, typeof(startup));
}


/// <summary>
/// The host runs this with waking turned off. No Awake or OnEnable runs before every field set
/// below is in place.
/// </summary>
static void Scene1 () {
	var b = Get<@base>(Make("base", null, typeof(@base), typeof(AudioSource), typeof(developData)));
	b.audioSource = Get<AudioSource>(b.gameObject);
	// Every public AudioClip field of @base gets an asset named after the field minus its first
	// ten characters. A field named with a ten-character prefix followed by X gets an asset named
	// X.
	foreach(var f in typeof(@base).GetFields().Where(f => f.FieldType == typeof(AudioClip))) f.SetValue(b, Asset<AudioClip>(f.Name.Substring(10)));
	b.number_source = number;
	b.rocket_source = rocket;
	b.landing_fx_source = landingFx;
	b.planets_colors = new[] {Color.white, Color.red, new Color(0.3f, 0.6f, 1, 1)};
	b.civilizations_names = new[] {"Humans", "Zorgons", "Krell"};
	// One sprite per civilization, in the same order as the names.
	b.civilizations_sprites = b.civilizations_names.Select(n => Asset<Sprite>(n)).ToArray();
	b.ExpeditionsBuldingNeedID = 1;
	b.artefacts = new[] {new Artefact(0), new Artefact(1), new Artefact(2)};
	// The bonus values are fractions matching the descriptions: 0.1 for +10%, 0.25 for +25% and
	// 0.5 for +50%.
	b.artefacts[0].title = "Ancient Engine"; b.artefacts[0].desc = "+10% income"; b.artefacts[0].DPSbonus = 0.1f;
	b.artefacts[1].title = "Crystal Silo"; b.artefacts[1].desc = "+25% storage"; b.artefacts[1].STORAGEbonus = 0.25f;
	b.artefacts[2].title = "Alien Blade"; b.artefacts[2].desc = "+50% kill reward"; b.artefacts[2].KILLbonus = 0.5f;

	var ui = Make("Canvas", null).transform;
	Make("ui_tmp_lower", ui);
	b.ScoreText = Label("ScoreText", ui, "");
	b.ScoreText.gameObject.AddComponent(typeof(ScalingFx));
	b.DPSText = Label("DPSText", ui, "");
	b.StorageSlider = Get<Slider>(Make("Storage", ui, typeof(Slider)));
	// Positions are pixels on the 1280 by 720 screen the host reports. The canvas root sits at the
	// origin, so world and local positions coincide.
	b.StorageSlider.transform.position = new Vector3(200, 80, 0);
	b.StorageValue = Label("StorageValue", b.StorageSlider.transform, "");
	b.StorageText = Label("StorageText", b.StorageSlider.transform, "STORAGE FULL");
	b.StorageText.gameObject.AddComponent(typeof(BlinkText));
	b.ScoreText.transform.position = new Vector3(640, 680, 0);

	b.TapButton = Get<Button>(Make("TapButton", ui, typeof(Button)));
	// (640, 360) is the centre of that screen. The score text above sits at (640, 680), near the
	// top.
	b.TapButton.transform.position = new Vector3(640, 360, 0);
	b.CollectButton = Get<Button>(Make("CollectButton", ui, typeof(Button), typeof(AudioSource), typeof(ButtonClickEvent)));
	Label("Text", b.CollectButton.transform, "").gameObject.AddComponent<TranslateTextElement>().textKey = "collect";
	// Ten buy buttons, one per building prefab. Ids 0 to 9 line up with the ten entries of every
	// planet's price and dps arrays.
	b.buyButtons = new ButtonHandler[10];
	for(var i=0; i<10; i++) {
		var buy = Make("Buy" + i, ui, typeof(Button), typeof(ButtonHandler), typeof(AudioSource), typeof(ButtonClickEvent));
		Make("Image", buy.transform, typeof(Image));
		Label("Price", buy.transform, "");
		Label("Count", buy.transform, "");
		b.buyButtons[i] = Get<ButtonHandler>(buy);
		b.buyButtons[i].id = i;
	}

	string[] names = {"Terra", "Rubra", "Glacia"};
	// Unlock prices by planet index: Terra 0, Rubra 5000, Glacia 200000.
	long[] unlock = {0, 5000, 200000};
	b.planets = new Planet[3];
	b.planetButtons = new PlanetID[3];
	for(var i=0; i<3; i++) {
		var pl = Get<Planet>(Make("Planet" + i, null, typeof(Planet)));
		Make("buildings", pl.transform);
		// The planet sphere holds a particle child named fx, capped at 100 particles. The enemy
		// planet below gets a sphere without one.
		Make("fx", Make("planetSphere", pl.transform).transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>().maxParticles = 100;
		pl.planetName = names[i];
		pl.unlock_price = unlock[i];
		pl.planetSizeInitial = 1;
		pl.maxBuildingsTotal = 100;
		pl.click_dps_mult = 0.05f;
		pl.buildings_price_mult = 1.15f;
		// All three planets share the same ten prefabs and the same price and dps tables. Icons
		// are named after the prefabs, building0 to building9.
		pl.buildings_sources = buildings;
		pl.buildings_icons = buildings.Select(s => Asset<Sprite>(s.name)).ToArray();
		pl.buildings_base_price = new long[] {10, 60, 400, 2500, 15000, 90000, 500000, 3000000, 20000000, 100000000};
		pl.buildings_dps = new[] {1, 4, 20, 90, 400, 2000, 9000, 40000, 200000, 900000};
		// Each planet gets its own bubble container under the canvas, Bubbles0 to Bubbles2, and
		// its own coin sprite, coin0 to coin2.
		pl.bubbles_root = Make("Bubbles" + i, ui).transform;
		pl.bubble_source = bubble;
		pl.currency_source = coin;
		pl.currency_sprite = Asset<Sprite>("coin" + i);
		b.planets[i] = pl;

		var btn = Make("PlanetButton" + i, ui, typeof(Button), typeof(PlanetID));
		Label("Text", btn.transform, "");
		// The attack mark starts hidden, unlike the expedition's NewMark below.
		Make("AttackMark", btn.transform, typeof(Image), typeof(JumpingObject)).SetActive(false);
		b.planetButtons[i] = Get<PlanetID>(btn);
		b.planetButtons[i].id = i;
	}

	// The enemy planet has the same buildings and planetSphere children as a planet but no fx. Its
	// button carries Text, Timer and Image children.
	var enemy = Make("PlanetEnemy", null, typeof(PlanetEnemy));
	Make("buildings", enemy.transform);
	Make("planetSphere", enemy.transform);
	b.planetEnemy = Get<PlanetEnemy>(enemy);
	b.EnemyButton = Get<Button>(Make("EnemyButton", ui, typeof(Button)));
	b.EnemyButton.transform.position = new Vector3(1000, 500, 0);
	Label("Text", b.EnemyButton.transform, "");
	Label("Timer", b.EnemyButton.transform, "");
	Make("Image", b.EnemyButton.transform, typeof(Image));

	b.ExpeditionButton = Get<Button>(Make("ExpeditionButton", ui, typeof(Button)));
	Make("NewMark", b.ExpeditionButton.transform, typeof(Image), typeof(JumpingObject));
	b.ExpeditionPanel = Panel("ExpeditionPanel", ui, "");
	// The start button's label is also named Text, so the path StartButton/Text tells it apart
	// from the panel's own Text.
	Label("Text", Make("StartButton", b.ExpeditionPanel.transform, typeof(Button)).transform, "").gameObject.AddComponent<TranslateTextElement>().textKey = "start";
	b.NewArtefactWindow = Panel("NewArtefactWindow", ui, "");
	Label("Title", b.NewArtefactWindow.transform, "");
	Label("Desc", b.NewArtefactWindow.transform, "");
	Make("Image", b.NewArtefactWindow.transform, typeof(Image));
	b.ShopPanel = Panel("ShopPanel", ui, "SHOP");
	b.DoubleOfferPanel = Panel("DoubleOfferPanel", ui, "DOUBLE OFFER");
	b.ProtectionHint = Panel("ProtectionHint", ui, "");
	// FindChild takes the first direct child named Text, which is the label Panel made.
	b.ProtectionHint.transform.FindChild("Text").gameObject.AddComponent<TranslateTextElement>().textKey = "protection hint";

	var w = b.StartupInfoWindow = Make("StartupInfoWindow", ui);
	// The window's labels start empty, and only TextWarning carries a text key.
	foreach(var n in new[] {"Title", "Attacks", "Collected", "ResLost", "TRes", "TextWarning"}) Label(n, w.transform, "");
	w.transform.FindChild("TextWarning").gameObject.AddComponent<TranslateTextElement>().textKey = "warning";
	// This is the only object named Button, so Click("Button") reaches it. Its label reads Close.
	Label("Text", Make("Button", w.transform, typeof(Button), typeof(ButtonDelayedActivation)).transform, "Close");
	var pro = Make("GetProtectionButton", w.transform, typeof(Button));
	Label("Text", pro.transform, "");
	Make("Image", pro.transform, typeof(Image), typeof(SmoothRandomMove));
	// Hidden until game code shows it. While hidden, none of its buttons can be clicked.
	w.SetActive(false);
}

}
