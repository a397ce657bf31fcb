/*
 * Drives the game headless through Game and Host. Each test starts play on its own preferences
 * file, clicks objects by path, advances time, and checks scores, storage, texts and effects.
 * Restart quits and starts again on the same file, so only saved state carries over.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own empty preferences
	/// file.
	/// </summary>
	string prefs = Path.GetTempFileName();

	Planet Play () {
		// Start reads this static, which would otherwise carry over from an earlier test.
		@base.curPlanetId = 0;
		Game.Start(prefs);
		return @base.script.curPlanet;
	}

	Planet Restart () {
		Host.Quit();
		return Play();
	}

	Planet PlayWithBuilding () {
		var p = Play();
		// Exactly the price of building 0, which leaves a score of 0 and an income of 1 per
		// second.
		p.AddScore(10);
		Assert.True(Game.Click("Buy0"));
		return p;
	}

	static string Text (string path) {
		return ((Text)GameObject.Find(path).GetComponent(typeof(Text))).text;
	}

	static void AwayFor (TimeSpan away) {
		// Backdates planet 0's storage time so that the next start counts the gap as time away.
		PlayerPrefs.SetString("p0StorageTime", (DateTime.UtcNow - away).ToString());
	}

	static void WaitFor (Func<bool> done) {
		// Bounded at 3000 steps, so a condition that never holds fails instead of hanging.
		for(var i=0; i<3000 && !done(); i++) Host.Step();
		Assert.True(done());
	}


	[Fact]
	public void LoadingScreenStaysUntilTheGameIsSetUp () {
		Play();
		// A second start shows the loading screen again, and Start hides it within 0.1 s.
		Host.Start(prefs);
		Assert.True(@base.LoadingScreen.activeSelf);
		Host.Wait(0.1f);
		Assert.False(@base.LoadingScreen.activeSelf);
		Assert.True(GameObject.Find("CanvasLoading"));
		Assert.All(@base.script.planets, p => Assert.NotNull(p.enemy));
		Assert.True(@base.script.planets[0].unlocked && @base.script.planets[0].is_current);
		Assert.False(@base.script.planets[1].unlocked);
	}

	[Fact]
	public void PlanetSurvivesARestart () {
		var p = Play();
		p.AddScore(1000);
		foreach(var b in new[] {"Buy0", "Buy1", "Buy2"}) Assert.True(Game.Click(b));
		Assert.Equal(3, p.TotalBuildings());
		// The three buildings cost 470 of the 1000. Income goes to storage, not the score, so the
		// score is 530 after the restart, while storage may gain a few seconds of income.
		Host.Wait(2);
		var storage = p.storage_score;
		p = Restart();
		Assert.Equal(530, p.score);
		Assert.Equal(new[] {1, 1, 1}, p.buildings_number.Take(3));
		Assert.Equal(2, p.max_building_id);
		Assert.True(p.unlocked);
		Assert.InRange(p.storage_score, storage, storage + 5 * p.dps);
		Assert.Equal(3, p.buildings_root.childCount);
		Assert.Equal(1.2f, p.planetSize);
	}

	[Fact]
	public void BuyingABuildingPaysAndRaisesPriceAndIncome () {
		var p = Play();
		p.AddScore(15);
		// 15 minus the price of 10 leaves 5. The price then rises to 11, and only Buy0 and Buy1
		// show because the highest owned id is 0.
		Assert.True(Game.Click("Buy0"));
		Assert.Equal(5, p.score);
		Assert.Equal(1, p.buildings_number[0]);
		Assert.Equal(1, p.dps);
		Assert.Equal("11", Text("Buy0/Price"));
		Assert.Equal("1", Text("Buy0/Count"));
		Assert.True(GameObject.Find("Buy1"));
		Assert.Null(GameObject.Find("Buy2"));
		var model = p.buildings_root.GetChild(0).GetChild(0);
		Assert.True(model.localPosition.y > 0);
		Host.Wait(1);
		Assert.Equal(0, model.localPosition.y);

		// With 5 against 11 the button is disabled and dimmed, and a direct ButtonClick is refused
		// too.
		Assert.False(Game.Click("Buy0"));
		Assert.Equal(0.3f, ((Image)GameObject.Find("Buy0/Image").GetComponent(typeof(Image))).color.a);
		@base.script.ButtonClick(0);
		Assert.Equal(5, p.score);
		Assert.Equal(1, p.buildings_number[0]);
	}

	[Fact]
	public void IncomeFillsTheStorageUpToItsCap () {
		var p = PlayWithBuilding();
		// One per second for 3 s stores 3. AddScoreToStorage then stops at the cap of 7200.
		Host.Wait(3);
		Assert.Equal(3, p.storage_score);
		Assert.Equal(1, p.bubbles_num);
		Assert.Contains(Host.Active<flyingNumber>(), n => ((Text)n.GetComponent(typeof(Text))).text == "+1");

		p.AddScoreToStorage(100000);
		Assert.Equal(7200, p.storage_score);
		Host.Wait(1);
		Assert.Equal("100%", Text("StorageValue"));
		var full = (Text)GameObject.Find("StorageText").GetComponent(typeof(Text));
		var shown = full.enabled;
		// The full-storage text blinks, so the test waits for its enabled flag to toggle.
		WaitFor(() => full.enabled != shown);
	}

	[Fact]
	public void PoppingABubbleMovesItsShareToTheScore () {
		var p = PlayWithBuilding();
		Host.Wait(8);
		Assert.Equal(2, p.bubbles_num);
		// Eight seconds store 8 across two bubbles; popping one moves half of it to the score.
		Assert.True(Game.Click("Bubbles0/bubble(Clone)"));
		Assert.Equal(4, p.score);
		Assert.Equal(4, p.storage_score);
		var coin = Host.Active<FlyingImage>().Last();
		Assert.Equal((Vector2)@base.script.ScoreText.rectTransform.position, coin.target_pos);
	}

	[Fact]
	public void CollectMovesTheWholeStorage () {
		var p = PlayWithBuilding();
		Host.Wait(8);
		Assert.True(Game.Click("CollectButton"));
		// Collect moves all 8, and every coin flies to the score text.
		Assert.Equal(8, p.score);
		Assert.Equal(0, p.storage_score);
		var score = (Vector2)@base.script.ScoreText.rectTransform.position;
		Assert.All(Host.Active<FlyingImage>(), c => Assert.Equal(score, c.target_pos));
		Assert.Empty(Host.Active<moneyBubble>());
	}

	[Fact]
	public void TappingShakesSpinsAndEarns () {
		var p = Play();
		Assert.True(Game.Click("TapButton"));
		Assert.Equal(1, p.score);
		Assert.Equal(1.01f, p.transform.localScale.x);
		Host.Wait(0.1f);
		Assert.Equal(Vector3.one, p.transform.localScale);
		Assert.True(p.transform.eulerAngles.z > 0.2f);
	}

	[Fact]
	public void EnemiesArriveStrikeAndCanBeKilled () {
		var p = Play();
		p.AddScore(6000);
		// 6000 unlocks planet 1 and leaves 1000 on planet 0; clicking back makes planet 0 current
		// again.
		Assert.True(Game.Click("PlanetButton1"));
		Assert.True(Game.Click("PlanetButton0"));
		Assert.True(Game.Click("Buy0"));
		var other = @base.script.planets[1];
		WaitFor(() => other.enemy.spawned);
		Assert.True(GameObject.Find("PlanetButton1/AttackMark"));
		WaitFor(() => p.enemy.spawned);
		Assert.Contains(Text("EnemyButton/Text"), new[] {"Zorgons", "Krell"});
		Assert.Equal(300, @base.script.planetEnemy.buildings_root.childCount);
		Assert.True(GameObject.Find("PlanetEnemy/buildings"));
		var score = p.score;
		// Ten clicks on the enemy button kill the enemy and add 1 to 2 to the score.
		for(var i=0; i<10; i++) Game.Click("EnemyButton");
		Assert.False(p.enemy.spawned);
		Assert.InRange(p.score, score + 1, score + 2);
		Assert.Null(GameObject.Find("EnemyButton"));
		// The protection hint appears about a second after the kill.
		Host.Wait(1.1f);
		Assert.True(Game.Click("ProtectionHint/Close"));

		WaitFor(() => p.enemy.spawned);
		Host.Step();
		var timer = float.Parse(Text("EnemyButton/Timer"));
		Host.Wait(1);
		Assert.True(float.Parse(Text("EnemyButton/Timer")) < timer);
		score = p.score;
		WaitFor(() => !p.enemy.spawned);
		Assert.Equal(0, p.storage_score);
		// A strike that isn't fought off empties the storage and takes 5 to 10 percent of the
		// score.
		Assert.InRange(p.score, (long)(score * 0.9f), (long)(score * 0.95f) + 1);
		Host.Wait(1.1f);
		Assert.True(GameObject.Find("ProtectionHint"));
	}

	[Fact]
	public void AwayReportShowsWhatHappenedAndPauses () {
		PlayWithBuilding();
		// Five minutes at 1 per second make 300, all of it reported lost. The report pauses time,
		// and its button only works after a delay.
		AwayFor(TimeSpan.FromMinutes(5));
		var p = Restart();
		Assert.Equal(0, Time.timeScale);
		Assert.StartsWith("Planet Terra survived for\n5 minutes", Text("StartupInfoWindow/Title"));
		Assert.Equal("300", Text("StartupInfoWindow/Collected"));
		Assert.Equal("300", Text("StartupInfoWindow/ResLost"));
		Assert.Equal("0 (0)", Text("StartupInfoWindow/TRes"));
		Assert.Equal(0, p.storage_score);

		Assert.False(Game.Click("StartupInfoWindow/Button"));
		Host.Wait(1.6f);
		Assert.True(Game.Click("StartupInfoWindow/Button"));
		Assert.Null(GameObject.Find("StartupInfoWindow"));
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void PlanetButtonsUnlockAndSwitchPlanets () {
		var p = Play();
		p.AddScore(6000);
		// Planet 1 costs 5000. The score bar then shows planet 1's own score of 0.
		Assert.True(Game.Click("PlanetButton1"));
		var p1 = @base.script.planets[1];
		Assert.True(p1.unlocked && p1.is_current && !p.is_current);
		Assert.Equal(1000, p.score);
		Assert.Equal("0", Text("ScoreText"));
		Assert.Equal("Rubra", Text("PlanetButton1/Text"));
		Assert.True(GameObject.Find("Bubbles1"));
		Assert.Null(GameObject.Find("Bubbles0"));

		// With a score of 0 the click is ignored and planet 1 stays current, because
		// SetCurrentPlanet returns early.
		Assert.True(Game.Click("PlanetButton2"));
		Assert.False(@base.script.planets[2].unlocked);
		Assert.Same(p1, @base.script.curPlanet);
		Assert.True(Game.Click("PlanetButton0"));
		Assert.Equal("1K", Text("ScoreText"));
	}

	[Fact]
	public void ExpeditionBringsAnArtefact () {
		var p = Play();
		p.AddScore(20000);
		Assert.True(Game.Click("Buy0"));
		Assert.True(Game.Click("Buy1"));
		Assert.True(Game.Click("ExpeditionButton"));
		// FormatCurrency shows 18000 as "18K". The two buildings bought before cost 70.
		Assert.Equal("Expedition price: 18K", Text("ExpeditionPanel/Text"));
		Assert.True(Game.Click("ExpeditionPanel/StartButton"));
		Assert.Equal(20000 - 70 - 18000, p.score);
		Assert.Single(Host.Active<Rocket>());
		// The countdown prints total hours, so a fresh two-hour cooldown starts at 01:59.
		Assert.StartsWith("Time left: 01:59:", Text("ExpeditionPanel/Text"));

		// Backdating the start by 119 minutes keeps the cooldown running; 120 minutes completes it
		// and grants one artefact.
		PlayerPrefs.SetString("p0expedition", DateTime.UtcNow.AddMinutes(-119).ToString());
		Host.Wait(1);
		Assert.Empty(@base.script.newArtefacts);
		PlayerPrefs.SetString("p0expedition", DateTime.UtcNow.AddMinutes(-120).ToString());
		Host.Wait(1);
		var a = @base.script.artefacts[@base.script.newArtefacts.Peek()];
		Assert.Equal(1, PlayerPrefs.GetInt(a.save_str));
		Assert.Equal(a.title, Text("NewArtefactWindow/Title"));
		Assert.True(p.ExpeditionAvailable());
		Assert.Equal(a.DPSbonus + a.KILLbonus + a.STORAGEbonus, @base.script.DPSbonusTotal + @base.script.KILLbonusTotal + @base.script.STORAGEbonusTotal, 3);
		// The two buildings give a base income of 5, raised by the DPS bonus.
		Assert.Equal(5 * (1 + @base.script.DPSbonusTotal), p.dps, 3);
	}

	[Fact]
	public void TextsComeFromTheLanguageTable () {
		Play();
		Assert.Equal("Collect", Text("CollectButton/Text"));
		Assert.True(Game.Click("ExpeditionButton"));
		// The key that OpenExpeditionPanel passes differs from this text, so the assertion holds
		// only through the language table.
		Assert.Equal("Build a Rover Base to send expeditions", Text("ExpeditionPanel/Text"));
	}

	[Fact]
	public void EffectsPlay () {
		Play();
		Host.Start(prefs);
		Host.Step();
		Assert.Equal(4, GameObject.Find("CanvasLoading/LoadingScreen/Icon").transform.eulerAngles.y, 3);
		var p = PlayWithBuilding();
		Assert.Equal("50", Host.guiLabels.Single());
		var score = @base.script.ScoreText.transform;
		// PlayPop(1.2f) enlarges the score text, which settles back to 1 within 3 s.
		Assert.True(score.localScale.x > 1.1f);
		Host.Wait(3);
		Assert.Equal(Vector3.one, score.localScale);
		var bubble = p.bubbles[0].GetComponent(typeof(bubbleShake));
		Assert.True(bubble);
		Host.Wait(1.1f);
		Assert.False(bubble);
	}


	[Fact]
	public void StorageCapGrowsWithTheStorageBonus () {
		PlayWithBuilding();
		// Two of artefact 1, loaded in Start, raise the storage cap by half on the next start.
		PlayerPrefs.SetInt("artefact1", 2);
		var p = Restart();
		p.AddScoreToStorage(100000);
		Assert.Equal(7200 * 1.5f, p.storage_score);
	}

	[Fact]
	public void StrikeTakesTheStorageAndAShareOfTheScoreByPlanet () {
		Play();
		// Each row is the allowed fraction of a 1000 score lost to one strike, for planets 0, 1
		// and 2.
		float[][] shares = {new[] {0.05f, 0.1f}, new[] {0.2f, 0.5f}, new[] {0.5f, 0.7f}};
		for(var i=0; i<3; i++) {
			var p = @base.script.planets[i];
			p.AddScore(1000);
			p.storage_score = 50;
			p.enemy.spawned = true;
			p.EnemyStrike();
			Assert.Equal(0, p.storage_score);
			Assert.InRange(1000 - p.score, (long)(1000 * shares[i][0]), (long)(1000 * shares[i][1]));
		}
	}

	[Fact]
	public void ShieldBouncesAStrike () {
		var p = Play();
		p.AddScore(1000);
		p.storage_score = 50;
		p.enemy.spawned = true;
		// With the shield on, the strike removes the enemy and takes nothing.
		@base.script.shield = true;
		p.EnemyStrike();
		Assert.False(p.enemy.spawned);
		Assert.Equal(1000, p.score);
		Assert.Equal(50, p.storage_score);
	}

	[Fact]
	public void LongAbsenceDamageIsCappedAndProtectionOpensTheOffers () {
		PlayWithBuilding().AddScore(100);
		AwayFor(TimeSpan.FromHours(3));
		var p = Restart();
		Assert.StartsWith("Planet Terra survived for\n3 hours", Text("StartupInfoWindow/Title"));
		// Three hours away leave only 1 to 5 percent of the 7200 cap in storage, while the score
		// is untouched.
		Assert.InRange(p.storage_score, 7200 - 7200 * 0.99f, 7200 - 7200 * 0.95f);
		Assert.Equal(100, p.score);

		// The protection button opens the shop and the double offer, records the offer in
		// PlayerPrefs and resumes time.
		Assert.True(Game.Click("StartupInfoWindow/GetProtectionButton"));
		Assert.True(GameObject.Find("ShopPanel") && GameObject.Find("DoubleOfferPanel"));
		Assert.Equal(1, PlayerPrefs.GetInt(@base.script.double_offer_save_str));
		Assert.Equal(1, Time.timeScale);
	}
}
