/*
 * Builds the console's uGUI objects in code: a root object holding an overlay canvas, images and
 * labels, all on the UI layer, plus a helper that pins a RectTransform to one anchor point.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Allalor.Igloo.StatsConsole {
    public class UGuiFactory {
        /// <summary>
        /// The root carries no components; its child named Canvas holds Canvas, scaler and
        /// raycaster, and callers use child 0 as the content parent.
        /// </summary>
        public static GameObject CreateBaseCanvas(string aCanvasName, int aSortOrder) {
            GameObject baseCanvasObject = new GameObject(aCanvasName);
            GameObject subCanvasObject = new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));

            subCanvasObject.transform.SetParent(baseCanvasObject.transform);

            Canvas subCanvas = subCanvasObject.GetComponent<Canvas>();
            subCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
            subCanvas.sortingOrder = aSortOrder;

            // Run after parenting so the child canvas also gets the UI layer.
            baseCanvasObject.SetLayerOnChildrenExt(LayerMask.NameToLayer("UI"));

            return baseCanvasObject;
        }

        public static Image CreateImage2D(string aObjectName, Transform aParent, Sprite aSprite, Material aMaterial) {
            GameObject finalObject = new GameObject(aObjectName);

            finalObject.SetLayerOnChildrenExt(LayerMask.NameToLayer("UI"));
            finalObject.transform.SetParent(aParent);

            Image finalImage = finalObject.AddComponent<Image>();
            finalImage.sprite = aSprite;
            finalImage.material = aMaterial;

            return finalImage;
        }

        public static Text CreateLabel(string aLabelName, string aLabelText, int aFontSize, Transform aParent) {
            GameObject finalObject = new GameObject(aLabelName);
            finalObject.SetLayerOnChildrenExt(LayerMask.NameToLayer("UI"));

            Text finalText = finalObject.AddComponent<Text>();
            finalObject.transform.SetParent(aParent);
            // Built-in Arial; callers may replace the font afterwards.
            finalText.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
            finalText.fontSize = aFontSize;
            finalText.color = Color.black;
            finalText.alignment = TextAnchor.MiddleCenter;
            finalText.text = aLabelText;
            // Best fit is on by default; the console label switches it off.
            finalText.resizeTextForBestFit = true;

            return finalText;
        }

        /// <summary>
        /// Equal min and max anchors with zero offsets give a zero-size rect at that point, so size
        /// then comes from sizeDelta or a ContentSizeFitter.
        /// </summary>
        public static void SnapToAnchorBounds(RectTransform aTransform, Vector2 aAnchorMin, Vector2 aAnchorMax) {
            aTransform.anchorMin = aAnchorMin;
            aTransform.anchorMax = aAnchorMax;
            aTransform.offsetMin = Vector2.zero;
            aTransform.offsetMax = Vector2.zero;
        }
    }
}
