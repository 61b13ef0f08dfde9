// Stand-in for Unity's UNET (UnityEngine.Networking) inside one process: a host runs in this process, a client
// connects to it only when its address names this machine, and Command and ClientRpc calls run their body at once.
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
    public struct NetworkPlayer
    {
        public string ipAddress => NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address)
            .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))?.ToString() ?? IPAddress.Loopback.ToString();
    }

    public static class Network
    {
        public static NetworkPlayer player => new NetworkPlayer();
    }
}

namespace UnityEngine.Networking
{
    public class CommandAttribute : System.Attribute { }
    public class ClientRpcAttribute : System.Attribute { }

    public class NetworkConnection { }

    public class ConnectionConfig
    {
        public ushort PacketSize = 1500;
    }

    public class NetworkClient
    {
        public bool isConnected { get; internal set; }
    }

    public class NetworkManager : MonoBehaviour
    {
        internal static NetworkManager host;
        public string networkAddress = "localhost";
        public NetworkClient client;
        public ConnectionConfig connectionConfig = new ConnectionConfig();

        public NetworkClient StartHost()
        {
            host = this;
            OnStartServer();
            client = new NetworkClient { isConnected = true };
            OnServerConnect(new NetworkConnection());
            OnClientConnect(new NetworkConnection());
            return client;
        }

        public NetworkClient StartClient()
        {
            client = new NetworkClient();
            bool local = networkAddress == "localhost" || IPAddress.TryParse(networkAddress, out IPAddress ip) && (IPAddress.IsLoopback(ip) || networkAddress == Network.player.ipAddress);
            if (host && local)
            {
                client.isConnected = true;
                host.OnServerConnect(new NetworkConnection());
                OnClientConnect(new NetworkConnection());
            }
            return client;
        }

        public void StopClient() => client = null;

        /// <summary>
        /// Only drops the references; UNET's StopHost also stops the server and calls its stop
        /// hooks, which nothing does here.
        /// </summary>
        public void StopHost()
        {
            if (host == this) host = null;
            StopClient();
        }

        public virtual void OnStartServer() { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnClientConnect(NetworkConnection conn) { }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>
        /// True on every NetworkBehaviour while any host exists in the process, whereas UNET
        /// answers per object whether it is active on a server.
        /// </summary>
        public bool isServer => NetworkManager.host;
        public bool isLocalPlayer;
    }

    public class NetworkTransform : NetworkBehaviour
    {
        public Vector3 targetSyncPosition;
        public float lastSyncTime;
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo { }
}
