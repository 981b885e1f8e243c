/*
 * Builds a player's look from body, arm and leg textures picked by index from lists set in the
 * inspector. It writes them, with the player's main texture, into a renderer's material.
 * Initialize stores the renderer and data, picks index 0 of each list and applies the result. A
 * later SetPartsReferences call changes only the stored picks until ApplyTextureToRenderer runs
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DralaLio.PlayerComponents
{
    [Serializable]
    public class SkinPartsLibrary
    {
        public List<Texture> Body = new List<Texture>();
        public List<Texture> Arms = new List<Texture>();
        public List<Texture> Legs = new List<Texture>();
    }

    public class TextureBuilder : MonoBehaviour
    {
        public SkinPartsLibrary partsLibrary = new SkinPartsLibrary();

        private Renderer targetRenderer;
        private PlayerSetupData playerData;
        private Texture body;
        private Texture arms;
        private Texture legs;

        public void Initialize(Renderer renderer, PlayerSetupData data)
        {
            targetRenderer = renderer;
            playerData = data;
            // Each list needs at least one entry, or the index lookup throws.
            SetPartsReferences(0, 0, 0);
            ApplyTextureToRenderer();
        }

        public void SetPartsReferences(int bodyIndex, int armsIndex, int legsIndex)
        {
            // Indexes must lie within each list's range; they are not clamped.
            body = partsLibrary.Body[bodyIndex];
            arms = partsLibrary.Arms[armsIndex];
            legs = partsLibrary.Legs[legsIndex];
        }

        public void ApplyTextureToRenderer()
        {
            // Needs Initialize first, because it sets the renderer and player data used here.
            targetRenderer.material.SetTexture("_Body", body);
            targetRenderer.material.SetTexture("_Arms", arms);
            targetRenderer.material.SetTexture("_Legs", legs);
            targetRenderer.material.SetTexture("_MainTex", playerData.texture);
        }
    }
}
