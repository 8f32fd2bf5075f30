/*
 * Runs the hub's page switching: once the SDK initialises it initialises every page, then shows
 * one page at a time by index and lights the matching tab button. The index is static, so it is
 * shared by all instances and outlives this object. A counter of visits to pages 2 and 3 lets
 * Close step back to page 0 before closing the hub.
 */
using AlreNor.Manager;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Template;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using AlreNor.Services.MetaGame;
using AlreNor.Libs.JSON;
using RSG;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.DevTools.Language;

namespace AlreNor.Hub
{
    public class HubPageController : MonoBehaviour
    {
        [SerializeField] SceneController Controller;

        public static int IndexPage;

        [SerializeField] private List<AbstractPage> pages;
        [SerializeField] private List<HUBButton> buttons;
        [SerializeField] private GameObject Loader;

        private int stack = 0;

        void Start()
        {
            AnalyticsCenter.SendEvent("HUB_OPEN");
            Loader.SetActive(true);
            LocalizedTranslate.Init();
            SDK.Init().Then(res =>
            {
                // The promise may resolve after this object was destroyed; Unity's overloaded bool
                // test stops the page setup then.
                if (!this)
                    return;
                for (int i = 0; i < pages.Count; i++)
                {
                    pages[i].Init(this);
                }
                if (IndexPage != (int)HubEnum.Pages.LOGIN)
                    SwitchPage(0);
                else
                    UpdateHUB();


            });
        }

        private void UpdateHUB()
        {
            UpdatePage();
            UpdateButtons();
        }

        public void SwitchPage(int i)
        {
            // Asking for the page already shown does nothing, including sending no analytics
            // event.
            if (IndexPage != i)
            {
                IndexPage = i;
                if (i == 2 || i == 3)
                    stack++;
                UpdateHUB();
            }

        }
        void UpdateButtons()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].SetValue(i == IndexPage);
            }
        }

        void UpdatePage()
        {
            for (int i = 0; i < pages.Count; i++)
            {
                if (i == IndexPage)
                {
                    // OnDisplay runs before the page is activated, while a page being hidden is
                    // deactivated before its OnClose.
                    pages[i].OnDisplay();
                    pages[i].gameObject.SetActive(true);
                    AnalyticsCenter.SendEvent("HUB_SHOWPAGE", new Dictionary<string, object> { { "PAGE_NAME", pages[i].Name } });
                }
                else if (pages[i].gameObject.activeInHierarchy)
                {
                    pages[i].gameObject.SetActive(false);
                    pages[i].OnClose();
                }

            }
        }

        public void Close()
        {
            // With pages 2 then 3 opened the counter is 2: the first Close leaves it at 1 on page
            // 0, the second at 0, and only the third closes the hub.
            if (stack >= 1)
            {
                stack--;
                SwitchPage(0);
                return;
            }
            if (Controller == null)
                return;
            AnalyticsCenter.SendEvent("HUB_CLOSE");
            Controller.Close();
        }
    }
}
