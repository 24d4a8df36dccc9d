using System.Collections;
using UnityEngine;
using DG.Tweening;

public partial class UIExperienceBar {
    private float introDuration = 0.5f;

    /// <summary>
    /// Brings the bar in (zoomed from the intro scale when useIntro is set), then fills it from
    /// the old level on; AnimateCompleteDelayed carries on level by level and ends isBusy.
    /// </summary>
    IEnumerator ShowDataDelayed() {
        // Without data (SetData skipped or refused it) there is nothing to fill.
        if(currentData == null) {
            isBusy = false;
            yield break;
        }

        animatingLevel = currentData.oldXP.Level;

        if(useIntro && myRect != null) {
            myRect.DOScale(Vector3.one, introDuration).SetEase(Ease.OutBack);
        }
        if(myGroup != null) {
            myGroup.DOFade(1f, introDuration);
        }
        yield return new WaitForSeconds(introDuration);

        AnimateToNextLevel();
    }
}
