/*
 * Tracks which skin index each player id has reserved in the selection menu, cycling through
 * skins, and writing the chosen skin onto that player's setup data. Start caches the skins list,
 * its count and the player setup array from the GameType singleton, so the skin methods expect
 * Start to have run. When a human steps onto a skin held by a bot, the bot's menu model is told to
 * move to another color. UpdatePlayerIds renumbers reservations when player ids change.
 */
using System.Collections.Generic;
using System.Linq;
using DralaLio.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InputManagerHolder : SingletonMB<InputManagerHolder>
{
    private List<PlayerSetupData> skins;
    /// <summary>
    /// Player id to reserved skin index; RemovePlayerSkin leaves the key in place with -1, which
    /// never equals a real index.
    /// </summary>
    private Dictionary<int, int> reservedSkinsIndex = new Dictionary<int, int>();
    private PlayerSetupData[] playersData;

    private int skinsCount;

    private void Start()
    {
        skins = SingletonMB<GameType>.Instance.gameGeneralData.skins;
        skinsCount = skins.Count;
        playersData = SingletonMB<GameType>.Instance.gameGeneralData.playerSetupDatas;
    }

    protected override void Initialize()
    {
        base.Initialize();

        // Hands this object to the scene manager's unloadOnMainMenuLoad field.
        SingletonMB<AddressableSceneManager>.Instance.unloadOnMainMenuLoad = gameObject;
    }

    public void Reset()
    {
        reservedSkinsIndex.Clear();
    }

    /// <summary>
    /// Every key of mapIndex must already hold a reservation, and the new ids must be distinct, or
    /// the lookups and Add throw. Example: mapIndex {2→0} with reservations {2→5, 3→1} gives {0→5},
    /// writes skin 5 onto player 0's data and drops player 3.
    /// </summary>
    public void UpdatePlayerIds(Dictionary<int, int> mapIndex)
    {
        Dictionary<int, int> tmpDictExceptNotReal = new Dictionary<int, int>();
        var keys = mapIndex.Keys.ToArray();
        for (int i = 0; i < keys.Length; i++)
        {
            tmpDictExceptNotReal.Add(mapIndex[keys[i]], reservedSkinsIndex[keys[i]]);
            TransferSkin(mapIndex[keys[i]], reservedSkinsIndex[keys[i]]);
        }

        reservedSkinsIndex = tmpDictExceptNotReal;
    }

    public PlayerSetupData GetSkinFromIndex(int index)
    {
        return skins[index];
    }

    /// <summary>
    /// Writes the chosen skin's icon, background, texture, life sprite and palette onto the
    /// player's setup entry and stores the skin index there too.
    /// </summary>
    public PlayerSetupData TransferSkin(int playerId, int skinIndex)
    {
        var chosenSkin = skins[skinIndex];
        var newData = playersData[playerId];
        newData.Icon = chosenSkin.Icon;
        newData.IconBg = chosenSkin.IconBg;
        newData.texture = chosenSkin.texture;
        newData.LifeSprite = chosenSkin.LifeSprite;
        newData.colorPalette = chosenSkin.colorPalette;
        newData.skinIndex = skinIndex;
        return newData;
    }

    public void RemovePlayerSkin(int playerId)
    {
        reservedSkinsIndex[playerId] = -1;
    }

    /// <summary>
    /// If the returned index is used by a bot, he will switch with the new player
    /// </summary>
    public int GetNextSkinFromIndex(int playerId, int index)
    {
        bool found = false;
        do
        {
            index++;
            if (index >= skinsCount)
                index = 0;
            foreach (int id in reservedSkinsIndex.Keys)
            {
                if (reservedSkinsIndex[id] == index)
                {
                    if (!PlayerSelection.Instance.players[playerId].isBot && PlayerSelection.Instance.players[id].isBot)
                    {
                        found = true;
                        reservedSkinsIndex[playerId] = index;
                        PlayerSelection.Instance.players[id].MenuModel.SelectPreviousColor();
                        break;
                    }
                }
            }
        }
        while (reservedSkinsIndex.ContainsValue(index) && !found);

        reservedSkinsIndex[playerId] = index;

        return index;
    }

    /// <summary>
    /// If the returned index is used by a bot, he will switch with the new player
    /// </summary>
    public int GetPreviousSkinFromIndex(int playerId, int index)
    {
        bool found = false;
        do
        {
            index--;
            if (index < 0)
                index = skinsCount - 1;
            foreach (int id in reservedSkinsIndex.Keys)
            {
                if (reservedSkinsIndex[id] == index)
                {
                    if (!PlayerSelection.Instance.players[playerId].isBot && PlayerSelection.Instance.players[id].isBot)
                    {
                        found = true;
                        reservedSkinsIndex[playerId] = index;
                        PlayerSelection.Instance.players[id].MenuModel.SelectNextColor();
                        break;
                    }
                }
            }
        }
        while (reservedSkinsIndex.ContainsValue(index) && !found);

        reservedSkinsIndex[playerId] = index;

        return index;
    }

	[ContextMenu("GetUnavailableSkins")]
    public List<int> GetUnavailableSkins()
    {
        return reservedSkinsIndex.Values.ToList();
    }

	/// <summary>
	/// The random number is used as a player id key, so this expects reservations to be keyed 0 to
	/// Count-1.
	/// </summary>
	public int GetSkinFromIndex()
    {
        if (reservedSkinsIndex.Count == 0)
            return 0;

        var rn = Random.Range(0, reservedSkinsIndex.Count);
        
        return reservedSkinsIndex[rn];
    }
    
    public PlayerSetupData GetRandomPlayerData()
    {
        var rn = Random.Range(0, reservedSkinsIndex.Count);
        
        return playersData[rn];
    }

	/// <summary>
	///	Look for the first skin index that is available for the player.
	/// Reserve it.
	/// </summary>
	public int GetFirstAvailableSkinIndex(int playerId)
	{
		Initialize();
		
        for (int i = 0; i < skinsCount; i++)
        {
            if (!reservedSkinsIndex.ContainsValue(i))
            {
                reservedSkinsIndex[playerId] = i;
                
                return i;
            }
        }
        
        return 0;
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
    
    /// <summary>
    /// When a scene named "Podium" loads, this object is moved into whatever scene is active at
    /// that moment.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name.Equals("Podium"))
        {
            var instanceScene = SceneManager.GetActiveScene();
            SceneManager.MoveGameObjectToScene(gameObject, instanceScene);
        }
    }
}
