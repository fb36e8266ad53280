/*
 * Base asset adding an icon sprite and an image sprite.
 */
using UnityEngine;
using System;

[Serializable]
public class GraphicAsset:MagitechElement {
	public Sprite icon;
	public Sprite image=new Sprite();
}
