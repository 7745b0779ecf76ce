using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
/// <summary>
/// This is a base class of screen class. You use it to inherit from BaseScreen and apply you tweening animations. You can also tween
/// sounds to play in Open() and Close().
/// <para> m_CanvasGroup: the screen canvas group to impact on inputs</para>
/// </summary>
public class BaseScreen : MonoBehaviour, ICDCommandListener, ICDReportListener
{
    protected CanvasGroup m_CanvasGroup;
    /// <summary>
    /// this is a switch to determine if we are in the animating process or not
    /// </summary>
    private bool m_IsIntroCompleted;
    private bool m_IsOutroCompleted;
    private bool m_IsOutroPlaying;

    /// <summary>
    /// Must be set before Open or Close. The sound config is looked up by it in EScreenMap.Value.
    /// </summary>
    public EScreen ScreenType { get; set; }

    public bool IsIntroCompleted { get { return m_IsIntroCompleted; } }
    public bool IsOutroCompleted { get { return m_IsOutroCompleted; } }
    public bool IsOutroPlaying { get { return m_IsOutroPlaying; } }

    /// <summary>
    /// This will setup the screen you will be openning
    /// </summary>
    /// <param name="aInfo">This is the payload to setup the screen</param>
    public virtual void Setup(object aInfo)
    {
        // Dispatch registration starts here and ends only in Close.
        RegisterEvents();
        // Setup must run before Open or Close, because both use m_CanvasGroup.
        m_CanvasGroup = GetComponent<CanvasGroup>();
        if (m_CanvasGroup == null)
        {
            m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    /// <summary>
    /// This is a default Open function that will play the intro sound and animation.
    /// Override this if you want to set another screen.
    /// </summary>
    public virtual void Open()
    {
        // Input stays blocked until the intro routine finishes.
        m_CanvasGroup.interactable = false;
        m_IsIntroCompleted = false;
        m_IsOutroCompleted = false;
        m_IsOutroPlaying = false;
        PlayIntroSFX();
        StartCoroutine(PlayIntroRoutine());
    }

    /// <summary>
    /// This is a default Close function that will play the outro sound and animation
    /// </summary>
    public virtual void Close()
    {
        // Events are unregistered before the outro, so the closing screen no longer receives
        // commands such as a repeated back press.
        m_CanvasGroup.interactable = false;
        UnregisterEvents();
        // An inactive object cannot start coroutines. SCREEN_CLOSE is reported at once, with no
        // sound or outro, and OnOutroCompleted never runs.
        if (gameObject.activeSelf)
        {
            PlayOutroSFX();
            StartCoroutine(PlayOutroRoutine());
        }
        else
        {
            Manager.CDCore.BroadcastReportNoTrace(CDDispatchId.SCREEN_CLOSE, new object[] { this });
        }
    }

    private void PlayIntroSFX()
    {
        ScreenSoundConfigSO soundConfig = GetSoundConfig();
        if (soundConfig == null || string.IsNullOrEmpty(soundConfig.IntroSFX))
        {
            return;
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, new object[] { soundConfig.IntroSFX });
    }

    private void PlayOutroSFX()
    {
        ScreenSoundConfigSO soundConfig = GetSoundConfig();
        if (soundConfig == null || string.IsNullOrEmpty(soundConfig.OutroSFX))
        {
            return;
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, new object[] { soundConfig.OutroSFX });
    }

    /// <summary>
    /// This is use to retrieve screen sound config File
    /// </summary>
    /// <returns>ScreenSoundConfigSO</returns>
    private ScreenSoundConfigSO GetSoundConfig()
    {
        return EScreenMap.Value[ScreenType].SoundConfig;
    }

    /// <summary>
    /// This is the intro coroutine played on open
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator PlayIntroRoutine()
    {
        InOutTransitionAnimator screenAnimator = GetComponent<InOutTransitionAnimator>();
        if (screenAnimator != null)
        {
            yield return screenAnimator.PlayIntro();
        }
        m_CanvasGroup.interactable = true;
        m_IsIntroCompleted = true;
        // Interactable and the intro flag are set first, so listeners see a ready screen.
        Manager.CDCore.BroadcastReportNoTrace(CDDispatchId.SCREEN_OPEN, new object[] { this });
        OnIntroCompleted();
    }

    /// <summary>
    /// This is the outro coroutine played on close
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator PlayOutroRoutine()
    {
        m_IsOutroPlaying = true;
        InOutTransitionAnimator screenAnimator = GetComponent<InOutTransitionAnimator>();
        if (screenAnimator != null)
        {
            yield return screenAnimator.PlayOutro();
        }
        // Reported before the flags change, so listeners still see IsOutroPlaying true and
        // IsOutroCompleted false.
        Manager.CDCore.BroadcastReportNoTrace(CDDispatchId.SCREEN_CLOSE, new object[] { this });
        m_IsOutroCompleted = true;
        m_IsOutroPlaying = false;
        OnOutroCompleted();
    }

    protected virtual void OnOutroCompleted()
    {

    }

    protected virtual void OnIntroCompleted()
    {

    }

    private void RegisterEvents()
    {
        // The casts pick the Register overload for each listener interface.
        Manager.CDCore.Register((ICDCommandListener)this);
        Manager.CDCore.Register((ICDReportListener)this);
    }

    private void UnregisterEvents()
    {
        Manager.CDCore.Unregister((ICDCommandListener)this);
        Manager.CDCore.Unregister((ICDReportListener)this);
    }

    public virtual void OnCommand(CDDispatch aCDDispatch)
    {

    }
    public virtual void OnReport(CDDispatch aCDDispatch)
    {
    }
}
