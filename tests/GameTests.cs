/*
 * Plays the game in the scene Scene.Build makes, pressing keys frame by frame through Host, and
 * checks the map, HUD, panel, sounds and camera by assertion. Build clears Host first, so each
 * test starts from a fresh scene, but Game.instance is static and outlives that. Put and
 * MovePlayer rearrange cells through Map.Clear and Map.Assign and run no frame, so a test can
 * stage a board before its first press.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Thing.Type;

/// <summary>What the game does, played through the scene as the start builds it, keys pressed frame by frame.</summary>
public class GameTests {
	/// <summary>
	/// Found anew on each use, since every Start builds a new Map.
	/// </summary>
	static Map map { get { return UnityEngine.Object.FindObjectOfType<Map>(); } }
	static Game game { get { return Game.instance; } }
	static Thing player { get { return UnityEngine.Object.FindObjectOfType<Player>().GetComponent<Thing>(); } }
	static string hud { get { return game.txtMoney.text + " " + game.txtAccum.text; } }

	/// <summary>
	/// The frame after Build runs every script's Start before the test reads anything.
	/// </summary>
	static void Start(bool withGame = true) {
		Scene.Build(withGame);
		Host.Frame(Scene.Step);
	}

	static Thing At(int x, int z) {
		return map.GetCell(x, z).inside;
	}

	static TextMesh Label(int x, int z) {
		return map.GetCell(x, z).label;
	}

	static void Put(int x, int z, Thing.Type type) {
		map.Clear(map.GetCell(x, z));
		map.Assign(map.GetCell(x, z), type);
	}

	static void MovePlayer(int x, int z) {
		var p = player;
		map.Clear(p.currentCell, false);
		map.Clear(map.GetCell(x, z));
		map.Assign(map.GetCell(x, z), p);
	}

	/// <summary>
	/// Goods are the things on zone 2 cells; a fresh start holds 36 of them (1+2+3+4+6+8+12 by
	/// type).
	/// </summary>
	static Thing[] Warehouse() {
		return map.matrix.Cast<Cell>().Where(c => c.zone == 2 && c.inside != null).Select(c => c.inside).ToArray();
	}

	/// <summary>
	/// Reads the clips of the player's AudioSources, not isPlaying, so an empty result means no
	/// source is left under active objects.
	/// </summary>
	static AudioClip[] Playing() {
		return player.GetComponentsInChildren<AudioSource>().Select(s => s.clip).ToArray();
	}

	[Fact]
	public void Start_builds_the_map_goods_and_hud() {
		Start();
		// With the panel hidden, view[0] is the HUD and view[r + 1] is pixel row r; from the
		// camera at (19.5, 20, -14.5) pixel (c, r) looks down at world x = c, z = -r.
		var view = Scene.View().Split('\n');
		Assert.Equal("$ 2500   %9 S0", view[0]);
		Assert.Equal("    g             xxxxxxxxxxxBBBBBxxxxxx", view[7]);
		Assert.Equal("             g      xx    P   ww xxxxxxx", view[17]);
		Assert.Equal("xSS                   w           xxxxxx", view[27]);
		Assert.Equal("xSS   x      Cxxxxxxxxxxxxxxxxxxxxxxxxxx", view[29]);
		Assert.Equal(350, map.matrix.Cast<Cell>().Count(c => c.inside != null && c.inside.type == Wall));
		var goods = Warehouse();
		Assert.Equal("Car1 Chip2 Bed3 Metal4 Table6 Wood8 Plastic12", string.Join(" ", goods.GroupBy(t => t.type)
			.OrderBy(g => g.Count()).Select(g => g.Key.ToString() + g.Count())));
		Assert.All(goods, t => Assert.Equal("$" + game.GetPrice(t.type), t.currentCell.label.text));
		Assert.All(goods, t => Assert.True(t.currentCell.label.gameObject.activeSelf));
	}

	[Fact]
	public void Walk_push_a_chain_and_a_blocked_push_costs_nothing() {
		Start();
		// Up leaves cellZ at 16 and the HUD unchanged, so a blocked move costs nothing.
		Scene.Press(KeyCode.UpArrow);
		Assert.Equal(16, player.currentCell.cellZ);
		Assert.Equal("$ 2500 %9 S0", hud);
		// Row 16 shows woods at 30 and 31; the fourth step pushes both, and the four steps
		// together cost $8.
		Scene.Press(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		Assert.Equal(30, player.currentCell.cellX);
		Assert.Equal(Wood, At(31, 16).type);
		Assert.Equal(Wood, At(32, 16).type);
		Assert.Equal("$ 2492 %9 S4", hud);
	}

	[Fact]
	public void Holding_repeats_and_the_latest_arrow_wins() {
		Start();
		// Held without release, RightArrow moves two cells in four frames, 26 to 28; a newly held
		// DownArrow then takes over until it is released.
		Host.Key(KeyCode.RightArrow, true);
		for (int i = 0; i < 4; i++) {
			Host.Frame(Scene.Step);
		}
		Assert.Equal(28, player.currentCell.cellX);
		Host.Key(KeyCode.DownArrow, true);
		Host.Frame(Scene.Step);
		Assert.Equal(17, player.currentCell.cellZ);
		Host.Key(KeyCode.DownArrow, false);
		Host.Frame(Scene.Step);
		Assert.Equal(29, player.currentCell.cellX);
		Assert.Equal(17, player.currentCell.cellZ);
		Assert.EndsWith("S4", hud);
	}

	[Fact]
	public void Craft_a_table_at_home() {
		Start();
		// The fifth step leaves a Table at 31 and 32 empty instead of pushing: $2, and the fill
		// drops from %9 to %8.
		Scene.Press(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		Assert.Equal(Table, At(31, 16).type);
		Assert.Null(At(32, 16));
		Assert.Equal("$ 2490 %8 S5", hud);
		Assert.Equal("You learned crafting", game.txtPanel.text);
		Assert.Contains(game.sndCraft, Playing());
	}

	[Fact]
	public void Recipes_match_in_any_order_longest_first() {
		Start();
		MovePlayer(22, 19);
		// Tables up to x 33 give the woods no room to slide, so the press can only craft; four
		// woods give a Wall, not two Tables.
		foreach (var (x, type) in new[] { (23, Wood), (24, Wood), (25, Wood), (26, Wood) }.Concat(Enumerable.Range(27, 7).Select(x => (x, Table)))) {
			Put(x, 19, type);
		}
		Scene.Press(KeyCode.RightArrow);
		Assert.Equal(Wall, At(23, 19).type);
		Assert.Null(At(24, 19));
		MovePlayer(22, 20);
		foreach (var (x, type) in new[] { (23, Plastic), (24, Wood) }.Concat(Enumerable.Range(25, 9).Select(x => (x, Table)))) {
			Put(x, 20, type);
		}
		Scene.Press(KeyCode.RightArrow);
		Assert.Equal(Bed, At(23, 20).type);
		Assert.Equal("S2", hud.Split(' ').Last());
	}

	[Fact]
	public void Buy_charges_a_priced_good_and_garbage_crosses_free() {
		Start();
		MovePlayer(31, 4);
		// Garbage pushed twice, from z 5 to z 7, costs $4 in all; wood pushed once, from z 5 to z
		// 6, costs $52.
		Put(31, 5, Garbage);
		Scene.Press(KeyCode.DownArrow, KeyCode.DownArrow);
		Assert.Equal(Garbage, At(31, 7).type);
		Assert.Equal(player, At(31, 6));
		Assert.StartsWith("$ 2496", hud);
		MovePlayer(30, 4);
		Put(30, 5, Wood);
		Scene.Press(KeyCode.DownArrow);
		Assert.Equal(Wood, At(30, 6).type);
		Assert.StartsWith("$ 2444", hud);
		Assert.Contains(game.sndBuy, Playing());
	}

	[Fact]
	public void Sell_pays_a_priced_good_and_garbage_lies_there() {
		Start();
		MovePlayer(4, 26);
		Put(3, 26, Wood);
		var wood = At(3, 26);
		// Wood pushed left from x 3 is destroyed and nets $48; garbage pushed to x 1 stays there
		// and costs $2.
		Scene.Press(KeyCode.LeftArrow);
		Assert.False(wood);
		Assert.Null(At(2, 26));
		Assert.StartsWith("$ 2548", hud);
		Assert.Contains(game.sndSell, Playing());
		Put(2, 26, Garbage);
		Scene.Press(KeyCode.LeftArrow);
		Assert.Equal(Garbage, At(1, 26).type);
		Assert.Equal(player, At(2, 26));
		Assert.StartsWith("$ 2546", hud);
	}

	[Fact]
	public void Price_labels_follow_the_things_on_ShowPrice_tiles() {
		Start();
		Assert.False(Label(4, 26).gameObject.activeSelf);
		MovePlayer(6, 26);
		Put(5, 26, Wood);
		Put(10, 26, Wood);
		Put(3, 24, Garbage);
		// Only the label where the wood lands, at 4,26, turns on; the wood at 10,26 gets no shown
		// label.
		Scene.Press(KeyCode.LeftArrow);
		Assert.Equal("$50", Label(4, 26).text);
		Assert.True(Label(4, 26).gameObject.activeSelf);
		Assert.False(Label(6, 26).gameObject.activeSelf);
		Assert.False(Label(10, 26).gameObject.activeSelf);
		Assert.Equal("$0", Label(3, 24).text);
	}

	[Fact]
	public void Inflation_raises_prices_and_labels() {
		Start();
		// One step and zero spawn make the first press inflate: Wood goes 50, 60, 72, times 1.2
		// per press.
		game.inflationSteps = 1;
		game.inflationSpawn = 0;
		var wood = Warehouse().First(t => t.type == Wood);
		Scene.Press(KeyCode.DownArrow);
		Assert.Equal("Inflation!", game.txtPanel.text);
		Assert.DoesNotContain(map.matrix.Cast<Cell>(), c => c.zone == 5 && c.cellX < 12 && c.inside != null);
		Assert.Equal(60, game.GetPrice(Wood));
		Assert.Equal(240, game.GetPrice(Table));
		Assert.Equal("$60", wood.currentCell.label.text);
		Scene.Press(KeyCode.UpArrow);
		Assert.Equal(72, game.GetPrice(Wood));
		Assert.Equal(14400, game.GetPrice(Car));
		Assert.Equal("$72", wood.currentCell.label.text);
	}

	[Fact]
	public void Closed_imports_broke_and_rich() {
		Start();
		game.closedImportStep = 1;
		MovePlayer(30, 19);
		Scene.Press(KeyCode.LeftArrow);
		Assert.Equal("Closed imports!", game.txtPanel.text);
		Scene.Press(KeyCode.LeftArrow);
		Assert.Equal(16, Warehouse().Length);
		Assert.DoesNotContain(Warehouse(), t => t.type == Chip || t.type == Car);
		game.money = -1;
		Scene.Press(KeyCode.LeftArrow);
		Assert.Equal("You're broke!", game.txtPanel.text);
		game.money = 20003;
		Scene.Press(KeyCode.LeftArrow);
		Assert.Equal("You're rich (kindof)!", game.txtPanel.text);
	}

	[Fact]
	public void A_message_shows_for_3_seconds_and_a_new_one_replaces_it() {
		Start();
		Scene.Press(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow);
		Assert.True(game.panel.activeSelf);
		Assert.Contains(game.sndMessage, Playing());
		Scene.Wait(2);
		// 3.6 seconds after the first message the panel still shows, so its timer restarted with
		// the new one; 3.1 seconds after that it is gone.
		game.money = -1;
		Scene.Press(KeyCode.LeftArrow);
		Assert.Equal("You're broke!", game.txtPanel.text);
		Scene.Wait(1.5f);
		Assert.True(game.panel.activeSelf);
		Scene.Wait(1.5f);
		Assert.False(game.panel.activeSelf);
	}

	[Fact]
	public void A_sound_plays_on_the_player_until_its_clip_ends() {
		Start();
		Host.Key(KeyCode.DownArrow, true);
		Host.Frame(Scene.Step);
		// The step clip is 4410 samples at 44100 Hz, 0.1 seconds, so the four frames of Wait(0.2)
		// outlast it.
		Assert.Equal(new[] { game.sndStep[0] }, Playing());
		Scene.Wait(0.2f);
		Assert.Empty(Playing());
	}

	[Fact]
	public void World_churns_outside_the_window_and_the_warehouse_restocks() {
		Start();
		var goods = Warehouse();
		Put(12, 12, Wood);
		Put(0, 5, Wood);
		Put(5, 5, Metal);
		var metal = At(5, 5);
		// One press empties 0,5 and destroys the metal at 5,5, while 12,12 and the warehouse stay;
		// Assert.False tests the destroyed flag.
		Scene.Press(KeyCode.LeftArrow);
		Assert.Equal(Wood, At(12, 12).type);
		Assert.Null(At(0, 5));
		Assert.False(metal);
		Assert.All(goods, t => Assert.True(t));
		MovePlayer(30, 19);
		Scene.Press(KeyCode.LeftArrow);
		Assert.All(goods, t => Assert.False(t));
		Assert.Equal(36, Warehouse().Length);
	}

	[Fact]
	public void Home_fill_counts_the_share_of_filled_home_cells() {
		Start();
		Put(28, 19, Wood);
		Put(29, 19, Wood);
		Put(30, 19, Wood);
		Scene.Press(KeyCode.DownArrow);
		Assert.Equal("%11 S1", game.txtAccum.text);
	}

	[Fact]
	public void Camera_follows_past_its_dead_zone() {
		Start();
		var camera = UnityEngine.Object.FindObjectOfType<Camera>().transform;
		var start = camera.position;
		// Two steps stay inside the dead zone; the third moves the camera 1 to 2 units in x, with
		// z equal to one decimal place.
		Scene.Press(KeyCode.RightArrow, KeyCode.RightArrow);
		Scene.Wait(1);
		Assert.Equal(start, camera.position);
		Scene.Press(KeyCode.RightArrow);
		Scene.Wait(1);
		Assert.InRange(camera.position.x, start.x + 1, start.x + 2);
		Assert.Equal(start.z, camera.position.z, 1);
	}

	[Fact]
	public void Escape_quits() {
		bool quit = false;
		Action onQuit = () => quit = true;
		Start();
		// Removed again before asserting, since the static event outlives the scene.
		Application.quitting += onQuit;
		Scene.Press(KeyCode.Escape);
		Application.quitting -= onQuit;
		Assert.True(quit);
	}

	[Fact]
	public void Map_in_the_editor_builds_resets_and_logs_clicks() {
		// Cleared because the static instance survives Host.Clear from earlier tests.
		Game.instance = null;
		Start(withGame: false);
		Assert.Null(UnityEngine.Object.FindObjectOfType<Game>());
		Assert.Equal(Thing.Type.Player, At(26, 16).type);
		map.Assign(map.GetCell(1, 26), Wood);
		map.Assign(map.GetCell(30, 6), Wood);
		Assert.Equal(Wood, At(1, 26).type);
		map.Clear(map.GetCell(30, 16));
		// Setting reset and running one frame restores the cleared wood at 30,16 and removes the
		// one assigned at 1,26.
		map.reset = true;
		Host.Frame(Scene.Step);
		Assert.Equal(Wood, At(30, 16).type);
		Assert.Null(At(1, 26));
		var console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		Scene.Click(26, 16);
		Console.SetOut(console);
		Assert.Equal("Hit cell 26,16", log.ToString().Trim());
	}
}
