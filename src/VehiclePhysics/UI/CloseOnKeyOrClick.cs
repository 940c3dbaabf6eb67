/*
 * Deactivates its own GameObject when closeKey is pressed or when a left click lands exactly on
 * closeItem.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VehiclePhysics.UI
{
    public class CloseOnKeyOrClick : MonoBehaviour, IPointerClickHandler
    {
        public GameObject closeItem;
        public KeyCode closeKey = KeyCode.Escape;

        void Update()
        {
            if (Input.GetKeyDown(closeKey)) gameObject.SetActive(false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                // Only the exact raycast hit counts, so clicks on closeItem's children do not
                // close it.
                if (eventData.pointerCurrentRaycast.gameObject == closeItem) gameObject.SetActive(false);
            }
        }
    }
}
