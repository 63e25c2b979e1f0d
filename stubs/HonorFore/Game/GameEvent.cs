// Stand-in for HonorFore's GameEvent (HonorFore.Game): the framework's event keys, raised on
// AppMain.GlobalEvent (windows) and on the game's GUI stack listeners (stages).
namespace HonorFore.Game
{
    public enum GameEvent
    {
        /// <summary>A window finished opening; args: the window's name, its GameObject.</summary>
        SG_OnUIOpened,
        /// <summary>A window closed; args: the window's name, its GameObject.</summary>
        SG_OnUIClosed,
        /// <summary>The stages that open (true) and close (false); arg: DictionaryExpand&lt;GUIStackComponent, bool&gt;.</summary>
        OpenStageWindwos,
        /// <summary>The stage path changed; arg: the same DictionaryExpand as OpenStageWindwos.</summary>
        SGS_TreeNodeChange,
        /// <summary>The root of the stage path was replaced; arg: the new root GUIStackComponent.</summary>
        OnResetRoot,
        /// <summary>A stage left the path; arg: its name.</summary>
        GUI_CLOSED,
        /// <summary>The game has started.</summary>
        GAME_INIT,
        /// <summary>The UI objects that block raycasts changed.</summary>
        UIManagerGraphicRayContainerChange
    }
}
