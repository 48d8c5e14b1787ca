/*
 * Credits window whose buttons open external web pages through Application.OpenURL and, for help,
 * switch to another window through the base class's switchToWindow. Each listener is added only
 * when its button is assigned, and the lifecycle methods only forward to the base class.
 */
using UnityEngine;
using UnityEngine.UI;



public class CreditsWindow : MainMenuWindowTemplate
{
    [SerializeField] public Button websiteButton;
    [SerializeField] public Button facebookButton;
    [SerializeField] public Button twitterButton;
    [SerializeField] private Button helpButton;

    [SerializeField] private MainMenuWindowTemplate helpWindow;

    /// <summary>
    /// Listeners are lambdas added in Awake, so they are registered once per instance and are not
    /// removed on disable.
    /// </summary>
    protected void Awake()
    {
        base.Awake();

        if (websiteButton != null)
        {
            websiteButton.onClick.AddListener(() =>
            {
                OnWebsiteButtonClicked();
            });
        }

        if (facebookButton != null)
        {
            facebookButton.onClick.AddListener(() =>
            {
                OnFacebookButtonClicked();
            });
        }

        if (twitterButton != null)
        {
            twitterButton.onClick.AddListener(() =>
            {
                OnTwitterButtonClicked();
            });
        }

        if(helpButton != null)
        {
            helpButton.onClick.AddListener(() =>
            {
                OnHelpButtonClicked();
            });
        }
    }

    protected void Start()
    {
        base.Start();
    }

    protected void OnEnable()
    {
        base.OnEnable();
    }

    protected void OnDisable()
    {
        base.OnDisable();
    }

    private void OnWebsiteButtonClicked()
    {
        Application.OpenURL("http://www.studio.example/");
    }

    private void OnFacebookButtonClicked()
    {
        Application.OpenURL("https://www.facebook.com/examplestudio/");
    }

    private void OnTwitterButtonClicked()
    {
        Application.OpenURL("https://twitter.com/examplestudio");
    }

    /// <summary>
    /// Does nothing when no help window is assigned.
    /// </summary>
    private void OnHelpButtonClicked()
    {
        if(helpWindow != null)
        {
            switchToWindow(helpWindow);
        }
    }
}
