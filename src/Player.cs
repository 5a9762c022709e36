/*
 * Reads the arrow keys each frame and turns the held direction into a Map.Push from the player's
 * cell, at most once per 0.10 seconds of unscaled time. A push that moves or crafts costs
 * Game.instance.stepCost.
 */
using UnityEngine;

public class Player : MonoBehaviour {

  Map _map;

  Thing _thing;

  float _moveCooldown;

  /// <summary>
  /// The most recently pressed arrow; F15 means no arrow once that key is released.
  /// </summary>
  KeyCode _lastKey;

  void Start() {
    _map = FindObjectOfType<Map>();
    _thing = GetComponent<Thing>();
  }

  void Update() {
    int x = 0;
    int y = 0;
    // A fresh press sets the cooldown to 0, so the first step happens in this same frame.
    if (Input.GetKeyDown(KeyCode.LeftArrow)) { _lastKey = KeyCode.LeftArrow; _moveCooldown = 0; }
    else if (Input.GetKeyDown(KeyCode.RightArrow)) { _lastKey = KeyCode.RightArrow; _moveCooldown = 0; }
    else if (Input.GetKeyDown(KeyCode.UpArrow)) { _lastKey = KeyCode.UpArrow; _moveCooldown = 0; }
    else if (Input.GetKeyDown(KeyCode.DownArrow)) { _lastKey = KeyCode.DownArrow; _moveCooldown = 0; }

    if (Input.GetKeyUp(_lastKey)) {
      _lastKey = KeyCode.F15;
      _moveCooldown = 0;
    }

    // The last pressed arrow takes priority; if it is not held, the fallback order is left, right,
    // up, down.
    if (Input.GetKey(KeyCode.LeftArrow) && _lastKey == KeyCode.LeftArrow) { x = -1; }
    else if (Input.GetKey(KeyCode.RightArrow) && _lastKey == KeyCode.RightArrow) { x = 1; }
    else if (Input.GetKey(KeyCode.UpArrow) && _lastKey == KeyCode.UpArrow) { y = -1; }
    else if (Input.GetKey(KeyCode.DownArrow) && _lastKey == KeyCode.DownArrow) { y = 1; }
    else if (Input.GetKey(KeyCode.LeftArrow)) { x = -1; }
    else if (Input.GetKey(KeyCode.RightArrow)) { x = 1; }
    else if (Input.GetKey(KeyCode.UpArrow)) { y = -1; }
    else if (Input.GetKey(KeyCode.DownArrow)) { y = 1; }

    if (Input.GetKeyDown(KeyCode.Escape)) {
      Application.Quit();
    }

    _moveCooldown -= Time.unscaledDeltaTime;
    if (x != 0 || y != 0 ){
      if (_moveCooldown < 0) {
        _moveCooldown = .10f;

        // Up gives z = -1, a lower row index, which Map places toward positive world z.
        var moved = _map.Push(_thing.currentCell.cellX, _thing.currentCell.cellZ, x, y);
        if (moved) {
          Game.instance.money -= Game.instance.stepCost;
          Game.instance.OnPlayerStep();
        }
      }
    }
  }
}
