/*
 * Drives one soldier-type icon: Init hides the image for type 0 and otherwise loads that type's
 * sprite from the common atlas.
 */
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class FormationSoliderItem : HonorFore.App.MonoSwitch
    {
        AorImage soldierImage;
        public override void OnAwake()
        {
            base.OnAwake();
            soldierImage = gameObject.GetComponent<AorImage>();
        }

        public void Init(int _type,bool _init=true)
        {
            if (_type != 0)
            {
                soldierImage.enabled = true;
                soldierImage.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetSoldierSpriteNameByType(_type), (image) =>
                {
                    // Native size is applied only after the sprite has loaded, and only when _init
                    // is true.
                    if(_init)image.SetNativeSize();
                });
            }
            else {
                soldierImage.enabled = false;
            }
        }
    }
} 
