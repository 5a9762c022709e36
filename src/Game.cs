/*
 * Runs the economy and pacing: money, prices, messages and sounds, plus world updates on each
 * player step. OnPlayerStep applies closed imports and periodic inflation, then Randomize
 * refreshes cells away from the player and restocks the warehouse through ShuffleWarehouse. Awake
 * sets the static instance and price list; Start stocks the warehouse, builds the home area and
 * finds the player, which later steps and every sound need.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class Game : MonoBehaviour {
	public static Game instance;
	public UnityEngine.UI.Text txtMoney;
	public UnityEngine.UI.Text txtAccum;
	public GameObject panel;
	public UnityEngine.UI.Text txtPanel;
	public AudioClip[] sndStep;
	public AudioClip sndBuy, sndSell, sndCraft, sndMessage;

	Player _player;

	public int gameSteps;
	public int stepCost = 2;
	int _money = 2500;

	public int money { get { return _money; } set { 
			_money = value; 
			txtMoney.text = "$ " + _money;
		} }

	public Map map;
	List<Cell> _home, _warehouse;
	Dictionary<Thing.Type, int> priceList = new Dictionary<Thing.Type, int>();

	Coroutine _crMsg;

	bool _firstCraft = true;

	float spawnMult = 1f;
	float costMult = 1f;
	bool imports = true;

	[Header("Argentina tuning")]
	public int inflationSteps = 150;
	public int closedImportStep = 250;
	public float inflationSpawn = 0.8f;
	public float inflationCost = 1.2f;

	Dictionary<Thing.Type, float> spawnChance = new Dictionary<Thing.Type, float> { { Thing.Type.Garbage, 7 }, { Thing.Type.Plastic, 1 }, { Thing.Type.Wood, 1 }, 
		{ Thing.Type.Table, 0.06f}, { Thing.Type.Metal, 0.2f}, { Thing.Type.Bed, 0.06f}, { Thing.Type.Chip, 0.1f}
	};
	HashSet<Thing.Type> importedStuff = new HashSet<Thing.Type> { Thing.Type.Chip, Thing.Type.Car };

	void Awake() {
		instance = this;
		map = FindObjectOfType<Map> ();
		priceList = new Dictionary<Thing.Type, int> {
			{ Thing.Type.Plastic, 20},
			{ Thing.Type.Wood, 50},
			{ Thing.Type.Table, 200},
			{ Thing.Type.Metal, 500},
			{ Thing.Type.Bed, 1000},
			{ Thing.Type.Chip, 2000},
			{ Thing.Type.Car, 10000}
		};
	}

	public int GetPrice (Thing.Type ttype) {
		// Types missing from priceList, such as Garbage, cost 0. Rounds up after scaling: Wood at
		// 50 becomes 60 after one inflation.
		int v;
		if (priceList != null && priceList.TryGetValue (ttype, out v))
			return (int)System.Math.Ceiling (v * (decimal)costMult);
		else
			return 0;
	}

	IEnumerator Message (string message) {
		PlaySound (sndMessage);
		panel.SetActive (true);
		txtPanel.text = message;
		yield return new WaitForSeconds (3);
		panel.SetActive (false);
	}
	/// <summary>
	/// Stopping the running coroutine lets a new message replace the old one and stay up its full
	/// three seconds.
	/// </summary>
	public void ShowMessage (string message) {
		if (_crMsg != null)
			StopCoroutine (_crMsg);
		_crMsg = StartCoroutine (Message (message));
	}

	IEnumerator SoundPlay (AudioClip clip) {
		// A fresh AudioSource per clip lets sounds overlap; each is removed once its playback
		// ends.
		var source = _player.gameObject.AddComponent<AudioSource> ();
		source.clip = clip;
		source.Play ();
		yield return new WaitUntil(() => { return !source.isPlaying; });
		Destroy (source);
	}
	public void PlaySound(AudioClip clip) {
		StartCoroutine (SoundPlay (clip));
	}
	public void OnCraft() {
		PlaySound (sndCraft);
		if (_firstCraft) {
			_firstCraft = false;
			ShowMessage ("You learned crafting");
		}
	}

	void RefreshAccum () { 
		// Share of home cells holding something, truncated by integer division: 7 of 20 filled
		// shows %35. Needs a nonempty home area.
		txtAccum.text = "%" + (100 * (_home.Count(c=>c.inside!=null)) / _home.Count) + " S" + gameSteps;
	}
	public void OnPlayerStep () {
		gameSteps++;
		RefreshAccum ();
		PlaySound(sndStep[Random.Range(0, sndStep.Length)]);
		if (gameSteps == closedImportStep) {
			ShowMessage ("Closed imports!");
			imports = false;
		}
		// With default tuning this fires at steps 150, 300 and so on; each time spawns get rarer
		// and every price label is rebuilt.
		if (gameSteps % inflationSteps == 0) {
			ShowMessage ("Inflation!");
			spawnMult *= inflationSpawn;
			costMult *= inflationCost;
			foreach(var c in map.matrix) {
				c.RefreshPrice ();
			}
		}
		if (money < 0)
			ShowMessage ("You're broke!");
		if (money > 20000) {
			ShowMessage ("You're rich (kindof)!");
		}

		Randomize ();
	}

	void Randomize () {
		Cell pc = _player.GetComponent<Thing> ().currentCell;
		int warehouseCellsOutside = 0;

		for (int x = 0; x < map.matrix.GetLength (0); x++) {
			for (int z = 0; z < map.matrix.GetLength (1); z++) {
				Cell cell = map.matrix [x, z];
				if (cell.randomize) {
					// Cells within 14 columns and 12 rows of the player are left alone this step.
					if (x >= pc.cellX - 14 && x <= pc.cellX + 14 && z >= pc.cellZ - 12 && z <= pc.cellZ + 12)
						continue;
					switch (cell.zone) {
					case 5:
						map.Clear (cell);
						// The weights add up to 9.42 out of 50 and shrink with each inflation, so
						// most of the time nothing spawns and the cell stays empty.
						float r = Random.Range (0f, 50);
						// Subtracts each weight from r until it drops to zero; with entries in the
						// listed order, r = 8.5 passes Garbage (7) and Plastic (1) and lands on
						// Wood.
						foreach(var kv in spawnChance) {
							r -= kv.Value * spawnMult;
							if (r <= 0) {
								map.Assign (cell, kv.Key);
								break;
							}
						}
						break;
					case 2:
						// warehouse
						warehouseCellsOutside++;
						break;
					case 1:
						// Zone 1 cells are emptied with a 10% chance per step; other unlisted
						// zones are always emptied.
						if (Random.value < 0.1f)
							map.Clear (cell);
						break;
					default:
						map.Clear (cell);
						break;
					}
				}
			}
		}

		// Restocks only when every warehouse cell was counted away from the player.
		if (warehouseCellsOutside == _warehouse.Count) {
			ShuffleWarehouse ();
		}
	}

	void ShuffleWarehouse() {
		foreach (var c in _warehouse) {
			map.Clear (c);
		}

		// Pairs types, dearest first, with counts 1, 2, 3, 4, 6, 8, 12 (ceilings of powers of
		// 1.5): 36 items in all; without imports Car and Chip drop out, Bed gets 1 and the total
		// is 16.
		var stuff = priceList
			.OrderByDescending(kv=>kv.Value).Select(kv=>kv.Key)
			.Where(t => imports || !importedStuff.Contains(t))
			.ZipT(Ext.Generate(1f, x=>x*1.5f).Select(x=>Mathf.CeilToInt(x)));
		// Shuffled cells are filled in consecutive runs, so the warehouse needs at least as many
		// cells as the counts add up to.
		var spaces = _warehouse.OrderBy (x=>UnityEngine.Random.value).ToArray ();
		int off = 0;
		foreach(var kv in stuff) {
			for (int i = 0; i < kv.Value; i++) {
				map.Assign (spaces [i + off], kv.Key);
			}
			off += kv.Value;
		}
	}

	void Start () {
		// Runs the setter so the label shows the starting amount.
		money = money;

		_warehouse = map.matrix.OfType<Cell>().Where (c => c.zone == 2).OrderBy(c=>Random.value).ToList();
		ShuffleWarehouse ();

		// Home is every non-wall cell with x of at least 20 and z of at least 16.
		_home = map.matrix.OfType<Cell>()
			.Where (c => c.inside == null || c.inside.type != Thing.Type.Wall)
			.Where (c => c.cellX >= 20).Where (c => c.cellZ >= 16).ToList();

		RefreshAccum ();

		_player = FindObjectOfType<Player> ();
	}

	void Update () {

	}
}
