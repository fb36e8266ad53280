/*
 * Static UI helpers: one steps a TextMeshPro coin label toward a target by a fixed batch every 0.1
 * seconds, recursing until it arrives; the other fades a CanvasGroup with DOTween.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

namespace Utility
{
    public class UIUtility
    {
        public UIUtility()
        {
        }

        public static void PlayCoinAnimation(float coins, float previousCoin, float batch, TextMeshProUGUI coinText, string predefine = "")
        {
            float delay = 0.1f;

            // A batch of 0 always stops here. Example: 0 to 25 by 10 shows 10, 20, 30 and then 25,
            // since 30 has passed the target.
            if ((batch >= 0 && previousCoin >= coins) || (batch <= 0 && previousCoin <= coins))
            {
                coinText.text = predefine + coins.ToString();
                return;
            }

            GameSingletonView.SimpleCoroutine(delegate
            {
                int previousCoinResult = (int)(previousCoin + batch);
                coinText.text = predefine + previousCoinResult.ToString();
                PlayCoinAnimation(
                    coins,
                    previousCoinResult,
                    batch,
                    coinText,
                    predefine
                );
            }, delay);
        }

        public static void Fade(CanvasGroup canvas, float alpha, float time = 0)
        {
            canvas.DOFade(alpha, time);
        }
    }
}
