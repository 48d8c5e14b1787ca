/*
 * Shows one-off tutorial pop-ups during a game, chosen by game phase, round number and whether the
 * current player is human. Start fills a fixed table of seven messages (ids 0 to 6), then waits
 * for the game state; until that exists, no message is offered. CheckIfThereIsAnyMessageToShow
 * scans the id range that fits the current situation, shows the first id that GlobalPrefs has not
 * recorded, and records it at once. Dismissing a message reruns the check, so pending messages
 * appear one after another. OnCloseTutorialMessagePopUpWindow fires only when none is left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
	public event OnCloseTutorialMessagePopUpWindowHandler OnCloseTutorialMessagePopUpWindow;

	[SerializeField]
	private TutorialMessageView tutorialMessageView;

	private struct TutorialMessageData
	{
		public string TitleLocalizationKey;
		public List<SpriteLocalizationDefinitionsPair> Paragrafs;
	}
		
	private GameState gameState;

	public bool IsAnyTutorialMessageVisible
	{
		get
		{
			// -1 means nothing is on screen; showMessage sets the id and
			// OnTutorialMessageDismissed resets it.
			return showingMessageId != -1;
		}
	}

	/// <summary>
	/// Inclusive upper ids of the ranges: bid phase 0 to 2, round-1 turn start 3, round-1 turn end
	/// 4, round-3 coins 5, and round-5 hints 5 to 6.
	/// </summary>
	private const int maxMessageIdInBid = 2;
	private const int maxMessageIdInTurnBegining = 3;
	private const int maxMessageIdInTurnEnd = 4;

	private const int maxMessageIdCoinsInTurnBegining = 5;
	private const int maxMessageIdZoomInTurnBegining = 6;

	/// <summary>
	/// Compared with gameState.RoundNumber; in the action phase, rounds not listed here offer no
	/// message.
	/// </summary>
	private const int beginingMessageRound = 1;
	private const int coinsMessageRound = 3;
	private const int hintMessageRound = 5;

	public const int TutorialMessagesCount = 7;

	private const int AmountOfTutorialMessages = 7;
	/// <summary>
	/// Indexed directly by message id, so every id reached by the range checks must be below 7.
	/// </summary>
	private TutorialMessageData[] tutorialMessages = new TutorialMessageData[AmountOfTutorialMessages];
	private int showingMessageId = -1;

	IEnumerator Start()
	{
		tutorialMessages[0].TitleLocalizationKey = "HelpContentTitle_1";
		tutorialMessages[0].Paragrafs = new List<SpriteLocalizationDefinitionsPair>();
		// Each paragraph pairs a sprite, null in some entries, with either one localization key
		// or, as in message 3, a list of keys.
		tutorialMessages[0].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(null, "Tutorial_P0_0_Message"));
		tutorialMessages[0].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("ic_user_region"), "Tutorial_P0_1_Message"));
		tutorialMessages[0].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("ic_user_continent"), "Tutorial_P0_2_Message"));
		tutorialMessages[0].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("ic_user_goods"), "Tutorial_P0_3_Message"));

		tutorialMessages[1].TitleLocalizationKey = "HelpContentTitle_2";
		tutorialMessages[1].Paragrafs = new List<SpriteLocalizationDefinitionsPair>();
		tutorialMessages[1].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("ic_user_region"), "Tutorial_P1_0_Message"));
		tutorialMessages[1].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("ic_user_continent"), "Tutorial_P1_1_Message"));

		tutorialMessages[2].TitleLocalizationKey = "Tutorial_P2_Title";
		tutorialMessages[2].Paragrafs = new List<SpriteLocalizationDefinitionsPair>();
		tutorialMessages[2].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(null, "Tutorial_P2_0_Message1"));
		tutorialMessages[2].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(null, "Tutorial_P2_0_Message2"));

		tutorialMessages[3].TitleLocalizationKey = "Tutorial_P3_Title";
		tutorialMessages[3].Paragrafs = new List<SpriteLocalizationDefinitionsPair>();
		Sprite listElementSprite = QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("listPointer");

		List<string> firstP3MessageKeys = new List<string>();
		firstP3MessageKeys.Add("Tutorial_P3_0_Message0");
		firstP3MessageKeys.Add("Tutorial_P3_0_Message1");
		tutorialMessages[3].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(null, firstP3MessageKeys));
		tutorialMessages[3].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(listElementSprite, "Tutorial_P3_0_Message2"));
		tutorialMessages[3].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(listElementSprite, "Tutorial_P3_0_Message3"));
		tutorialMessages[3].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(listElementSprite, "Tutorial_P3_0_Message4"));

		tutorialMessages[4].TitleLocalizationKey = "Tutorial_P4_Title";
		tutorialMessages[4].Paragrafs = new List<SpriteLocalizationDefinitionsPair>();
		tutorialMessages[4].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("btn_confirm"), "Tutorial_P4_0_Message" ));
		tutorialMessages[4].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("btn_undo"), "Tutorial_P4_1_Message" ));

		tutorialMessages[5].TitleLocalizationKey = "Coins";
		tutorialMessages[5].Paragrafs = new List<SpriteLocalizationDefinitionsPair>();
		List<string> tutorialCoinsKeys = new List<string>();
		tutorialCoinsKeys.Add( "Tutorial_cardCost" );
		tutorialCoinsKeys.Add( "HelpContent_P4_1_1" );
		tutorialMessages[5].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("ic_remis_money"), tutorialCoinsKeys));

		tutorialMessages[6].TitleLocalizationKey = "tutorial_hint_title";
		tutorialMessages[6].Paragrafs = new List<SpriteLocalizationDefinitionsPair>();
		tutorialMessages[6].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(null, "tutorial_zoom" ));
		tutorialMessages[6].Paragrafs.Add(new SpriteLocalizationDefinitionsPair(null, "tutorial_leftPanel" ));

		// gameState stays null until the game state instance exists, which keeps
		// CheckIfThereIsAnyMessageToShow returning false in the meantime.
		yield return new WaitWhile(()=> GameState.GameStateInstance == null);

		gameState = GameState.GameStateInstance;
	}

	private void OnTutorialMessageDismissed()
	{
		showingMessageId = -1;

		// The check may show the next pending message right away; the close event fires only when
		// nothing more was shown.
		if(!CheckIfThereIsAnyMessageToShow() && OnCloseTutorialMessagePopUpWindow != null)
		{
			OnCloseTutorialMessagePopUpWindow();
		}
	}

	public bool CheckIfThereIsAnyMessageToShow()
	{
		bool messageToShowFound = false;

		// Returns false while a message is visible, so at most one pop-up is open at a time.
		if(gameState != null && showingMessageId == -1)
		{
			if( gameState.GamePhase == GamePhase.Bid )
			{
				messageToShowFound = checkIfThereIsMessageToShowInRange(0, maxMessageIdInBid);
			}
			else if( gameState.GamePhase == GamePhase.Action && gameState.CurrentPlayer.PlayerType == PlayerType.Human && gameState.RoundNumber == beginingMessageRound)
			{
				messageToShowFound = checkIfThereIsMessageToShowInRange(maxMessageIdInBid + 1, maxMessageIdInTurnBegining);

				// Message 4 is offered in the round-1 human turn only once message 3 is recorded
				// and neither an action nor a card selection is still expected.
				if(!messageToShowFound && !gameState.IsAnyActionExpected && !gameState.IsCardSelectionOperationExpected)
				{
					messageToShowFound = checkIfThereIsMessageToShowInRange(maxMessageIdInTurnBegining + 1, maxMessageIdInTurnEnd);
				}
			}
			else if( gameState.GamePhase == GamePhase.Action && gameState.CurrentPlayer.PlayerType == PlayerType.Human && gameState.RoundNumber == coinsMessageRound)
			{
				messageToShowFound = checkIfThereIsMessageToShowInRange(maxMessageIdInTurnEnd + 1, maxMessageIdCoinsInTurnBegining);
			}
			else if( gameState.GamePhase == GamePhase.Action && gameState.CurrentPlayer.PlayerType == PlayerType.Human && gameState.RoundNumber == hintMessageRound && !gameState.IsCardSelectionOperationExpected)
			{
				// Scans ids 5 and 6; when message 5 was already recorded in round 3, only message
				// 6 can appear here.
				messageToShowFound = checkIfThereIsMessageToShowInRange(maxMessageIdCoinsInTurnBegining, maxMessageIdZoomInTurnBegining);
			}
		}

		return messageToShowFound;
	}

	public bool AreAllTutorialMessagesShowed()
	{
		// Completion is judged solely by whether id 6 was recorded; earlier ids are not checked.
		return GlobalPrefs.WasTutorialMessageShowed(maxMessageIdZoomInTurnBegining);
	}

	public void HideCurrentMessage()
	{
		if(IsAnyTutorialMessageVisible)
		{
			tutorialMessageView.Hide();
		}
	}

	private bool checkIfThereIsMessageToShowInRange(int startNumber, int endNumber)
	{
		bool messageToShowFound = false;

		// Stops at the first unrecorded id. With ids 0 and 1 recorded, a bid-phase scan over 0 to
		// 2 shows message 2 and returns true; when all are recorded, it returns false and shows
		// nothing.
		for(int messageId = startNumber; messageId <= endNumber; messageId++)
		{
			if(!GlobalPrefs.WasTutorialMessageShowed(messageId))
			{
				showMessage(messageId);
				messageToShowFound = true;
				break;
			}
		}

		return messageToShowFound;
	}

	private void showMessage(int messageId)
	{
		showingMessageId = messageId;

		string tutorialTitleText = Localization.Get( tutorialMessages[showingMessageId].TitleLocalizationKey );
		tutorialMessageView.Show(tutorialMessages[showingMessageId].Paragrafs, tutorialTitleText, OnTutorialMessageDismissed);
		// Recorded as shown as soon as it appears, so the message counts as seen even if it is
		// never dismissed.
		GlobalPrefs.SetTutorialMessageAsShowed(messageId);

		// Runs after the record is saved, so showing message 6 logs the completion event.
		if(AreAllTutorialMessagesShowed())
		{
			AnalyticsHelper.LogCompleteTutorialEvent();
		}
	}

	public delegate void OnCloseTutorialMessagePopUpWindowHandler();
}
