/*
 * Places join-screen player models in a centred row and spawns them. GetPosition spaces slots 5
 * units apart around x=0. GetPos keeps an extra slot at the end for LayoutUI while there are fewer
 * than four players, and GetPosCenter centres the players alone. Offline panels are tracked in
 * playerPanelsOffline, which the show, hide, jump and reposition loops iterate.
 */
using System.Collections.Generic;
using System.Linq;
using DralaLio.UI;
using UnityEngine;

public class ModelHolderJoinScreen : SingletonMB<ModelHolderJoinScreen>
{
    public GameObject LayoutUI;
    
    public Transform LocalHolder, OnlineHolder, SinglePlayerHolder;

    public JoinScreenPlayer singlePlayerModel;
    private bool singlePlayerIsInitialized = false;
    
    public JoinScreenPlayer playerPanel;
    public List<JoinScreenPlayer> playerPanelsOffline;
    public Vector3 GetPos(int count, int index)
    {
        // Four players fill the row, so the layout is hidden and they take GetPosition(3, i):
        // -7.5, -2.5, 2.5, 7.5. Below four, the layout takes the slot after the players; for count
        // 2, players sit at -5 and 0 and the layout at 5. Every call also moves or toggles
        // LayoutUI.
        if (count == 4)
        {
            LayoutUI.SetActive(false);
            return GetPosition(count-1, index);
        }
        LayoutUI.SetActive(true);
        LayoutUI.transform.position = GetPosition(count, count);
        return GetPosition(count, index);
    }

    public Vector3 GetPosCenter(int count, int index)
    {
        // Without the layout slot, two players land at -2.5 and 2.5.
        LayoutUI.SetActive(false);
        return GetPosition(count - 1, index);
    }

    private Vector3 GetPosition(int count, int index)
    {
        // Slot index in a row of count+1 slots centred at 0: for count 2, indices 0, 1, 2 give -5,
        // 0, 5.
        float x = (5 * count) / -2f + index * 5;
        int y = 0;
        int z = 0;
        return new Vector3(x, y, z);
    }

    public JoinScreenPlayer SpawnOfflineCharacter(int index, int count)
    {
        // Spawned turned 180 degrees about Y in the last player slot under LocalHolder. The
        // playerData read below is the one Initialize set, before its deferred default skin.
        var jsp = Instantiate(playerPanel, GetPos(count,count-1), Quaternion.Euler(0,180,0), LocalHolder);
        jsp.Initialize(index);
        
        var playerData = jsp.playerData;
        playerPanelsOffline.Add(jsp);
        
        JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().StartAddPlayer(playerData.colorPalette.joinscreenBGColor, jsp);

        return jsp;
    }

    public JoinScreenPlayer SpawnBotFillingRoom(int index, int count)
    {
        // Same spawn as above, but the bot is not added to playerPanelsOffline, so the list loops
        // never move, show or hide it.
        var jsp = Instantiate(playerPanel, GetPos(count, count - 1), Quaternion.Euler(0, 180, 0), LocalHolder);
        jsp.Initialize(index);
        return jsp;
    }

    public void TriggerJumpForLocalPlayers()
    {
        for (int i = 0; i < playerPanelsOffline.Count; i++)
        {
            playerPanelsOffline[i].TriggerJumpAnimation();
        }
    }
    
    public void HidePlayers()
    {
        for (int i = 0; i < playerPanelsOffline.Count; i++)
        {
            playerPanelsOffline[i].gameObject.SetActive(false);
        }
    }
    
    public void ShowPlayers()
    {
        for (int i = 0; i < playerPanelsOffline.Count; i++)
        {
            playerPanelsOffline[i].gameObject.SetActive(true);
        }
    }
    
    public void UpdatePos(float duration, bool skipLast = true, bool offline = true)
    {
        // With skipLast, the final generated position gets no panel. Position i goes to panel i,
        // projected to screen and back through the main camera with 1 added to z. Positions beyond
        // the panel list, or with null panels, are skipped.
        var howMuchToIgnore = 1;
        if (!skipLast)
            howMuchToIgnore = 0;
        var list = JoinScreenUIManager.Instance.GetCurrentJoinScreenUI().GeneratePlayerPosition();
        for (int i = 0; i < list.Count-howMuchToIgnore; i++)
        {
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, list[i]);
            if (offline && i <playerPanelsOffline.Count && playerPanelsOffline[i] != null)
                playerPanelsOffline[i].StartTweenMove(Camera.main.ScreenToWorldPoint(screenPos) + new Vector3(0,0, 1f), duration);
        }
    }

    public void PlayerSelectionPositions()
    {
        for (int i = 0; i < playerPanelsOffline.Count; i++)
        {
            playerPanelsOffline[i].transform.position = GetPos(playerPanelsOffline.Count, i);
            playerPanelsOffline[i].ShowArrows(true);
        }
    }  
    
    public void ModeSelectionPositions()
    {
        for (int i = 0; i < playerPanelsOffline.Count; i++)
        {
            playerPanelsOffline[i].transform.position = GetPosCenter(playerPanelsOffline.Count, i);
            playerPanelsOffline[i].ShowArrows(false);
        }
    }
    
    
}
