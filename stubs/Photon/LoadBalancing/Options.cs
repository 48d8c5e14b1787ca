// Stands in for the option and helper classes of Photon's LoadBalancing API 4.1 (RoomOptions, RaiseEventOptions, WebFlags, AuthenticationValues, WebRpcResponse, TypedLobby).
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class RoomOptions
    {
        public bool IsVisible = true;
        public bool IsOpen = true;
        public byte MaxPlayers;
        public int PlayerTtl;
        public int EmptyRoomTtl;
        public bool CheckUserOnJoin;
        public bool PublishUserId;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby = new string[0];
    }

    public class RaiseEventOptions
    {
        // One shared instance, as in the SDK: callers that change it change it for everyone.
        public static readonly RaiseEventOptions Default = new RaiseEventOptions();

        public ReceiverGroup Receivers;
        public WebFlags Flags;
    }

    public class WebFlags
    {
        public byte WebhookFlags;

        public WebFlags(byte webhookFlags)
        {
            WebhookFlags = webhookFlags;
        }
    }

    public class TypedLobby
    {
    }

    public class AuthenticationValues
    {
        public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
        public string AuthGetParameters;
        public string UserId;

        public AuthenticationValues()
        {
        }

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }

        public virtual void AddAuthParameter(string key, string value)
        {
            string ampersand = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
            AuthGetParameters = string.Format("{0}{1}{2}={3}", AuthGetParameters, ampersand, Uri.EscapeDataString(key), Uri.EscapeDataString(value ?? ""));
        }
    }

    public class WebRpcResponse
    {
        public string Name { get; private set; }
        public int ReturnCode { get; private set; }
        public string DebugMessage { get; private set; }
        public Dictionary<string, object> Parameters { get; private set; }

        public WebRpcResponse(OperationResponse response)
        {
            Name = response[ParameterCode.UriPath] as string;
            object code = response[ParameterCode.WebRpcReturnCode];
            ReturnCode = code != null ? (byte)code : -1;
            Parameters = response[ParameterCode.WebRpcParameters] as Dictionary<string, object>;
            DebugMessage = response[ParameterCode.WebRpcReturnMessage] as string;
        }
    }
}
