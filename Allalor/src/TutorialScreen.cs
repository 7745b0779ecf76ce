/*
 * Tutorial overlay screen that receives tutorial commands and draws the matching UI: a text panel,
 * targets, arrows and a drag hint, placed over scene or UI elements found through
 * Manager.Tutorial. Targets and arrows come from pools that only grow, and ClearUi hides what is
 * displayed and hands those instances back to the pool. It also toggles an input blocker, handles
 * back-button commands, and forwards drag events to the drag panel while it is showing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Allalor.Igloo.CheatManager;
using Allalor.Igloo.CheatManager.MonoExtention;

public class TutorialScreen : BaseScreen
{
    [SerializeField] private Image m_InputBlocker;

    [SerializeField] private TutorialTextPanel m_TutorialTextPrefab;
    [SerializeField] private Animator m_TutorialArrowPrefab;
    [SerializeField] private TutorialTargetPanel m_TutorialTargetPrefab;
    [SerializeField] private TutorialDragPanel m_TutorialDragPrefab;

    [Header("Debug")]
    [SerializeField] private Toggle m_AutoPlayToggle;
    [SerializeField] private Button m_OpenCheatsButton;

    //The prefab instantiations
    private TutorialTextPanel m_TextPanelInstance;
    private TutorialDragPanel m_DragInstance;

    /// <summary>
    /// Pools of created instances. The displayed lists always hold the first entries of these, in
    /// the same order, so the next free instance is at index displayed.Count.
    /// </summary>
    private List<TutorialTargetPanel> m_AvailableTargetInstances = new List<TutorialTargetPanel>();
    private List<Animator> m_AvailableArrowInstances = new List<Animator>();

    //To remove when the tutorial step is complete
    private List<TutorialTargetPanel> m_DisplayedTargetInstances = new List<TutorialTargetPanel>();
    private List<Animator> m_DisplayedArrowInstances = new List<Animator>();

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        //only used for dev, do not remove
        m_AutoPlayToggle.gameObject.SetActive(false);

        //only used for dev, do not remove
        m_OpenCheatsButton.gameObject.SetActive(false);
    }

    private void OnOpenCheatsClicked()
    {
        CheatManager.Instance.ShowCheats();
    }

    private void OnAutoPlayToggle(bool aValue)
    {
        if (aValue)
        {
            Manager.Tutorial.StartAutoPlay();
        }
        else
        {
            Manager.Tutorial.StopAutoPlay();
        }
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        base.OnCommand(aCDDispatch);

        // Each command carries its argument in m_Params[0], cast straight to the type the handler
        // expects.
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TUTORIAL_DISPLAY_TEXT:
                DisplayText((TutorialTextConfig)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.TUTORIAL_DISPLAY_TARGET:
                DisplayTarget((TutorialTargetConfig)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.TUTORIAL_DISPLAY_ARROW:
                DisplayArrow((TutorialArrowConfig)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.TUTORIAL_DISPLAY_DRAG:
                DisplayDrag((TutorialDragConfig)aCDDispatch.m_Params[0]);
                break;

            case CDDispatchId.TUTORIAL_CLEAR_UI:
                ClearUi((bool)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.TUTORIAL_SET_BLOCK_UI_INPUTS:
                SetInputBlockerEnabled((bool)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                break;

        }
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        // Other back-button ids are ignored by this screen.
        if (aBackButtonId == EBackButtonHandle.TutorialScreen ||
            aBackButtonId == EBackButtonHandle.AlexDialog)
        {
            OnBackButtonClicked();
        }
    }

    public void OnBackButtonClicked()
    {
        // Any exception thrown while reading the current tutorial or step is caught and only
        // logged, and the back button then does nothing.
        try
        {
            //Tutorial to learn back button deal with a help step that has no text button
            DTutorialUiHelpStep helpStep = Manager.Tutorial.m_CurrentTutorial.CurrentStep.BaseData as DTutorialUiHelpStep;
            // A help step whose text panel has no button cannot be closed by tapping, so the back
            // button finishes the step. Any other step goes on to the quit confirmation.
            if (helpStep != null && helpStep.TutorialTextConfig.TextButtonMode == ETutorialTextButtonMode.Disable)
            {
                //Use the back button to validate the step
                Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_STEP_FINISHED, Manager.Tutorial.m_CurrentTutorial.CurrentStep);
                return;
            }

            Manager.BackButtonManager.ShowQuitGameConfirmation();
        }
        catch (System.Exception)
        {
            Debug.Log("Bad casting!?");
        }
    }


    private void SetInputBlockerEnabled(bool aEnabled)
    {
        // The blocker graphic is left as it is; only whether it catches clicks changes.
        m_InputBlocker.raycastTarget = aEnabled;
    }

    private void ClearUi(bool aKeepText)
    {
        // Hidden instances stay in the available pools, so clearing the displayed lists makes them
        // reusable by the next DisplayTarget or DisplayArrow call.
        for (int i = 0; i < m_DisplayedArrowInstances.Count; i++)
        {
            m_DisplayedArrowInstances[i].gameObject.SetActive(false);
        }
        m_DisplayedArrowInstances.Clear();

        for (int i = 0; i < m_DisplayedTargetInstances.Count; i++)
        {
            m_DisplayedTargetInstances[i].gameObject.SetActive(false);
        }
        m_DisplayedTargetInstances.Clear();

        // The text panel can survive a clear when asked, but the drag panel is always hidden.
        if (!aKeepText && m_TextPanelInstance != null)
        {
            m_TextPanelInstance.gameObject.SetActive(false);
        }

        if (m_DragInstance != null)
        {
            m_DragInstance.gameObject.SetActive(false);
        }
    }

    private void DisplayText(TutorialTextConfig aTextConfig)
    {
        if (!aTextConfig.DisplayText)
        {
            return;
        }

        // One text panel is created on first use and reused for every later text step.
        if (m_TextPanelInstance == null)
        {
            m_TextPanelInstance = Instantiate(m_TutorialTextPrefab, transform, false);
        }
        m_TextPanelInstance.gameObject.SetActive(true);

        m_TextPanelInstance.Display(aTextConfig);
    }

    private void DisplayDrag(TutorialDragConfig aDragConfig)
    {
        if (!aDragConfig.DisplayDrag)
        {
            return;
        }
        if (m_DragInstance == null)
        {
            m_DragInstance = Instantiate(m_TutorialDragPrefab, transform, false);
        }

        TutorialElement startPointElement = Manager.Tutorial.GetTutorialElement(aDragConfig.StartPoint.ElementId);
        TutorialElement endPointElement = Manager.Tutorial.GetTutorialElement(aDragConfig.EndPoint.ElementId);

        // Both endpoints must resolve to tutorial elements. If either is missing, the drag panel
        // is neither activated nor given the new config.
        if (startPointElement != null && endPointElement != null)
        {
            m_DragInstance.gameObject.SetActive(true);

            // The points are placed before Display, which reads their anchors to compute screen
            // positions.
            SetTransformPositionOnElement(m_DragInstance.StartPoint, startPointElement);
            SetTransformPositionOnElement(m_DragInstance.EndPoint, endPointElement);

            m_DragInstance.Display(aDragConfig);
        }
    }

    /// <summary>
    /// Grows the pool until one instance is free. With 2 displayed and 2 available, one clone is
    /// made and index 2 is used.
    /// </summary>
    private void DisplayTarget(TutorialTargetConfig aTargetConfig)
    {
        // We recycle our clones
        while (m_AvailableTargetInstances.Count <= m_DisplayedTargetInstances.Count)
        {
            TutorialTargetPanel targetClone = Instantiate(m_TutorialTargetPrefab, transform, false);
            targetClone.gameObject.SetActive(false);
            m_AvailableTargetInstances.Add(targetClone);
        }

        TutorialElement e = Manager.Tutorial.GetTutorialElement(aTargetConfig.ElementId);
        // An unknown element id leaves the new clone hidden in the pool for the next call.
        if (e != null)
        {
            TutorialTargetPanel target = m_AvailableTargetInstances[m_DisplayedTargetInstances.Count];
            target.gameObject.SetActive(true);

            SetTransformPositionOnElement((RectTransform)target.transform, e, aTargetConfig.UseCustomPosition, aTargetConfig.CustomPosition);

            target.Display(aTargetConfig);
            m_DisplayedTargetInstances.Add(target);
        }
    }

    /// <summary>
    /// Uses the same pooling as DisplayTarget. The arrow's direction goes to its animator as the
    /// integer Position parameter.
    /// </summary>
    private void DisplayArrow(TutorialArrowConfig aArrowConfig)
    {
        //Same logic as the DisplayTarget instances
        while (m_AvailableArrowInstances.Count <= m_DisplayedArrowInstances.Count)
        {
            Animator arrowClone = Instantiate(m_TutorialArrowPrefab, transform, false);
            arrowClone.gameObject.SetActive(false);
            m_AvailableArrowInstances.Add(arrowClone);
        }

        TutorialElement e = Manager.Tutorial.GetTutorialElement(aArrowConfig.ElementId);
        if (e != null)
        {
            Animator arrow = m_AvailableArrowInstances[m_DisplayedArrowInstances.Count];
            arrow.gameObject.SetActive(true);
            arrow.SetInteger("Position", (int)aArrowConfig.ArrowPosition);

            SetTransformPositionOnElement((RectTransform)arrow.transform, e, aArrowConfig.UseCustomPosition, aArrowConfig.CustomPosition);

            m_DisplayedArrowInstances.Add(arrow);
        }
    }

    private void SetTransformPositionOnElement(RectTransform aRectTransform, TutorialElement aElement, bool aUseCustomPosition = false, CustomPositionConfig aCustomPosition = default(CustomPositionConfig))
    {
        // Scene elements are projected through the main camera to a viewport point and pinned
        // there by setting both anchors and zeroing the offset. Any custom offset is ignored for
        // them.
        if (aElement is TutorialElement3D)
        {
            Vector3 pos = aElement.transform.position;
            Vector2 posUi = Camera.main.WorldToViewportPoint(pos);
            aRectTransform.anchorMin = posUi;
            aRectTransform.anchorMax = posUi;
            aRectTransform.anchoredPosition = Vector2.zero;
        }
        else
        {
            Vector3 aPosition = aElement.transform.position;
            // UI elements use their world position, optionally shifted by a percentage of their
            // on-screen size. PosX 50 on an element 200 wide at lossy scale 1 moves it right by
            // 100 units.
            if (aUseCustomPosition)
            {
                RectTransform lTransform = (RectTransform)aElement.transform;
                aPosition.x += lTransform.rect.width * lTransform.lossyScale.x * (aCustomPosition.PosX * 0.01f);
                aPosition.y += lTransform.rect.height * lTransform.lossyScale.y * (aCustomPosition.PosY * 0.01f);
            }
            aRectTransform.position = aPosition;
        }
    }

    public void OnDragStart()
    {
        // Drag events reach the drag panel only while it exists and is active, so they are dropped
        // once ClearUi has hidden it.
        bool isDraggingPanel = m_DragInstance != null && m_DragInstance.gameObject.activeSelf;
        if (isDraggingPanel)
        {
            m_DragInstance.OnDragStart();
        }
    }

    public void OnDragUpdate()
    {
        bool isDraggingPanel = m_DragInstance != null && m_DragInstance.gameObject.activeSelf;
        if (isDraggingPanel)
        {
            m_DragInstance.OnDragUpdate();
        }
    }

    public void OnDragOver()
    {
        bool isDraggingPanel = m_DragInstance != null && m_DragInstance.gameObject.activeSelf;
        if (isDraggingPanel)
        {
            m_DragInstance.OnDragOver();
        }
    }
}
