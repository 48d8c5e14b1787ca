// Stand-in for PlayFab.PlayFabError and PlayFab.PlayFabErrorCode (PlayFab Unity SDK; codes as PlayFab numbers them).
using System.Collections.Generic;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        Success = 0,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        InvalidUsernameOrPassword = 1003,
        EmailAddressNotAvailable = 1006,
        UsernameNotAvailable = 1009,
        InvalidFacebookToken = 1013,
        NameNotAvailable = 1058,
        NotAuthenticated = 1074,
        InvalidSharedGroupId = 1088
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
    }
}
