/*
 * Applies a PlayerSetupData to a body renderer: its texture as the main texture and its palette's
 * join-screen background colour as the material colour.
 */
using UnityEngine;

namespace DralaLio.PlayerComponents
{
    public class PlayerSkin : MonoBehaviour
    {
        public Renderer bodyRenderer;
        public PlayerSetupData skinData;

        public void UpdateSkinWithGivenData(PlayerSetupData data)
        {
            skinData = data;
            bodyRenderer.material.SetTexture("_MainTex", data.texture);
            bodyRenderer.material.SetColor("_Color", data.colorPalette.joinscreenBGColor);
        }
    }
}
