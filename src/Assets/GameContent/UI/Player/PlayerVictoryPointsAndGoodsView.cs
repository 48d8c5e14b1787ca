/*
 * Shows a player's goods as one row of tier views per basic good type, with an optional header row
 * of good icons and a strip showing the victory points for each tier. Refresh builds the rows on
 * its first call and sorts each good's units into collected, from tokens, or universal. It then
 * expands or folds each row, and the tier strip, through their Animators. Each frame, Update
 * stacks the tier strip and every row vertically and resizes the goods panel to their total
 * height. When Animated is false, animations jump to their end and the layout is restacked at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerVictoryPointsAndGoodsView : MonoBehaviour
{
 public enum GoodsViewVisibleState { NoVisible, OwnedGoods, AllGoods };

 public bool Animated { get; set; }

 [SerializeField]
 LayoutElement victoryPoinstNumberForTiersTextsContainerLayoutElement;
 [SerializeField]
 CanvasGroup victoryPoinstNumberForTiersTextsContainerCanvasGroup;
 [SerializeField]
 Text[] victoryPointsNumberForTiersTexts;
 [SerializeField]
 GameObject goodTiersCollectionViewPrefab;
 [SerializeField]
 GameObject goodIconPrefab;
 [SerializeField]
 RectTransform goodsHeadersTransform;
 [SerializeField]
 RectTransform goodsPanelTransform;

 GoodTiersCollectionView[] goodCollectionViews;
 Image[] goodIcons;
 LayoutElement[] goodIconsLayoutElements;
 /// <summary>
 /// Rects stacked top to bottom by Update, in list order: Awake adds the tier strip first, and
 /// createGoodCollectionViews then appends one row per good.
 /// </summary>
 List<RectTransform> contentRectTransfromsList = new List<RectTransform>();

 const string foldGoodsAnimationName = "Fold Goods";
 const string expandGoodsAnimationName = "Expand Goods";
 const string foldGoodIconAnimationName = "Fold Good Icon";
 const string expandGoodIconAnimationName = "Expand Good Icon";

 void Awake()
 {
  Animated = true;
  contentRectTransfromsList.Add(victoryPoinstNumberForTiersTextsContainerLayoutElement.GetComponent<RectTransform>());
 }

 void Start()
 {
  for (int tierIndex = 0; tierIndex < victoryPointsNumberForTiersTexts.Length; tierIndex++)
  {
   // Texts are indexed from zero but tiers are numbered from one, so text 0 shows tier 1's points.
   int vp = GoodInfo.GetVictoryPointsForTier(tierIndex + 1);
   victoryPointsNumberForTiersTexts[tierIndex].text = vp.ToString();
  }
 }

 void createGoodCollectionViews()
 {
  goodCollectionViews = new GoodTiersCollectionView[GoodInfo.NumberOfBasicGoodsTypes];
  goodIcons = new Image[GoodInfo.NumberOfBasicGoodsTypes];
  goodIconsLayoutElements = new LayoutElement[GoodInfo.NumberOfBasicGoodsTypes];
  for (int goodIndex = 0; goodIndex < goodCollectionViews.Length; goodIndex++)
  {
   GameObject goodCollectionGameObj = Instantiate(goodTiersCollectionViewPrefab, goodsPanelTransform, false);
   goodCollectionViews[goodIndex] = goodCollectionGameObj.GetComponent<GoodTiersCollectionView>();
   contentRectTransfromsList.Add(goodCollectionGameObj.GetComponent<RectTransform>());

   // Without a header transform no icons are created, so the goodIcons entries stay null; later
   // code checks for null before using them.
   if (goodsHeadersTransform != null)
   {
    GameObject goodIconObj = Instantiate(goodIconPrefab, goodsHeadersTransform, false);
    goodIcons[goodIndex] = goodIconObj.GetComponent<Image>();
    goodIconsLayoutElements[goodIndex] = goodIconObj.GetComponent<LayoutElement>();
   }
  }
 }

 public void Refresh(PlayerInfo playerInfo, GoodsViewVisibleState goodsViewVisibleState = GoodsViewVisibleState.OwnedGoods)
 {
  List<GoodInfo> goodsCollection = playerInfo.OwnedGoods;
  List<GoodInfo> goodsFromTokensCollection = playerInfo.OwnedGoodsFromTokens;
  Refresh(goodsCollection, goodsFromTokensCollection, goodsViewVisibleState);
 }

 public void Refresh(List<GoodInfo> goodsCollection, List<GoodInfo> goodsFromTokensCollection,
  GoodsViewVisibleState goodsViewVisibleState = GoodsViewVisibleState.OwnedGoods)
 {
  // Rows are created only on the first Refresh, and later calls reuse them.
  if (goodCollectionViews == null)
  {
   createGoodCollectionViews();
  }

  bool isAnyGoodVisible = false;
  List<GoodInfo> universalPartOfGoodsInHand = GoodInfo.GetOptimalTransformOfUniversalGoodsInGoodsCollection(goodsCollection);
  for (int goodIndex = 0; goodIndex < goodCollectionViews.Length; goodIndex++)
  {
   GoodType goodType = GoodInfo.GetGoodTypeFromIndex(goodIndex, false);
   int amountOfGood = GoodInfo.GetAmountOfGoodInCollection(goodsCollection, goodType);
   int amountOfGoodFromTokens = GoodInfo.GetAmountOfGoodInCollection(goodsFromTokensCollection, goodType);
   // The token amount is removed from the full count and then listed on its own. For example, 3 of
   // a good with 1 from tokens gives 2 Collected followed by 1 CollectedAsTemporary.
   amountOfGood -= amountOfGoodFromTokens;
   int amountOfGoodFromUniversal = GoodInfo.GetAmountOfGoodInCollection(universalPartOfGoodsInHand, goodType);

   // States are listed in a fixed order: plain collected first, then temporary, then universal.
   List<GoodStateInCollection> currentGoodsState = new List<GoodStateInCollection>();
   for (int i = 0; i < amountOfGood; i++)
   {
    currentGoodsState.Add(GoodStateInCollection.Collected);
   }
   for (int i = 0; i < amountOfGoodFromTokens; i++)
   {
    currentGoodsState.Add(GoodStateInCollection.CollectedAsTemporary);
   }
   for (int i = 0; i < amountOfGoodFromUniversal; i++)
   {
    currentGoodsState.Add(GoodStateInCollection.CollectedAsUniversal);
   }

   // A row is folded when nothing is to be shown, or when it is empty and AllGoods is not asking
   // for empty rows as well.
   if (goodsViewVisibleState == GoodsViewVisibleState.NoVisible ||
    (currentGoodsState.Count == 0 && goodsViewVisibleState != GoodsViewVisibleState.AllGoods))
   {
    fadeOutGood(goodIndex);
   }
   else
   {
    isAnyGoodVisible = true;

    goodCollectionViews[goodIndex].gameObject.SetActive(true);
    goodCollectionViews[goodIndex].Setup(goodType, currentGoodsState);
    if (goodIcons[goodIndex] != null)
    {
     goodIcons[goodIndex].gameObject.SetActive(true);
     goodIcons[goodIndex].sprite = GlobalConsts.GetGraphicsSpriteOfGood(goodType);
    }

    fadeInGood(goodIndex);
   }
  }

  // The tier strip expands if at least one row is visible and folds otherwise.
  Animator tiersAnimator = victoryPoinstNumberForTiersTextsContainerLayoutElement.GetComponent<Animator>();
  if (isAnyGoodVisible)
  {
   startFadeAnimation(tiersAnimator, expandGoodsAnimationName);
  }
  else
  {
   startFadeAnimation(tiersAnimator, foldGoodsAnimationName);
  }
 }

 void fadeInGood(int goodIndex)
 {
  Animator animator = goodCollectionViews[goodIndex].GetComponent<Animator>();
  setLayoutGroupEnabled(goodCollectionViews[goodIndex], false);
  startFadeAnimation(animator, expandGoodsAnimationName);

  if (goodIcons[goodIndex] != null)
  {
   animator = goodIcons[goodIndex].GetComponent<Animator>();
   startFadeAnimation(animator, expandGoodIconAnimationName);
  }
 }

 /// <summary>
 /// Acts only on active views whose layout group state differs from the request. Before turning a
 /// group off, it forces an immediate layout rebuild so the children's positions are computed once
 /// more.
 /// </summary>
 void setLayoutGroupEnabled(GoodTiersCollectionView goodCollectionView, bool enabled)
 {
  bool viewEnabled = goodCollectionView.gameObject.activeInHierarchy;
  if (viewEnabled && goodCollectionView.LayoutGroupEnabled != enabled)
  {
   if (goodCollectionView.LayoutGroupEnabled)
   {
    LayoutRebuilder.ForceRebuildLayoutImmediate(goodCollectionView.GetComponent<RectTransform>());
   }
   goodCollectionView.SetLayoutGroupEnabled(enabled);
  }
 }

 void fadeOutGood(int goodIndex)
 {
  Animator animator = goodCollectionViews[goodIndex].GetComponent<Animator>();
  setLayoutGroupEnabled(goodCollectionViews[goodIndex], false);
  startFadeAnimation(animator, foldGoodsAnimationName);

  if (goodIcons[goodIndex] != null)
  {
   animator = goodIcons[goodIndex].GetComponent<Animator>();
   startFadeAnimation(animator, foldGoodIconAnimationName);
  }
 }

 /// <summary>
 /// Does nothing on inactive objects or when the requested clip is already playing. Otherwise it
 /// starts the new clip at the mirror of the current progress, so a fold interrupted at 0.3 expands
 /// from 0.7. Progress of 0, or 1 and beyond, makes the new clip start at 0. With Animated false,
 /// the clip starts at its end, the animator is stepped forward by one second, and Update restacks
 /// the rows right away.
 /// </summary>
 void startFadeAnimation(Animator animator, string animationName)
 {
  if (animator.gameObject.activeInHierarchy)
  {
   AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
   if (!currentState.IsName(animationName))
   {
    float currentNormalizedTime = Mathf.Min(currentState.normalizedTime, 1f);
    if (currentNormalizedTime <= 0f)
    {
     currentNormalizedTime = 1f;
    }
    currentNormalizedTime = 1f - currentNormalizedTime;
    if (!Animated)
    {
     currentNormalizedTime = 1f;
    }
    animator.Play(animationName, 0, currentNormalizedTime);
    if (!Animated)
    {
     animator.Update(1f);
     Update();
    }
   }
  }
 }

 /// <summary>
 /// Places each rect below the previous one using the running height y. For example, heights 20 and
 /// 30 give positions -1 and -21 and a panel height of 52.
 /// </summary>
 private void Update()
 {
  float y = 0;

  for (int i = 0; i < contentRectTransfromsList.Count; i++)
  {
   Vector2 pos = new Vector2(contentRectTransfromsList[i].anchoredPosition.x, -y - 1);
   contentRectTransfromsList[i].anchoredPosition = pos;
   y += contentRectTransfromsList[i].rect.height;
  }
  // The extra 2 units are added only when something has height, so an empty panel gets zero
  // height.
  if (y > 0)
  {
   y += 2;
  }
  goodsPanelTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, y);
 }
}
