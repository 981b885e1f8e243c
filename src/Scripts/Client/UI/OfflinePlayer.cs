/*
 * Stands for a local player or bot in the menu and ties an input source to a JoinScreenPlayer
 * model. Update forwards input to that model, the ready flag is kept on both objects, and
 * GetPlayerMatchInfo builds this player's entry for the match.
 */
using DralaLio.UI;
using UnityEngine;

public class OfflinePlayer : IPlayerMenu
{
    public int PlayerId { get; set; }
    public string Name { get; set; }
    public JoinScreenPlayer MenuModel { get; set; }
    public int InputIndex { get; set; }
    public bool ready;

    public bool isBot;
    public bool isReplacementBot;
    public IPlayerInputMenu Input;


    public void SetInput(PlayerInputMenu input)
    {
        this.Input = input;
    }

    public void SetMenuModel(JoinScreenPlayer menuModel)
    {
        // Links both ways so the model can reach this player.
        menuModel.offlinePlayer = this;
        this.MenuModel = menuModel;
    }

    public void SetReady(bool val)
    {
        ready = val;

        MenuModel.ready = val;

        if (ready)
        {
            MenuModel.ShowReadyText();
        }
        else
        {
            MenuModel.HideReadyText();
        }
    }

    public void ReadyDisable()
    {
        // Bots are never unreadied here.
        if (isBot)
            return;

        MenuModel.Unready();
    }

    public void ToggleReady()
    {
        // The arrows are hidden when readying and when unreadying alike.
        MenuModel.ShowArrows(false);
        this.SetReady(!ready);
       
    }

    public void Update()
    {
        HandleInput();
    }

    void HandleInput()
    {
        // A player still lacking an input or a model does nothing.
        if (Input == null || MenuModel == null)
            return;
        MenuModel.UpdateInput(Input);
    }

    public PlayerMatchInfo GetPlayerMatchInfo()
    {
        // Without a model no skin was picked, so the first free skin for this ID is taken and
        // transferred to the bot.
        if (MenuModel == null)
        {
            //local bot case
            int sId = InputManagerHolder.Instance.GetFirstAvailableSkinIndex(PlayerId);
            InputManagerHolder.Instance.TransferSkin(PlayerId, sId);
            // Names are one-based: PlayerId 0 becomes "Player1", and the ID is narrowed to a byte.
            return new PlayerMatchInfo
            {
                PlayerId =(byte) PlayerId,
                Name = "Player" + (PlayerId + 1),
                SkinId = sId,
                isBot = isBot,
                InputId = InputIndex,
                isReplacementBot = isReplacementBot,
            };
        }
        else
        {
            return new PlayerMatchInfo
            {
                PlayerId = (byte)PlayerId,
                Name = "Player" + (PlayerId + 1),
                SkinId = MenuModel.SkinId,
                isBot = isBot,
                InputId = InputIndex,
                isReplacementBot = isReplacementBot,
            };
        }

    }
}
