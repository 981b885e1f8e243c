/*
 * ScriptableObject data for player skins, holding icons, a life sprite, a texture, UI colours and
 * a skin index, plus a general asset listing every skin and a four-slot array of player setups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerColorPalette
{
    public Color joinscreenBGColor;
    public Color mainUiColor;
}

public class PlayerSetupData : ScriptableObject
{
    public Sprite Icon;
    public Sprite IconBg;
    public Sprite LifeSprite;
    public Texture texture;
    public PlayerColorPalette colorPalette;
    public int skinIndex;
}

public class GameGeneralData : ScriptableObject
{
    public List<PlayerSetupData> skins = new List<PlayerSetupData>();
    public PlayerSetupData[] playerSetupDatas = new PlayerSetupData[4];
}
