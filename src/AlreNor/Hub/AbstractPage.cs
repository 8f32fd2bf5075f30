/*
 * Base for hub pages: the controller calls Init once, which stores the controller and then runs
 * the AfterInit hook, while OnDisplay and OnClose are called as pages are shown and hidden.
 */
using AlreNor.Services.DevTools.Request;
using RSG;
using UnityEngine;
using UnityEngine.Events;

namespace AlreNor.Hub
{
    public abstract class AbstractPage : MonoBehaviour
    {
        protected HubPageController pageController;
        [SerializeField] protected GameObject Loader; 
        public void Init(HubPageController controller)
        {
            this.pageController = controller;
            AfterInit();
        }

        protected virtual void AfterInit()
        {

        }

        public abstract string Name { get; }
        public virtual void OnDisplay() { }
        public virtual void OnClose() { }

    }
}
