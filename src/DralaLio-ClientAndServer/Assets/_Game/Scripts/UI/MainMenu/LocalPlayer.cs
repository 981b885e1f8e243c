/// <summary>
/// Sends a local player's trigger presses to the ClientGS singleton and animates the matching arrow
/// on its join-screen model. The owner must call Update every frame. Input is ignored until
/// SetInput supplies a source. ClientGS is fetched again if it was null at construction. MenuModel
/// must be set before any trigger press, because the arrows are reached through it.
/// </summary>
public class LocalPlayer : IPlayerMenu {

    #region Fields

    public IPlayerInputMenu Input;
    private ClientGS clientGS;

    #endregion

    #region Properties

    public int PlayerId { get; set; }
    public string Name { get; set; }

    public JoinScreenPlayer MenuModel { get; set; }

    #endregion

    #region Constructor

    public LocalPlayer() {
        clientGS = SingletonMB<ClientGS>.Instance;
    }

    #endregion

    #region Methods

    public void SetInput(PlayerInputMenu input) {
        Input = input;
    }
    
    public void SetMenuModel(JoinScreenPlayer menuModel) {
        MenuModel = menuModel;
    }

    public void Update() {
        HandleInput();
    }

    private void HandleInput() {
        if (Input == null) {
            return;
        }

        bool right = Input.GetRightTrigger();
        bool left = Input.GetLeftTrigger();

        if (!(right || left)) {
            return;
        }

        if (clientGS == null) {
            clientGS = SingletonMB<ClientGS>.Instance;
        }

        clientGS.SendMenuInputs(left, right, false);
        if (left) {
            MenuModel.leftArrow.Animate();
        }

        if (right) {
            MenuModel.rightArrow.Animate();
        }
    }

    #endregion
}
