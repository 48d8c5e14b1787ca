/*
 * Rewrites the player label of the inherited order controls panel for the bid result: after the
 * base refresh it swaps in one of two localized texts, chosen by a flag the caller sets first.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Klasa BidResultControlsPanel .
/// </summary>
public class BidResultControlsPanel : PlayerOrderControlsPanel
{
    #region publicFields
    private bool onlyHumanPlayerWonBid;

    /// <summary>
    /// <para>Określa czy tylko host wygrał bid.</para>
    /// </summary>
    public bool OnlyHumanPlayerWonBid
    {
        set 
        {
            onlyHumanPlayerWonBid = value;
        }
    }
    #endregion

    #region public funcs

    protected override void refreshLabelsAndButtons()
    {
        base.refreshLabelsAndButtons();

        if (currentPlayer != null)
        {
            if (onlyHumanPlayerWonBid)
            {
                // No player name is inserted into this text.
                playerLabel.text = Localization.Get("BidResultDesc2");
            }
            else
            {
                string desc = Localization.Get("BidResultDesc");
                // The localized text is a format string, and the current player's name fills its
                // first placeholder.
                playerLabel.text = string.Format(desc, currentPlayer.Name);
            }
        }
    }
    #endregion
}
