using UnityEngine;

public class Thing : MonoBehaviour {
  public enum Type {
    Invalid,
    Plastic,
    Wall,
    Player,
    Bed,
    Garbage,
    Table,
    Wood,
    Chip,
    Metal,
    Car,
  }

  /// <summary>
  /// The type of this thing, which determines actions it may perform
  /// </summary>
  public Type type;

  Cell _cell;
  /// <summary>
  /// The current cell this thing is in
  /// </summary>
  public Cell currentCell {
    get {
      return _cell;
    }
    // Setting the cell snaps the thing to the cell's X and Z and keeps its own height; setting
    // null detaches it from its parent instead.
    set {
      if (value != _cell) {
        _cell = value;
        if (_cell != null) {
          transform.position = new Vector3(_cell.transform.position.x, transform.position.y, _cell.transform.position.z);
        }
        else {
          transform.parent = null;
        }
      }
    }
  }
}
