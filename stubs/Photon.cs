// Stand-in for Photon (PUN and Realtime): the current room, its custom properties and the master client flag.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object> { }
}

namespace Photon.Realtime
{
    using ExitGames.Client.Photon;

    public class Room
    {
        public Hashtable CustomProperties { get; } = new Hashtable();

        // Merges the given properties into the room's
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null, object webFlags = null)
        {
            foreach (KeyValuePair<object, object> p in propertiesToSet) CustomProperties[p.Key] = p.Value;
            return true;
        }
    }
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static Photon.Realtime.Room CurrentRoom;
        public static bool IsMasterClient;
    }
}
