using UnityEngine;
using TMPro;
using DarkTonic.MasterAudio;

/// <summary>
/// Blackjack against the other character: the player draws cards with Hit and ends the hand with
/// Stand, trying to get closer to 21 than the dealer without going over. A won hand completes the
/// round; a lost hand costs one attempt, and the round fails when the attempts run out. A drawn
/// hand (push) is dealt again at no cost.
/// </summary>
public class BlackjackGame : MonoBehaviour
{
    #region Callbacks
    public System.Action<bool> onRoundComplete; // wasRoundWon
    public System.Action onFailedAttempt;
    #endregion

    /// <summary>
    /// When true a lost hand with attempts left is dealt again straight away. When false the game
    /// stops, calls onFailedAttempt and waits for Reset(true) and DoNextRound.
    /// </summary>
    public bool continueOnFailedAttempt = true;

    #region Public Members
    public TextMeshProUGUI playerCardsText;
    public TextMeshProUGUI playerTotalText;
    public TextMeshProUGUI dealerCardsText;
    public TextMeshProUGUI dealerTotalText;
    public TextMeshProUGUI resultText;
    public TextMeshProUGUI attemptsText;
    public CanvasGroup buttonsCanvasGroup;
    #endregion

    #region Private Members
    const int BLACKJACK = 21;
    const int DEALER_STANDS_ON = 17;
    const int CARDS_IN_DECK = 52;

    static readonly string[] rankNames = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
    static readonly string[] suitNames = { "\u2660", "\u2665", "\u2666", "\u2663" };

    int[] deck = new int[CARDS_IN_DECK];
    int nextCardIndex;

    BetterList<int> playerCards = new BetterList<int>();
    BetterList<int> dealerCards = new BetterList<int>();

    int startingAttempts = 3;
    int attemptsRemaining = 3;

    bool handInPlay;
    bool roundComplete;
    #endregion

    #region Public Methods
    public int AttemptsRemaining
    {
        get
        {
            return attemptsRemaining;
        }
    }

    public int PlayerTotal
    {
        get
        {
            return GetHandTotal(playerCards);
        }
    }

    public int DealerTotal
    {
        get
        {
            return GetHandTotal(dealerCards);
        }
    }

    public void Populate()
    {
        SceneToolbox.SetActive(gameObject, true);

        attemptsRemaining = startingAttempts;
        Reset(false);
    }

    /// <summary>
    /// Clears the table. A retry (true) keeps the attempts used in this round; otherwise the round
    /// starts again with all of its attempts.
    /// </summary>
    public void Reset(bool isRetry)
    {
        if (!isRetry)
        {
            attemptsRemaining = startingAttempts;
        }

        handInPlay = false;
        roundComplete = false;
        playerCards.Clear();
        dealerCards.Clear();

        resultText.text = string.Empty;
        buttonsCanvasGroup.interactable = false;
        UpdateTable();
    }

    /// <summary>
    /// Deals a new hand. After a completed round the next round starts with all of its attempts.
    /// </summary>
    public void DoNextRound()
    {
        if (roundComplete)
        {
            roundComplete = false;
            attemptsRemaining = startingAttempts;
        }

        DealHand();
    }

    public void HitButtonPressed()
    {
        if (!handInPlay)
        {
            return;
        }

        playerCards.Add(DrawCard());
        UpdateTable();

        int total = GetHandTotal(playerCards);
        if (total > BLACKJACK)
        {
            EndHand(GameText.Hardcoded("Bust!"), false);
        }
        else if (total == BLACKJACK)
        {
            // Nothing can beat a full 21 by drawing, so the hand stands by itself.
            StandButtonPressed();
        }
    }

    public void StandButtonPressed()
    {
        if (!handInPlay)
        {
            return;
        }

        // The dealer draws to 17 or more, counting an ace as 11 where it fits.
        while (GetHandTotal(dealerCards) < DEALER_STANDS_ON)
        {
            dealerCards.Add(DrawCard());
        }

        int playerTotal = GetHandTotal(playerCards);
        int dealerTotal = GetHandTotal(dealerCards);

        if (dealerTotal > BLACKJACK)
        {
            EndHand(GameText.Hardcoded("Dealer bust!"), true);
        }
        else if (playerTotal > dealerTotal)
        {
            EndHand(GameText.Hardcoded("You win!"), true);
        }
        else if (playerTotal < dealerTotal)
        {
            EndHand(GameText.Hardcoded("Dealer wins!"), false);
        }
        else
        {
            Push();
        }
    }

    /// <summary>
    /// Blackjack value of a hand: picture cards count 10, and one ace counts 11 when that does not
    /// take the hand over 21 (A+K = 21, A+A+9 = 21, A+9+5 = 15).
    /// </summary>
    public static int GetHandTotal(BetterList<int> cards)
    {
        int total = 0;
        bool hasAce = false;

        for (int i = 0; i < cards.size; i++)
        {
            int rank = GetRank(cards[i]);
            if (rank == 1)
            {
                hasAce = true;
            }

            total += Mathf.Min(rank, 10);
        }

        if (hasAce && total + 10 <= BLACKJACK)
        {
            total += 10;
        }

        return total;
    }

    /// <summary>
    /// Card numbers run 0 to 51: the rank is 1 (ace) to 13 (king), 13 cards to a suit.
    /// </summary>
    public static int GetRank(int card)
    {
        return card % 13 + 1;
    }
    #endregion

    #region Private Methods
    void DealHand()
    {
        SceneToolbox.SetActive(gameObject, true);

        for (int i = 0; i < CARDS_IN_DECK; i++)
        {
            deck[i] = i;
        }
        ToolBox.Shuffle(deck);
        nextCardIndex = 0;

        playerCards.Clear();
        dealerCards.Clear();
        playerCards.Add(DrawCard());
        dealerCards.Add(DrawCard());
        playerCards.Add(DrawCard());
        dealerCards.Add(DrawCard());

        handInPlay = true;
        resultText.text = string.Empty;
        UpdateTable();
        MasterAudio.PlaySound("generic_hud_item_appear");

        bool playerBlackjack = GetHandTotal(playerCards) == BLACKJACK;
        bool dealerBlackjack = GetHandTotal(dealerCards) == BLACKJACK;

        // Two-card 21s are settled at once.
        if (playerBlackjack && dealerBlackjack)
        {
            Push();
        }
        else if (playerBlackjack)
        {
            EndHand(GameText.Hardcoded("Blackjack!"), true);
        }
        else if (dealerBlackjack)
        {
            EndHand(GameText.Hardcoded("Dealer blackjack!"), false);
        }
        else
        {
            buttonsCanvasGroup.interactable = true;
        }
    }

    int DrawCard()
    {
        // A hand never gets near 52 cards: both hands together stop long before that.
        int card = deck[nextCardIndex];
        nextCardIndex++;
        return card;
    }

    void Push()
    {
        handInPlay = false;
        buttonsCanvasGroup.interactable = false;
        UpdateTable();
        resultText.text = GameText.Hardcoded("Push! Deal again.");

        DealHand();
    }

    void EndHand(string result, bool won)
    {
        handInPlay = false;
        buttonsCanvasGroup.interactable = false;
        UpdateTable();
        resultText.text = result;

        if (won)
        {
            MasterAudio.PlaySoundAndForget("events_result_positive_02");

            roundComplete = true;
            if (onRoundComplete != null)
            {
                onRoundComplete(true);
            }
            return;
        }

        MasterAudio.PlaySoundAndForget("events_result_negative_01");

        attemptsRemaining--;
        UpdateTable();

        if (attemptsRemaining <= 0)
        {
            roundComplete = true;
            if (onRoundComplete != null)
            {
                onRoundComplete(false);
            }
        }
        else if (continueOnFailedAttempt)
        {
            Reset(true);
            DealHand();
        }
        else
        {
            if (onFailedAttempt != null)
            {
                onFailedAttempt();
            }
        }
    }

    void UpdateTable()
    {
        playerCardsText.text = GetHandText(playerCards, false);
        playerTotalText.text = playerCards.size > 0 ? GetHandTotal(playerCards).ToString() : string.Empty;

        // The dealer's second card stays face down while the player is still drawing.
        dealerCardsText.text = GetHandText(dealerCards, handInPlay);
        if (dealerCards.size == 0)
        {
            dealerTotalText.text = string.Empty;
        }
        else if (handInPlay)
        {
            // Only the face-up card counts, an ace showing as 11.
            int upCardValue = Mathf.Min(GetRank(dealerCards[0]), 10);
            dealerTotalText.text = (upCardValue == 1 ? 11 : upCardValue).ToString();
        }
        else
        {
            dealerTotalText.text = GetHandTotal(dealerCards).ToString();
        }

        attemptsText.text = attemptsRemaining.ToString();
    }

    string GetHandText(BetterList<int> cards, bool hideSecondCard)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < cards.size; i++)
        {
            if (i > 0)
            {
                sb.Append(' ');
            }

            if (hideSecondCard && i == 1)
            {
                sb.Append('?');
            }
            else
            {
                sb.Append(rankNames[GetRank(cards[i]) - 1]);
                sb.Append(suitNames[cards[i] / 13]);
            }
        }

        return sb.ToString();
    }
    #endregion
}
