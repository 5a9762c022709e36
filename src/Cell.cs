/*
 * A map tile holding at most one Thing; ShowPrice tiles show that thing's current price on a
 * label, and Buy and Sell tiles are tinted red and green at start.
 */
using UnityEngine;

public class Cell : MonoBehaviour {
	public enum Type {
		Normal,
		Buy,
		Sell,
		ShowPrice
	}
	public int zone = -1;

	public int cellX, cellZ;
	public Type type;
	public TextMesh label;

	public bool randomize;
	public bool craft;
	Thing _inside;
	/// <summary>
	/// Only a change of occupant refreshes the label; reassigning the same thing does nothing.
	/// </summary>
	public Thing inside { get { return _inside; } set { 
			if (_inside != value) {
				_inside = value;
				RefreshPrice ();
			}
		} }
	public void RefreshPrice() {
		bool show = false;
		if (_inside != null && type == Type.ShowPrice) {
			label.text = "$" + Game.instance.GetPrice (_inside.type);
			show = true;
		}
		// The label stays hidden unless this is a ShowPrice tile with something inside.
		label.gameObject.SetActive (show);
	}

	void Awake() {
		label.gameObject.SetActive(false);
	}
	void Start () {
		if (type == Type.Buy) {
			GetComponent<Renderer> ().material.color = Color.red;
		} else if (type == Type.Sell) {
			GetComponent<Renderer> ().material.color = Color.green;
		}
	}
	void Update () {

	}
}
