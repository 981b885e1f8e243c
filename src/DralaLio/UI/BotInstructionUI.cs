/*
 * Shows and hides two prompt groups, one for adding bots and one for removing them. Each Show or
 * Hide call switches a panel and its icon together. The add and remove groups are set separately,
 * so both can be visible at the same time.
 */
using BrunoMikoski.AnimationSequencer;
using DG.Tweening;
using UnityEngine;

namespace DralaLio.UI
{
    public class BotInstructionUI : MonoBehaviour
    {
        [SerializeField] private GameObject addBots;
        [SerializeField] private GameObject addBotsIcon;
        [SerializeField] private GameObject removeBots;
        [SerializeField] private GameObject removeBotsIcon;

        public void ShowAddBots()
        {
            addBots.SetActive(true);
            addBotsIcon.SetActive(true);
        }
        
        public void HideAddBots()
        {
            addBots.SetActive(false);
            addBotsIcon.SetActive(false);
        }

        public void HideRemoveBots()
        {
            removeBots.SetActive(false);
            removeBotsIcon.SetActive(false);
        }

        public void ShowRemoveBots()
        {
            removeBots.SetActive(true);
            removeBotsIcon.SetActive(true);
        }
    }
}
