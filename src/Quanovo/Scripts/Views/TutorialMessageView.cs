/*
 * Pinned panel that shows a tutorial message as an optional title followed by image-and-label
 * paragraphs. Show queues the content in a coroutine that waits until the panel is neither visible
 * nor animating, fills the paragraphs and starts the show animation. Hide, which the confirm
 * button also calls, starts the hide animation and fires the dismissal handlers once before
 * clearing them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessageView : EdgePinedPanel {

	public delegate void OnDismisTutorialMessageHandler();

	protected event OnDismisTutorialMessageHandler OnDismisTutorialMessage;

    [SerializeField]
    private GameObject imageWithLabelPrefab;

    [SerializeField]
    private Text titleLabel;

    [SerializeField]
    private Button confirmButton;

    /// <summary>
    /// Paragraph views kept between messages and reused in order; setupParagrafs grows or shrinks
    /// this list to the content length.
    /// </summary>
    private List<ImageWithLabel> paragrafs = new List<ImageWithLabel>();
        
    protected override void Start() {
        base.Start();

        this.confirmButton.onClick.AddListener(() =>
        {
            this.OnConfirmButtonClicked();
        });

        this.setPanelPosition(false);
    }

    public void Show(List<SpriteLocalizationDefinitionsPair> content, string title, OnDismisTutorialMessageHandler onDismisTutorialMessageHandler = null) {
        this.StartCoroutine(this.showWhenAble(content, title, onDismisTutorialMessageHandler));
    }

    public void Hide() {
        
        // Clearing the event after invoking it means each handler fires for one dismissal only.
        if (this.IsVisbile) {
            this.startPanelVisibleAnimation(false);

			if (this.OnDismisTutorialMessage != null) {
				this.OnDismisTutorialMessage();
			}
		    this.OnDismisTutorialMessage = null;

        }
    }

    private IEnumerator showWhenAble(List<SpriteLocalizationDefinitionsPair> content, string title = null, OnDismisTutorialMessageHandler onDismisTutorialMessageHandler = null) {

        yield return new WaitWhile(() => {
            return this.IsVisbile || this.IsAnimating;
        });

        this.setupParagrafs(content);
        this.titleLabel.gameObject.SetActive(!string.IsNullOrEmpty(title));
        this.titleLabel.text = title;

        if (onDismisTutorialMessageHandler != null) {
            this.OnDismisTutorialMessage += onDismisTutorialMessageHandler;
        }

        this.startPanelVisibleAnimation(true);
    }

    private void setupParagrafs(List<SpriteLocalizationDefinitionsPair> content) {
        for (int i = 0; i < content.Count; i++) {
            // A view is created only when the list is exactly one short of index i; each paragraph
            // then goes right after the title, so a title at sibling 2 puts paragraph 0 at 3.
            if (this.paragrafs.Count == i) {

                GameObject paragraf = UnityEngine.Object.Instantiate(this.imageWithLabelPrefab, this.titleLabel.transform.parent, false);
                this.paragrafs.Add(paragraf.GetComponent<ImageWithLabel>());


            }

            this.paragrafs[i].Setup(content[i]);
            this.paragrafs[i].transform.SetSiblingIndex(this.titleLabel.transform.GetSiblingIndex() + i + 1);
        }

        // Extra views are destroyed from the end backward; four views for two paragraphs removes
        // indices 3 then 2.
        for (int i = this.paragrafs.Count - 1; i >= content.Count; i--) {
            GameObject.Destroy(this.paragrafs[i].gameObject);
            this.paragrafs.RemoveAt(i);
        }
    }

    private void OnConfirmButtonClicked() {
        this.Hide();
    }
}
