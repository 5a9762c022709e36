using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds what the game's scene holds, runs frames from typed keys and prints what the
/// camera sees.
/// </summary>
public static class Scene {
	/// <summary>The time one frame takes.</summary>
	public const float Step = 0.05f;
	/// <summary>The layer of the floor tiles, which Map.thingMask takes.</summary>
	public const int FloorLayer = 8;

	static readonly Thing.Type[] _types = {
		Thing.Type.Wall, Thing.Type.Player, Thing.Type.Plastic, Thing.Type.Bed, Thing.Type.Garbage,
		Thing.Type.Wood, Thing.Type.Table, Thing.Type.Metal, Thing.Type.Chip, Thing.Type.Car,
	};
	const string Letters = "xP.bgwtmcC";

	/// <summary>
	/// Empties the scene and builds it anew: the prefabs under an inactive holder, the Map, the Game
	/// (unless left out, as in the editor) and the camera above the map.
	/// </summary>
	public static void Build(bool withGame = true) {
		Host.Clear();
		var holder = new GameObject("Prefabs");
		holder.SetActive(false);
		var tile = Child("Floor tile", holder.transform);
		tile.layer = FloorLayer;
		var cell = tile.AddComponent<Cell>();
		tile.AddComponent<Renderer>();
		tile.AddComponent<Collider>();
		cell.label = Child("Price", tile.transform).AddComponent<TextMesh>();

		var map = new GameObject("Map").AddComponent<Map>();
		map.prefabFloorTile = cell;
		map.thingMask = 1 << FloorLayer;
		map.prefabs = _types.Select((type, i) => {
			var thing = Child(type.ToString(), holder.transform);
			thing.transform.position = new Vector3(0, 1, 0);
			var item = thing.AddComponent<Item>();
			item.type = type;
			item.label = Letters[i].ToString();
			if (type == Thing.Type.Player) {
				thing.AddComponent<Player>();
			}
			return (Thing)item;
		}).ToArray();

		if (withGame) {
			var game = new GameObject("Game").AddComponent<Game>();
			var hud = new GameObject("HUD").transform;
			game.txtMoney = Child("Money", hud).AddComponent<Text>();
			game.txtAccum = Child("Accumulation", hud).AddComponent<Text>();
			game.panel = Child("Panel", hud);
			game.panel.SetActive(false);
			game.txtPanel = Child("Message", game.panel.transform).AddComponent<Text>();
			game.sndStep = new[] { Clip("Step") };
			game.sndBuy = Clip("Buy");
			game.sndSell = Clip("Sell");
			game.sndCraft = Clip("Craft");
			game.sndMessage = Clip("Message");
		}

		var camera = new GameObject("Camera");
		camera.transform.position = new Vector3(19.5f, 20, -14.5f);
		camera.AddComponent<Camera>();
		camera.AddComponent<CamController>().speed = 4;
	}

	static GameObject Child(string name, Transform parent) {
		var g = new GameObject(name);
		g.transform.parent = parent;
		return g;
	}

	/// <summary>A blank placeholder sound of a tenth of a second.</summary>
	static AudioClip Clip(string name) {
		return AudioClip.Create(name, 4410, 1, 44100, false);
	}

	/// <summary>Runs frames until the seconds have passed.</summary>
	public static void Wait(float seconds) {
		for (int i = 0; i < Math.Round(seconds / Step); i++) {
			Host.Frame(Step);
		}
	}

	/// <summary>Holds each key for one frame and releases it in the next.</summary>
	public static void Press(params KeyCode[] keys) {
		foreach (var key in keys) {
			Host.Key(key, true);
			Host.Frame(Step);
			Host.Key(key, false);
			Host.Frame(Step);
		}
	}

	/// <summary>Holds the mouse button for one frame over a column and row of the view.</summary>
	public static void Click(int column, int row) {
		Host.Mouse(true, ScreenPoint(column, row));
		Host.Frame(Step);
		Host.Mouse(false, ScreenPoint(column, row));
		Host.Frame(Step);
	}

	/// <summary>The centre of a pixel of the view, counted from its top left.</summary>
	static Vector3 ScreenPoint(int column, int row) {
		return new Vector3(column + .5f, 29.5f - row, 0);
	}

	/// <summary>
	/// The HUD, the panel's text while it shows, the 40x30 pixels the camera sees (a thing by its
	/// label, an empty tile by its colour: B red, S green) and the price labels that are shown.
	/// </summary>
	public static string View() {
		var game = UnityEngine.Object.FindObjectOfType<Game>();
		var map = UnityEngine.Object.FindObjectOfType<Map>();
		var camera = UnityEngine.Object.FindObjectOfType<Camera>();
		var view = "";
		if (game) {
			view += game.txtMoney.text + "   " + game.txtAccum.text + "\n";
			if (game.panel.activeSelf) {
				view += "[ " + game.txtPanel.text + " ]\n";
			}
		}
		for (int row = 0; row < 30; row++) {
			for (int column = 0; column < 40; column++) {
				view += Pixel(camera.ScreenPointToRay(ScreenPoint(column, row)), map.thingMask);
			}
			view += "\n";
		}
		return view + string.Join("  ", map.matrix.Cast<Cell>().Where(c => c.label.gameObject.activeSelf)
			.Select(c => c.label.text + " at " + c.cellX + "," + c.cellZ)) + "\n";
	}

	static char Pixel(Ray ray, int mask) {
		RaycastHit hit;
		if (!Physics.Raycast(ray, out hit, float.MaxValue, mask)) {
			return ' ';
		}
		var cell = hit.collider.GetComponent<Cell>();
		if (cell.inside is Item item) {
			return item.label[0];
		}
		var color = cell.GetComponent<Renderer>().material.color;
		return color.Equals(Color.red) ? 'B' : color.Equals(Color.green) ? 'S' : ' ';
	}
}
