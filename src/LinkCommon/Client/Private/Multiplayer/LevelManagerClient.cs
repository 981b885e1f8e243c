/// <summary>
/// Empty singleton component; SingletonMB only registers its instance on Awake.
/// </summary>
public class LevelManagerClient : SingletonMB<LevelManagerClient>
{
}
