/*
 * Login page of the hub: on display it hides the main hub UI and, if the account profile is not
 * anonymous, jumps straight to the play-type page. The Facebook button chains a Facebook login, an
 * account login with its response and an import of Facebook friends, then reports the result and
 * moves on. Closing the page restores the hidden UI.
 */
using AlreNor.Libs.JSON;
using AlreNor.Manager;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.MetaGame;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Facebook;
using RSG;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Hub
{
    public class LoginPage : AbstractPage
    {
        [Space]
        [SerializeField] private GameObject MainBack;
        [SerializeField] private GameObject ProfileIcon;
        [SerializeField] private GameObject ProfileBack;
        [SerializeField] private GameObject Footer;

        public override string Name
        {
            get
            {
                return "Login";
            }
        }

        protected override void AfterInit()
        {
            // Runs once from Init, before the page is first displayed.
            FbWraper.Init();
        }

        public override void OnDisplay()
        {
            SetActiveAllUi(false);
            Account.GetProfile().ThenInMainThread(myself =>
            {
                if (!myself.IsAnonymous)
                    pageController.SwitchPage((int)HubEnum.Pages.PLAY_TYPE);
            });

        }

        public void FacebookLogin()
        {
            AnalyticsCenter.SendEvent("HUB_LOGIN_BEGIN", new Dictionary<string, object> { { "TYPE", "Facebook" } });
            Loader.SetActive(true);
            // A rejection at any of the three steps skips the remaining ones and lands in Catch,
            // which sends a failure event and hides the loader; the page stays on login.
            FbWraper.Instance.LogIn().Then(response =>
            {
                return Account.LoginWithFacebook(response);
            }).Then(res =>
            {
                return Friendship.ImportAllFacebookFriends();
            }).Then(response =>
            {
                AnalyticsCenter.SendEvent("HUB_LOGIN_END", new Dictionary<string, object> { { "TYPE", "Facebook" }, { "RESULT", "Success" } });
                Loader.SetActive(false);
                pageController.SwitchPage((int)HubEnum.Pages.PLAY_TYPE);
            }).Catch(err =>
            {
                AnalyticsCenter.SendEvent("HUB_LOGIN_END", new Dictionary<string, object> { { "TYPE", "Facebook" }, { "RESULT", "Failure" } });
                Debug.LogError(err);
                Loader.SetActive(false);

            });
        }

        public override void OnClose()
        {
            SetActiveAllUi(true);

        }

        private void SetActiveAllUi(bool value)
        {

            this.MainBack.SetActive(value);
            this.ProfileIcon.SetActive(value);
            // ProfileBack is set opposite to the others, so it shows only while the login page
            // hides the main UI.
            this.ProfileBack.SetActive(!value);

            this.Footer.SetActive(value);
        }
    }

   
}
