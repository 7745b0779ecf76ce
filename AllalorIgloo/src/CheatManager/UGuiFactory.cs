/*
 * Builds uGUI hierarchies in code: an overlay canvas root, RectTransform guides, images, labelled
 * buttons, masked scroll views with scrollbars, input fields and toggles. Each method creates a
 * GameObject, parents it under the given Transform, adds components and wires their references
 * together. Composite widgets reuse CreateLabel, CreateScrollerMask and CreateScrollbar. Most
 * creators put their objects on the "UI" layer with the recursive SetLayerOnChildrenExt, and
 * multi-part widgets do this once at the end so every child is covered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Allalor.Igloo.CheatManager.Unity;

namespace Allalor.Igloo.CheatManager
{
	public class UGuiFactory
	{
		public UGuiFactory()
		{ }

		/// <summary>
		/// Creates the base canvas.
		/// </summary>
		/// <returns>The out canvas.</returns>
		/// <param name="aCanvasName">The default canvas name.</param>
		/// <param name="aSortOrder">The order of the canvas.</param>
		public static GameObject CreateBaseCanvas(string aCanvasName, int aSortOrder)
		{
			GameObject mainWidget = new GameObject(aCanvasName);
			// The Canvas sits on a child of the named root object. The GraphicRaycaster added with
			// it lets pointer events, such as SimpleDraggable's drags, be hit-tested against
			// Graphics under this canvas.
			GameObject canvas = new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
			canvas.transform.SetParent(mainWidget.transform);

			Canvas canvasComponent = canvas.GetComponent<Canvas>();
			canvasComponent.renderMode = RenderMode.ScreenSpaceOverlay;
			// ScreenSpaceOverlay canvases draw in sortingOrder order, so a canvas with a value of
			// 10 draws over an overlay canvas using 0.
			canvasComponent.sortingOrder = aSortOrder;

			SetLayerOnChildrenExt(mainWidget, LayerMask.NameToLayer("UI"));

			return mainWidget;
		}

		public static void SetLayerOnChildrenExt(GameObject aTarget, int aLayerValue, bool aSetOnSelfToo = true)
		{
			// The extension sets the layer on aTarget when aSetOnSelfToo is true, then recurses
			// into every descendant with the default of true, so the flag only exempts the top
			// object.
			aTarget.transform.SetLayerOnChildrenExt(aLayerValue, aSetOnSelfToo);
		}

		public static RectTransform CreateGuide(string aGuideName, Transform aParent)
		{
			GameObject guideObject = new GameObject(aGuideName);
			RectTransform guide = guideObject.AddComponent<RectTransform>();
			guide.SetParent(aParent);

			return guide;
		}

		public static Image CreateImage2D(string aObjectName, Transform aParent, Sprite aSprite, Material aMaterial)
		{
			GameObject image2DGameObject = new GameObject(aObjectName);
			// The object has no children yet, so this sets only its own layer. The Image added
			// below brings a RectTransform with it because Graphic requires one.
			SetLayerOnChildrenExt(image2DGameObject, LayerMask.NameToLayer("UI"));
			image2DGameObject.transform.SetParent(aParent);
			Image image2D = image2DGameObject.AddComponent<Image>();
			image2D.sprite = aSprite;
			image2D.material = aMaterial;

			return image2D;
		}

		public static SimpleDraggable CreateSimpleDraggable(string aObjectName, Transform aParent, Sprite aSprite, Material aMaterial)
		{
			GameObject simpleDraggableGameObject = new GameObject(aObjectName);
			SetLayerOnChildrenExt(simpleDraggableGameObject, LayerMask.NameToLayer("UI"));
			simpleDraggableGameObject.transform.SetParent(aParent);
			SimpleDraggable simpleDraggable = simpleDraggableGameObject.AddComponent<SimpleDraggable>();
			simpleDraggable.sprite = aSprite;
			simpleDraggable.material = aMaterial;
			return simpleDraggable;
		}

		public static UnityEngine.UI.Button CreateButtonWithLabel(string aButtonName, string aLabelText, int aFontSize, Transform aParent, Sprite aSprite, Material aMaterial)
		{
			GameObject buttonGameObject = new GameObject(aButtonName);
			SetLayerOnChildrenExt(buttonGameObject, LayerMask.NameToLayer("UI"));
			Button buttonComponent = buttonGameObject.AddComponent<Button>();
			Image buttonImage = buttonGameObject.AddComponent<Image>();
			// The Image is the button's target graphic, so its tint follows the button's hover,
			// press and disabled states.
			buttonComponent.targetGraphic = buttonImage;
			buttonImage.sprite = aSprite;
			buttonImage.material = aMaterial;

			// The label is parented to the button before the button is parented to aParent. Its
			// anchors span (0,0)-(1,1) with zero offsets, so it covers the whole button rect.
			RectTransform buttonLabel = CreateLabel("ButtonLabel", aLabelText, aFontSize, buttonComponent.transform).rectTransform;
			buttonLabel.anchorMin = new Vector2(0.0f, 0.0f);
			buttonLabel.anchorMax = new Vector2(1.0f, 1.0f);
			buttonLabel.offsetMin = Vector2.zero;
			buttonLabel.offsetMax = Vector2.zero;

			buttonGameObject.transform.SetParent(aParent);
			return buttonComponent;
		}

		public static Text CreateLabel(string aLabelName, string aLabelText, int aFontSize, Transform aParent)
		{
			GameObject labelGameObject = new GameObject(aLabelName);
			SetLayerOnChildrenExt(labelGameObject, LayerMask.NameToLayer("UI"));
			Text labelText = labelGameObject.AddComponent<Text>();
			labelGameObject.transform.SetParent(aParent);

      Font builtinFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
      labelText.font = builtinFont;
			labelText.fontSize = aFontSize;
			labelText.color = Color.black;
			labelText.alignment = TextAnchor.MiddleCenter;
			labelText.text = aLabelText;
            labelText.resizeTextForBestFit = true;

            return labelText;
		}

		public static ScrollRect CreateScrollView(string aScrollViewName, Sprite aSprite, Material aMaterial, Transform aParent, bool aIsHorizontal = true, bool aIsVertical = true)
		{
			GameObject scrollViewGameObject = new GameObject(aScrollViewName);
			scrollViewGameObject.transform.SetParent(aParent);
			ScrollRect scrollView = scrollViewGameObject.AddComponent<ScrollRect>();
			// CreateScrollerMask returns the viewport with exactly one child, the Content rect,
			// which the next line picks up by index 0.
			scrollView.viewport = CreateScrollerMask(aSprite, aMaterial, scrollViewGameObject.transform);
			scrollView.content = scrollView.viewport.GetChild(0).GetComponent<RectTransform>();

			scrollView.horizontal = aIsHorizontal;
			if (aIsHorizontal)
			{
				scrollView.horizontalScrollbar = CreateScrollbar("ScrollbarHorizontal", aSprite, aMaterial, Scrollbar.Direction.LeftToRight, scrollViewGameObject.transform);
				scrollView.horizontalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;

				RectTransform scrollbarRectTransform = scrollView.horizontalScrollbar.GetComponent<RectTransform>();
				scrollbarRectTransform.anchorMin = new Vector2(0.0f, 0.0f);
				// Anchors from y 0 to 0.05 with zero offsets make the bar a strip along the bottom
				// 5% of the view; on a view 400 units tall that strip is 20 units.
				scrollbarRectTransform.anchorMax = new Vector2(1.0f, 0.05f);
				scrollbarRectTransform.offsetMin = Vector2.zero;
				scrollbarRectTransform.offsetMax = Vector2.zero;
			}

			scrollView.vertical = aIsVertical;
			if (aIsVertical)
			{
				scrollView.verticalScrollbar = CreateScrollbar("ScrollbarVertical", aSprite, aMaterial, Scrollbar.Direction.BottomToTop, scrollViewGameObject.transform);
				scrollView.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;

				RectTransform scrollbarRectTransform = scrollView.verticalScrollbar.GetComponent<RectTransform>();
				// x from 0.95 to 1 places the bar in the rightmost 5% strip. Because it is added
				// after the full-size viewport, it is drawn over the viewport's edge rather than
				// beside it.
				scrollbarRectTransform.anchorMin = new Vector2(0.95f, 0.0f);
				scrollbarRectTransform.anchorMax = new Vector2(1.0f, 1.0f);
				scrollbarRectTransform.offsetMin = Vector2.zero;
				scrollbarRectTransform.offsetMax = Vector2.zero;
			}

			// Runs once at the end because CreateScrollerMask sets no layers, so this pass reaches
			// the viewport and content along with the scrollbars.
			SetLayerOnChildrenExt(scrollViewGameObject, LayerMask.NameToLayer("UI"));

			return scrollView;
		}

		private static RectTransform CreateScrollerMask(Sprite aSprite, Material aMaterial, Transform aParent)
		{
			GameObject viewportGameObject = new GameObject("Viewport");
			Image viewportImage = viewportGameObject.AddComponent<Image>();
			viewportImage.material = aMaterial;
			viewportImage.sprite = aSprite;
			// This Image draws the dark background and, through the Mask added below, clips the
			// content to the viewport rect.
			viewportImage.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);

			RectTransform viewport = viewportGameObject.GetComponent<RectTransform>();
			viewport.SetParent(aParent); // Parent
			viewport.anchorMin = new Vector2(0.0f, 0.0f);
			viewport.anchorMax = new Vector2(1.0f, 1.0f);
			viewport.offsetMin = Vector2.zero;
			viewport.offsetMax = Vector2.zero;
			viewportGameObject.AddComponent<Mask>();

			GameObject contentGameObject = new GameObject("Content");
			RectTransform content = contentGameObject.AddComponent<RectTransform>();
			content.SetParent(viewport); // Parent
			// Content is pinned to the top edge and stretched across the width. Both y anchors at
			// 1 with zero offsets give it a height of 0, and the top pivot makes any height set
			// later extend downward.
			content.anchorMin = new Vector2(0.0f, 1.0f);
			content.anchorMax = new Vector2(1.0f, 1.0f);
			content.offsetMin = Vector2.zero;
			content.offsetMax = Vector2.zero;
			content.pivot = new Vector2(0.5f, 1.0f);

			return viewport;
		}

		public static Scrollbar CreateScrollbar(string aScrollbarName, Sprite aSprite, Material aMaterial, Scrollbar.Direction aDirection, Transform aParent)
		{
			GameObject scrollbarGameObject = new GameObject(aScrollbarName);
			scrollbarGameObject.transform.SetParent(aParent);
			Image scrollbarBackground = scrollbarGameObject.AddComponent<Image>();
			scrollbarBackground.sprite = aSprite;
			scrollbarBackground.material = aMaterial;
			scrollbarBackground.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			Scrollbar scrollbar = scrollbarGameObject.AddComponent<Scrollbar>();
			scrollbar.direction = aDirection;

			// The sliding area fills the whole bar and holds the knob; the Scrollbar moves and
			// resizes the knob inside it according to its value and size.
			GameObject slidingAreaGameObject = new GameObject("SlidingArea");
			RectTransform slidingArea = slidingAreaGameObject.AddComponent<RectTransform>();
			slidingArea.SetParent(scrollbarGameObject.transform);
			slidingArea.anchorMin = new Vector2(0.0f, 0.0f);
			slidingArea.anchorMax = new Vector2(1.0f, 1.0f);
			slidingArea.offsetMin = Vector2.zero;
			slidingArea.offsetMax = Vector2.zero;

			GameObject knobGameObject = new GameObject(aScrollbarName);
			Image knobImage = knobGameObject.AddComponent<Image>();
			knobImage.material = aMaterial;
			RectTransform knob = knobGameObject.GetComponent<RectTransform>();
			knob.SetParent(slidingArea); // Parent
			knob.anchorMin = new Vector2(0.0f, 0.0f);
			knob.anchorMax = new Vector2(1.0f, 1.0f);
			knob.offsetMin = Vector2.zero;
			knob.offsetMax = Vector2.zero;

			knobImage.sprite = aSprite;
			// The knob is the target graphic, so hover and press tinting applies to it while the
			// background stays gray.
			scrollbar.targetGraphic = knobImage;
			scrollbar.handleRect = knob;

			SetLayerOnChildrenExt(scrollbarGameObject, LayerMask.NameToLayer("UI"));

			return scrollbar;
		}

		public static InputField CreateInputField(string aInputFieldName, int aFontSize, Sprite aSprite, Material aMaterial, Transform aParent)
		{
			GameObject inputFieldGameObject = new GameObject(aInputFieldName);
			inputFieldGameObject.transform.SetParent(aParent);
			InputField inputFieldComponent = inputFieldGameObject.AddComponent<InputField>();
			Image inputFieldImage = inputFieldGameObject.AddComponent<Image>();
			inputFieldImage.material = aMaterial;
			inputFieldImage.sprite = aSprite;

			// The placeholder is created before the text label, so the typed text, as the later
			// sibling, is drawn above it.
			Text placeholderLabel = CreateLabel("Placeholder", "Enter value...", aFontSize, inputFieldGameObject.transform);
			placeholderLabel.supportRichText = false;

			RectTransform placeHolderLabelRect = placeholderLabel.GetComponent<RectTransform>();
			// Anchors from 0.01 to 0.99 inset the label by 1% on each side; in a 200 by 40 field
			// that is 2 units left and right and 0.4 units top and bottom.
			placeHolderLabelRect.anchorMin = new Vector2(0.01f, 0.01f);
			placeHolderLabelRect.anchorMax = new Vector2(0.99f, 0.99f);
			placeHolderLabelRect.offsetMin = Vector2.zero;
			placeHolderLabelRect.offsetMax = Vector2.zero;

			Text textComponent = CreateLabel("Text", string.Empty, aFontSize, inputFieldGameObject.transform);
			textComponent.supportRichText = false;

			RectTransform textZoneRect = textComponent.GetComponent<RectTransform>();
			textZoneRect.anchorMin = new Vector2(0.01f, 0.01f);
			textZoneRect.anchorMax = new Vector2(0.99f, 0.99f);
			textZoneRect.offsetMin = Vector2.zero;
			textZoneRect.offsetMax = Vector2.zero;

			inputFieldComponent.targetGraphic = inputFieldImage;
			inputFieldComponent.textComponent = textComponent;
			inputFieldComponent.placeholder = placeholderLabel;

			return inputFieldComponent;
		}

		public static Toggle CreateToggle(string aToggleName, Sprite aSprite, Material aMaterial, Transform aParent)
		{
			GameObject scrollbarGameObject = new GameObject(aToggleName);
			scrollbarGameObject.transform.SetParent(aParent);
			Toggle toggleComponent = scrollbarGameObject.AddComponent<Toggle>();

			GameObject toggleBackgroundGameObject = new GameObject("Background");
			Image toggleBackgroundImage = toggleBackgroundGameObject.AddComponent<Image>();
			toggleBackgroundImage.material = aMaterial;
			RectTransform toggleBackground = toggleBackgroundGameObject.GetComponent<RectTransform>();
			toggleBackground.SetParent(scrollbarGameObject.transform);
			toggleBackground.anchorMin = new Vector2(0.0f, 0.0f);
			toggleBackground.anchorMax = new Vector2(1.0f, 1.0f);
			toggleBackground.offsetMin = Vector2.zero;
			toggleBackground.offsetMax = Vector2.zero;
			toggleBackgroundImage.sprite = aSprite;

			GameObject toggleCheckMarkGameObject = new GameObject("CheckMark");
			Image toggleCheckMarkImage = toggleCheckMarkGameObject.AddComponent<Image>();
			toggleCheckMarkImage.material = aMaterial;
			RectTransform toggleCheckMark = toggleCheckMarkGameObject.GetComponent<RectTransform>();
			toggleCheckMark.SetParent(toggleBackground); // Parent
			// Anchors from 0.2 to 0.8 centre the check mark at 60% of the background's size, so a
			// 50 by 50 toggle gets a 30 by 30 mark, shown only while the toggle is on.
			toggleCheckMark.anchorMin = new Vector2(0.2f, 0.2f);
			toggleCheckMark.anchorMax = new Vector2(0.8f, 0.8f);
			toggleCheckMark.offsetMin = Vector2.zero;
			toggleCheckMark.offsetMax = Vector2.zero;

			toggleCheckMarkImage.sprite = aSprite;
			toggleCheckMarkImage.color = Color.black;
			toggleComponent.targetGraphic = toggleBackgroundImage;
			toggleComponent.graphic = toggleCheckMarkImage;

			return toggleComponent;
		}

		public static void SnapToAnchorBounds(RectTransform aTransform, Vector2 aAnchorMin, Vector2 aAnchorMax)
		{
			// Zero offsets put the rect's edges exactly on the anchors, so anchors (0,0)-(1,0.5)
			// fill the bottom half of the parent.
			aTransform.anchorMin = aAnchorMin;
			aTransform.anchorMax = aAnchorMax;
			aTransform.offsetMin = Vector2.zero;
			aTransform.offsetMax = Vector2.zero;
		}

		/// <summary>
		/// An Image that reports pointer drag movement through m_OnDeltaPositionChanged. It
		/// receives the events only with an EventSystem in the scene and a raycaster on its canvas.
		/// </summary>
		public class SimpleDraggable : Image, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IBeginDragHandler
		{
			public Action<Vector2> m_OnDeltaPositionChanged;

			/// <summary>
			/// Pointer position, in screen pixels, from the previous drag event; OnBeginDrag seeds
			/// it so the first delta is measured from where the drag began.
			/// </summary>
			private Vector2 m_PreviousPosition;

			public SimpleDraggable()
			{
			}

			public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData aEventData)
			{
				m_PreviousPosition = aEventData.position;
			}

			public void OnDrag(UnityEngine.EventSystems.PointerEventData aEventData)
			{
				if (m_OnDeltaPositionChanged != null)
				{
					// The delta is previous minus current, which is the opposite of the pointer's
					// motion: moving from (100,50) to (110,45) passes (-10,5).
					m_OnDeltaPositionChanged(m_PreviousPosition - aEventData.position);
				}

				m_PreviousPosition = aEventData.position;
			}
		}
	}
}
