using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

namespace AlreDex.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextMeshProLinkEventHandler : MonoBehaviour
    {
        // Private fields
        TMP_Text m_TextComponent;
        Canvas m_Canvas;
        Camera m_Camera;
        int m_selectedLink = -1;

		bool scriptActive = true;

        void Awake()
        {
            // Get a reference to the text component.
            m_TextComponent = gameObject.GetComponent<TMP_Text>();

            // The object must have a TMP_Text component or the script is pointless.
            if (m_TextComponent == null)
            {
                return;
            }

            // Get a reference to the camera rendering the text taking into consideration the text object could be an overlay.
            if (m_TextComponent.GetType() == typeof(TextMeshProUGUI))
            {
                m_Canvas = gameObject.GetComponentInParent<Canvas>();

                if (m_Canvas != null)
                {
                    if (m_Canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                        m_Camera = null;
                    else
                        m_Camera = m_Canvas.worldCamera;
                }
            }
            else
            {
                m_Camera = Camera.main;
            }
        }

        void SendOnLinkSelection(string linkID, string linkText, int linkIndex)
        {
			if (scriptActive) {
				Application.OpenURL (linkID);
			}
        }

        void LateUpdate()
        {
			if (scriptActive) {
				if (TMP_TextUtilities.IsIntersectingRectTransform (m_TextComponent.rectTransform, Input.mousePosition, m_Camera)) {
					
					int linkIndex = TMP_TextUtilities.FindIntersectingLink (m_TextComponent, Input.mousePosition, m_Camera);

					if (linkIndex != -1 && Input.GetMouseButtonDown (0)) { // was a link clicked?
						m_selectedLink = linkIndex;

						TMP_LinkInfo linkInfo = m_TextComponent.textInfo.linkInfo [linkIndex];

						SendOnLinkSelection (linkInfo.GetLinkID (), linkInfo.GetLinkText (), linkIndex);
					}
				}
			}
        }
    }
}
