/*
 * Panel holding the builders and settlers expansion cards. Start subscribes to both cards' clicks,
 * and OnSmallExpansionCardClicked maps the clicked view back to an ExpansionCardType by reference
 * before raising OnSmallExpansionCardSelected. Refresh reads the used flags and the current
 * player's goods and money from the shared GameState instance and pushes them into the two cards.
 */
using UnityEngine;

public class SmallExpansionCardsPanel : EdgePinedPanel {
	#region delegates
	public delegate void OnSmallExpansionCardSelectedHandler (ExpansionCardType expansionCardType);

	public delegate void OnSettlersSelectedHandler();
	#endregion

	#region member variables
	[SerializeField]
	private SmallBuildersCardView smallBuildersCardView;

	[SerializeField]
	private SmallSettlersCardView smallSettlersCardView;

	public event OnSmallExpansionCardSelectedHandler OnSmallExpansionCardSelected;
	public event OnSettlersSelectedHandler OnSettlersSelected;
	#endregion

	#region monobehaviour methods

	void Start () {
		base.Start();

		this.smallBuildersCardView.OnCardClicked += this.OnSmallExpansionCardClicked;
		this.smallSettlersCardView.OnCardClicked += this.OnSmallExpansionCardClicked;
	}

	#endregion

	/// <summary>
	/// Returns the world position of the matching card view; any other type, such as Unknown, gives
	/// Vector3.zero.
	/// </summary>
	public Vector3 GetWolrdPositionOfSmallExpansionCardSlot(ExpansionCardType expansionCardType) {
		Vector3 position = Vector3.zero;

		switch(expansionCardType) {
		case ExpansionCardType.Builders:
			position = this.smallBuildersCardView.transform.position;
			break;

		case ExpansionCardType.Settlers:
			position = this.smallSettlersCardView.transform.position;
			break;
		}

		return position;
	}

	public void Refresh() {
		GameState gameState = GameState.GameStateInstance;

		this.smallBuildersCardView.SetUsedStatus (gameState.BuilderCardUsed);
		this.smallSettlersCardView.SetUsedStatus (gameState.SettlersCardUsed);

		// The builders card passes the list it receives to TakeGoodsFromGoodsCollection, so it is
		// given the result of GetOwnedGoodsHardCopy.
		this.smallBuildersCardView.Setup (gameState.CurrentPlayer.GetOwnedGoodsHardCopy ());
		// The settlers card counts as unaffordable below 2 money, the same cost its icon shows; a
		// player with exactly 2 can afford it.
		this.smallSettlersCardView.Setup (gameState.CurrentPlayer.Money < 2);
	}

	public void SetSelectableCardsState(bool selectable) {
		this.smallBuildersCardView.Selectable = selectable;
		this.smallSettlersCardView.Selectable = selectable;
	}

	#region events handlers
	private void OnSmallExpansionCardClicked(SmallExpansionCardView cardClicked) {
		ExpansionCardType cardType = ExpansionCardType.Unknown;

		// Comparing references identifies which of the two serialized cards sent the click; a
		// sender that is neither is reported as Unknown.
		if (object.ReferenceEquals (cardClicked, this.smallSettlersCardView)) {
			cardType = ExpansionCardType.Settlers;
		} else if (object.ReferenceEquals (cardClicked, this.smallBuildersCardView)) {
			cardType = ExpansionCardType.Builders;
		}

		if(this.OnSmallExpansionCardSelected != null) {
			this.OnSmallExpansionCardSelected (cardType);
		}
	}
	#endregion
}
