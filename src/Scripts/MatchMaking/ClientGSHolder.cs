/// <summary>
/// Singleton component holding a single ClientGS reference field.
/// </summary>
public class ClientGSHolder : SingletonMB<ClientGSHolder>
{
    public ClientGS clientGS;
}
