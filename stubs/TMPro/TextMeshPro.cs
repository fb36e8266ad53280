// Stand-in for TextMesh Pro's TMPro text components: text holders (the text and, from Graphic, the
// colour); nothing is laid out or drawn.
using UnityEngine;

namespace TMPro
{
	public class TMP_Text : UnityEngine.UI.MaskableGraphic
	{
		[SerializeField] protected string m_text = "";

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value; }
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
