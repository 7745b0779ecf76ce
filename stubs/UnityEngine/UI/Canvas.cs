// Stand-in for Unity's Canvas, CanvasGroup and the uGUI canvas components (the Unity engine is not
// rebuilt here): there is no renderer; they keep the values set on them.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas { get { return ReferenceEquals(transform.parent, null) || transform.parent.GetComponentInParent<Canvas>() == null; } }

        /// <summary>
        /// Empty here: unlike Unity, where this call runs pending layout and canvas updates at
        /// once, nothing is rebuilt.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize = 0,
            ScaleWithScreenSize = 1,
            ConstantPhysicalSize = 2
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics { get; set; } = true;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained = 0,
            MinSize = 1,
            PreferredSize = 2
        }

        FitMode m_HorizontalFit;
        FitMode m_VerticalFit;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; Fit(); } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; Fit(); } }

        // Applies the layout at once (Unity does it before the canvas renders).
        internal void Fit()
        {
            // Reads only the first ILayoutElement on the object. Unity's LayoutUtility instead
            // weighs every layout element on the object by priority, so a second element such as
            // an Image is ignored here.
            ILayoutElement element = GetComponent<ILayoutElement>();
            if (element == null || !(transform is RectTransform rt)) { return; }
            Vector2 size = rt.sizeDelta;
            if (m_HorizontalFit == FitMode.PreferredSize) { size.x = element.preferredWidth; }
            else if (m_HorizontalFit == FitMode.MinSize) { size.x = element.minWidth; }
            if (m_VerticalFit == FitMode.PreferredSize) { size.y = element.preferredHeight; }
            else if (m_VerticalFit == FitMode.MinSize) { size.y = element.minHeight; }
            rt.sizeDelta = size;
        }
    }

    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
    }
}
