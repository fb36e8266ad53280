/*
 * Serializable chart asset: texts, prompts, unlock level, filter flag and crystal-ball chart.
 */
using System;
using Crystalball;
using UnityEngine;

[Serializable]
public class ChartAsset : GraphicAsset {
	public string description;
	public string libDesc;
	public string[] prompt;
	public int unlockLevel;
	public bool filter;
	public CrystalBallView.Chart chart;
}
