// Stand-in for DOTween's UI module (DG.Tweening, DOTweenModuleUI; not rebuilt here): the uGUI
// shortcut the game uses, Slider.DOValue, tweening the slider's value over the engine clock.
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOValue(this Slider aTarget, float aEndValue, float aDuration)
        {
            return DOTween.Add(new Tweener(aTarget, aDuration, () =>
            {
                float lFrom = aTarget.value;
                return k => aTarget.value = lFrom + (aEndValue - lFrom) * k;
            }));
        }
    }
}
