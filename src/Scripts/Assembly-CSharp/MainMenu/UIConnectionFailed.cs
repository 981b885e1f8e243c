/*
 * While this panel is active, each frame the A button starts the online section again and the B
 * button leaves it, returning to the main menu.
 */
using UnityEngine;

public class UIConnectionFailed : MonoBehaviour
{
	private MenuInputManager input;

	private UIOnlineManager onlineManager;

	/// <summary>
	/// References are cached in Start, which Unity runs before this component's first Update.
	/// </summary>
	private void Start()
	{
		input = SingletonMB<MenuInputManager>.Instance;
		onlineManager = SingletonMB<UIOnlineManager>.Instance;
	}

	private void Update()
	{
		if (input.ButtonADown())
		{
			onlineManager.EnterOnlineSection();
		}
		if (input.ButtonBDown())
		{
			onlineManager.ExitOnlineSection();
		}
	}
}
