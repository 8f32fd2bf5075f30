using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.HubApps
{
    // One app of the list: its name, and a click opens its store page.
    public class AppLineBehaviour : MonoBehaviour
    {
        [SerializeField] private Text _name;

        public void Init(App app)
        {
            _name.text = app.Name;
            var button = GetComponent<Button>();
            if (button == null)
                button = gameObject.AddComponent<Button>();
            button.onClick.AddListener(() => Application.OpenURL(app.Url));
        }
    }
}
