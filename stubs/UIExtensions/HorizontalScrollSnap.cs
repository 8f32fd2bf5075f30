// Stand-in for the Unity UI Extensions plug-in (UnityEngine.UI.Extensions): a paged scroll view that keeps its current page.
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public Transform _screensContainer;
        public int CurrentPage;
        public void GoToScreen(int screenIndex) => CurrentPage = screenIndex;
    }
}
