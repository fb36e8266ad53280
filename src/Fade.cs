/*
 * Shows or hides a UI Image through its colour alpha, moving it far to the right while hidden so
 * it cannot be clicked; In and Out both pass through Alpha to the alpha property.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Fade : MonoBehaviour
{
	const float NO_DURATION = -1f;

	private Image m_image;

	public float duration = 0.3f;
    public float max = 1f;

	public Image image { 
		get { 
			return m_image != null ? m_image : (m_image = GetComponent<Image>());
		}
	}

	public float alpha
	{
		get { 
			return image == null ? 0f : image.color.a;
			}
		set {
			if (image != null) {
				Color c = image.color;
				c.a = Mathf.Max (value, 0f);
				image.color = c;

				Vector3 p = image.rectTransform.localPosition; 
				// A negative value means hidden: alpha is clamped to 0 and the image moves to x =
				// 10000. Out passes -0.1 for exactly this.
				p.x = value < 0f ? 10000f : 0f;
				image.rectTransform.localPosition = p;
			}
		}
	}

	void Awake()
	{
		// avoid object being cliked before animation
        alpha = alpha <= 0f ? -0.1f : alpha;
	}

	public void Alpha (float p_alpha, float p_delay = 0f, float p_duration = NO_DURATION)
	{
		alpha = p_alpha;
	}

	public void In (float p_delay = 0f, float p_duration = NO_DURATION)
	{
		Alpha (max, p_delay, p_duration);
	}

	public void Out (float p_delay = 0f, float p_duration = NO_DURATION)
	{
		Alpha (-0.1f, p_delay, p_duration);
	}


}
