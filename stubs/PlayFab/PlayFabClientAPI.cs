// Stand-in for PlayFab.PlayFabClientAPI (PlayFab Unity SDK): each call is served by the local account store
// (AccountStore.cs) and answered through its callbacks on the next frame, on the main thread, as the SDK does.
using System;
using PlayFab.ClientModels;
using PlayFab.Internal;
using StandIns;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/LoginWithCustomID", data => AccountStore.LoginWithCustomID(data, request), resultCallback, errorCallback);
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/LoginWithPlayFab", data => AccountStore.LoginWithPlayFab(data, request), resultCallback, errorCallback);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/LoginWithFacebook", data => AccountStore.LoginWithFacebook(data, request), resultCallback, errorCallback);
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/RegisterPlayFabUser", data => AccountStore.RegisterPlayFabUser(data, request), resultCallback, errorCallback);
        }

        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/AddUsernamePassword", data => AccountStore.AddUsernamePassword(data, request), resultCallback, errorCallback);
        }

        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/SendAccountRecoveryEmail", data => AccountStore.SendAccountRecoveryEmail(data, request), resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/UpdateUserTitleDisplayName", data => AccountStore.UpdateUserTitleDisplayName(data, request), resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/UpdateUserData", data => AccountStore.UpdateUserData(data, request), resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/GetUserData", data => AccountStore.GetUserData(data, request), resultCallback, errorCallback);
        }

        public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/GetPhotonAuthenticationToken", data => AccountStore.GetPhotonAuthenticationToken(data, request), resultCallback, errorCallback);
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/GetAccountInfo", data => AccountStore.GetAccountInfo(data, request), resultCallback, errorCallback);
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/GetPlayerStatistics", data => AccountStore.GetPlayerStatistics(data, request), resultCallback, errorCallback);
        }

        public static void CreateSharedGroup(CreateSharedGroupRequest request, Action<CreateSharedGroupResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Answer("/Client/CreateSharedGroup", data => AccountStore.CreateSharedGroup(data, request), resultCallback, errorCallback);
        }

        private static void Answer<TResult>(string endpoint, Func<StoreData, TResult> serve, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            TResult result = default(TResult);
            PlayFabError error = null;
            try
            {
                result = AccountStore.Serve(serve);
            }
            catch (Refusal refusal)
            {
                bool unauthorized = refusal.Code == PlayFabErrorCode.NotAuthenticated;
                error = new PlayFabError
                {
                    ApiEndpoint = endpoint,
                    HttpCode = unauthorized ? 401 : 400,
                    HttpStatus = unauthorized ? "Unauthorized" : "BadRequest",
                    Error = refusal.Code,
                    ErrorMessage = refusal.Message,
                    ErrorDetails = refusal.Details
                };
            }
            NextFrame.Post(() =>
            {
                if (error == null)
                {
                    if (resultCallback != null)
                    {
                        resultCallback(result);
                    }
                }
                else if (errorCallback != null)
                {
                    errorCallback(error);
                }
            });
        }
    }
}
