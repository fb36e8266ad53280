/*
 * Graphic asset carrying an array of integer attributes for a segment.
 */
using System;
using UnityEngine;

[Serializable]
public class SegmentAsset : GraphicAsset {
	public int[] attributes;
}
