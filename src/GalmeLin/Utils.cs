/*
 * Tweens UI panels in and out with LeanTween over 0.3 seconds and keeps a rolling ten-entry score
 * history in PlayerPrefs.
 */
using UnityEngine;

namespace GalmeLin
{
    public static class Utils
    {
        public static void ScaleUp(RectTransform oldRect, RectTransform newRect)
        {
            oldRect.gameObject.SetActive(false);
            newRect.gameObject.SetActive(true);

            LeanTween.scale(newRect, Vector3.one, .3f).setEaseOutCirc();
        }

        public static void ScaleDown(RectTransform oldRect, RectTransform newRect)
        {
            // The swap waits for the shrink to finish, so the old panel stays visible while it
            // animates out, and newRect appears at whatever scale it already has.
            LeanTween.scale(oldRect, Vector3.zero, .3f).setEaseOutCirc().setOnComplete(() =>
            {
                oldRect.gameObject.SetActive(false);
                newRect.gameObject.SetActive(true);
            });
        }

        public static void ScaleUpOnly(RectTransform rect)
        {
            rect.gameObject.SetActive(true);
            LeanTween.scale(rect, Vector3.one, .3f).setEaseOutCirc();
        }

        public static void FadeInImage(RectTransform rect)
        {
            rect.gameObject.SetActive(true);
            // Alpha goes to 0.9, not to full opacity.
            LeanTween.alpha(rect, .9f, .3f);
        }

        public static int[] LastScores(string name, int last)
        {
            int[] scores = new int[10];
            // Array:kendi iċini sıfırlıyıor
            scores[0] = last;

            // Keys are name plus 0 to 9. Entries 0 to 8 move to slots 1 to 9 and entry 9 is
            // dropped, so stored 5, 3 with last 7 becomes 7, 5, 3. Missing keys read as 0.
            for (int i = 0; i < 9; i++)
                scores[i + 1] = PlayerPrefs.GetInt(name + i, 0);

            for (int j = 0; j < 10; j++)
                PlayerPrefs.SetInt(name + j, scores[j]);

            return scores;
        }

        public static void SetLastScores(string name, int last)
        {
            int[] LastScoreRank = new int[10];
            LastScoreRank[0] = last;

            // Same shift as LastScores. Skipping i == 9 keeps i + 1 inside the array.
            for (int i = 0; i < 10; i++)
                if (i != 9)
                    LastScoreRank[i + 1] = PlayerPrefs.GetInt(name + i, 0);

            for (int j = 0; j < 10; j++)
                PlayerPrefs.SetInt(name + j, LastScoreRank[j]);
        }
    }
}
