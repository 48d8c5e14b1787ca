// Stands in for RoomInfo, Room and Player of Photon's LoadBalancing API 4.1: the cached state of rooms and actors.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class RoomInfo
    {
        protected bool isOpen = true;
        protected bool isVisible = true;
        protected byte maxPlayers;
        protected int playerCount;
        internal bool removedFromList;

        public string Name { get; private set; }
        public Hashtable CustomProperties { get; private set; }
        public virtual int PlayerCount { get { return playerCount; } }
        public byte MaxPlayers { get { return maxPlayers; } }
        public bool IsOpen { get { return isOpen; } }
        public bool IsVisible { get { return isVisible; } }

        protected internal RoomInfo(string roomName, Hashtable properties)
        {
            Name = roomName;
            CustomProperties = new Hashtable();
            InternalCacheProperties(properties);
        }

        protected internal virtual void InternalCacheProperties(Hashtable properties)
        {
            if (properties == null || properties.Count == 0) return;
            if (properties.ContainsKey(GamePropertyKey.Removed))
            {
                removedFromList = (bool)properties[GamePropertyKey.Removed];
                if (removedFromList) return;
            }
            if (properties.ContainsKey(GamePropertyKey.MaxPlayers)) maxPlayers = (byte)properties[GamePropertyKey.MaxPlayers];
            if (properties.ContainsKey(GamePropertyKey.IsOpen)) isOpen = (bool)properties[GamePropertyKey.IsOpen];
            if (properties.ContainsKey(GamePropertyKey.IsVisible)) isVisible = (bool)properties[GamePropertyKey.IsVisible];
            if (properties.ContainsKey(GamePropertyKey.PlayerCount)) playerCount = (byte)properties[GamePropertyKey.PlayerCount];
            CustomProperties.MergeStringKeys(properties);
            CustomProperties.StripKeysWithNullValues();
        }

        public override string ToString()
        {
            return string.Format("Room: '{0}' {1},{2} {3}/{4} players.", Name, isVisible ? "visible" : "hidden", isOpen ? "open" : "closed", PlayerCount, maxPlayers);
        }
    }

    public class Room : RoomInfo
    {
        internal int MasterClientId;

        public LoadBalancingClient LoadBalancingClient { get; private set; }
        public Dictionary<int, Player> Players { get; private set; }

        public override int PlayerCount { get { return Players.Count; } }

        public new bool IsOpen
        {
            get { return isOpen; }
            set
            {
                if (value != isOpen) LoadBalancingClient.OpSetPropertiesOfRoom(new Hashtable { { GamePropertyKey.IsOpen, value } });
                isOpen = value;
            }
        }

        public new bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (value != isVisible) LoadBalancingClient.OpSetPropertiesOfRoom(new Hashtable { { GamePropertyKey.IsVisible, value } });
                isVisible = value;
            }
        }

        protected internal Room(string roomName, LoadBalancingClient client) : base(roomName, null)
        {
            LoadBalancingClient = client;
            Players = new Dictionary<int, Player>();
        }

        public void SetPropertiesListedInLobby(string[] propsListedInLobby)
        {
            Hashtable properties = new Hashtable();
            properties[GamePropertyKey.PropsListedInLobby] = propsListedInLobby;
            LoadBalancingClient.OpSetPropertiesOfRoom(properties);
        }

        protected internal override void InternalCacheProperties(Hashtable properties)
        {
            base.InternalCacheProperties(properties);
            if (properties == null) return;
            if (properties.ContainsKey(GamePropertyKey.MasterClientId)) MasterClientId = (int)properties[GamePropertyKey.MasterClientId];
        }

        internal void StorePlayer(Player player)
        {
            Players[player.ID] = player;
            player.RoomReference = this;
        }
    }

    public class Player
    {
        private string nickName = string.Empty;

        public int ID { get; private set; }
        public readonly bool IsLocal;
        public bool IsInactive { get; set; }
        public Hashtable CustomProperties { get; internal set; }
        protected internal Room RoomReference { get; set; }

        public bool IsMasterClient
        {
            get { return RoomReference != null && RoomReference.MasterClientId == ID; }
        }

        public string NickName
        {
            get { return nickName; }
            set
            {
                if (nickName == value) return;
                nickName = value;
                // The local player's name goes to the room when it is in one.
                if (IsLocal && RoomReference != null && RoomReference.LoadBalancingClient.CurrentRoom == RoomReference)
                {
                    Hashtable properties = new Hashtable();
                    properties[ActorProperties.PlayerName] = value;
                    RoomReference.LoadBalancingClient.OpSetPropertiesOfActor(ID, properties);
                }
            }
        }

        protected internal Player(string nickName, int actorID, bool isLocal, Hashtable properties)
        {
            IsLocal = isLocal;
            ID = actorID;
            this.nickName = nickName ?? string.Empty;
            CustomProperties = new Hashtable();
            InternalCacheProperties(properties);
        }

        internal void ChangeLocalID(int newID)
        {
            ID = newID;
        }

        protected internal virtual void InternalCacheProperties(Hashtable properties)
        {
            if (properties == null || properties.Count == 0) return;
            if (properties.ContainsKey(ActorProperties.PlayerName)) nickName = (string)properties[ActorProperties.PlayerName] ?? string.Empty;
            if (properties.ContainsKey(ActorProperties.IsInactive)) IsInactive = (bool)properties[ActorProperties.IsInactive];
            CustomProperties.MergeStringKeys(properties);
            CustomProperties.StripKeysWithNullValues();
        }

        public override string ToString()
        {
            return "#" + ID + " '" + NickName + "'";
        }
    }
}
