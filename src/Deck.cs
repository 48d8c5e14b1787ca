/*
 * Holds a card deck as a list whose index 0 is the top, so drawing and discarding both work from
 * the front. The deck is built from a given list, from serialized data, or from a fixed set of 37
 * cards, with 5 more when there are over four players, and that fixed set is then shuffled.
 * GetObjectData and the serialization constructor share the single key "cards".
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class Deck : ISerializable
{
    private List<Card> cards;

    /// <summary>
    /// Serialization constructor
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public Deck(SerializationInfo info, StreamingContext context)
    {
        // The key must match the one written in GetObjectData.
        cards = (List<Card>)info.GetValue("cards", typeof(List<Card>));
    }

    /// <summary>
    /// Przygotowuje klase Deck, która służy za talie kart, podaną w parametrze obiektu deck
    /// </summary>
    /// <param name="deck">Talia, z której będą pobierane karty</param>
    public Deck(List<Card> deck)
    {
        if(deck == null)
        {
            // A null list is logged and replaced with an empty one so later calls don't
            // dereference null.
            Debug.LogError("Podano nulla zamiast listy kart.");
            deck = new List<Card>();
        }
        // The given list is kept by reference, so later changes the caller makes to it show in the
        // deck.
        cards = deck;
    }

    /// <summary>
    /// Przygotowuje klasę Deck, która zawiera karty standardowej talii
    /// </summary>
    /// <param name="numberOfPlayers"></param>
    public Deck(int numberOfPlayers)
    {
        cards = new List<Card>();

        // Each card pairs a good type and amount with one or two actions.
        cards.Add(new Card(new GoodInfo(GoodType.Tree, 1), new ActionInfo(ActionType.PlaceNewArmies, 3)));
        cards.Add(new Card(new GoodInfo(GoodType.Tree, 1), new ActionInfo(ActionType.MoveArmies, 3)));
        cards.Add(new Card(new GoodInfo(GoodType.Tree, 1), new ActionInfo(ActionType.MoveArmiesOverWater, 3)));
        cards.Add(new Card(new GoodInfo(GoodType.Tree, 1), new ActionInfo(ActionType.MoveArmiesOverWater, 4)));
        cards.Add(new Card(new GoodInfo(GoodType.Tree, 1), new ActionInfo(ActionType.BuildCity, 1)));
        cards.Add(new Card(new GoodInfo(GoodType.Tree, 1), new ActionInfo(ActionType.PlaceNewArmies, 2), new ActionInfo(ActionType.MoveArmies, 3)));
        cards.Add(new Card(new GoodInfo(GoodType.Tree, 1), new ActionInfo(ActionType.DestroyArmies, 1), new ActionInfo(ActionType.BuildCity, 1)));

		// This Carrot card carries 2 goods, which matters to GetNumberOfGoodsLeftOfType since it
		// sums amounts, not cards.
		cards.Add(new Card(new GoodInfo(GoodType.Carrot, 2), new ActionInfo(ActionType.PlaceNewArmies, 3)));
		cards.Add(new Card(new GoodInfo(GoodType.Carrot, 1), new ActionInfo(ActionType.PlaceNewArmies, 3)));
		cards.Add(new Card(new GoodInfo(GoodType.Carrot, 1), new ActionInfo(ActionType.MoveArmies, 4)));
		cards.Add(new Card(new GoodInfo(GoodType.Carrot, 1), new ActionInfo(ActionType.MoveArmies, 4)));
		cards.Add(new Card(new GoodInfo(GoodType.Carrot, 1), new ActionInfo(ActionType.MoveArmies, 5)));
		cards.Add(new Card(new GoodInfo(GoodType.Carrot, 1), new ActionInfo(ActionType.MoveArmiesOverWater, 3)));
        cards.Add(new Card(new GoodInfo(GoodType.Carrot, 1), new ActionInfo(ActionType.BuildCity, 1)));
        cards.Add(new Card(new GoodInfo(GoodType.Carrot, 1), new ActionInfo(ActionType.BuildCity, 1)));
		// Here the two actions are passed as an explicit list instead of as separate arguments.
		cards.Add(new Card(new GoodInfo(GoodType.Carrot, 1), new List<ActionInfo> { new ActionInfo(ActionType.DestroyArmies, 1), new ActionInfo(ActionType.PlaceNewArmies, 1) }));

		cards.Add(new Card(new GoodInfo(GoodType.Iron, 1), new ActionInfo(ActionType.PlaceNewArmies, 3)));
		cards.Add(new Card(new GoodInfo(GoodType.Iron, 1), new ActionInfo(ActionType.PlaceNewArmies, 3)));
		cards.Add(new Card(new GoodInfo(GoodType.Iron, 1), new ActionInfo(ActionType.MoveArmies, 4)));
		cards.Add(new Card(new GoodInfo(GoodType.Iron, 1), new ActionInfo(ActionType.MoveArmies, 5)));
		cards.Add(new Card(new GoodInfo(GoodType.Iron, 1), new ActionInfo(ActionType.MoveArmiesOverWater, 3)));
        cards.Add(new Card(new GoodInfo(GoodType.Iron, 1), new ActionInfo(ActionType.BuildCity, 1)));
        cards.Add(new Card(new GoodInfo(GoodType.Iron, 1), new ActionInfo(ActionType.PlaceNewArmies, 3), new ActionInfo(ActionType.MoveArmies, 3)));
		cards.Add(new Card(new GoodInfo(GoodType.Iron, 1), new ActionInfo(ActionType.PlaceNewArmies, 3), new ActionInfo(ActionType.MoveArmies, 4)));

		cards.Add(new Card(new GoodInfo(GoodType.Coal, 1), new ActionInfo(ActionType.PlaceNewArmies, 2)));
		cards.Add(new Card(new GoodInfo(GoodType.Coal, 1), new ActionInfo(ActionType.PlaceNewArmies, 3)));
		cards.Add(new Card(new GoodInfo(GoodType.Coal, 1), new ActionInfo(ActionType.PlaceNewArmies, 3)));
		cards.Add(new Card(new GoodInfo(GoodType.Coal, 1), new ActionInfo(ActionType.MoveArmies, 2)));
		cards.Add(new Card(new GoodInfo(GoodType.Coal, 1), new ActionInfo(ActionType.MoveArmiesOverWater, 2)));
		cards.Add(new Card(new GoodInfo(GoodType.Coal, 1), new ActionInfo(ActionType.MoveArmiesOverWater, 3)));

		cards.Add(new Card(new GoodInfo(GoodType.Ruby, 1), new ActionInfo(ActionType.PlaceNewArmies, 1)));
		cards.Add(new Card(new GoodInfo(GoodType.Ruby, 1), new ActionInfo(ActionType.PlaceNewArmies, 2)));
		cards.Add(new Card(new GoodInfo(GoodType.Ruby, 1), new ActionInfo(ActionType.PlaceNewArmies, 2)));
		cards.Add(new Card(new GoodInfo(GoodType.Ruby, 1), new ActionInfo(ActionType.MoveArmies, 2)));

		cards.Add(new Card(new GoodInfo(GoodType.Universal, 1), new ActionInfo(ActionType.PlaceNewArmies, 2)));
		cards.Add(new Card(new GoodInfo(GoodType.Universal, 1), new ActionInfo(ActionType.MoveArmiesOverWater, 2)));
		cards.Add(new Card(new GoodInfo(GoodType.Universal, 1), new ActionInfo(ActionType.MoveArmiesOverWater, 2)));

        // Only five or more players get these extra cards, making 42 in all.
        if (numberOfPlayers > 4)
        {
            // dodatkowe karty
            cards.Add(new Card(new GoodInfo(GoodType.Tree, 1), new ActionInfo(ActionType.MoveArmies, 6)));
            cards.Add(new Card(new GoodInfo(GoodType.Carrot, 1), new ActionInfo(ActionType.PlaceNewArmies, 4), new ActionInfo(ActionType.MoveArmies, 2)));
            cards.Add(new Card(new GoodInfo(GoodType.Iron, 2), new ActionInfo(ActionType.MoveArmies, 4)));
            cards.Add(new Card(new GoodInfo(GoodType.Coal, 1), new ActionInfo(ActionType.MoveArmiesOverWater, 2)));
            cards.Add(new Card(new GoodInfo(GoodType.Ruby, 1), new ActionInfo(ActionType.PlaceNewArmies, 2)));
        }
        
        // Only this constructor shuffles; a deck made from a given list keeps that list's order.
        Shuffle();
    }

    /// <summary>
    /// Dodaje pola do info, aby stworzyć utrwalony data object
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Same key as read by the serialization constructor.
        info.AddValue("cards", cards, typeof(List<Card>));
    }

    public List<Card> Cards
    {
        get
        {
            // Returns a new list with the same cards, so callers can't reorder or remove cards
            // from the deck through it.
            return cards.GetRange(0, cards.Count);
        }
    }

    /// <summary>
    /// Przestawia kolejność kart w talii
    /// </summary>
    public void Shuffle()
    {
        // With 0 or 1 cards the order can't change, so nothing is done.
        if (cards.Count > 1)
        {
            List<Card> newDeck = new List<Card>();

            while (cards.Count > 1)
            {
                // The int overload of Random.Range excludes its upper bound, so the index is 0 to
                // Count-1; each pick moves a random remaining card to the new list.
                int cardId = UnityEngine.Random.Range(0, cards.Count);
                newDeck.Add(cards[cardId]);
                cards.RemoveAt(cardId);
            }
            // The loop stops at one card, which is the only choice left and is appended last.
            newDeck.Add(cards[0]);
            cards = newDeck;
        }
    }

    /// <summary>
    /// Pobiera podaną liczbę kart z talii
    /// </summary>
    /// <param name="numberOfCards">ilość kart</param>
    /// <returns></returns>
    public List<Card> GetCards(int numberOfCards, bool removeFromDeck = false)
    {
        List<Card> subCardList = new List<Card>();

        if (numberOfCards > 0)
        {
            // Asking for more than remain is clamped; e.g. 5 requested with 3 left returns 3.
            if (numberOfCards > cards.Count)
            {
                numberOfCards = cards.Count;
            }
            // The range is taken before any removal, so the returned list still holds the drawn
            // cards.
            subCardList = cards.GetRange(0, numberOfCards);
            if(removeFromDeck)
            {
                // Uses the clamped count, so exactly the returned cards are dropped from the top.
                RemoveCards(numberOfCards);
            }
        }
        else
        {
            // Zero or a negative count logs an error and returns an empty list.
            Debug.LogError("Nonpositive number of cards");
        }

        return subCardList;
    }


    /// <summary>
    /// Metoda zwracająca liczbę dóbr typu goodType, jakie pozostały w tali
    /// </summary>
    /// <param name="goodType"></param>
    /// <param name="withUniversal"></param>
    /// <returns></returns>
    public int GetNumberOfGoodsLeftOfType(GoodType goodType, bool withUniversal)
    {
        int result = 0;
        for (int i = 0; i < cards.Count; i++)
        {
            // Example: Carrot 2, Carrot 1 and Universal 1 left gives 3 for Carrot, or 4 with
            // withUniversal.
            if (cards[i].GoodInfo.GoodType == goodType || (withUniversal && cards[i].GoodInfo.GoodType == GoodType.Universal))
            {
                result += cards[i].GoodInfo.Amount;
            }
        }
        return result;
    }

    /// <summary>
    /// Usuwa z talii i wyrzuca karty
    /// </summary>
    /// <param name="numberOfCards">Ilość kart do wyrzucenia</param>
    public void RemoveCards(int numberOfCards)
    {
        if (numberOfCards > 0)
        {
            // Clamping keeps RemoveRange from throwing when asked for more cards than remain.
            if (numberOfCards > cards.Count)
            {
                numberOfCards = cards.Count;
            }
            // Cards are discarded from the top, matching the order GetCards draws them.
            cards.RemoveRange(0, numberOfCards);
        }
        else
        {
            // Zero or a negative count logs an error and leaves the deck unchanged.
            Debug.LogError("Nonpositive number of cards");
        }
    }
}
