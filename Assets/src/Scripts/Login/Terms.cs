/*
 * Builds web view settings for two flows that report back through messages from the page:
 * accepting the terms and identity authentication. Each GetData returns a WebViewData with a title
 * layout, a localized title, the page URL and a ReceivedMessage handler. The handler ignores
 * messages on other paths, reads a numeric result argument that defaults to 0 when absent, and
 * calls one of the supplied success or fail callbacks. Authentication also reads account details
 * from the message arguments and shows a modal error alert before calling the fail callback.
 */
using Assets.Scripts.Util;
using System;
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.Scripts.Login
{
    public static class Terms
    {
        /// <summary>
        /// The terms page URL comes from the client config; successAction runs only when the page
        /// reports result 1.
        /// </summary>
        public static UIPopupWebView.WebViewData GetData(Action successAction, Action failAction)
        {
            UIPopupWebView.WebViewData newData = new UIPopupWebView.WebViewData
            {
                Layout = UIPopupWebView.WebViewData.LayoutType.Title,
                Title = "TitleTerms".FromStringTable(),
                SendUrl = ManageObjectFacade.ClientConfigModel.TermsUrl,
                ReceivedMessage = uniWeb =>
                {
                    // Messages with any other path are ignored, and neither callback runs.
                    if (uniWeb.Message.path == "terms")
                    {
                        int result = 0;
                        if (uniWeb.Message.args.ContainsKey("result"))
                        {
                            // Convert.ToInt32 throws on non-numeric text. A missing result key
                            // leaves 0, which counts as failure.
                            result = Convert.ToInt32(uniWeb.Message.args["result"]);
                        }

                        Debug.Log("terms Result : " + result);

                        foreach (var arg in uniWeb.Message.args)
                        {
                            Debug.Log(arg.Key + " = " + arg.Value);
                        }

                        Debug.Log("================================");

                        // E.g. result=1 calls successAction, while result=0 or result=2 calls
                        // failAction.
                        if (result == 1)
                        {
                            successAction();
                        }
                        else
                        {
                            failAction();
                        }
                    }
                }
            };

            return newData;
        }

    }

    public static class Authentication
    {
        /// <summary>
        /// Only Signup is treated differently below; CertificationExtension and FindAccount take
        /// the same paths.
        /// </summary>
        public enum AuthenticationType
        {
            Signup,
            CertificationExtension,
            FindAccount
        }

        /// <summary>
        /// Carries details parsed from the page, and which fields are filled depends on the result.
        /// Signup success sets Di, RealName and Birthdate, and an existing account outside Signup
        /// sets Di, NickName and CreateAt. The remaining fields stay null.
        /// </summary>
        public struct AuthenticationData
        {
            public string Di;
            public string RealName;
            public string NickName;
            public string Birthdate;
            public string CreateAt;

        }

        /// <summary>
        /// The brand is appended to AuthenticationUrl as the query argument brandType, formatted by
        /// its enum member name.
        /// </summary>
        public static UIPopupWebView.WebViewData GetData(AuthenticationType type, PrefabsSource.LoginBrandType brandType, Action<AuthenticationData> successAction, Action failAction)
        {
            var newData = new UIPopupWebView.WebViewData
            {
                Layout = UIPopupWebView.WebViewData.LayoutType.Title,
                Title = "TitleAuthentication".FromStringTable(),
                SendUrl = string.Format("{0}?brandType={1}", NonMonoInstance<ServiceProvider>.Instance.AuthenticationUrl, brandType),
                ReceivedMessage = uniWeb =>
                {
                    if (uniWeb.Message.path == "authentication")
                    {
                        int result = 0;
                        if (uniWeb.Message.args.ContainsKey("result"))
                        {
                            result = Convert.ToInt32(uniWeb.Message.args["result"]);
                        }
                        // di defaults to an empty string when the page omits it, and is passed
                        // through in both success cases.
                        string di = string.Empty;
                        if (uniWeb.Message.args.ContainsKey("di"))
                        {
                            di = uniWeb.Message.args["di"];
                        }

                        // Any integer is cast to the result code, so a value outside the listed
                        // cases falls to default and is handled as a failure.
                        var resultCode = (Platform.AuthenticationResultCode)result;
                        string message;
                        object[] replace = {};
                        switch (resultCode)
                        {
                            case Platform.AuthenticationResultCode.Success:

                                // For Signup, success returns the identity data and exits before
                                // the alert and failAction run.
                                if (type == AuthenticationType.Signup)
                                {
                                    string realName = string.Empty;
                                    if (uniWeb.Message.args.ContainsKey("name"))
                                    {
                                        realName = uniWeb.Message.args["name"];
                                    }

                                    string birthdate = string.Empty;
                                    if (uniWeb.Message.args.ContainsKey("birthdate"))
                                    {
                                        birthdate = uniWeb.Message.args["birthdate"];
                                    }

                                    successAction(new AuthenticationData
                                    {
                                        Di = di,
                                        RealName = realName,
                                        Birthdate = birthdate
                                    });
                                    return;
                                }

                                // Other flows that receive Success show AccountNotExist and then
                                // call failAction.
                                message = "AccountNotExist";
                                break;
                            case Platform.AuthenticationResultCode.AccounAlreadyExist:

                                string account = string.Empty;
                                string createAt = string.Empty;
                                if (uniWeb.Message.args.ContainsKey("username"))
                                {
                                    account = uniWeb.Message.args["username"];
                                }
                                if (uniWeb.Message.args.ContainsKey("createdAt"))
                                {
                                    createAt = uniWeb.Message.args["createdAt"];
                                }

                                // Outside Signup, an existing account goes to successAction with
                                // its username as NickName and its creation time as CreateAt.
                                if (type != AuthenticationType.Signup)
                                {
                                    successAction(new AuthenticationData
                                    {
                                        Di = di,
                                        NickName = account,
                                        CreateAt = createAt
                                    });
                                    return;
                                }

                                // The detailed message is used only when both username and
                                // createdAt are present. DateTime.Parse throws on createdAt text
                                // it cannot parse.
                                if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(createAt))
                                {
                                    Debug.Log("username : " + account + ", createdAt : " + createAt);
                                    message = "AccounAlreadyExistWithAccount";
                                    replace = new object[]{ account, DateTime.Parse(createAt).GetDateCultureTimeString() };
                                }
                                else
                                {
                                    message = "AccounAlreadyExist";
                                }
                                break;
                            case Platform.AuthenticationResultCode.UnderageError:
                                message = "AuthenticationFailUnderage";
                                break;
                            case Platform.AuthenticationResultCode.Fail:
                            case Platform.AuthenticationResultCode.EncryptionErrors:
                            case Platform.AuthenticationResultCode.SitePasswordError:
                            case Platform.AuthenticationResultCode.InputDataError:
                            case Platform.AuthenticationResultCode.DecodingError:
                            // default makes every unlisted code show the generic
                            // AuthenticationFail message.
                            default:
                                message = "AuthenticationFail";
                                break;
                        }
                        // Every case that reaches here sets message, so the modal alert is shown
                        // before failAction runs. replace stays empty except for the detailed
                        // already-exist message.
                        if (!string.IsNullOrEmpty(message))
                        {
                            PrefabsSource.SystemAlert.SetMessage("Error", message, replace, PrefabsSource.ButtonType.Ok).SetDialog(PrefabsSource.DialogType.Modal, true);
                        }
                        failAction();
                    }
                }
            };

            return newData;
        }
    }
}
