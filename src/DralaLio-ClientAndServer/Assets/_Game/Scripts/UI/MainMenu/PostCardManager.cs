/*
 * Runs the main menu's row of mode postcards: it fills them with modes, slides them as a group,
 * and shows or hides them. Slide moves each card and then snaps it back to where it started, so
 * the row ends in place and only the mode contents change.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PostCardManager : MonoBehaviour
{
    // Previous, current and next mode, from left to right.
    [SerializeField] private List<ModePostcard> postCards;
    [SerializeField] private float slideDistance = 600f;
    [SerializeField] private float slideDuration = 0.4f;

    public ModePostcard GetCurrentPostCard()
    {
        // Index 1 is the middle card of the three.
        return postCards[1];
    }

    public void UpdatePostCard(List<GameModeData> displayedModes)
    {
        for (int i = 0; i < postCards.Count; i++)
        {
            // displayedModes needs at least as many entries as postCards; entry i goes to card i.
            postCards[i].SetMode(displayedModes[i]);
        }
    }

    public Sequence NextMode()
    {
        return Slide(slideDistance);
    }

    public Sequence PreviousMode()
    {
        return Slide(-slideDistance);
    }

    private Sequence Slide(float distance)
    {
        Sequence sequence = DOTween.Sequence();
        for (int i = 0; i < postCards.Count; i++)
        {
            Transform card = postCards[i].transform;
            float x = card.localPosition.x;
            sequence.Insert(0, card.DOLocalMoveX(x + distance, slideDuration));
            // Example: a card at x 0 with a distance of 600 moves to 600 over 0.4 s, then jumps
            // back to 0 at 0.4 s.
            sequence.Insert(slideDuration, card.DOLocalMoveX(x, 0));
        }
        return sequence;
    }

    public void ShowCard(bool singlePlayer)
    {
        gameObject.SetActive(true);
        for (int i = 0; i < postCards.Count; i++)
        {
            // In single player only the middle card is active, though every card still has Show
            // called on it.
            postCards[i].gameObject.SetActive(i == 1 || !singlePlayer);
            postCards[i].Show();
        }
    }

    public void HideCard()
    {
        for (int i = 0; i < postCards.Count; i++)
        {
            postCards[i].Hide();
        }
    }
}
