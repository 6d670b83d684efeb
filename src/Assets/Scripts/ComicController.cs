/*
 * Plays a sequence of comic slides, each shown for its own Duration, then loads NextScene. Start
 * sets the index to -1 and calls ChangeSlide once. After that, Update calls ChangeSlide each frame
 * once the real time since the current slide started reaches the wait time. ChangeSlide restarts
 * the slide and subtitle tweens and swaps in the new sprite and localized subtitle. Past the last
 * slide, it pauses sounds, plays an end cue and schedules the level load 2 seconds later.
 */
using UnityEngine;

public class ComicController : MonoBehaviour 
{
    #region FIELDS
    [System.Serializable]
    public class ComicSlide
    {
        public UIAtlas ComicAtlas;
        public string ComicSprite;
        public string Subtitle;
        public float Duration;
    }

    private int m_currentSlide;
    private float m_startTime;
    private float m_waitTime;
    public string NextScene;

    [SerializeField]
    private UISprite m_slide;
    [SerializeField]
    private UILabel m_subtitle;

    public ComicSlide[] Slides;

    private FeedbackDispatcher m_feedback;
    #endregion

    #region MONOBEHAVIOURS

    private void Start()
    {
        m_feedback = GetComponent<FeedbackDispatcher>();
        // -1 so that the first ChangeSlide moves to slide 0; with an empty Slides array that first
        // call goes straight to the end path.
        m_currentSlide = -1;
        m_waitTime = 5;
        ChangeSlide();
    }

    #endregion

    #region METHODS

    void LoadLevelDelay()
    {
        LoadLevelController.LoadLevel(NextScene, true);
    }

    /// <summary>
    /// Change to the next comic slide, and load the next level if no slides are left.
    /// </summary>
    void ChangeSlide()
    {
        // Once the index has passed the end, the end path has already run, so the calls Update
        // keeps making afterwards return here and do nothing.
        if (m_currentSlide >= Slides.Length)
        {
            return;
        }
        m_currentSlide++;
        if (m_currentSlide >= Slides.Length)
        {
            SoundManager.PauseAllSounds();
            m_feedback.PF("projector_end");
            Invoke("LoadLevelDelay", 2f);
            return;
        }

        ComicSlide slide = Slides[m_currentSlide];
        m_slide.GetComponent<TweenAlpha>().Reset();
        m_slide.GetComponent<TweenAlpha>().Play(true);
        m_slide.GetComponent<TweenPosition>().Reset();
        m_slide.GetComponent<TweenPosition>().Play(true);
        m_slide.atlas = slide.ComicAtlas;
        m_slide.spriteName = slide.ComicSprite;
        m_subtitle.text = Localization.Localize(slide.Subtitle);
        m_subtitle.GetComponent<TweenAlpha>().Reset();
        m_subtitle.GetComponent<TweenAlpha>().Play(true);

        m_waitTime = slide.Duration;
        m_startTime = Time.realtimeSinceStartup;

        // Slide 0 gets no change cue; only the slides after it do.
        if (m_currentSlide >= 1 && m_feedback != null)
        {
            m_feedback.PF("projector_slide_change");
        }
    }

    private void Update()
    {
        // realtimeSinceStartup ignores Time.timeScale, so slides keep advancing even when game
        // time is scaled to zero.
        if (Time.realtimeSinceStartup - m_startTime >= m_waitTime)
        {
            ChangeSlide();
        }
    }
    #endregion
}
