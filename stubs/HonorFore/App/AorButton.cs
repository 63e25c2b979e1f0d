// Stand-in for HonorFore's AorButton (HonorFore.App): a Button that can be shown grey and whose
// clicks can all be switched off at once.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HonorFore.App
{
    public partial class AorButton : Button
    {
        /// <summary>While true no AorButton reacts to clicks.</summary>
        public static bool IsDisableAllBtn;

        /// <summary>Shown grey.</summary>
        public bool IsGray { get; private set; }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (!IsDisableAllBtn)
            {
                base.OnPointerClick(eventData);
            }
        }

        /// <summary>Makes the call the button's only click listener (added from code).</summary>
        public void JustAddOneButtonEvent(UnityAction call)
        {
            onClick.RemoveAllListeners();
            onClick.AddListener(call);
        }

        /// <summary>Shows the button (and the graphics under it) grey or in colour; it stays clickable.</summary>
        public void SetGray(bool isGray = true)
        {
            IsGray = isGray;
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
            {
                AorImage image = graphic as AorImage;
                if (image != null)
                {
                    image.SetGray(isGray);
                }
                AorRawImage rawImage = graphic as AorRawImage;
                if (rawImage != null)
                {
                    rawImage.SetGray(isGray);
                }
            }
        }

        /// <summary>Grey and not clickable, or in colour and clickable.</summary>
        public void SetGrayWithInteractable(bool isGray)
        {
            SetGray(isGray);
            interactable = !isGray;
        }
    }
}
