/// <summary>
/// Holds the id, name and join-screen model of a non-local menu player, and hides the model's
/// arrows when it is assigned.
/// </summary>
public class RemotePlayer : IPlayerMenu{
    #region Properties

    public int PlayerId { get; set; }
    public string Name { get; set; }

    public JoinScreenPlayer MenuModel { get; set; }

    public void SetMenuModel(JoinScreenPlayer menuModel) {
        MenuModel = menuModel;
        MenuModel.ShowArrows(false);
    }
    #endregion

}
