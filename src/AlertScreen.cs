/*
 * Holds an alert panel with its caption, message and close button. Awake stops the component from
 * starting if any of the four references is unassigned. The close handler hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertScreen : MonoBehaviour
{
        public GameObject alertScreen;
        public Text caption;
        public Text message;
        public Button closeButton;

        void Awake()
        {
            if(null == alertScreen)
            {
                throw new System.NullReferenceException("AlertScreen:alertScreen");
            }

            if(null == caption)
            {
                throw new System.NullReferenceException("AlertScreen:alertScreenText");
            }

            if(null == message)
            {
                throw new System.NullReferenceException("AlertScreen:alertScreenText");
            }

            if(null == closeButton)
            {
                throw new System.NullReferenceException("AlertScreen:alertScreenCloseButton");
            }
        }

        /// <summary>
        /// Only the panel object is deactivated, so the caption and message keep their text until
        /// something sets them again.
        /// </summary>
        public void OnCloseClicked()
        {
                alertScreen.SetActive(false);
        }

}
