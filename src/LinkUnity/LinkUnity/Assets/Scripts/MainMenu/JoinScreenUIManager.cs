/*
 * Keeps track of which join screen is current. On initialization it makes the serialized local
 * join screen current and shows its GameObject, and callers fetch that screen through the getter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class JoinScreenUIManager : SingletonMB<JoinScreenUIManager>
    {
        [SerializeField]private JoinScreenUI currentJoinScreenUI;
        
        /// <summary>
        /// Must be assigned in the Inspector, because SetLocalJoinScreen dereferences it.
        /// </summary>
        [SerializeField]private JoinScreenUI localJoinScreen;

        public JoinScreenUI GetCurrentJoinScreenUI()
        {
            return currentJoinScreenUI;
        }

        protected override void Initialize()
        {
            SetLocalJoinScreen();
        }

        public void SetLocalJoinScreen()
        {
            currentJoinScreenUI = localJoinScreen;
            localJoinScreen.gameObject.SetActive(true);
        }
        

    }
}
