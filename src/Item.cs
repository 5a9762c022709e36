/*
 * A Thing with extra display fields: colour, label, body and text mesh.
 */
using UnityEngine;

public class Item : Thing {
	public Color color;
	public string label;
	public Transform body;
	public TextMesh text;

	void Start () {
	}

	void Update () {

	}
}
