/*
 * Shows a chart's library page. It reads the localized title and body for keys
 * "chart.<ChartName>.name" and ".lib", fills in the title, image and scrolling text, then switches
 * the parent modal to its "library" tab.
 */
using System;
using Crystalball;
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;

public class CrystalballLibrary :View<MagiTech>
{
	private CrystalBallModal modal { get { return GetComponentInParent<CrystalBallModal> (); } }

	public void Load (ChartAsset asset)
	{
		// Format "g" yields the enum member name, for example "chart.Bubble.name".
		var s_title = app.model.lang.GetTextValue ("chart." + asset.chart.ToString ("g") + ".name");
		var s_body = (app.model.lang.GetTextValue ("chart." + asset.chart.ToString ("g") + ".lib")).Replace("\\n","\n");
		
		Find<Text> ("frame.frame1.title.field").text = s_title;
		Find<Image> ("frame.frame1.chart_image").sprite = asset.image;
		Find<Transform> ("frame.frame1.Scroll View").GetComponentInChildren<Text> ().text = s_body;
		modal.ChangeTab ("library");
	}
}
