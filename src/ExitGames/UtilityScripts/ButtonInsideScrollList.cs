using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ExitGames.UtilityScripts
{
    /// <summary>
    /// Deactivates the scroll rect of the parent scroll list on the OnPointerDown event and activates it again on the OnPointerUp event.
    /// </summary>
    public class ButtonInsideScrollList : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private ScrollRect scrollRect;

        void Start()
        {
            // Looked up once at Start. It stays null when no ancestor has a ScrollRect, and both
            // handlers then do nothing.
            this.scrollRect = this.GetComponentInParent<ScrollRect>();
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if(this.scrollRect != null)
            {
                // Velocity is zeroed before disabling so the list does not keep gliding while the
                // button is held.
                this.scrollRect.StopMovement();
                this.scrollRect.enabled = false;
            }
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if(this.scrollRect != null && !this.scrollRect.enabled)
            {
                this.scrollRect.enabled = true;
            }
        }
    }
}
