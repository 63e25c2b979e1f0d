/*
 * A stage with no behaviour of its own; it only hands its config and GUI stack component to
 * GameStage.
 */
using HonorFore.GUI;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Misc;
using UnityEngine;
 
namespace GameLib
{
    public class CreateRoleStage : GameStage
    {
        public CreateRoleStage(StageConfig cfg, GUIStackComponent cpt)
            : base(cfg, cpt)
        {
        }
    }
}
