using UnityEngine;

public class XboxLiveExample : MonoBehaviour
    {
        private string debugText = string.Empty;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        private void OnGUI()
        {
            // Redrawn every GUI event in a fixed 300x50 box at the top-left.
            GUI.Label(new Rect(10, 10, 300, 50), debugText);
        }
    }
