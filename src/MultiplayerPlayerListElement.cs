/*
 * Fills one player row from a MultiplayerPlayerInfo and keeps that info and its colour in public
 * properties. The row shows the nickname, colour-based icon and crest when a colour is assigned (a
 * generic icon otherwise), a ready or considering status, and a background tint that depends on
 * Ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerPlayerListElement : MonoBehaviour
{
    //internal variables:
    private Color normalBackgroundcolor = Color.white;
    /// <summary>
    /// Background tint for players who are not ready.
    /// </summary>
    private Color inactiveBackgroundcolor = new Color(0.86f, 0.86f, 0.86f);

    // object references:
    [SerializeField]
    protected Image backgroundImage = null;

    [SerializeField]
    protected Image playerIcon = null;
    [SerializeField]
    protected Text playerNameLabel = null;
    [SerializeField]
    protected Localize playerStatusLabelLocalization = null;
    [SerializeField]
    protected Image playerStatusIcon = null;
    [SerializeField]
    protected Image playerCrestIcon = null;

    // predefined values:
    protected const string readyToPlayLocalizationKey = "ReadyToPlayKey";
    protected const string consideringLocalizationKey = "ConsideringKey";

    /// <summary>
    /// Both properties hold the values from the most recent SetPlayerInfo call.
    /// </summary>
    public MultiplayerHelper.MultiplayerPlayerInfo PlayerInfo { get; private set; }
    public PlayerColor PlayerColor { get; private set; }

    public void SetPlayerInfo(MultiplayerHelper.MultiplayerPlayerInfo playerInfo)
    {
        bool isReady = false;

        PlayerInfo = playerInfo;
        PlayerColor = playerInfo.PlayerColor;


        playerNameLabel.text = playerInfo.Nickname;
        // The status label shows only for a non-empty nickname.
        playerStatusLabelLocalization.gameObject.SetActive(!string.IsNullOrEmpty(playerInfo.Nickname));

        // With a colour assigned, the colour icon and crest are shown. With PlayerColor.None the
        // unknown icon is used and the crest is hidden, since isReady is still false in that
        // branch.
        if (playerInfo.PlayerColor != PlayerColor.None)
        {
            isReady = playerInfo.Ready;

            playerIcon.sprite = GlobalConsts.GetPlayerIconSpriteFromPlayerColor(playerInfo.PlayerColor);
            playerCrestIcon.sprite = GlobalConsts.GetCrestIconSptiteFromPlayerColor(playerInfo.PlayerColor);
            playerCrestIcon.gameObject.SetActive(true);
        }
        else
        {
            playerCrestIcon.gameObject.SetActive(isReady);
            playerIcon.sprite = QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("bar_icon_player_unknown");
        }

        // The status icon, text key and background all follow Ready directly, whatever the colour
        // branch.
        playerStatusIcon.gameObject.SetActive(playerInfo.Ready);
        playerStatusLabelLocalization.SetKey(playerInfo.Ready ? readyToPlayLocalizationKey : consideringLocalizationKey);

        backgroundImage.color = playerInfo.Ready ? normalBackgroundcolor : inactiveBackgroundcolor;
    }
}
