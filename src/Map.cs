/*
 * Builds a 40 by 30 grid of Cell objects from two fixed character maps and puts Thing prefabs on
 * it, then moves or crafts things along grid lines. Update rebuilds the grid whenever matrix is
 * null: one map gives things and Buy, Sell and ShowPrice cells, the other gives zones and craft
 * areas. Push is how things move: it shifts a chain of things into the next free cell, or, when
 * the line is packed, turns a run of craft cells that matches a pattern into a new thing. Both
 * paths place things through Assign, which settles Buy and Sell prices with Game.instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class Map : MonoBehaviour {
  /// <summary>
  /// Made into a dictionary keyed by Thing.Type on each rebuild; two prefabs with the same type
  /// make ToDictionary throw.
  /// </summary>
  public Thing[] prefabs;

  public Cell prefabFloorTile;

  public LayerMask thingMask;

  public bool reset;

  /// <summary>
  /// Indexed [x, z] with x in 0..39 and z in 0..29; null means Update must rebuild the grid.
  /// </summary>
  public Cell[,] matrix;

  /// <summary>
  /// Thirty rows of forty characters, read as cm[40 * row + column]; characters in neither lookup
  /// table, such as spaces, leave the cell empty.
  /// </summary>
  const string cm =
    "                  xxxxxxxxxxxxxxxxxxxxxx" +
    "                  xxxxx________________x" +
    "                  xxxxx________________x" +
    "     g   g        xxxxx________________x" +
    "                  xxxxx________________x" +
    "                  xxxxx________________x" +
    "    g             xxxxxxxxxxxBBBBBxxxxxx" +
    "                  xxxxx                x" +
    "          g       xxxxx                x" +
    "                  xxxxx                x" +
    "    g             xxxxx                x" +
    "                                       x" +
    "                                       x" +
    "                                       x" +
    "                    xxxxxxxxxxxxxxxxxxxx" +
    "                    xxxxxxxxxxxxxxxxxxxx" +
    "             g      xx    P   ww xxxxxxx" +
    "  g                 xx  b         xxxxxx" +
    "                    xxxxxxxxx    .xxxxxx" +
    "        g           xx            xxxxxx" +
    "                    xx  g         xxxxxx" +
    "                    xx        .   xxxxxx" +
    "                    xx         .  xxxxxx" +
    "xxxxxxx             xxc    g   .  xxxxxx" +
    "xSS___x       xxxxxxxx            xxxxxx" +
    "xSS___x       xxxxxxxx            xxxxxx" +
    "xSS____               w           xxxxxx" +
    "xSS___x       xxxxxxxxxxxxxxxxxxxxxxxxxx" +
    "xSS___x      Cxxxxxxxxxxxxxxxxxxxxxxxxxx" +
    "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";

  /// <summary>
  /// Same layout as cm: digits give the cell zone, 'C' marks craft cells, and both 'x' and 'C' turn
  /// off randomize.
  /// </summary>
  const string zoning =
    "                  xxxxxxxxxxxxxxxxxxxxxx" +
    " 1155555555555551 xxxxx                x" +
    " 5555555555555551 xxxxx 22222222222222 x" +
    " 5555555555555551 xxxxx 22222222222222 x" +
    " 5555555555555551 xxxxx 22222222222222 x" +
    " 5555555555555551 xxxxx 22222222222222 x" +
    " 5555555555555511 xxxxxxxxxxxBBBBBxxxxxx" +
    " 5555555555555551 xxxxx 11111111111111 x" +
    " 5555555555555551 xxxxx 11111111111111 x" +
    " 5555555555555511 xxxxx 11111111111111 x" +
    " 5555555555555551 xxxxx 11111111111111 x" +
    " 5155555555555111111111111111111111111 x" +
    " 1155555555555555551111111111111111111 x" +
    " 1555555555555551111111111111111111111 x" +
    " 555555555555555111 xxxxxxxxxxxxxxxxxxxx" +
    " 555551155555555111 xxxxxxxxxxxxxxxxxxxx" +
    " 555555555551555111 xxCCCCCCCCCCCCxxxxxx" +
    " 155555555515511111 xxCCCCCCCCCCCCxxxxxx" +
    " 115111155111511111 xxCCCCCCCCCCCCxxxxxx" +
    " 111115111115111111 xxCCCCCCCCCCCCxxxxxx" +
    " 111111155111111111 xxCCCCCCCCCCCCxxxxxx" +
    " 111111111111111111 xxCCCCCCCCCCCCxxxxxx" +
    " 111111111111111111 xxCCCCCCCCCCCCxxxxxx" +
    "xxxxxxx 11111       xxCCCCCCCCCCCCxxxxxx" +
    "xxxxxxx 11111 xxxxxxxxCCCCCCCCCCCCxxxxxx" +
    "xxxxxxx 11111 xxxxxxxxCCCCCCCCCCCCxxxxxx" +
    "xxxxxxx 11111 xxxxxxxxCCCCCCCCCCCCxxxxxx" +
    "xxxxxxx 11111 xxxxxxxxxxxxxxxxxxxxxxxxxx" +
    "xxxxxxx      xxxxxxxxxxxxxxxxxxxxxxxxxxx" +
    "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";

  /// <summary>
  /// AddPattern uses these characters too, so a pattern character missing here makes it throw.
  /// </summary>
  Dictionary<char, Thing.Type> _chrThingMap = new Dictionary<char, Thing.Type>(){
      { 'x', Thing.Type.Wall },
      { 'P', Thing.Type.Player },
      { '.', Thing.Type.Plastic },
      { 'b', Thing.Type.Bed },
      { 'g', Thing.Type.Garbage },
      { 'w', Thing.Type.Wood },
      { 't', Thing.Type.Table },
      { 'm', Thing.Type.Metal },
      { 'c', Thing.Type.Chip },
      { 'C', Thing.Type.Car },
    };

  Dictionary<char, Cell.Type> _chrCellMap = new Dictionary<char, Cell.Type>(){
      { 'B', Cell.Type.Buy },
      { 'S', Cell.Type.Sell },
    
      { '_', Cell.Type.ShowPrice },
    };

  Dictionary<Thing.Type, Thing> _pfDict;

  /// <summary>
  /// Builds the grid at once instead of waiting for the first frame's Update.
  /// </summary>
  void Start() {
    Update();
  }

  // key is pattern to match to generate the Thing Type in value
  List<KeyValuePair<List<Thing.Type>, Thing.Type>> patterns;

  /// <summary>
  /// Each character goes through the thing table, so the key is a list of ingredient types and the
  /// value is the type produced.
  /// </summary>
  void AddPattern(string match, char generate) {
    patterns.Add(new KeyValuePair<List<Thing.Type>, Thing.Type>(match.Select(ch => _chrThingMap[ch]).ToList(), _chrThingMap[generate]));
  }

  void ResetPatterns() {
    patterns = new List<KeyValuePair<List<Thing.Type>, Thing.Type>>();
    // Table
    AddPattern("ww", 't');
    // Bed
    AddPattern("w.", 'b');
    AddPattern("wmc.", 'C');
    AddPattern("tm", 'b');
    // Wall
    AddPattern("gggg", 'x');
    AddPattern("wwww", 'x');
    // Garbage
    AddPattern("..", 'g');
    // Longest patterns are tried first, so "wmc." wins over "w." on the same cells;
    // OrderByDescending keeps insertion order among patterns of equal length.
    patterns = patterns.OrderByDescending(p => p.Key.Count).ToList();
  }

  /////////////////////////////////////////////////////////////// Methods

  /// <summary>
  /// Checks if a coordinate is in the map
  /// </summary>
  /// <returns>True if a coordinate is in the map</returns>
  public bool Inside(int x, int z) {
    return x >= 0 && x < matrix.GetLength(0) &&
      z >= 0 && z < matrix.GetLength(1);
  }

  /// <summary>
  /// Returns the sequence of cells from some point until an edge is reached
  /// </summary>
  /// <returns>a IENumerable of cells in the specified path</returns>
  IEnumerable<Cell> GetLine(int x, int z, int dirX, int dirZ) {
    // Yields lazily, so callers that stop early with TakeWhile never read past the stop.
    while (Inside(x, z)) {
      var cell = GetCell(x, z);
      yield return cell;
      x += dirX;
      z += dirZ;
    }
  }

  /// <summary>
  /// Assigns a new Thing to a cell
  /// </summary>
  public void Assign(Cell cell, Thing.Type ttype) {
    // The indexer throws if no prefab has this type; Update checks for a prefab before calling.
    Thing thing = Instantiate(_pfDict[ttype]);
    thing.transform.parent = transform;
    Assign(cell, thing);
  }

  /// <summary>
  /// Assigns a new Thing to a cell, and deals with all the different price stuff.
  /// </summary>
  public void Assign(Cell cell, Thing thing) {
    // With no Game instance, for example in edit mode, every price is 0, so neither the Buy nor
    // the Sell branch touches money.
    int price = Game.instance == null ? 0 : Game.instance.GetPrice(thing.type);

    // Selling consumes the thing: money goes up by its price, it is destroyed, and the cell is
    // left unchanged.
    if (cell.type == Cell.Type.Sell && thing.type != Thing.Type.Player && price != 0) {
      Game.instance.PlaySound(Game.instance.sndSell);
      Game.instance.money += price;
      Destroy(thing.gameObject);
    } else {
      // A thing already in the cell is overwritten, not cleared; setting currentCell also moves
      // the thing to the cell's x and z.
      cell.inside = thing;
      thing.currentCell = cell;
      if (cell.type == Cell.Type.Buy && thing.type != Thing.Type.Player && price != 0) {
        Game.instance.money -= price;
        Game.instance.PlaySound(Game.instance.sndBuy);
      }
    }
  }

  /// <summary>
  /// Clears a cell
  /// </summary>
  public void Clear(Cell cell, bool destroy = true) {
    // Pass destroy false when the thing has already been assigned to another cell, so only this
    // cell's reference is dropped.
    if (cell.inside != null) {
      if (destroy) {
        Destroy(cell.inside.gameObject);
      }
      cell.inside = null;
    }
  }

  /// <summary>
  /// Pushes the player from a given cell towards a direction
  /// </summary>
  /// <returns>True if the player move was valid, False if it hit a wall</returns>
  public bool Push(int x, int z, int dirX, int dirZ) {

    if (!Inside(x, z)) {
      return false;
    }

    // Cells from the start up to, but not including, the first wall or the map edge.
    var line = GetLine(x, z, dirX, dirZ).TakeWhile(c => c.inside == null || c.inside.type != Thing.Type.Wall).ToList();

    // There is a free cell before the wall, so the occupied run that starts at the pusher can
    // shift one step. For example, with the player at column 5, a box at 6 and column 7 empty, the
    // box moves to 7 and then the player to 6.
    if (line.Skip(1).Any(c => c.inside == null)) {
      // Reversed so the farthest thing moves first, and no move overwrites a thing that has not
      // moved yet.
      var swaps = line.TakeWhile(c => c.inside != null).Reverse();
      foreach (var cell in swaps) {
        // The run ends just before a free cell, so the target is always inside the grid.
        var target = GetCell(cell.cellX + dirX, cell.cellZ + dirZ);
        Assign(target, cell.inside);
        Clear(cell, false);
      }
      return true;
    }
    else {
      // find patterns for combining things
      var lineNoPlayer = line.Skip(1).TakeWhile(c => c.inside.type != Thing.Type.Wall).TakeWhile(c => c.craft).ToList();
      // The line is packed: the candidates are the things after the pusher, cut at the first cell
      // outside a craft zone.
      bool found = false;
      for (int j = 0; !found && j < lineNoPlayer.Count; ++j) {
        for (int i = 0; i < patterns.Count; ++i) {
          var pattern = patterns[i].Key;
          var gen = patterns[i].Value;
          var conditions = lineNoPlayer.Skip(j).Take(pattern.Count);
          if (conditions.Count() != pattern.Count) {
            continue;
          }
          // Both sides are sorted by Thing.Type before pairing, so ingredient order does not
          // matter: wood then plastic and plastic then wood both sort to Plastic, Wood and match
          // "w.".
          var ordered = conditions.OrderBy(o => o.inside.type).ToList().ZipT(pattern.OrderBy(p => p).ToList()).ToList();

          if (ordered.All(sp => sp.Key.inside.type == sp.Value)) {
            foreach (var cond in conditions) {
              Destroy(cond.inside.gameObject);
              cond.inside = null;
            }
            // The product appears in the window's cell nearest the pusher, and the other
            // ingredient cells stay empty.
            var first = conditions.First();
            Assign(first, Instantiate(_pfDict[gen]));
            Game.instance.OnCraft();
            // A craft counts as a successful push even though the pusher does not move.
            return true;
          }
        }
      }
    }

    return false;
  }

  /// <summary>
  /// Returns a cell by indexes
  /// </summary>
  /// <returns>the cell in that position</returns>
  public Cell GetCell(int x, int z) {
    // There is no bounds check, so an out-of-range index throws; test with Inside first.
    return matrix[x, z];
  }

  void Update() {
    if (reset) {
      reset = false;
      matrix = null;
    }

    if (matrix == null) {

      // Removes everything from the previous build, including objects made in edit mode, before
      // creating new cells.
      foreach (var thing in GetComponentsInChildren<Thing>()) {
        DestroyImmediate(thing.gameObject);
      }
      foreach (var cell in GetComponentsInChildren<Cell>()) {
        DestroyImmediate(cell.gameObject);
      }
      _pfDict = prefabs.ToDictionary(c => c.type);

      ResetPatterns();

      matrix = new Cell[40, 30];

      for (int x = 0; x < matrix.GetLength(0); ++x) {
        for (int y = 0; y < matrix.GetLength(1); ++y) {

          // Row-major lookup: for example, x = 3, y = 2 reads cm[83].
          char ch = cm[matrix.GetLength(0) * y + x];

          Cell cell = Instantiate(prefabFloorTile);
          cell.gameObject.name = string.Format("Cell [{0},{1}]", x, y);
          matrix[x, y] = cell;
          cell.transform.parent = transform;

          cell.cellX = x;
          cell.cellZ = y;
          // Rows run toward negative world z, so row 0 is the far edge; the prefab's own height is
          // kept.
          cell.transform.position = new Vector3(x, cell.transform.position.y, -y);

          char zone = zoning[matrix.GetLength(0) * y + x];
          // Subtracting 48, the code of '0', turns a digit into 0 to 9; any other character falls
          // outside that range and gives zone -1.
          int i = zone - 48;
          cell.zone = 0 <= i && i <= 9 ? i : -1;
          cell.randomize = zone != 'x' && zone != 'C';
          cell.craft = zone == 'C';

          Cell.Type cellType;
          // A Buy, Sell or ShowPrice character sets only the cell type and places no thing.
          if (_chrCellMap.TryGetValue(ch, out cellType)) {
            cell.type = cellType;
          }
          else {
            Thing.Type type;
            Thing prefab;
            // Types that have no prefab are skipped, so Assign does not throw.
            if (
              _chrThingMap.TryGetValue(ch, out type) &&
              _pfDict.TryGetValue(type, out prefab)
            ) {
              Assign(cell, type);
            }
          }
        }
      }
    }

    if (Input.GetMouseButton(0)) {
      var camera = FindObjectOfType<Camera>();
      RaycastHit hit;
      var ray = camera.ScreenPointToRay(Input.mousePosition);
      // Only logs which cell was clicked.
      if (Physics.Raycast(ray, out hit, float.MaxValue, thingMask)) {
        var cell = hit.collider.GetComponentInParent<Cell>();
        if (cell) {
          Debug.Log(string.Format("Hit cell {0},{1}", cell.cellX, cell.cellZ));
        }
      }
    }
  }
}
