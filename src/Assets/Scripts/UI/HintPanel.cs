/*
 * Keeps one hint panel reachable through a static Instance, which Awake sets and OnDestroy clears
 * only if it still points at this object. PresentHintWindow looks up localized text for a message
 * type and reflows it toward a squarer block. It then fades the panel in for a reading time based
 * on text length, after which a stored coroutine fades it out; clicking the body closes the panel
 * early. The last type shown is kept so the same hint can be shown again. Static helpers map
 * expansion cards and action types to message types.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class HintPanel : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup hintCanvasGroup;
    [SerializeField]
    private Text hintTextLabel;

    private static HintPanel instance = null;
    public static HintPanel Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Updated only when a hint with text is shown; clearHistory resets it to NoMessage.
    /// </summary>
    private HintMessageType lastDisplayedMessage;
    /// <summary>
    /// Guards CloseWindow so the fade-out and the raycast change happen once per opening.
    /// </summary>
    private bool visible;


    /// <summary>
    /// Held as an IEnumerator so StopCoroutine can cancel exactly this pending close.
    /// </summary>
    private IEnumerator closeWithDelayCoroutine;
   

    private const float minTimeToRead = 2.5f;   //in seconds

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (object.ReferenceEquals(instance, this))
            instance = null;
    }

    public bool PresentHintWindow(HintMessageType messageType)
    {
        // Returns false and leaves the panel alone when the type has no text, for example
        // NoMessage, which falls to the lookup's default case.
        bool retSuccess = false;
        
        string message = GetHintMessageStringForType(messageType);

        if (!string.IsNullOrEmpty(message))
        {
            lastDisplayedMessage = messageType;
            hintTextLabel.text = message;
            MakeTextSquareSize(hintTextLabel);

            // Reading time is one second per 14 characters with a floor of 2.5 s. 70 characters
            // give 5 s, while 20 characters give about 1.43 s, which is raised to 2.5 s.
            float timeToRead = message.Length / 14f;
            if (timeToRead < minTimeToRead)
                timeToRead = minTimeToRead;

            ShowWindow(timeToRead);
            retSuccess = true;

        }

        return retSuccess;
    }

    /**
     * Setting message without closing to last hint. Used when hint panel was closed by player by clicking on it.
     */
    public bool PresentHintWindowWithLastDisplayedHint()
    {
        // If the stored type is NoMessage, this returns false and shows nothing.
        return PresentHintWindow(lastDisplayedMessage);
    }

    public void clearHistory() { lastDisplayedMessage = HintMessageType.NoMessage; }

    /// <summary>
    /// With the default timeToRead of 0 the panel stays open until it is closed. Otherwise any
    /// pending auto-close is stopped and replaced, so the countdown restarts from this call.
    /// </summary>
    public void ShowWindow(float timeToRead = 0f)
    {
        hintCanvasGroup.blocksRaycasts = true;
        visible = true;
        StartCoroutine(iTweenUI.FadeInCanvasGroup(hintCanvasGroup, 0.4f, this, iTween.EaseType.linear));

        if( timeToRead > 0)
        {
            if( closeWithDelayCoroutine != null)
            {
                StopCoroutine(closeWithDelayCoroutine);
            }
            // The added 0.4 s equals the fade-in time, so the reading time counts from a fully
            // shown panel.
            closeWithDelayCoroutine = closeWindowWithDelay(0.4f + timeToRead);
            StartCoroutine(closeWithDelayCoroutine);
        }
    }

   
    public void CloseWindow()
    {
        // A pending auto-close is cancelled even when the panel is already hidden, so a later
        // ShowWindow timer is not cut short by an old one.
        if(closeWithDelayCoroutine != null)
        {
            StopCoroutine(closeWithDelayCoroutine);
            closeWithDelayCoroutine = null;
        }

        if(visible)
        {
            hintCanvasGroup.blocksRaycasts = false;
            visible = false;
            StartCoroutine(iTweenUI.FadeOutCanvasGroup(hintCanvasGroup,0.4f, this, iTween.EaseType.linear));
        }
    }


    public void OnHintBodyClicked()
    {
        CloseWindow();
    }

    private IEnumerator closeWindowWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The field is cleared first so that CloseWindow does not stop the very coroutine that is
        // calling it.
        closeWithDelayCoroutine = null;
        CloseWindow();
    }


    public static HintMessageType GetHintMessageTypeForLongDescriptionOfExpansionCard(ExpansionCardType expansionCardType)
    {
        HintMessageType retValue = HintMessageType.NoMessage;

        // Only Builders and Settlers have long descriptions. Any other card type logs an error and
        // yields NoMessage.
        switch(expansionCardType)
        {
            case ExpansionCardType.Builders:
                retValue = HintMessageType.BuildersCardLongDescription;
                break;
            case ExpansionCardType.Settlers:
                retValue = HintMessageType.SettlersCardLongDescription;
                break;
            default:
                Debug.LogError("Nieznany Typ karty rozszerzenia.");
                break;
        }

        return retValue;
        
    }

    public static HintMessageType GetHintMessageTypeForActionType(ActionType actionType)
    {
        HintMessageType retMessageType = HintMessageType.NoMessage;

        // The cast relies on HintMessageType and ActionType sharing numeric values up to
        // MoveAndDestroyAndBuild, so an action with value 2 becomes the message type with value 2.
        // Later action types give NoMessage.
        if( actionType <= ActionType.MoveAndDestroyAndBuild)
        {
            retMessageType = (HintMessageType)actionType;
        }

        return retMessageType;
    }

    private static string GetHintMessageStringForType(HintMessageType messageType)
    {
        string retString = string.Empty;
        
        // Some types join two localized strings with a space. Unknown types log an error and
        // return an empty string, which PresentHintWindow treats as nothing to show.
        switch(messageType)
        {
            case HintMessageType.ChooseCard:
                retString = Localization.Get("ChooseCardHint");
                break;
            case HintMessageType.ChooseAction:
                retString = Localization.Get("ChooseActionHint");
                break;
            case HintMessageType.PlaceNewArmies:
                retString = Localization.Get("PlaceNewArmiesHint2");
                break;
            case HintMessageType.MoveArmies:
                retString = Localization.Get("MoveArmiesHint");
                break;
            case HintMessageType.MoveArmiesOverWater:
                retString = Localization.Get("MoveArmiesHint") + " " + Localization.Get("MoveArmiesOverWaterHint");
                break;
            case HintMessageType.BuildCity:
                retString = Localization.Get("BuildCityHint1") + " " + Localization.Get("BuildCityHint2");
                break;
            case HintMessageType.DestroyArmies:
                retString = Localization.Get("DestroyArmiesHint");
                break;
            case HintMessageType.MoveArmiesProceeding:
                retString = Localization.Get("MoveArmiesProceedingHint");
                break;
            case HintMessageType.DestroyArmiesProceeding:
                retString = Localization.Get("DestroyArmiesProceedingHint");
                break;
            case HintMessageType.SelectingPlayerForSettlersProceeding:
                retString = Localization.Get("SelectingPlayerForSettlersProceedingHint");
                break;
            case HintMessageType.EndTurn:
                retString = Localization.Get("EndTurnHint");
                break;
            case HintMessageType.MaxNumberOfTroops:
                retString = Localization.Get("MaxNumberOfTroopsHint");
                break;
            case HintMessageType.MaxNumberOfCities:
                retString = Localization.Get("MaxNumberOfCitiesHint");
                break;
            case HintMessageType.MoveArmiesOverMountains:
                retString = Localization.Get("MoveArmiesOverMountainsHint");
                break;
            case HintMessageType.BuildersCardLongDescription:
                retString = Localization.Get("BuildersCardLongDesc");
                break;
            case HintMessageType.SettlersCardLongDescription:
                retString = Localization.Get("SettlersCardLongDesc");
                break;
            default:
                Debug.LogError("Zażądano nieznanego typu podpowiedzi.");
                break;
        }
        return retString;
    }


    /**
     * Transforms given labelp panel to square view where text is centered in reiong and there are no empty rectangle (like where is mountain on the top of text)
     * Characters count is more important that width and height of text. Two factors are incorporated:
     * * How many letter buttons are in text (26+9 = 35 for english, 30+9=39 for german include spaces).
     * * How mountch place in text was filled with spaces when line break is set automatically.
     * 
     * To eliminate non square areas at text bounds, horizontal tab (\t or Character(11) char must be combined with alignment center.
     */
    private static void MakeTextSquareSize(Text labelToTransform)
    {
        // Null labels and empty text are left untouched.
        if(labelToTransform != null)
        {
            string textString = labelToTransform.text;
            if(textString != null && textString.Length>0)
            {
                //getting preferred dimensions
                Canvas.ForceUpdateCanvases();
                // ForceUpdateCanvases just before this line makes the preferred sizes reflect the
                // text assigned a moment ago.
                Vector2 textDimensions = new Vector2(labelToTransform.preferredWidth, labelToTransform.preferredHeight);

                // Reflows only when the text block is more than 4:3 wider than tall; any other
                // text keeps its automatic wrapping.
                if(textDimensions.y/textDimensions.x < 0.75f)
                {
                    float squareLength = 0.75f * Mathf.Sqrt(textDimensions.x * textDimensions.y / 0.75f);

                    //assuming that width has 3/4 of height
                    int desiredNumberOfLines = Mathf.RoundToInt(squareLength / textDimensions.y);

                    // Integer division, so 100 characters over 4 lines give 25 per line and any
                    // remainder lands on the last line.
                    int desiredNumberOfCharsInLine = textString.Length / desiredNumberOfLines;

                    char[] textCharTable = textString.ToCharArray();


                    int currentIndexOnTextLine = 0;

                    //find if there are any space characters in text
                    if (findTheClosestCharIndexToIndex(textString, 0, ' ') != -1)
                    {
                        //first will find index of first space to cut for new line
                        int indexOfSpaceToCutForNewLine;
                        // Space path: aim at the current line start plus charsPerLine and turn the
                        // nearest space into '\n'. For "aa bb cc dd" at 3 per line, targets 3, 5
                        // and 8 pick spaces 2, 5 and 8, giving "aa\nbb\ncc\ndd". The search runs
                        // on the unmodified textString, so a space already used could be found
                        // again; the check below then falls forward to the next space after the
                        // target.
                        while( currentIndexOnTextLine + desiredNumberOfCharsInLine < textCharTable.Length-1)
                        {
                            indexOfSpaceToCutForNewLine = findTheClosestCharIndexToIndex(textString, currentIndexOnTextLine + desiredNumberOfCharsInLine, ' ');
                            if(indexOfSpaceToCutForNewLine <= currentIndexOnTextLine)
                            {
                                indexOfSpaceToCutForNewLine = textString.IndexOf(' ', (currentIndexOnTextLine + desiredNumberOfCharsInLine));
                            }

                            // No space remains after the target, so the rest stays on the current
                            // line.
                            if(indexOfSpaceToCutForNewLine == -1)
                            {
                                break;
                            }

                            textCharTable[indexOfSpaceToCutForNewLine] = '\n';
                            // The next target is counted from this break, not from the previous
                            // target.
                            currentIndexOnTextLine = indexOfSpaceToCutForNewLine;
                        }
                        textString = new string(textCharTable);
                    }
                    else if(desiredNumberOfLines > 1) //case where there is no spaces and we can break line at any character
                    {
                        
                        //filling below string will be added to textString variable before return
                        string replacingStringFilling = string.Empty;

                        // No-space path: fixed chunks of charsPerLine are cut until no more than
                        // charsPerLine + 2 characters remain, and those form the last line. 30
                        // characters at 8 per line give 8, 8, 8 and a final 6. With a single
                        // desired line, spaceless text is not changed.
                        int stringTextAmount = textString.Length;

                        while( stringTextAmount > desiredNumberOfCharsInLine + 2)
                        {
                            replacingStringFilling += textString.Substring(currentIndexOnTextLine, desiredNumberOfCharsInLine) + "\n";
                            currentIndexOnTextLine += desiredNumberOfCharsInLine;
                            stringTextAmount -= desiredNumberOfCharsInLine;
                        }
                        replacingStringFilling += textString.Substring(currentIndexOnTextLine, stringTextAmount);

                        textString = replacingStringFilling;

                    }

                    labelToTransform.text = textString;
                }
            }           
        }
    }

    /// <summary>
    /// Returns the index of c nearest to index and prefers the earlier one on a tie. It returns -1
    /// when index is not below the length or c does not occur.
    /// </summary>
    private static int findTheClosestCharIndexToIndex(string stringToExplore, int index, char c)
    {
        int foundIndex = -1;

        if(stringToExplore != null && stringToExplore.Length > index)
        {
            // Both searches include index itself, so a c exactly at index is at distance 0 in both
            // directions. In "aa bb" from index 3, the backward search finds 2 and the forward
            // search finds nothing, so 2 is returned.
            int lastIndexOf = stringToExplore.LastIndexOf(c, index);
            int firstIndexOf = stringToExplore.IndexOf(c, index);

            if(lastIndexOf >= 0 && firstIndexOf >= 0)
            {
                if(index - lastIndexOf <= firstIndexOf - index)
                {
                    foundIndex = lastIndexOf;
                }
                else
                {
                    foundIndex = firstIndexOf;
                }
            }
            else if(lastIndexOf >= 0)
            {
                foundIndex = lastIndexOf;
            }
            else
            {
                foundIndex = firstIndexOf;
            }
        }

        return foundIndex;
    }

}
