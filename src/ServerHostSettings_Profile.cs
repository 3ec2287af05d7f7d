/// <summary>
/// Serializable host settings: server name, password, three message lines, connection limit and
/// port.
/// </summary>
[System.Serializable]
public class ServerHostSettings_Profile
{
    public string _serverName;
    public string _serverPassword;
    public string _motd_1;
    public string _motd_2;
    public string _motd_3;
    public int _maxAllowedConnections;
    public int _serverPort;
}
