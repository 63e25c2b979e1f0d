namespace GameLib
{
    /// <summary>
    /// What opening a stage does with the ones under it; StageConfig.UiSwitchType holds the name.
    /// </summary>
    public enum EUiSwitchType
    {
        CloseParent,        //关闭上一层
        CloseAllParent,     //关闭所有上层
    }
}
