// Stand-in for PlayFab.ClientModels (PlayFab Unity SDK): the requests and results the game sends and reads.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    [Serializable]
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetUserData;
        public bool GetPlayerStatistics;
    }

    [Serializable]
    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public Dictionary<string, UserDataRecord> UserData;
        public List<StatisticValue> PlayerStatistics;
    }

    [Serializable]
    public class UserAccountInfo
    {
        public string Username;
        public UserTitleInfo TitleInfo;
        public UserPrivateAccountInfo PrivateInfo;
    }

    [Serializable]
    public class UserTitleInfo
    {
        public string DisplayName;
    }

    [Serializable]
    public class UserPrivateAccountInfo
    {
        public string Email;
    }

    [Serializable]
    public class UserDataRecord
    {
        public string Value;
    }

    [Serializable]
    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
    }

    [Serializable]
    public class LoginResult
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    [Serializable]
    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool? CreateAccount;
        public string TitleId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    [Serializable]
    public class LoginWithPlayFabRequest
    {
        public string Username;
        public string Password;
        public string TitleId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    [Serializable]
    public class LoginWithFacebookRequest
    {
        public string AccessToken;
        public bool? CreateAccount;
        public string TitleId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    [Serializable]
    public class RegisterPlayFabUserRequest
    {
        public string Username;
        public string Email;
        public string Password;
        public string DisplayName;
        public string TitleId;
    }

    [Serializable]
    public class RegisterPlayFabUserResult
    {
        public string PlayFabId;
    }

    [Serializable]
    public class AddUsernamePasswordRequest
    {
        public string Username;
        public string Email;
        public string Password;
    }

    [Serializable]
    public class AddUsernamePasswordResult
    {
        public string Username;
    }

    [Serializable]
    public class SendAccountRecoveryEmailRequest
    {
        public string Email;
        public string TitleId;
    }

    [Serializable]
    public class SendAccountRecoveryEmailResult
    {
    }

    [Serializable]
    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    [Serializable]
    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    [Serializable]
    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    [Serializable]
    public class UpdateUserDataResult
    {
    }

    /// <summary>
    /// Empty in this stub, while PlayFab's GetUserDataRequest can also name the Keys to read and
    /// the PlayFabId whose data is read.
    /// </summary>
    [Serializable]
    public class GetUserDataRequest
    {
    }

    [Serializable]
    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    [Serializable]
    public class GetPhotonAuthenticationTokenRequest
    {
        public string PhotonApplicationId;
    }

    [Serializable]
    public class GetPhotonAuthenticationTokenResult
    {
        public string PhotonCustomAuthenticationToken;
    }

    [Serializable]
    public class GetAccountInfoRequest
    {
        public string PlayFabId;
    }

    [Serializable]
    public class GetAccountInfoResult
    {
        public UserAccountInfo AccountInfo;
    }

    /// <summary>
    /// Empty in this stub, while PlayFab's request can name the statistics to return.
    /// </summary>
    [Serializable]
    public class GetPlayerStatisticsRequest
    {
    }

    [Serializable]
    public class GetPlayerStatisticsResult
    {
        public List<StatisticValue> Statistics;
    }

    [Serializable]
    public class CreateSharedGroupRequest
    {
        public string SharedGroupId;
    }

    [Serializable]
    public class CreateSharedGroupResult
    {
        public string SharedGroupId;
    }

    [Serializable]
    public class GetSharedGroupDataResult
    {
        public Dictionary<string, SharedGroupDataRecord> Data;
    }

    [Serializable]
    public class SharedGroupDataRecord
    {
        public string Value;
    }

    [Serializable]
    public class UpdateSharedGroupDataResult
    {
    }
}
