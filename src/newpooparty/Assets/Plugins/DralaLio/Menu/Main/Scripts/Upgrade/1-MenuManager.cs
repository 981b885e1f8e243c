using Client;

using DG.Tweening;

using MelreTra.MenuSystem;

using I2.Loc;

using Michsky.MUIP;

using NaughtyAttributes;

using PolyAndCode.UI;

using Rewired;

using TextureBuilder;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using MoreMountains.Tools;

using Utils;


namespace DralaLio.UI
{
	public enum MenuScreen
	{
		Intro,
		MainMenu,
		PlayerSelection,
		ModeSelection,
		Credits,
		Options,
		ModeSettings,
		DifficultySettings,
	}
}
