/*
 * Shows the player's version in a panel, labels the download button with the newest version, and
 * points its link at the full-game URL. Clicking download quits the app half a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalritor.UI.LinksWebGL;

namespace Zalritor
{
    public class WrongVersionPanel : MonoBehaviour
    {
        public static WrongVersionPanel s;
        public GameObject panelObj;
        public Text infoTxt;
        public Button downloadBtn;
        public Link link;
        
        
        private void Awake()
        {
            s = this;
            downloadBtn.onClick.AddListener(() => { Invoke(nameof(CloseApp), 0.5f); });
        }

        public void HandleWrongVersion(int thisVersion, int newestVersion, string fullGameURL)
        {
            panelObj.SetActive(true);
            infoTxt.text = $"You are using version: {thisVersion}";

            Text txt = downloadBtn.GetComponentInChildren<Text>();
            // The label is changed only when the button has a Text child.
            if (txt)
                txt.text = $"Download v{newestVersion}";

            link.url = fullGameURL;
        }

        void CloseApp()
        {
            Application.Quit();
        }
    }
}
